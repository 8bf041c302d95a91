using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Extensions;
using ReactiveUI.Primitives.Signals;
using Gardavex.Common;
using Gardavex.Common.Abstractions;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Licensing.Abstractions;
using Gardavex.Sdk;
using Gardavex.Sdk.Models;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> disposables)
    {
        // In design mode the method returns before any subscription is made or any service is
        // called.
        if (design.IsInDesignMode)
        {
            return RxVoid.Default;
        }

        // Each change to the open-files cache is moved to the main thread before
        // GetExistingOpenFiles and OnOpenFilesResult run, so their results are applied on that
        // thread.
        disposables(CurrentUser.OpenFilesCache.OpenFilesChanged
                               .ObserveOn(RxSchedulers.MainThreadScheduler)
                               .Select(GetExistingOpenFiles)
                               .Subscribe(OnOpenFilesResult));

        disposables(this.ObserveAnySync(nameof(VisibleRecentFiles))
                        .Subscribe(OnRecentFilesChanged));

        // The signed-in user's email goes into the title only when users.IsSignedIn is true;
        // otherwise an empty string is passed.
        Title = Texts.EzTitle(ezVersion.Version, users.IsSignedIn, users.IsSignedIn
                ? CurrentUser.Credentials.KeyPair.Email
                : string.Empty);

        disposables(this.ObserveAny(nameof(OpenCount))
                        .Select(ProjectOpenFilesText)
                        .Subscribe(SetOpenFilesText));

        // Credential changes rerun the title update, since the title set above contains the
        // account email.
        disposables(CurrentUser.Credentials.Changed.Subscribe(OnTitleUpdate));

        // Each closed process first passes through DelayIfBusyAsync and then ReEncryptFileAsync;
        // Concat waits for each task to finish before starting the next, so closures are handled
        // one at a time in arrival order. An error goes to ReportError and ends this subscription.
        disposables(openProcessMonitor.Closed
                               .ObserveOn(RxSchedulers.MainThreadScheduler)
                               .Select(DelayIfBusyAsync)
                               .Concat()
                               .Select(ReEncryptFileAsync)
                               .Concat()
                               .Subscribe(_ => { }, ReportError));
        // Faults from the process monitor are also reported on the main thread.
        disposables(openProcessMonitor.Faulted.ObserveOn(RxSchedulers.MainThreadScheduler).Subscribe(ReportError));

        // Select Theme
        disposables(this.ObserveAny(nameof(CurrentTheme))
                        .Select(OnGetTheme)
                        .Subscribe(t => OnOSThemeChanged(t ?? string.Empty)));

        // The "hide premium features" answer is kept for the next start, which reads it back.
        disposables(this.ObserveAny(nameof(HidePremium))
                        .Skip(1)
                        .Select(_ => HidePremium)
                        .SelectAsync(SaveHidePremiumAsync)
                        .Subscribe());

        // Inactivity timeout
        disposables(inactivity.ObserveAny(nameof(Operations.Inactivity.IsInactive))
                                    .Select(GetIsInactive)
                                    .Subscribe(OnRequestExited));

        // The timeout is handed to the inactivity monitor, which raises IsInactive after it.
        disposables(this.ObserveAny(nameof(InactivityTimeout))
                        .Select(GetInactivityTimeout)
                        .Subscribe(OnInactivityTimeoutChanged));

        // Busy Drain
        disposables(this.ObserveAny(["Busy", "PermilleWorkDone", "WorkTicker"])
                        .Subscribe(_ => PermilleWorkDoneVisible = Busy == true && PermilleWorkDone != 1000));

        // The license status is read once per activation, and IsLicensed then decides the
        // inactivity timeout below.
        IsLicensed = license.Status() == LicenseStatus.Valid;
        MainWindowActive = true;
        // The server starts listening only after all the subscriptions above exist.
        clientServer.ServerStartListen(this);

        var applicationSettings = await dataStore.OpenApplicationSettingsAsync();
        // The edit scope is disposed asynchronously when the block is left, including through the
        // return inside it.
        await using (var editScope = applicationSettings.BeginEdit())
        {
            // The stored timeout is in minutes, so a stored 15 becomes 15 minutes. Unlicensed
            // users get TimeSpan.Zero. Setting the property fires the InactivityTimeout
            // subscription above.
            InactivityTimeout = IsLicensed is true ? TimeSpan.FromMinutes(editScope.Value.InactivityTimeout) : TimeSpan.Zero;
            // ExtraCredentialsAsync runs through the UI thread and is awaited before activation
            // completes.
            await uiThread.InvokeAsync(CurrentUser.ExtraCredentialsAsync);
            return RxVoid.Default;
        }
    }

    /// <summary>
    /// The user picks files, and an empty selection ends the method with nothing shown. Otherwise
    /// the user confirms, and the files are wiped in a cancelable busy state.
    /// </summary>
    public async Task WipeFilesAsync()
    {
        var files = await SelectFilesInteraction.Handle(StorageSelectionOptions.AllFiles with
        {
            Title = Texts.DialogTitleSelectFilesToWipe,
        });

        if (files.Length == 0)
        {
            return;
        }

        if (await ConfirmWipeInteraction.Handle(RxVoid.Default))
        {
            // The first argument is true only when exactly one file was selected.
            await BeCancelableBusyAsync(files.Length == 1, async () => await DoWipeAsync(files));
        }
    }

    /// <summary>
    /// Runs an action, reporting expected errors.
    /// </summary>
    /// <param name="action">The work to do.</param>
    /// <returns>true if the action completed.</returns>
    /// <remarks>
    ///     1. Handles expected exceptions, including cancelling.
    ///        When that happens, FilesDone is 0 to show that
    ///        no new files have been processed.<br/>
    ///     2. Cancelling and unexpected exceptions are rethrown immediately.
    /// </remarks>
    private async Task<bool> TryReportingErrorsAsync(Func<Task> action)
    {
        try
        {
            // Canceled is reset at the start so that a cancel from an earlier run does not carry
            // over.
            Canceled = false;
            await action();

            // Progress is set to 1000 permille, meaning complete, only when the action returns
            // without throwing.
            PermilleWorkDone = 1000;
            return true;
        }
        catch (EzException exc) when (exc.Status == EzStatus.NonExisting)
        {
            // Each expected EzException status chooses its own message and appends the affected
            // paths from exc.Files. Control then falls through to the false return.
            ErrorMessage = Extensions.AppendPaths(Texts.DialogTextFileDoesNotExist, exc.Files, 75);
        }
        catch (EzException exc) when (exc.Status == EzStatus.InsufficientRights)
        {
            ErrorMessage = Extensions.AppendPaths(Texts.DialogTextInsufficientRights, exc.Files, 75);
        }
        catch (EzException exc) when (exc.Status == EzStatus.SystemProtected)
        {
            ErrorMessage = Extensions.AppendPaths(Texts.DialogTextSystemProtected, exc.Files, 75);
        }
        catch (EzException exc) when (exc.Status == EzStatus.RelatedAccess)
        {
            ErrorMessage = Extensions.AppendPaths(Texts.DialogTextRelatedAccess, exc.Files, 75);
        }
        catch (EzException exc) when (exc.Status == EzStatus.ZeroLength)
        {
            ErrorMessage = Extensions.AppendPaths(Texts.MessageZeroLength, exc.Files, 75);
        }
        catch (EzException exc) when (exc.Status == EzStatus.NotEncrypted)
        {
            ErrorMessage = Extensions.AppendPaths(Texts.MessageNotEncrypted, exc.Files, 75);
        }
        catch (XfException exc) when (exc.ExitCode == XfStatus.OperationCanceled)
        {
            // Cancellation is not turned into a false result: Canceled is set, FilesDone is
            // zeroed, and the exception propagates to the caller.
            Canceled = true;
            FilesDone = 0;
            throw;
        }
        catch (XfException exc) when (exc.ExitCode == (int)XfStatusCode.FileFormatError)
        {
            // For file format errors the sub status chooses the message, and any unlisted sub
            // status gets the generic format text. Here the paths come from exc.Args.
            var substitution = exc.SubStatusCode switch
                               {
                                       XfSubStatusCode.ZeroLengthFile => Texts.MessageZeroLength,
                                       XfSubStatusCode.NotEncryptedFile => Texts.MessageNotEncrypted,
                                       _ => Texts.MessageFileFormatError,
                               };

            ErrorMessage = Extensions.AppendPaths(substitution, exc.Args, 75);
        }
        catch (Exception)
        {
            // Every other exception zeroes FilesDone and propagates unchanged.
            FilesDone = 0;
            throw;
        }

        // This is reached only after one of the expected-error handlers has set ErrorMessage.
        FilesDone = 0;
        return false;
    }

    /// <summary>
    /// The YubiKey interaction is shown only when Licensed() returns true; otherwise the method
    /// does nothing.
    /// </summary>
    private async Task LicensedOrTolerateExpiredTrialAsync()
    {
        if (await Licensed())
        {
            await YubiKeyInteraction!.Handle(RxVoid.Default);
        }
    }
}
