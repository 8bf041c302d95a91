using ReactiveUI.SourceGenerators;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Gardavex.Sdk.Abstractions;
using PelneBex.Models.Operations;

namespace PelneBex.Models.ViewModels;

/// <summary>
/// The members the other pieces of the main window view model call, and the state the views read.
/// </summary>
public partial class MainWindowViewModel
{
    private IUser CurrentUser => users.Current!;

    private ITransform Transform() => transform.Create(CurrentUser, BusyCancellation?.Token ?? CancellationToken.None);

    private Task<bool> Licensed() => IsLicensedFeature();

    private Task<bool> TryUpdateLicenseAsync(string licenseString) => ApplyLicenseAsync(licenseString);

    private OpenFile[] ExistingOpenFiles() => [.. CurrentUser.OpenFilesCache.AllOpenFiles];

    private OpenFile[] UnwritableDestinations(OpenFile[] files) =>
        [.. files.Where(f => !f.EncryptedFullName.CanWriteRelated(platform, false))];

    /// <summary>
    /// Encrypts leftover files to a folder the user picks; false when the encryption failed.
    /// </summary>
    public Task<bool> EncryptFilesElsewhereAsync(string[] fullFileNames) => HandleSelectAndEncryptFilesAsync(fullFileNames);

    public Interaction<FailedOpenFile[], RxVoid> FilesRemainOpenInteraction { get; }

    public IObservable<bool> AnyOpenObservable => this.ObserveAny(nameof(OpenCount)).Select(_ => OpenCount > 0);

    [ReactiveCommand]
    private void Cancel() => BusyCancellation?.Cancel();

    [ReactiveCommand]
    private Task<bool> Paste() => CheckClipboardOnDemand();

    [ReactiveCommand]
    private Task FileCloseAll() => CloseAllFilesAndReportAsync();

    [ReactiveCommand]
    private Task FileMenuOpened() => CheckClipboard();

    [ReactiveCommand]
    private Task UpdateDontShowAgain() => ResetDontShowAgainAsync();

    [ReactiveCommand]
    private async Task License() => await LicenseInteraction.Handle(RxVoid.Default);

    [ReactiveCommand]
    private async Task AboutWindow() => await AboutWindowInteraction.Handle(RxVoid.Default);

    /// <summary>
    /// Help > Check for Updates asks at once, whether or not the start-up check is due.
    /// </summary>
    [ReactiveCommand]
    private async Task CheckForUpdates() => await UpdateCheckInteraction.Handle(RxVoid.Default);

    /// <summary>
    /// The chosen theme is saved in the application settings, so the next start applies it too.
    /// </summary>
    [ReactiveCommand]
    private async Task SetTheme(string theme)
    {
        await visualTheme.SaveCurrentAsync(theme);
        CurrentTheme = theme;
    }

    /// <summary>
    /// The chosen inactivity timeout (minutes, 0 = never) is saved in the application settings, so
    /// the next start applies it too; the menu offering it is enabled only when licensed.
    /// </summary>
    [ReactiveCommand]
    private async Task SetInactivityTimeout(int minutes)
    {
        await using (var edit = (await dataStore.OpenApplicationSettingsAsync()).BeginEdit())
        {
            edit.Value.InactivityTimeout = minutes;
        }

        InactivityTimeout = TimeSpan.FromMinutes(minutes);
    }

    private async Task<RxVoid> SaveHidePremiumAsync(bool? hidePremium)
    {
        await using var settings = (await dataStore.OpenApplicationSettingsAsync()).BeginEdit();
        settings.Value.HidePremium = hidePremium;
        return RxVoid.Default;
    }

    [ReactiveCommand]
    private void BuyNow() => fileShellOpen.Open(new Uri(Texts.SiteUrl));

    /// <summary>
    /// The free trial is had from the same site page as a purchase.
    /// </summary>
    public ReactiveCommand<RxVoid, RxVoid> DownloadTrialCommand => BuyNowCommand;

    [Reactive] public partial string FileToOpen { get; set; } = string.Empty;

    [Reactive] public partial string ErrorMessage { get; set; } = string.Empty;

    [Reactive] public partial string InfoMessage { get; set; } = string.Empty;

    [Reactive] public partial string Title { get; set; } = string.Empty;

    [Reactive] public partial string OpenText { get; set; } = string.Empty;

    [Reactive] public partial string PasteCommandHeader { get; set; } = string.Empty;

    [Reactive] public partial string LightThemeHeader { get; set; } = string.Empty;

    [Reactive] public partial string DarkThemeHeader { get; set; } = string.Empty;

    [Reactive] public partial string SystemThemeHeader { get; set; } = string.Empty;

    [Reactive] public partial string? OpenFileNames { get; set; }

    [Reactive] public partial string? CurrentTheme { get; set; }

    [Reactive] public partial int FilesDone { get; set; } = -1;

    [Reactive] public partial int OpenCount { get; set; }

    [Reactive] public partial int ThreadBusyCount { get; set; }

    [Reactive] public partial bool? IsLicensed { get; set; }

    [Reactive] public partial bool? HidePremium { get; set; }

    [Reactive] public partial bool? AnyRecentFiles { get; set; }

    [Reactive] public partial bool? IsLightTheme { get; set; }

    [Reactive] public partial bool? IsDarkTheme { get; set; }

    [Reactive] public partial bool? IsSystemTheme { get; set; }

    [Reactive] public partial bool? Exit { get; set; }

    [Reactive] public partial bool? ClipboardHasLicense { get; set; }

    [Reactive] public partial bool? ClipboardHasData { get; set; }

    [Reactive] public partial bool? Canceled { get; set; }

    [Reactive] public partial bool PermilleWorkDoneVisible { get; set; }

    [Reactive] public partial TimeSpan InactivityTimeout { get; set; }

    [Reactive] public partial IEnumerable<string>? VisibleRecentFiles { get; set; } = [];
}
