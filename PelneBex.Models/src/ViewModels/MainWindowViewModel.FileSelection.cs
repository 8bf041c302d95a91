/*
 * Runs the main window's dialog-driven file, licence and update steps, then passes the work on to
 * busy-wrapped operations. The selection helpers return empty arrays or an empty string when a
 * dialog is dismissed, and each caller stops quietly on an empty result. Dialogs are awaited one
 * after another, so a later dialog appears only after the earlier one returned something.
 */
using System.IO.Compression;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Gardavex.Sdk;
using Gardavex.Sdk.Models;
using Gardavex.Texts;
using MsPath = System.IO.Path;
namespace PelneBex.Models.ViewModels;
public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
	public async Task EncryptCopyForAsync(XfCredentials credentials)
	{
		var (files, toFolder) = await SelectFilesAndToFolderAsync().ConfigureAwait(true);
		if (files.Length == 0)
		{
			return;
		}
		// A null result means the recipients dialog was cancelled and nothing is encrypted;
		// otherwise the caller's own credentials are appended to the chosen list.
		var toCredentials = await EncryptCopyForInteraction.Handle(RxVoid.Default);
		if (toCredentials == null)
		{
			return;
		}
		toCredentials.Add(credentials);
		await BeCancelableBusyAsync(files.Length == 1, () => DoEncryptAsync(toCredentials, files, false, toFolder)).ConfigureAwait(true);
	}
	private async Task<(string[] files, string toFolder)> SelectFilesAndToFolderAsync(string startFolder = "")
	{
		var files = await SelectFilesInteraction.Handle(StorageSelectionOptions.AllFiles with
		{
			Title = Texts.DialogTitleSelectFilesToEncrypt,
			StartFolder = startFolder,
		});
		if (files.Length == 0)
		{
			return ([], string.Empty);
		}
		var folder = await SelectDestinationFolderInteraction.Handle(StorageSelectionOptions.Folder with
		{
			Title = Texts.DialogTitleSelectDestinationFolder,
			AllowMultiple = false,
		});
		// Cancelling the folder dialog also discards the file selection, so callers get one
		// uniform empty result.
		return folder.Length == 0
			? ([], string.Empty)
			: (files, folder.First());
	}
	private async Task<string[]> SelectFolderFilesAsync(Func<string[], string[]> filter)
	{
		var folders = await SelectFolderInteraction.Handle(StorageSelectionOptions.Folder with { Title = Texts.DialogTitleSelectFolder });
		if (folders.Length == 0)
		{
			return [];
		}
		var files = filter(folders.First().RecurseFolder());
		// ManyFilesOk gets the count after filtering, and a refusal turns the whole selection into
		// an empty array.
		return !await ManyFilesOk(files.Length) ? ([]) : files;
	}
	private async Task<string> SelectOpenFileForSaveAsync(OpenFile openFile)
	{
		string result;
		StorageSelectionOptions options = StorageSelectionOptions.SaveAs(openFile.EncryptedFullName.PathEllipsis(50), MsPath.GetFileName(openFile.EncryptedFullName), showOverwritePrompt: true);
		// The save dialog repeats until the user cancels with an empty result or picks a path that
		// CanOverwrite accepts.
		do
		{
			result = await SaveAsInteraction.Handle(options);
		}
		while (result.Length != 0 && !new FileInfo(result).CanOverwrite(platform, true));
		return result;
	}
	private async Task SuggestPasswordInteractively()
	{
		if (await Licensed().ConfigureAwait(true))
		{
			await SuggestPasswordInteraction.Handle(RxVoid.Default);
		}
	}
	private async Task<FailedOpenFile[]> CloseAllRepositoryFiles(bool interactive)
	{
		// With no password set, nothing is re-encrypted and no failures are reported.
		if (CurrentUser.Credentials.Password.Length == 0)
		{
			return [];
		}
		var openFiles = ExistingOpenFiles();
		if (openFiles.Length == 0)
		{
			return [];
		}
		var errorMessage = string.Empty;
		try
		{
			openFiles = await ProbeReEncryptDestinationsAsync(openFiles, interactive).ConfigureAwait(true);
			await BeBusyAsync(async () =>
			{
				await ReEncryptOpenFilesAsync(openFiles).ConfigureAwait(true);
				return true;
			}).ConfigureAwait(true);
		}
		catch (XfException x) when (x.ExitCode == XfStatus.OperationCanceled)
		{
			// leave it as-is
		}
		catch (Exception x) when (!x.IsFatalException())
		{
			// The outcome of logging is ignored, and the exception message is attached to every
			// file that is still open.
			_ = appContext.TryLogException(x, "re-encrypt when closing all files", out _);
			errorMessage = x.Message;
		}
		// Open files are queried again after the attempt, so only files still present count as
		// failed; after a cancellation they carry an empty message.
		return [.. ExistingOpenFiles().Select(x => new FailedOpenFile(x, errorMessage))];
	}
	private async Task<bool> ApplyLicenseAsync(string licenseString)
	{
		var subscription = license.Subscription(await license.GetBestValidLicenseTokenAsync([licenseString]));
		if (subscription == LicenseSubscription.Empty)
		{
			ErrorMessage = Texts.MessageTextBadLicenseString;
			return false;
		}
		var status = license.Status(subscription);
		if (status != LicenseStatus.Valid)
		{
			ErrorMessage = licenseBlurb.ToString(status, subscription);
			// Returns true because the string was recognised, but the licence is not applied and
			// the status text is shown as an error.
			return true;
		}
		await CurrentUser.Data.RefreshLicenseAsync(licenseString);
		if (CurrentUser.Credentials.KeyPair.Email != subscription.Licensee)
		{
			await CurrentUser.ChangeEmail(subscription.Licensee);
		}
		IsLicensed = license.Status() == LicenseStatus.Valid;
		InfoMessage = licenseBlurb.ToString();
		return true;
	}
	private async Task<bool> CheckForUpdateIfDueAsync()
	{
		var settings = await dataStore.OpenApplicationSettingsAsync();
		await using var editScope = settings.BeginEdit();
		var lastCheck = editScope.Value.LastUpdateCheckUtc;
		var now = timeProvider.GetUtcNow().UtcDateTime;
		// Example: a release build whose last check was 10 days ago gives 10 < 30 days, so the
		// method returns false and no dialog is shown.
		var threshold = buildUtc.IsDebugBuild
			? TimeSpan.FromHours(1)
			: buildUtc.IsBetaBuild
				? TimeSpan.FromDays(7)
				: TimeSpan.FromDays(30);
		if (lastCheck.HasValue && now - lastCheck.Value < threshold)
		{
			return false;
		}
		await UpdateCheckInteraction.Handle(RxVoid.Default);
		// The timestamp is written only after the dialog has run; if no earlier check was stored,
		// the check always runs.
		editScope.Value.LastUpdateCheckUtc = now;
		return true;
	}
}
