using System;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using Gardavex.Common;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.ViewModels;

/// <summary>
/// The main window view model for the application.
/// Handles encryption operations and decryption coordination.
/// </summary>
public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    /// <summary>
    /// Selects files and decrypts them, after checking that the number of files is acceptable.
    /// </summary>
    public async Task SelectFilesForDecryptionTask()
    {
        var files = await this.SelectFilesInteraction.Handle(StorageSelectionOptions.Decrypt);
        if (await this.ManyFilesOk(files.Length))
        {
            await this.BeCancelableBusyAsync(files.Length == 1, async () => await this.DecryptInPlaceAsync(files));
        }
    }

    /// <summary>
    /// Selects files and encrypts them.
    /// Handles encryption with busy indication.
    /// </summary>
    /// <param name="credentials"> The credentials to use for encryption. </param>
    /// <param name="wipe"> Whether to wipe the original files. </param>
    /// <param name="startFolder"> The folder to start the file dialog in. </param>
    public async Task SelectFilesForEncryptionTask(
        XfCredentials credentials,
        bool wipe,
        string? startFolder)
    {
        (var files, var toFolder) = await this.SelectFilesAndToFolderAsync(startFolder);
        // An empty selection ends here with no busy indicator.
        if (files.Length == 0)
        {
            return;
        }

        await this.BeCancelableBusyAsync(
            files.Length == 1,
            async () => await this.DoEncryptAsync(credentials, files, wipe, toFolder));
    }

    /// <summary>
    /// Shows the release notes, unless they were already seen for the current version.
    /// </summary>
    /// <returns> True if the release notes were shown. </returns>
    public async Task<bool> ShowUnseenReleaseNotesTask()
    {
        // The edit stays open for the whole method, so the seen version set below is saved only
        // when the method exits.
        await using var applicationSettings = (await this.dataStore.OpenApplicationSettingsAsync()).BeginEdit();
        if (applicationSettings.Value.LastReleaseNotesSeenVersion == this.ezVersion.Version)
        {
            return false;
        }

        // This block ends before the dialog so that the cleared inhibition is saved before the
        // dialog reads the settings.
        await using (var userSettingsData = (await this.users.Current.Data.SettingsAsync()).BeginEdit())
        {
            // Clear any earlier inhibition, so the release notes are shown now.
            userSettingsData.Value.SetShowAgain(DontShowAgain.ReleaseNotesInformation);
        }

        var dontShowAgain = await this.ReleaseNotesInteraction.Handle(RxVoid.Default);

        // Read again after the dialog, because the dialog may have changed the user's preference.
        var userSettings = await this.users.Current.Data.SettingsAsync();
        // If neither condition holds, the version is not recorded, so the notes are shown again on
        // the next call.
        if (dontShowAgain || !userSettings.Value.ShouldShow(DontShowAgain.ReleaseNotesInformation))
        {
            // Only record as seen if the user does not want to see it again.
            applicationSettings.Value.LastReleaseNotesSeenVersion = this.ezVersion.Version;
        }

        return true;
    }

    /// <summary>
    /// Shows a warning dialog to the user if the master key system is on a writable removable device.
    /// </summary>
    /// <returns> The user's answer to the warning, or false if no warning was needed. </returns>
    public async Task<bool> AcceptRemovableMasterKeySystemTask()
    {
        // A warning is needed only when the device is removable and also writable.
        if (!this.appLocation.IsRealDeviceRemovable)
        {
            return false;
        }

        if (!this.appLocation.IsRealRootWritable)
        {
            return false;
        }

        return await this.RemovableDriveWarningInteraction.Handle(RxVoid.Default);
    }

    /// <summary>
    /// Checks if the user should request a review based on the time since the first start.
    /// </summary>
    /// <returns> True if review notification was handled. </returns>
    public async Task<bool> CheckReviewRequestTask()
    {
        // The last interval is repeated.
        int firstNextReviewDays = this.IsDebug ? 0 : 30, secondNextReviewDays = firstNextReviewDays + (this.IsDebug ? 1 : 90), thirdNextReviewDays = secondNextReviewDays + (this.IsDebug ? 2 : 180), additionalNextReviewDays = this.IsDebug ? 1 : 180;
        // Uses the injected clock so that the schedule follows it. All stored times are UTC.
        DateTimeOffset nowOffset = this.timeProvider.GetUtcNow();
        DateTime now = nowOffset.UtcDateTime;

        // The block ends before the prompt so the first start and the cleared inhibition are saved
        // first.
        await using (var editUserSettings = (await this.users.Current.Data.SettingsAsync()).BeginEdit())
        {
            var userSettings = editUserSettings.Value;

            // Record first run once, always in UTC
            userSettings.FirstStartUtc ??= now;

            // Decide when we should next show the review prompt.
            var thisReviewAfter = userSettings.FirstStartUtc.Value.AddDays(userSettings.NextReviewFromFirstStart ?? firstNextReviewDays);
            if (now < thisReviewAfter)
            {
                // Not yet time for review request.
                return false;
            }

            // Clear any earlier inhibition, so the review request is shown now.
            userSettings.SetShowAgain(DontShowAgain.ReviewRequest);
        }

        // Prompt/remind user, and then user might figure it is time to make a review.
        await this.RequestReviewInteraction.Handle(RxVoid.Default);

        // Show another review request in future.
        await using (var saveUserSettings = (await this.users.Current.Data.SettingsAsync()).BeginEdit())
        {
            // Whole calendar days in UTC, so the time of day of the first start does not shift the
            // count.
            var nowDaysFromFirstStart = (now.Date - saveUserSettings.Value.FirstStartUtc!.Value.Date).Days;

            var nextDaysFromFirstStart = saveUserSettings.Value.NextReviewFromFirstStart ?? firstNextReviewDays;
            saveUserSettings.Value.NextReviewFromFirstStart = Next(nextDaysFromFirstStart);

            // Local calculator function.
            int Next(int _)
            {
                // Also last one is a nag!
                int daysAfterFirstStart =
                    (nowDaysFromFirstStart < firstNextReviewDays) ? firstNextReviewDays :
                    (nowDaysFromFirstStart < secondNextReviewDays) ? secondNextReviewDays :
                    (nowDaysFromFirstStart < thirdNextReviewDays) ? thirdNextReviewDays :
                    (nowDaysFromFirstStart + additionalNextReviewDays);
                return daysAfterFirstStart;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks the license, selects files to be re-encrypted, then re-encrypts them.
    /// </summary>
    private async Task ReEncryptFilesTask()
    {
        // Without a license nothing is selected or changed.
        if (!await this.Licensed())
        {
            return;
        }

        var files = await this.SelectFilesInteraction.Handle(StorageSelectionOptions.ReEncrypt);
        // An empty selection ends here with no busy indicator.
        if (files.Length == 0)
        {
            return;
        }

        await this.BeCancelableBusyAsync(
            files.Length == 1,
            async () => await this.ReEncryptAsync(files));
    }
}
