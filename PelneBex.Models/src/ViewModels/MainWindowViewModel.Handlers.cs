/*
 * Handlers for the main window view model: each either projects current state into a value or
 * takes a value and assigns bindable properties such as the open-file count and names, the title,
 * theme flags and inactivity settings. The asynchronous checks decide whether clipboard content is
 * processed as files or as a license text. They also decide whether user dialogs or release notes
 * are pending. A static helper computes the next review day from the days since first start.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Channels;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using Splat;
using Gardavex.Common;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using static ReactiveUI.Primitives.Signals.Signal;
using Texts = Gardavex.Texts.Texts;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    private OpenFile[] GetExistingOpenFiles(RxVoid _) => ExistingOpenFiles();

    private void OnOpenFilesResult(OpenFile[] files)
    {
        OpenCount = files.Length;
        // The names are shown one per line, using only the file-name part of each decrypted full
        // path.
        OpenFileNames = string.Join("\n", files.Select(f => Path.GetFileName(f.DecryptedFullName))).ToNullIfEmpty();
        VisibleRecentFiles = CurrentUser.OpenFilesCache.AvailableRecentFiles;
    }

    private void OnRecentFilesChanged(RxVoid _)
    {
        // The null-forgiving operator means a null VisibleRecentFiles throws here instead of
        // giving false.
        AnyRecentFiles = VisibleRecentFiles!.Any();
    }

    private string ProjectOpenFilesText(RxVoid _) => Texts.FilesOpen(OpenCount);

    private void SetOpenFilesText(string t)
    {
        OpenText = t;
    }

    private void OnTitleUpdate(IReactivePropertyChangedEventArgs<IReactiveObject> _)
    {
        // The email is read only when signed in; otherwise an empty string is passed so no
        // credentials are touched.
        Title = Texts.EzTitle(ezVersion.Version, users.IsSignedIn, users.IsSignedIn ? CurrentUser.Credentials.KeyPair.Email : string.Empty);
    }

    /// <summary>
    /// While Busy is true, the file name is emitted after one second on the main thread scheduler;
    /// false or null emits it at once.
    /// </summary>
    private IObservable<string> DelayIfBusyAsync(string fn) => Busy == true
        ? Return(fn).Delay(TimeSpan.FromSeconds(1), RxSchedulers.MainThreadScheduler)
        : Return(fn);

    private IObservable<RxVoid> ReEncryptFileAsync(string fn)
    {
        // Emits a single RxVoid only after the re-encryption task completes.
        return FromAsync(async () =>
        {
            await ReEncryptClosedFileAsync(fn);
            return RxVoid.Default;
        });
    }

    private string? OnGetTheme(RxVoid _) => CurrentTheme;

    private void OnOSThemeChanged(string ct)
    {
        LightThemeHeader = visualTheme.ToHeader(visualTheme.LightThemeName);
        // Each flag is true only when the current theme name equals that theme's name, and headers
        // are rebuilt on every change.
        IsLightTheme = ct == visualTheme.LightThemeName;
        DarkThemeHeader = visualTheme.ToHeader(visualTheme.DarkThemeName);
        IsDarkTheme = ct == visualTheme.DarkThemeName;
        SystemThemeHeader = visualTheme.ToHeader(visualTheme.SystemThemeName);
        IsSystemTheme = ct == visualTheme.SystemThemeName;
    }

    private bool GetIsInactive(RxVoid _)
    {
        return inactivity.IsInactive;
    }

    private void OnRequestExited(bool isInactive)
    {
        // False leaves Exit as it was rather than resetting it.
        if (isInactive)
        {
            Exit = true;
        }
    }

    private TimeSpan GetInactivityTimeout(RxVoid _) => InactivityTimeout;

    private void OnInactivityTimeoutChanged(TimeSpan timeOut)
    {
        inactivity.Delay = timeOut;
    }

    private void OnPing(RxVoid _) => inactivity.Ping();

    private async Task<bool> CheckClipboardOnDemand()
    {
        string[] localPaths = await Clipboard.GetFilesAsync();
        // Files take precedence: text is read only when the clipboard holds no file paths.
        if (localPaths.Length > 0)
        {
            return await HandleClipBoardFilesPastedAsync(localPaths);
        }

        // Null or whitespace-only text ends in false.
        var t = (await Clipboard.GetTextAsync())?.Trim() ?? string.Empty;
        if (t.Length > 0)
        {
            return await TryUpdateLicenseAsync(t);
        }

        return false;
    }

    private async Task<bool> HandleClipBoardFilesPastedAsync(string[] localPaths)
    {
        // If even one path is a directory, a declined confirmation stops the whole paste, files
        // included.
        if (localPaths.Any(Directory.Exists))
        {
            if (!await ConfirmPasteDirectoryInteraction.Handle(RxVoid.Default))
            {
                return false;
            }
        }

        return await EncryptDecryptOpenLicenseAsync(localPaths);
    }

    private async Task<bool> CheckPendingUserDialogs()
    {
        var data = (await CurrentUser.Data.SettingsAsync()).Value;
        // True when any of the three settings is present; false only when DontShowAgain is null or
        // empty and both others are null.
        return !(string.IsNullOrEmpty(data.DontShowAgain) && data.NextReviewFromFirstStart is null && data.TrialDeclined is null);
    }

    private async Task<bool> AreReleaseNotesUnseen()
    {
        await using var scopedAppSettings = (await dataStore.OpenApplicationSettingsAsync()).BeginEdit();
        return scopedAppSettings.Value.LastUpdateCheckUtc is not null ||
            scopedAppSettings.Value.LastReleaseNotesSeenVersion > new Version(0, 0, 0, 0);
    }

    private static int IncreaseThreshold(
        int fromFirstStart, int firstNextReviewDays, int secondNextReviewDays, int thirdNextReviewDays, int additionalNextReviewDays, int nowDaysFromFirstStart)
    {
        // With thresholds 7, 30, 90, 180 and now day 40: fromFirstStart 5 gives 70, 20 gives 130,
        // 100 gives 220.
        if (fromFirstStart <= firstNextReviewDays)
        {
            return nowDaysFromFirstStart + secondNextReviewDays;
        }
        else if (fromFirstStart <= secondNextReviewDays)
        {
            return nowDaysFromFirstStart + thirdNextReviewDays;
        }
        else
        {
            return nowDaysFromFirstStart + additionalNextReviewDays;
        }
    }
}
