/*
 * Holds the main window's prompt-driven actions: importing private keys, encrypting chosen files,
 * closing open files, and the license checks. Each check first compares the license status with
 * the one it handles and returns false at once on a mismatch. A true result means the check
 * applied and the user was prompted, or, for the expires-soon check, what the prompt returned. The
 * expired and free-trial checks write to the user's settings while editing them, so a declined
 * prompt is not shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Extensions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

/// <summary>
/// View model for main
/// </summary>
/// <seealso cref="ReactiveUI.ReactiveObject" />
public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    async Task<bool> ImportPrivateKeysAsync()
    {
        // The follow-up interaction runs only when the import reports success; a failed or
        // cancelled import returns false without it.
        if (!await CurrentUser.Data.PrivateKeys.ImportAsync().ConfigureAwait(true))
        {
            return false;
        }

        await ImportPrivateKeysInteraction.Handle(RxVoid.Default);

        return true;
    }

    async Task EncryptFilesAsync()
    {
        var notEncryptedFiles = (await SelectFilesInteraction.Handle(StorageSelectionOptions.AllFiles with { Title = Texts.DialogTitleSelectFilesToEncrypt })).NotEncrypted().ToArray();
        // Zero-length files are gathered so the user can confirm them together; declining the
        // warning stops the whole batch, not only those files.
        var zeroLength = notEncryptedFiles.Where(f => new FileInfo(f).Length == 0).ToArray();
        if (zeroLength.Length > 0 && !await ZeroLengthWarningInteraction.Handle(zeroLength))
        {
            return;
        }

        if (await ManyFilesOk(notEncryptedFiles.Length).ConfigureAwait(true))
        {
            await BeCancelableBusyAsync(notEncryptedFiles.Length == 1, () => DoEncryptNotEncryptedFiles(notEncryptedFiles)).ConfigureAwait(true);
        }
    }

    async Task CloseAllFilesAndReportAsync()
    {
        // Any files that could not be closed are reported through one interaction, and nothing is
        // shown when all closed.
        var failedFiles = await CloseAllRepositoryFiles(true).ConfigureAwait(true);
        if (failedFiles.Length == 0)
        {
            return;
        }

        await FilesRemainOpenInteraction.Handle(failedFiles);
    }

    private async Task<bool> CheckForExpiredLicense()
    {
        if (license.Status() is not LicenseStatus.Expired)
        {
            return false;
        }

        var subscription = license.Subscription();
        var expirationDate = subscription.ExpirationUtc;
        await using (var settings = (await CurrentUser.Data.SettingsAsync().ConfigureAwait(true)).BeginEdit())
        {
            // The reminder is tied to one expiration date, so a renewed license with a new expiry
            // prompts again.
            if (settings.Value.ExpiredInformedUtc is not null and var expired && expired == expirationDate)
            {
                return false;
            }

            var informText = subscription.LicenseType switch
            {
                LicenseType.Demo or LicenseType.Personal => Texts.ExpiredCheckWarning,
                _ => Texts.ExpiredCheckPurchaseWarning
            };

            var proceed = await ExpiredCheckInteraction.Handle(informText);
            // A null answer matches neither branch, so nothing is recorded and the prompt returns
            // at the next check.
            if (proceed is false)
            {
                // Only an explicit decline is remembered, which suppresses this prompt until the
                // expiration date changes.
                settings.Value.ExpiredInformedUtc = expirationDate;
            }

            if (proceed is true)
            {
                switch (subscription.LicenseType)
                {
                    case LicenseType.Demo or LicenseType.Personal:
                        LicenseCommand.Execute().Subscribe();
                        break;
                    default:
                        BuyNowCommand.Execute().Subscribe();
                        break;
                }
            }
        }

        return true;
    }

    private async Task<bool> CheckForExpiresSoonLicense()
    {
        if (license.Status() is not LicenseStatus.ExpiresSoon)
        {
            return false;
        }

        var subscription = license.Subscription();
        var expirationDate = subscription.ExpirationUtc;

        // The window depends on the license type; an unlisted type maps to zero and skips the
        // prompt.
        TimeSpan expiresWithinDays = subscription.LicenseType switch
        {
            LicenseType.Trial => TimeSpan.FromDays(1),
            LicenseType.Demo => TimeSpan.FromDays(3),
            LicenseType.Personal => TimeSpan.FromDays(7),
            LicenseType.Subscription =>
                // Unreachable since LicenseStatus.ExpiresSoon shouldn't occur for subscription licenses.
            TimeSpan.FromDays(7),
            _ => TimeSpan.Zero
        };

        if(expiresWithinDays == TimeSpan.Zero)
        {
            return false;
        }
        var utcNow = timeProvider.GetUtcNow().UtcDateTime;
        var diff = expirationDate - utcNow;
        // For example, a Demo license expiring in 2 days gives a diff of 2 days, within the 3-day
        // window, so the prompt shows; at 5 days, or once already past, it does not.
        if (diff > expiresWithinDays || diff <= TimeSpan.Zero)
        {
            return false;
        }

        return await ExpiresSoonInfoInteraction.Handle(expirationDate);

    }

    private async Task<bool> DownloadTrial()
    {
        if (license.Status() is not LicenseStatus.ProceedWithFreeLicense)
        {
            return false;
        }

        await using (var settings = (await CurrentUser.Data.SettingsAsync().ConfigureAwait(true)).BeginEdit())
        {
            // A stored decline silences this offer for good, because the code here never clears
            // the flag.
            if (settings.Value.TrialDeclined is true)
            {
                return false;
            }

            var proceed = await DownloadFreeTrialInteraction.Handle(RxVoid.Default);
            if (proceed is false)
            {
                settings.Value.TrialDeclined = true;
            }

            if (proceed is true)
            {
                DownloadTrialCommand.Execute().Subscribe();
            }
        }

        return true;
    }

    private async Task<bool> IsLicensedFeature()
    {
        // A null IsLicensed counts as unlicensed, so the notice is shown and false is returned.
        if (IsLicensed is not true)
        {
            await FeatureNotFreeInteraction.Handle(RxVoid.Default);
        }
        return IsLicensed ?? false;
    }
}
