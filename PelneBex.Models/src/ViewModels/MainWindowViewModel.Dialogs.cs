/*
 * Handles the main window's dialog actions: resetting dismissed prompts, clearing recent files,
 * warning about a CLI version mismatch, and opening the secret-share and user-creation dialogs.
 * Clearing recent files, creating secret shares and creating a user first await Licensed() and
 * then raise their interaction. Settings changes go through edit scopes that are disposed
 * asynchronously.
 */
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Models;
using Gardavex.Sdk;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel
{
    private async Task ResetDontShowAgainAsync()
    {
        // The application-settings scope sits inside the user-settings block, so both scopes are
        // disposed when the block ends, with application settings first.
        await using (IEditScope<UserSettings> userSettings = (await CurrentUser.Data.SettingsAsync()).BeginEdit())
        {
            userSettings.Value.DontShowAgain = default;
            userSettings.Value.NextReviewFromFirstStart = default;
            userSettings.Value.TrialDeclined = default;
            await using IEditScope<ApplicationSettings> settings = (await dataStore.OpenApplicationSettingsAsync()).BeginEdit();
            settings.Value.LastUpdateCheckUtc = default;
            settings.Value.LastReleaseNotesSeenVersion = new(0, 0, 0, 0);
            // A key built by the mismatch check always contains "|", so it can never equal this
            // empty string, and the next mismatch shows the warning again.
            settings.Value.LastCliVersionMismatchSeenKey = string.Empty;
        }
    }

    private async Task ConfirmAndClearRecentAsync()
    {
        // The && short-circuits, so the confirmation dialog is never raised when Licensed()
        // returns false.
        if (await Licensed() && await ClearRecentInteraction.Handle(default))
        {
            await CurrentUser.OpenFilesCache.ClearRecentFilesAsync();
        }
    }

    private async Task<bool> CheckCliVersionMismatchAsync()
    {
        Gardavex.Sdk.Cli.Models.CliToolInformation toolInfo = await apiFactory.Create().CliToolInformationAsync();
        Version? cliVersion = TryGetCliVersion(toolInfo.CliToolSplash);
        // If the version can't be read or matches the app's own version, no dialog is raised and
        // the method returns false.
        if (cliVersion is null || cliVersion == ezVersion.Version)
        {
            return false;
        }

        await using IEditScope<ApplicationSettings> appSettings = (await dataStore.OpenApplicationSettingsAsync()).BeginEdit();
        await using IEditScope<UserSettings> userSettings = (await users.Current.Data.SettingsAsync()).BeginEdit();
        string announceKey = $"{ezVersion.Version}|{cliVersion}";
        if (appSettings.Value.LastCliVersionMismatchSeenKey != announceKey)
        {
            userSettings.Value.SetShowAgain(DontShowAgain.CliVersionMismatchWarning);
            appSettings.Value.LastCliVersionMismatchSeenKey = announceKey;
        }

        return await CliVersionMismatchInteraction.Handle((
            cliVersion.ToString(),
            toolInfo.CliToolFullName,
            ezVersion.Version.ToString()));
    }

    private async Task CombineSecretShares()
    {
        // Unlike creating shares, combining them runs without a license check.
        await CombineSecretSharesInteraction.Handle(default);
    }

    private async Task CreateSecretShares()
    {
        if (await Licensed())
        {
            await CreateSecretSharesInteraction.Handle(default);
        }
    }

    [ReactiveUI.SourceGenerators.ReactiveCommand]
    private async Task CreateUser()
    {
        if (await Licensed())
        {
            await CreateUserInteraction.Handle(default);
        }
    }
}
