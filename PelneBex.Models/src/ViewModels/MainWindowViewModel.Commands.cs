/*
 * Exposes the main window's user actions as ReactiveUI commands, generated from the
 * [ReactiveCommand] methods, and declares the Interaction properties the view handles to show
 * dialogs and return choices. Most file commands first await Licensed() and stop when it is false.
 * They then gather paths through a selection interaction and run the work inside
 * BeCancelableBusyAsync, whose first argument is true when exactly one file is involved.
 * ChecksWithDialogs runs a fixed group of startup checks in order. Only if none of them reports
 * true does it run the remaining checks in random order, stopping at the first that does.
 */
using System.Buffers;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Licensing;
using Gardavex.Sdk.Models;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using System.Text.RegularExpressions;
using Microsoft.IdentityModel.Tokens;
using Yubico.YubiKey.Piv;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
	/// <summary>
	/// The command's result is the interaction's observable, so ReactiveUI treats the command as
	/// executing until that observable completes.
	/// </summary>
	[ReactiveCommand]
	private IObservable<RxVoid> EncryptDecryptText()
		=> EncryptDecryptTextInteraction.WhenHandled(RxVoid.Default);

	[ReactiveCommand]
	private IObservable<RxVoid> ClearPasswords()
		=> ClearPasswordsInteraction.WhenHandled(RxVoid.Default);

	[ReactiveCommand]
	private async Task ClearRecent()
	{
		await ConfirmAndClearRecentAsync();
	}

	[ReactiveCommand]
	private async Task SuggestPassword()
	{
		await SuggestPasswordInteractively();
	}

	[ReactiveCommand]
	private async Task CreateShares()
	{
		await CreateSecretShares();
	}

	[ReactiveCommand]
	private async Task CombineShares()
	{
		await CombineSecretSharesInteraction.Handle(RxVoid.Default);
	}

	[ReactiveCommand]
	private async Task LoadShares()
	{
		await LoadSharesAsync();
	}

	[ReactiveCommand]
	private IObservable<RxVoid> ChangePassword() => ChangePasswordInteraction.WhenHandled(RxVoid.Default);

	[ReactiveCommand]
	private IObservable<RxVoid> ChangeEmail() => ChangeEmailInteraction.WhenHandled(RxVoid.Default);

	[ReactiveCommand]
	private async Task EnterLicense()
	{
		await PasteLicenseAsync();
	}

	[ReactiveCommand]
	private async Task YubiKey()
	{
		await LicensedOrTolerateExpiredTrialAsync();
	}

	[ReactiveCommand]
	private async Task OpenEncryptedFile()
	{
		if (!await Licensed())
		{
			return;
		}

		// An empty array from the view ends the command without work. When several paths come
		// back, only the first is opened.
		var files = await SelectFilesInteraction.Handle(StorageSelectionOptions.OpenEncrypted);
		if (files.Length > 0)
		{
			// Always passes true here because one file is opened. The multi-file commands pass
			// files.Length == 1 instead.
			await BeCancelableBusyAsync(true, () => DoOpenAsync(files[0]));
		}
	}

	[ReactiveCommand]
	private async Task Open(string s)
	{
		if (!await Licensed())
		{
			return;
		}

		// The path comes from the command parameter, so no selection dialog is shown before
		// opening.
		await BeCancelableBusyAsync(true, () => DoOpenAsync(s));
	}

	[ReactiveCommand]
	private async Task EncryptCopyFor()
	{
		// Unlike the other file commands, this one does not check Licensed() before fetching
		// credentials.
		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		await SelectFilesAndEncryptToFolderForAsync(credentials);
	}

	[ReactiveCommand]
	private async Task EncryptCopy()
	{
		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		// The helper receives an empty string and false in place of the values the folder-encrypt
		// path supplies.
		await SelectFilesAndEncryptToFolderAsync(credentials, string.Empty, false);
	}

	[ReactiveCommand]
	private async Task EncryptFolder()
	{
		if (!await Licensed())
		{
			return;
		}

		// The filter keeps only files that are not yet encrypted. ToArray materializes the result
		// so Length can be tested.
		var files = await SelectFilesFromFolderRecursively(static f => f.NotEncrypted().ToArray());

		if (files.Length == 0)
		{
			return;
		}

		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		// Credentials are fetched only after a non-empty selection is confirmed. True is passed
		// only when exactly one file was found.
		await BeCancelableBusyAsync(files.Length == 1, () => DoEncryptAsync(credentials, files, true, string.Empty));
	}

	[ReactiveCommand]
	private async Task ReEncryptFiles()
	{
		if (!await Licensed())
		{
			return;
		}

		var files = await SelectFilesInteraction.Handle(StorageSelectionOptions.ReEncrypt);

		if (files.Length == 0)
		{
			return;
		}

		await BeCancelableBusyAsync(files.Length == 1, () => DoReEncryptAsync(files));
	}

	[ReactiveCommand]
	private async Task ReEncryptFolder()
	{
		if (!await Licensed())
		{
			return;
		}

		// Only already-encrypted files are kept, since re-encryption needs files in encrypted
		// form.
		var files = await SelectFilesFromFolderRecursively(static f => f.Encrypted());

		if (files.Length == 0)
		{
			return;
		}

		await BeCancelableBusyAsync(files.Length == 1, () => DoReEncryptAsync(files));
	}

	[ReactiveCommand]
	private async Task DecryptFolder()
	{
		if (!await Licensed())
		{
			return;
		}

		var files = await SelectFilesFromFolderRecursively(static f => f.Encrypted());
		// There is no empty-selection return here, so an empty array reaches DoDecryptAsync with
		// the single-file flag false.
		await BeCancelableBusyAsync(files.Length == 1, () => DoDecryptAsync(files));
	}

	[ReactiveCommand]
	private async Task RandomRename()
	{
		if (!await Licensed())
		{
			return;
		}

		var files = await SelectFilesInteraction.Handle(StorageSelectionOptions.RandomRename);
		if (files.Length > 0)
		{
			await BeCancelableBusyAsync(files.Length == 1, () => DoRenameAsync(files));
		}
	}

	[ReactiveCommand]
	private async Task WipeFiles()
	{
		if (!await Licensed())
		{
			return;
		}

		await WipeFilesAsync();
	}

	[ReactiveCommand]
	private async Task FileEncrypt()
	{
		if (!await Licensed())
		{
			return;
		}

		await EncryptFilesAsync();
	}

	/// <summary>
	/// Matches the whole string: the escaped site URL, then "/license?s=", then exactly 24 ASCII
	/// letters or digits. A trailing slash or a 23-character code fails the match.
	/// </summary>
	private static bool IsLicenseActivationUrl(string c)
		=> Regex.IsMatch(c, "^" + Regex.Escape(Texts.SiteUrl) + @"/license\?s=[0-9A-Za-z]{24}$");

	[ReactiveCommand]
	private Task<string[]> GetLeftOvers()
		=> VerifyDocumentsFolderEmptyAsync();

	[ReactiveCommand]
	private static void VisitFeaturesPage()
	{
		// UseShellExecute lets the OS open the URL with its default handler. Process.Start can
		// return null in that mode, hence the null-conditional Dispose.
		var psi = new ProcessStartInfo(Texts.EzFeaturesUrl) { UseShellExecute = true };
		Process.Start(psi)?.Dispose();
	}

	[ReactiveCommand]
	private async Task EncryptDecryptFiles(string[] files)
	{
		await EncryptDecryptOpenLicenseAsync(files);
	}

	[ReactiveCommand]
	private async Task SelectFilesAndDecrypt()
	{
		await SelectFilesForDecryptionTask();
	}

	[ReactiveCommand]
	private async Task<bool> UpdateCheck()
	{
		return await CheckForUpdateIfDueAsync();
	}

	[ReactiveCommand]
	private async Task<bool> ReleaseNotesCheck()
	{
		return await ShowUnseenReleaseNotesTask();
	}

	[ReactiveCommand]
	private async Task<bool> CliVersionMismatchCheck()
	{
		return await CheckCliVersionMismatchAsync();
	}

	/// <summary>
	/// Matches four dot-separated digit groups bounded by word boundaries, so "1.2.3" alone does
	/// not match.
	/// </summary>
	[GeneratedRegex(@"\b\d+\.\d+\.\d+\.\d+\b")]
	private static partial Regex CliVersionRegex();

	private static Version? TryGetCliVersion(string output)
	{
		var match = CliVersionRegex().Match(output);

		if (!match.Success)
		{
			return null;
		}

		if (!Version.TryParse(match.Value, out var version))
		{
			return null;
		}

		return version;
	}

	[ReactiveCommand]
	private async Task<bool> RequestReview()
	{
		return await CheckReviewRequestTask();
	}

	[ReactiveCommand]
	private async Task<bool> RemovableDriveWarning()
	{
		return await AcceptRemovableMasterKeySystemTask();
	}

	[ReactiveCommand]
	private async Task ChecksWithDialogs()
	{
		// The result is discarded, so this warning never suppresses the checks that follow.
		await RemovableDriveWarningCommand.Execute().ToTask();
		// Each later check is called before the || operator. Every one of them therefore runs,
		// while displayed still keeps any earlier true.
		var displayed = await ImportPrivateKeysCommand.Execute().ToTask();

		displayed = await FreeTrialCheckCommand.Execute().ToTask() || displayed;
		displayed = await CliVersionMismatchCheckCommand.Execute().ToTask() || displayed;

		if (displayed)
		{
			return;
		}

		// These five checks run only when none of the fixed checks reported true.
		ReactiveCommand<RxVoid, bool>[] checks = [ExpiresSoonCheckCommand, ExpiredCheckCommand, UpdateCheckCommand, ReleaseNotesCheckCommand, RequestReviewCommand];
		var random = Random.Shared;

		// Fisher–Yates shuffle: for i from 4 down to 1, j is drawn from 0..i and the two entries
		// swap. Every ordering of the five checks is equally likely.
		for (var i = checks.Length - 1; i > 0; i--)
		{
			var j = random.Next(i + 1);
			(checks[j], checks[i]) = (checks[i], checks[j]);
		}

		foreach (var check in checks)
		{
			// Stops at the first check returning true, so at most one of the shuffled checks
			// reports true per run.
			if (await check.Execute().ToTask())
			{
				break;
			}
		}
	}

	[ReactiveCommand]
	private async Task<bool> FreeTrialCheck()
	{
		return await DownloadTrial();
	}

	[ReactiveCommand]
	private async Task<bool> ExpiresSoonCheck()
	{
		return await CheckForExpiresSoonLicense();
	}

	[ReactiveCommand]
	private async Task<bool> ExpiredCheck()
	{
		return await CheckForExpiredLicense();
	}

	[ReactiveCommand]
	private async Task<bool> ImportPrivateKeys()
	{
		return await ImportPrivateKeysAsync();
	}

	/// <summary>
	/// Each Interaction sends its first type argument to the view's handler and awaits the second
	/// as the answer. For example, ConfirmManyFilesInteraction sends a file count and gets back a
	/// bool.
	/// </summary>
	public Interaction<RxVoid, RxVoid> AboutWindowInteraction { get; }

	public Interaction<string, bool> AddPasswordInteraction { get; }

	public Interaction<RxVoid, RxVoid> ChangePasswordInteraction { get; }

	public Interaction<RxVoid, RxVoid> ChangeEmailInteraction { get; }

	public Interaction<RxVoid, string> EnterLicenseInteraction { get; }

	public Interaction<RxVoid, RxVoid> ClearPasswordsInteraction { get; }

	public Interaction<RxVoid, bool> ClearRecentInteraction { get; }

	public Interaction<RxVoid, bool> ConfirmWipeInteraction { get; }

	public Interaction<int, bool> ConfirmManyFilesInteraction { get; }

	public Interaction<RxVoid, bool> ConfirmPasteDirectoryInteraction { get; }

	public Interaction<RxVoid, RxVoid> CreateUserInteraction { get; }

	public Interaction<RxVoid, bool?> DownloadFreeTrialInteraction { get; }

	public Interaction<RxVoid, RxVoid> ImportPrivateKeysInteraction { get; }

	public Interaction<RxVoid, RxVoid> EncryptDecryptTextInteraction { get; }

	public Interaction<RxVoid, XfCredentials> EncryptCopyForInteraction { get; }

	public Interaction<DateTime, bool> ExpiresSoonInfoInteraction { get; }

	public Interaction<string, bool?> ExpiredCheckInteraction { get; }

	public Interaction<RxVoid, RxVoid> FeatureNotFreeInteraction { get; }

	public Interaction<RxVoid, RxVoid> LicenseInteraction { get; }

	public Interaction<RxVoid, bool> LaunchLicensePageInteraction { get; }

	public Interaction<RxVoid, bool> IsControlKeyDownInteraction { get; }

	public Interaction<RxVoid, RxVoid> SuggestPasswordInteraction { get; }

	public Interaction<RxVoid, Slip39> CreateSecretSharesInteraction { get; }

	public Interaction<Slip39, RxVoid> ShowSecretSharesInteraction { get; }

	public Interaction<RxVoid, RxVoid> CombineSecretSharesInteraction { get; }

	public Interaction<StorageSelectionOptions, string[]> SelectFilesInteraction { get; }

	public Interaction<StorageSelectionOptions, string[]> SelectDestinationFolderInteraction { get; }

	public Interaction<StorageSelectionOptions, string[]> SelectFolderInteraction { get; }

	public Interaction<string, RxVoid> RenamedFilesInteraction { get; }

	public Interaction<string[], bool> ReEncryptionDestinationWarningInteraction { get; }

	public Interaction<StorageSelectionOptions, string> SaveAsInteraction { get; }

	public Interaction<RxVoid, RxVoid> UpdateCheckInteraction { get; }

	public Interaction<(string, string, string), bool> CliVersionMismatchInteraction { get; }

	public Interaction<RxVoid, bool> ReleaseNotesInteraction { get; }

	public Interaction<RxVoid, bool> RequestReviewInteraction { get; }

	public Interaction<RxVoid, bool> RemovableDriveWarningInteraction { get; }

	public Interaction<RxVoid, RxVoid> YubiKeyInteraction { get; }

	public Interaction<RxVoid, bool> MixedTypeFilesWarningInteraction { get; }

	public Interaction<string[], bool> ZeroLengthWarningInteraction { get; }

	private async Task<bool> WithFileAccessErrorCheck(Func<Task> action)
	{
		return await TryReportingErrorsAsync(action);
	}

	private async Task ReEncryptClosedFileAsync(string decryptedFullName)
	{
		await ReEncryptClosed(decryptedFullName);
	}

	/// <summary>
	/// Fatal exceptions go to ReactiveUI's default exception handler. Any other exception only sets
	/// ErrorMessage, replacing whatever message was shown before.
	/// </summary>
	private void ReportError(Exception ex)
	{
		if (ex.IsFatalException())
		{
			RxState.DefaultExceptionHandler.OnNext(ex);
		}
		else
		{
			ErrorMessage = ex.Message;
		}
	}

	private async Task DoReEncryptAsync(string[] fullFileNames)
	{
		// Decryption credentials are awaited first, then encryption credentials, and both are
		// resolved before the transform starts. The view model itself is passed in as the last
		// argument.
		await Transform().ReEncryptFilesAsync(await CurrentUser.DecryptionXfCredentialsAsync(), await CurrentUser.EncryptionXfCredentialsAsync(), fullFileNames, this);
	}

	private async Task<string[]> DoRandomRename(string[] fullFileNames)
	{
		// Returns the array produced by the transform's random-rename operation. The view model is
		// passed in as the last argument, as in the re-encrypt path.
		return await Transform().RandomRenameFilesAsync(fullFileNames, this);
	}
}
