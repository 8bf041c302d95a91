/*
 * Connects the main window to its view model and holds the window's closing logic. WireMainWindow
 * attaches window input and drag-drop events, answers each view model interaction with a method of
 * one shared HandlerScope or with an InteractionHandlers factory, and turns view model property
 * changes into window updates. Every registration and subscription is handed to the collector c.
 * Both CloseLeftOversAtStartAsync and OnMainWindowClosing first run FileCloseAllCommand and then
 * HandleOrphanedFilesAsync, and report any non-fatal failure through ErrorMessage, which the error
 * subscription displays. Closing is approved only after that cleanup succeeds, and the approval
 * flag lets the Closing raised by Shutdown through.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using PelneBex.Implementation;
using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

/// <summary>
/// Wires the main window: each view model interaction to its handler, and the state the window
/// shows (progress, messages, licence, title, theme, debug, exit).
/// </summary>
public partial class MainWindowDialog : DialogBase<MainWindowViewModel, bool>
{
    /// <summary>
    /// Set once the close-time cleanup has finished, so the Closing raised by Shutdown passes.
    /// </summary>
    private bool _closeApproved;

    private void WireMainWindow(Action<IDisposable> c)
    {
        // A single HandlerScope bound to this window serves every handler and pipeline registered
        // below.
        var h = new HandlerScope { Dialog = this };

        // Every close request is routed through OnMainWindowClosing, which can hold it back until
        // the cleanup has finished.
        Closing += OnMainWindowClosing;
        PointerExited += h.OnPointerLeave;
        PointerEntered += h.OnPointerEnter;
        // When the pointer leaves the window, the tracked Control key state is reset to not
        // pressed.
        PointerExited += (_, _) => _isControlKeyDown = false;
        PointerEntered += OnPointerEventTrackControl;
        PointerMoved += OnPointerEventTrackControl;
        KeyDown += OnKeyDownTrackControl;
        // Any pointer or key activity in the main window restarts the inactivity countdown.
        PointerMoved += (_, _) => _inactivity.Ping();
        KeyDown += (_, _) => _inactivity.Ping();
        KeyUp += OnKeyUpTrackControl;
        PointerPressed += OnPointerPressedTrackControl;
        // Drag-over and drop are routed events, so they are attached with AddHandler rather than
        // through CLR events.
        AddHandler(DragDrop.DragOverEvent, OnDragOverFiles);
        AddHandler(DragDrop.DropEvent, OnDrop);
        // The platform setup gets the same collector, so its subscriptions are disposed together
        // with the ones registered here.
        _avaloniaPlatform.SetupMainWindow(this, c);

        // Each RegisterHandler returns a disposable, and handing it to c ties the handler's
        // lifetime to the window's.
        c(ViewModel.LicenseInteraction.RegisterHandler(h.ShowLicenseDialog));
        c(ViewModel.AboutWindowInteraction.RegisterHandler(h.ShowAboutDialog));
        c(ViewModel.AddPasswordInteraction.RegisterHandler(h.ShowAddPasswordDialog));
        c(ViewModel.EncryptDecryptTextInteraction.RegisterHandler(h.ShowEncryptDecryptTextDialog));
        c(ViewModel.ClearPasswordsInteraction.RegisterHandler(h.ShowClearPasswordsDialog));
        c(ViewModel.ClearRecentInteraction.RegisterHandler(h.ConfirmClearRecent));
        c(ViewModel.SuggestPasswordInteraction.RegisterHandler(SuggestPasswordDialogAsync));
        c(ViewModel.CreateSecretSharesInteraction.RegisterHandler(h.ShowSlip39CreateSharesDialog));
        c(ViewModel.ShowSecretSharesInteraction.RegisterHandler(h.ShowSlip39ShowSharesDialog));
        c(ViewModel.CombineSecretSharesInteraction.RegisterHandler(h.ShowSlip39CombineSharesDialog));
        c(ViewModel.FeatureNotFreeInteraction.RegisterHandler(RefreshFeatureStatus));
        c(ViewModel.CreateUserInteraction.RegisterHandler(NewUserDialogAsync));
        c(ViewModel.ChangePasswordInteraction.RegisterHandler(h.ShowChangePasswordDialog));
        c(ViewModel.ChangeEmailInteraction.RegisterHandler(h.ShowChangeEmailDialog));
        c(ViewModel.EnterLicenseInteraction.RegisterHandler(h.ShowEnterLicenseDialog));
        c(ViewModel.YubiKeyInteraction.RegisterHandler(h.ShowYubiKeyDialog));
        c(ViewModel.EncryptCopyForInteraction.RegisterHandler(h.ShowEncryptCopyForDialog));
        c(ViewModel.SelectFilesInteraction.RegisterHandler(InteractionHandlers.SelectFiles(this)));
        c(ViewModel.SaveAsInteraction.RegisterHandler(InteractionHandlers.SaveFileAs(this)));
        // Both folder interactions use the same folder picker.
        c(ViewModel.SelectFolderInteraction.RegisterHandler(InteractionHandlers.SelectFolder(this)));
        c(ViewModel.SelectDestinationFolderInteraction.RegisterHandler(InteractionHandlers.SelectFolder(this)));
        c(ViewModel.FilesRemainOpenInteraction.RegisterHandler(h.ShowFilesRemainOpenAsync));
        c(ViewModel.ReEncryptionDestinationWarningInteraction.RegisterHandler(h.ConfirmReEncryptDestination));
        c(ViewModel.RenamedFilesInteraction.RegisterHandler(h.ShowInformationMessage));
        c(ViewModel.CancelInteraction.RegisterHandler(h.ShowOperationCanceled));
        c(ViewModel.ConfirmWipeInteraction.RegisterHandler(h.ConfirmWipe));
        c(ViewModel.LaunchLicensePageInteraction.RegisterHandler(h.ConfirmLaunchLicensePage));
        c(ViewModel.ConfirmManyFilesInteraction.RegisterHandler(h.ConfirmManyFiles));
        c(ViewModel.MixedTypeFilesWarningInteraction.RegisterHandler(h.ConfirmMixedFiles));
        c(ViewModel.ZeroLengthWarningInteraction.RegisterHandler(h.ConfirmZeroLength));
        c(ViewModel.ConfirmPasteDirectoryInteraction.RegisterHandler(h.ConfirmPasteDirectory));
        c(ViewModel.IsControlKeyDownInteraction.RegisterHandler(h.ProvideControlKeyState));
        c(ViewModel.UpdateCheckInteraction.RegisterHandler(h.CheckForUpdates));
        c(ViewModel.CliVersionMismatchInteraction.RegisterHandler(h.ShowCliVersionMismatch));
        c(ViewModel.ReleaseNotesInteraction.RegisterHandler(h.ShowReleaseNotes));
        c(ViewModel.RequestReviewInteraction.RegisterHandler(h.RequestReview));
        c(ViewModel.RemovableDriveWarningInteraction.RegisterHandler(h.ShowRemovableDriveWarning));
        c(ViewModel.ExpiresSoonInfoInteraction.RegisterHandler(h.ShowExpiresSoon));
        c(ViewModel.ExpiredCheckInteraction.RegisterHandler(h.AskYesNoCancel));
        c(ViewModel.DownloadFreeTrialInteraction.RegisterHandler(h.AskFreeTrial));
        c(ViewModel.ImportPrivateKeysInteraction.RegisterHandler(h.ShowPrivateKeysImported));

        // Pipelines that use ObserveOn(ui) run their handlers on the UI thread, while the others
        // run on whichever thread raised the property change.
        var ui = RxSchedulers.MainThreadScheduler;
        // ObserveAny emits once on subscribe, so FilesDone (-1 at start) hides the bar before the
        // progress pair is subscribed.
        c(ViewModel.ObserveAny(nameof(ViewModel.FilesDone)).Select(h.GetFilesDone).ObserveOn(ui).Subscribe(h.ShowFilesProcessed));
        // The progress display is refreshed when either PermilleWorkDone or WorkTicker changes.
        c(ViewModel.ObserveAny(nameof(ViewModel.PermilleWorkDone), nameof(ViewModel.WorkTicker))
            .Select(h.GetProgressSnapshot).ObserveOn(ui).Subscribe(h.UpdateProgressPercent));
        c(ViewModel.ObserveAny(nameof(ViewModel.Exit)).Select(h.GetExitRequested).ObserveOn(ui).Subscribe(h.CloseOnExit));
        // DebugMenu.IsVisible is also set by the IsDebugEnabled pipeline, so whichever of the two
        // emits last decides whether the menu shows.
        c(ViewModel.ObserveAny(nameof(ViewModel.IsLicensed)).Select(h.GetIsLicensed).ObserveOn(ui).Subscribe(licensed =>
        {
            h.UpdateUnlicensedBanner(licensed);
            DebugMenu.IsVisible = licensed == true;
        }));
        // Empty messages are filtered out, so ClearErrorMessage runs only after a non-empty
        // message has been shown.
        c(ViewModel.ObserveAny(nameof(ViewModel.ErrorMessage)).Select(h.GetErrorMessage).Where(m => m.Length > 0)
            .SelectMany(m => h.ShowErrorMessage(m)).Subscribe(h.ClearErrorMessage));
        c(ViewModel.ObserveAny(nameof(ViewModel.InfoMessage)).Select(h.GetInfoMessage).Where(m => m.Length > 0)
            .SelectMany(m => h.ShowInfoMessage(m)).Subscribe(h.ClearInfoMessage));
        c(ViewModel.ObserveAny(nameof(ViewModel.Title)).Subscribe(h.UpdateTitle));
        // A non-empty FileToOpen is opened first, and only the result of that open is passed to
        // ClearFileToOpen.
        c(ViewModel.ObserveAny(nameof(ViewModel.FileToOpen)).Select(h.GetFileToOpen).Where(f => f.Length > 0)
            .SelectMany(f => h.OpenFile(f)).Subscribe(h.ClearFileToOpen));
        c(ViewModel.ObserveAny(nameof(ViewModel.HidePremium)).Select(h.GetHidePremium).ObserveOn(ui).Subscribe(h.ApplyHidePremium));
        // A null theme is looked up as the empty string, so null and unknown theme names are
        // ignored instead of making the indexer throw.
        c(ViewModel.ObserveAny(nameof(ViewModel.CurrentTheme)).Select(h.GetCurrentTheme)
            .Where(t => VisualTheme.Theme.ContainsKey(t ?? string.Empty))
            .Subscribe(t => Application.Current!.RequestedThemeVariant = VisualTheme.Theme[t]));
        c(ViewModel.ObserveAny(nameof(ViewModel.IsDebugEnabled)).Select(h.GetIsDebugEnabled).Subscribe(enabled =>
        {
            h.ApplyDebugEnabled(enabled);
            DebugMenu.IsVisible = enabled == true;
        }));
    }

    private void SetErrorMessage(string message) => ViewModel.ErrorMessage = message;

    /// <summary>
    /// The menu item's Tag holds the theme key, and calling Subscribe is what runs the command.
    /// </summary>
    private void ThemeMenu_Click(object? sender, RoutedEventArgs e) =>
        ViewModel.SetThemeCommand.Execute((string)((MenuItem)sender!).Tag!).Subscribe();

    /// <summary>
    /// The menu item's Tag must be an integer string, because int.Parse throws on any other text.
    /// </summary>
    private void TimeoutMenu_Click(object? sender, RoutedEventArgs e) =>
        ViewModel.SetInactivityTimeoutCommand.Execute(int.Parse((string)((MenuItem)sender!).Tag!)).Subscribe();

    /// <summary>
    /// After the start-up checks, files left open by an earlier run are closed (encrypted back
    /// when changed) and other leftover documents are offered for encryption or wiping.
    /// </summary>
    private async void CloseLeftOversAtStartAsync()
    {
        // Because this method is async void, any exception not caught here would escape to the
        // synchronization context, so every non-fatal one is reported as an error message instead.
        try
        {
            // All open files are closed first, and only then are the leftover documents checked.
            await ViewModel.FileCloseAllCommand.Execute();
            await HandleOrphanedFilesAsync([]);
        }
        catch (Exception ex) when (!ex.IsFatalException())
        {
            SetErrorMessage(ex.Message);
        }
    }

    /// <summary>
    /// Every close (File > Exit, the close box, tray Exit, Exit set by the view model) is held
    /// until the open files are closed and the leftover documents are dealt with, then the
    /// program shuts down.
    /// </summary>
    private async void OnMainWindowClosing(object? sender, WindowClosingEventArgs e)
    {
        // The flag is already set when Shutdown raises Closing again, so that second close passes
        // straight through.
        if (_closeApproved)
        {
            return;
        }

        // The cancel flag has to be set before the first await, because the event handler returns
        // to its caller at that point.
        e.Cancel = true;
        // A second close request that arrives while the cleanup is still running stays cancelled,
        // and the cleanup is not started again.
        if (_isClosing)
        {
            return;
        }

        _isClosing = true;
        try
        {
            await ViewModel.FileCloseAllCommand.Execute();
            if (await HandleOrphanedFilesAsync([]))
            {
                // If the lifetime is not a classic desktop one, no shutdown happens, but any later
                // close request passes because the flag is already set.
                _closeApproved = true;
                (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
                return;
            }
        }
        catch (Exception ex) when (!ex.IsFatalException())
        {
            SetErrorMessage(ex.Message);
        }

        // When the leftover handling returns false or the cleanup fails, the window stays open and
        // a later close request starts the cleanup over.
        _isClosing = false;
    }

    private sealed partial class HandlerScope
    {
        /// <summary>
        /// Gives HandlerScope's handlers a 100 ms pause.
        /// </summary>
        private static Task WaitForDelay() => Task.Delay(100);
    }
}
