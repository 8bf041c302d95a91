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
using WipeAndDelete;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
	[ReactiveCommand]
	private IObservable<RxVoid> EncryptDecryptText()
		=> EncryptDecryptTextInteraction.Handle(RxVoid.Default);

	[ReactiveCommand]
	private IObservable<RxVoid> ClearPasswords()
		=> ClearPasswordsInteraction.Handle(RxVoid.Default);

	[ReactiveCommand]
	private async Task ClearRecent()
	{
		if (await ClearRecentInteraction.Handle(RxVoid.Default))
		{
			var settings = Locator.Current.GetRequiredService<ISettingsModel>();
			await BeCancelableBusyAsync(false, async () =>
			{
				settings.RecentFileNames.Clear();
				await settings.SaveAsync();
			});
		}
	}

	[ReactiveCommand]
	private async Task SuggestPassword()
	{
		string password = WordGenerator.Instance.Password;
		await AddPasswordInteraction.Handle(password);
		await SuggestPasswordInteraction.Handle(RxVoid.Default);
	}

	[ReactiveCommand]
	private async Task CreateShares()
	{
		await CreateSecretSharesInteraction.Handle(RxVoid.Default);
	}

	[ReactiveCommand]
	private async Task CombineShares()
	{
		await CombineSecretSharesInteraction.Handle(RxVoid.Default);
	}

	[ReactiveCommand]
	private async Task LoadShares()
	{
		var selected = await SelectFilesInteraction.Handle(new(FileSelectionOptions.IncludeFilesInFolders | FileSelectionOptions.ForReading, true, Int32.MaxValue, new ReadOnlyCollection<string>([".xfshare"])));
		await ShowSecretSharesInteraction.Handle(Slip39.Load(selected));
	}

	[ReactiveCommand]
	private async Task CreateUser()
	{
		await CreateUserInteraction.Handle(RxVoid.Default);
		var settings = Locator.Current.GetRequiredService<ISettingsModel>();
		await settings.SaveAsync();
	}

	[ReactiveCommand]
	private IObservable<RxVoid> ChangePassword() => ChangePasswordInteraction.Handle(RxVoid.Default);

	[ReactiveCommand]
	private IObservable<RxVoid> ChangeEmail() => ChangeEmailInteraction.Handle(RxVoid.Default);

	[ReactiveCommand]
	private async Task EnterLicense()
	{
		var local = await EnterLicenseInteraction.Handle(RxVoid.Default);
		var settings = Locator.Current.GetRequiredService<ISettingsModel>();

		// An empty result from the dialog still saves settings, but licence and registrations stay
		// unchanged.
		if (!local.IsNullOrEmpty())
		{
			var secret = Locator.Current.GetRequiredService<ILicenseSecret>();
			var newLocal = secret.Validate(local);
			settings.License = newLocal;

			foreach (var pair in await Locator.Current.GetRequiredService<IDownloader>().RegisterLicenseIfNeededAsync(newLocal, default))
			{
				// Entries with an empty key are skipped so they never land in the Licenses map.
				if (!String.IsNullOrEmpty(pair.Key))
				{
					settings.Licenses[pair.Key] = pair.Value;
				}
			}
		}

		await settings.SaveAsync();
	}

	[ReactiveCommand]
	private async Task YubiKey()
	{
		await YubiKeyInteraction.Handle(default);
	}

	[ReactiveCommand]
	private async Task OpenEncryptedFile()
	{
		if (!await Licensed())
		{
			return;
		}

		await OpenDialog();
	}

	[ReactiveCommand]
	private async Task Open(string s)
	{
		if (!await Licensed())
		{
			return;
		}

		await BeCancelableBusyAsync(true, () => DoOpenAsync(s));
	}

	[ReactiveCommand]
	private async Task EncryptCopyFor()
	{
		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		await SelectFilesAndEncryptToFolderForAsync(credentials);
	}

	[ReactiveCommand]
	private async Task EncryptCopy()
	{
		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		await SelectFilesAndEncryptToFolderAsync(credentials, string.Empty, false);
	}

	[ReactiveCommand]
	private async Task EncryptFolder()
	{
		if (!await Licensed())
		{
			return;
		}

		// Only files that are not yet encrypted are collected; an empty selection ends the command
		// before credentials are fetched.
		var files = await SelectFilesFromFolderRecursively(static f => f.NotEncrypted().ToArray());

		if (files.Length == 0)
		{
			return;
		}

		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		// The busy state is cancelable only when the selection holds more than one file.
		await BeCancelableBusyAsync(files.Length == 1, () => DoEncryptAsync(credentials, files, true, string.Empty));
	}

	[ReactiveCommand]
	private async Task ReEncryptFiles()
	{
		if (!await Licensed())
		{
			return;
		}

		var files = await SelectFilesInteraction.Handle(new(FileSelectionOptions.IncludeFilesInFolders, true, Int32.MaxValue, default));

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
		await BeCancelableBusyAsync(files.Length == 1, () => DoDecryptAsync(files));
	}

	[ReactiveCommand]
	private async Task RandomRename()
	{
		if (!await Licensed())
		{
			return;
		}

		var files = await SelectFilesInteraction.Handle(new(FileSelectionOptions.IncludeFilesInFolders, true, Int32.MaxValue, default));
		await BeCancelableBusyAsync(files.Length == 1, async () =>
		{
			await DoRandomRename(files);
			return [];
		});
	}

	[ReactiveCommand]
	private async Task WipeFiles()
	{
		if (!await Licensed())
		{
			return;
		}

		var files = await SelectFilesInteraction.Handle(new(FileSelectionOptions.IncludeFilesInFolders, true, Int32.MaxValue, default));
		await BeCancelableBusyAsync(files.Length == 1, async () =>
		{
			await WithFileAccessErrorCheck(() =>
			{
				WipeFilesAndDirectories(files);
				return ZeroTask;
			});

			return [];
		});
	}

	[ReactiveCommand]
	private async Task FileEncrypt()
	{
		if (!await Licensed())
		{
			return;
		}

		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		await SelectFilesAndEncryptAsync(credentials, false, string.Empty);
	}

	[ReactiveCommand]
	private async Task CheckClipboard()
	{
		var text = Clipboard.GetText();

		if (String.IsNullOrEmpty(text))
		{
			return;
		}
		else if (IsLicenseActivationUrl(text))
		{
			await CheckClipboardForLicenseActivationUrlAsync(text);
		}
		else
		{
			await CheckClipboardForGardavexMessagesAsync(text);
		}
	}

	private async Task CheckClipboardForLicenseActivationUrlAsync(string clipboardText)
	{
		// Takes the last 24 characters, which IsLicenseActivationUrl guarantees to be the licence
		// code matched by the pattern.
		var license = clipboardText[^24..];

		var secret = Locator.Current.GetRequiredService<ILicenseSecret>();
		var validated = secret.Validate(license);
		var settings = Locator.Current.GetRequiredService<ISettingsModel>();
		settings.License = validated;

		foreach (var pair in await Locator.Current.GetRequiredService<IDownloader>().RegisterLicenseIfNeededAsync(validated, default))
		{
			if (!String.IsNullOrEmpty(pair.Key))
			{
				settings.Licenses[pair.Key] = pair.Value;
			}
		}

		// Remove key from clipboard
		var clipboard = Clipboard.GetText();

		// The clipboard is cleared only if it still holds the same URL, so anything copied
		// meanwhile is kept.
		if (clipboard == clipboardText)
		{
			Clipboard.SetText(String.Empty);
		}

		await settings.SaveAsync();
		// Short pause before the acceptance dialog; settings are already saved at this point.
		await Task.Delay(500);
		await LicenseAcceptedInteraction.Handle(RxVoid.Default);
	}

	/// <summary>
	/// The whole clipboard text must be the site URL followed by /license?s= and exactly 24
	/// alphanumeric characters; the site URL is escaped so its dots match literally.
	/// </summary>
	private static bool IsLicenseActivationUrl(string c)
		=> Regex.IsMatch(c, "^" + Regex.Escape(Texts.Texts.SiteUrl) + @"/license\?s=[0-9A-Za-z]{24}$");

	[ReactiveCommand]
	private Task<string[]> GetLeftOvers()
		=> VerifyDocumentsFolderEmptyAsync();

	[ReactiveCommand]
	private static void VisitFeaturesPage()
	{
		var psi = new ProcessStartInfo(Texts.Texts.EzFeaturesUrl) { UseShellExecute = true };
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
		var fullFileNames = await SelectFilesInteraction.Handle(new(FileSelectionOptions.IncludeFilesInFolders, allowGenericExtension: false, Int32.MaxValue, @".xf .xfr"));

		foreach (var ciphertextFullFileName in fullFileNames)
		{
			await BeCancelableBusyAsync(true, async () =>
			{
				// Binary files are read whole into memory and decrypted here; other files take the
				// header-checked path below.
				if (BinaryDetector.IsBinaryFile(ciphertextFullFileName, true))
				{
					StartCollectingStats(0, Path.GetFileNameWithoutExtension(ciphertextFullFileName));
					await WithFileAccessErrorCheck(async () =>
					{
						byte[] ciphertext;

						using (var stream = File.OpenRead(ciphertextFullFileName))
						{
							ciphertext = new byte[stream.Length];
							await stream.ReadExactlyAsync(ciphertext, 0, ciphertext.Length);
						}

						var cancellationToken = LinkedToken;
						var source = await DecryptFileAsync(ciphertextFullFileName, ciphertext, cancellationToken);
						Interlocked.Add(ref _progressMaxTotal, source.Length);
						StartReportingProgressForSource(source, "Decrypting");
						var it = Locator.Current.GetRequiredService<ITransform>();

						await WriteDestinationAsync(async (destinationFullFileName, cancellationToken) =>
						{
							ValueTask<byte[]> plaintext;

							// TransformAsync is called without awaiting inside the try, so only
							// exceptions thrown synchronously by the call reach the XfDrm
							// fallback; faults of the returned task surface later at the await.
							try
							{
								plaintext = it.TransformAsync(TransformModes.Decrypt, source, cancellationToken);
							}
							catch (XfDrmDecryptionException)
							{
								var xfDrm = Locator.Current.GetRequiredService<IXfDrm>();
								plaintext = xfDrm.DecryptAsync(source, cancellationToken);
							}

							var parents = Path.GetDirectoryName(destinationFullFileName);

							if (parents != null)
							{
								Directory.CreateDirectory(parents);
							}

							using (var stream = File.Create(destinationFullFileName))
							{
								await stream.WriteAsync((await plaintext).AsMemory(), cancellationToken);
							}

							// Unblocking and attachment trust handling are alternatives: a file
							// that needs unblocking never goes through the attachment manager.
							if (XfTexts.NeedsUnblocking(destinationFullFileName))
							{
								XfTexts.Unblock(destinationFullFileName);
							}
							else if (AttachmentManager.Attaches(destinationFullFileName))
							{
								var manager = Locator.Current.GetRequiredService<IAttachmentManager>();

								// If the manager cannot remove trust from a trusted file, the
								// trust marker is stripped instead.
								if (manager.True(destinationFullFileName))
								{
									if (!manager.Untrust(destinationFullFileName))
									{
										manager.Strip(destinationFullFileName);
									}
								}
							}

							return destinationFullFileName;
						}, ciphertextFullFileName, false, cancellationToken);
					});
				}
				else
				{
					// Header length depends on the platform: n is 2 on Windows and 1 elsewhere, so
					// the buffer grows by three bytes per unit of n.
					var n = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? 2 : 1;
					// With n = 2 the buffer is 20 + 464 + 20 + 4 + 2 + 2 = 512 bytes; with n = 1
					// it is 509 bytes.
					var b = new byte[5 * 4 + (1 + 6 + 22) * 16 + 5 * 4 + n * 2 + 2 + n];
					var v = b.AsMemory();
					using var file = File.OpenHandle(ciphertextFullFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					var r = await RandomAccess.ReadAsync(file, v, 0);

					var c = v.Span;
					var x = 0;

					// Reads a fixed-size header and requires at least the fixed part plus a 4+16
					// byte signature match; FixedTimeEquals compares the first 20 bytes against
					// the expected prefix, and x advances past them for later parsing.
					if (!(r >= 5 * 4 + 6 * 16 + 5 * 4 && RandomNumberGenerator.FixedTimeEquals(c[x..(x += 4 + 16)], [0x0e, 0x00, 0x01, 0x00, 0x00, 0x01, 0x0f, 0x00, 0x03, 0x00, 0x16, 0x00, 0x00, 0x00, 0x00, 0x00, 0xe7, 0x03, 0x00, 0x00])))
					{
						throw new InvalidOperationException("File is not a Gardavex file or is damaged.");
					}

					// A file that ends exactly at the bytes read carries a header and nothing
					// else, so there is no ciphertext to decrypt.
					if (RandomAccess.GetLength(file) == r)
					{
						throw new InvalidOperationException("There is no file content after the header.");
					}

					StartCollectingStats(1, Path.GetFileNameWithoutExtension(ciphertextFullFileName));

					// Only when the whole header buffer was filled is the recipients' public key
					// looked up or downloaded before decrypting.
					if (r == v.Length)
					{
						var guid = ciphertextFullFileName.ReplaceExtension(string.Empty);
						var recipientsPublicFullName = GeneratePublicXfrFullName(guid);

						if (File.Exists(recipientsPublicFullName))
						{
							var closedSource = await DecryptFileAsync(guid, File.ReadAllBytes(ciphertextFullFileName), default);
						}
						else
						{
							await DownloadRecipientsPublicKeyAsync(recipientsPublicFullName + GardavexArmoredExtension);
						}
					}

					await DoDecryptAsync([ciphertextFullFileName]);
				}
			});
		}
	}

	[ReactiveCommand]
	private async Task<bool> UpdateCheck()
	{
		string[] latest;
		var cancellationToken = CancellationToken.None;

		try
		{
			latest = await Locator.Current.GetRequiredService<IDownloader>().FetchLatestManifestAsync(Comp.Ez, Runtime, cancellationToken);
		}
		catch (MissingManifestException)
		{
			return false;
		}
		catch (HttpRequestException)
		{
			return false;
		}

		var latestVersion = VersionInfo.CreateReleaseBuildVersion(latest[0]);
		var actualVersion = VersionInfo.CreateReleaseBuildVersion(VersionInfo.PelneBexReleaseBuildVersion);

		// No update is offered when the latest release is equal to or older than the running
		// build.
		if (latestVersion.CompareTo(actualVersion) <= 0)
		{
			return false;
		}

		await UpdateCheckInteraction.Handle(default);

		return true;
	}

	[ReactiveCommand]
	private async Task<bool> ReleaseNotesCheck()
	{
		var cancellationToken = CancellationToken.None;

		try
		{
			if (!await Locator.Current.GetRequiredService<IDownloader>().AreFreshReleaseNotesAvailableAsync(Comp.Ez, Runtime, cancellationToken))
			{
				return false;
			}
		}
		catch (HttpRequestException)
		{
			return false;
		}

		if (await ReleaseNotesInteraction.Handle(default))
		{
			var psi = new ProcessStartInfo(Texts.Texts.EzFeaturesUrl) { UseShellExecute = true };
			Process.Start(psi)?.Dispose();
		}

		return true;
	}

	[ReactiveCommand]
	private async Task<bool> CliVersionMismatchCheck()
	{
		var settings = Locator.Current.GetRequiredService<ISettingsModel>();

		// The check runs only when encryption has been overridden or a master private key is
		// stored.
		if (!settings.EncryptionOverride && String.IsNullOrEmpty(settings.MasterDhPrivateKey))
		{
			return false;
		}

		var psi = new ProcessStartInfo(@"dotnet", @"xfr.dll --version")
		{
			WorkingDirectory = AppContext.BaseDirectory,
			UseShellExecute = false,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			CreateNoWindow = true
		};
		using var process = Process.Start(psi);
		var output = await process!.StandardOutput.ReadToEndAsync();
		await process!.WaitForExitAsync();
		var cliVersion = TryGetCliVersion(output);
		var eztVersion = settings.CliVersion;
		// Returns without a dialog only when both versions are unknown or both are known and
		// equal; any other combination shows the mismatch dialog.
		if (cliVersion is null)
		{
			if (eztVersion is null)
			{
				return false;
			}
		}
		else
		{
			if (eztVersion is not null)
			{
				if (cliVersion == eztVersion)
				{
					return false;
				}
			}
		}

		if (await CliVersionMismatchInteraction.Handle((VersionInfo.PelneBexReleaseBuildVersion, cliVersion?.ToString() ?? Texts.Texts.UnknownAppVersion, eztVersion?.ToString() ?? Texts.Texts.UnknownAppVersion)))
		{
			// On confirmation the CLI version is recorded so the same pair does not prompt again,
			// and the stored master private key is cleared before licence entry.
			settings.EncryptionOverride = true;
			settings.CliVersion = cliVersion;
			var clear = Locator.Current.GetRequiredService<IUserDataModel>();
			clear.MasterDhPrivateKey = String.Empty;
			await settings.SaveAsync();
			await EnterLicenseInteraction.Handle(default);
		}

		return true;
	}

	/// <summary>
	/// Matches the first four-part dotted number in the CLI output, for example 1.2.3.4.
	/// </summary>
	[System.Text.RegularExpressions.GeneratedRegex(@"\b\d+\.\d+\.\d+\.\d+\b")]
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
		await ZeroTask;
		return false;
	}

	[ReactiveCommand]
	private async Task<bool> RemovableDriveWarning()
	{
		if (await Locator.Current.GetRequiredService<ISettingsModel>().IsUnsafeFolderAsync(Directory.GetCurrentDirectory()))
		{
			return await RemovableDriveWarningInteraction.Handle(default);
		}

		return false;
	}

	[ReactiveCommand]
	private async Task ChecksWithDialogs()
	{
		await RemovableDriveWarningCommand.Execute().ToTask();
		var displayed = await ImportPrivateKeysCommand.Execute().ToTask();

		// The operands are ordered so every check runs even after an earlier one displayed a
		// dialog.
		displayed = await FreeTrialCheckCommand.Execute().ToTask() || displayed;
		displayed = await CliVersionMismatchCheckCommand.Execute().ToTask() || displayed;

		// At most one dialog round is shown per start: if any mandatory check displayed something,
		// the random checks are skipped.
		if (displayed)
		{
			return;
		}

		ReactiveCommand<RxVoid, bool>[] checks = [ExpiresSoonCheckCommand, ExpiredCheckCommand, UpdateCheckCommand, ReleaseNotesCheckCommand, RequestReviewCommand];
		var random = Random.Shared;

		// Fisher–Yates shuffle: each check is equally likely to run first, and the loop stops at
		// the first one that shows a dialog.
		for (var i = checks.Length - 1; i > 0; i--)
		{
			var j = random.Next(i + 1);
			(checks[j], checks[i]) = (checks[i], checks[j]);
		}

		foreach (var check in checks)
		{
			if (await check.Execute().ToTask())
			{
				break;
			}
		}
	}

	[ReactiveCommand]
	private async Task<bool> FreeTrialCheck()
	{
		var cancellationToken = CancellationToken.None;

		try
		{
			var settings = Locator.Current.GetRequiredService<ISettingsModel>();

			if (settings.License.IsNullOrEmpty())
			{
				var latestLicense = await Locator.Current.GetRequiredService<IDownloader>().FetchLatestAoiTerminLicenseAsync(cancellationToken);

				if (!String.IsNullOrEmpty(latestLicense))
				{
					var user = settings.GetUser(settings.Username);

					// A trial is offered when no user exists or the user's expiry is earlier than
					// the latest trial licence.
					if (user is null || user.Expires < latestLicense)
					{
						var clear = Locator.Current.GetRequiredService<IUserDataModel>();

						// The trial licence is stored only while the current production time is
						// before the AoiTermin date.
						if (DateTimeOffset.FromUnixTimeMilliseconds(DhPublicKey.ProductionTimeNow).DateTime < DateTime.Parse(AoiTermin.ToString()))
						{
							settings.License = latestLicense;
							await settings.SaveAsync();
						}

						var downloaded = await DownloadFreeTrialInteraction.Handle(default) is true;
						return downloaded;
					}
					else if (user != null)
					{
						await settings.SaveAsync();
					}
				}
			}
		}
		catch (OperationCanceledException)
		{
		}
		catch
		{ // Ignore errors
		}

		return false;
	}

	[ReactiveCommand]
	private async Task<bool> ExpiresSoonCheck()
	{
		var settings = Locator.Current.GetRequiredService<ISettingsModel>();
		IUser? user;

		if (!settings.License.IsNullOrEmpty())
		{
			user = settings.License.GetLicensedUser();
		}
		else
		{
			user = settings.GetUser(settings.Username);
		}

		if (user != null)
		{
			var storageUnit = user.GetStorageUnit();

			if (user.Expires < storageUnit.TransactionCutoff)
			{
				var expires = settings.GetExpires();

				if (!expires.IsEmpty)
				{
					return await ExpiresSoonInfoInteraction.Handle(expires) is true;
				}
			}
		}

		return false;
	}

	[ReactiveCommand]
	private async Task<bool> ExpiredCheck()
	{
		var settings = Locator.Current.GetRequiredService<ISettingsModel>();
		IUser? user;

		if (!settings.License.IsNullOrEmpty())
		{
			user = settings.License.GetLicensedUser();
		}
		else
		{
			user = settings.GetUser(settings.Username);
		}

		if (user != null)
		{
			var storageUnit = user.GetStorageUnit();

			// A unit allowing zero new encryptions counts as expired regardless of the expiry
			// date.
			if (storageUnit.MaxNewEncryptionsPerUnit == 0 || user.Expires < storageUnit.TransactionCutoff)
			{
				var expires = settings.GetExpires();

				if (!expires.IsEmpty)
				{
					var current = await ExpiredCheckInteraction.Handle(expires);
					return current is not null;
				}
			}
		}

		return false;
	}

	[ReactiveCommand]
	private async Task<bool> ImportPrivateKeys()
	{
		var settings = Locator.Current.GetRequiredService<ISettingsModel>();

		if (settings.License.IsNullOrEmpty())
		{
			return false;
		}

		var latest = await Locator.Current.GetRequiredService<IDownloader>().FetchLatestManifestAsync(settings.License.UserProductId(), default, default);

		// A manifest must have exactly five entries; anything else skips the import dialog.
		if (latest.Length != 5)
		{
			return false;
		}

		var latestVersion = VersionInfo.CreateBuildVersion(latest[0]);
		var actualVersion = VersionInfo.CreateBuildVersion(VersionInfo.PelneBexBuildVersion);

		// Keys are imported only when the running build is at least as new as the manifest's
		// build.
		if (latestVersion.CompareTo(actualVersion) > 0)
		{
			return false;
		}

		await ImportPrivateKeysInteraction.Handle(default);
		await settings.SaveAsync();
		return true;
	}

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

	private async Task DoEncryptAsync(XfCredentials credentials, string[] fullNames, bool wipe, string destinationFolderFullName)
	{
		StartCollectingStats(fullNames.Length, fullNames.Length == 1 ? Path.GetFileNameWithoutExtension(fullNames[0]) : null);

		var total = 0L;

		try
		{
			await WithFileAccessErrorCheck(() =>
			{
				foreach (var fullName in fullNames)
				{
					total += new FileInfo(fullName).Length;
				}

				_progressFilesMaxCount = fullNames.Length;
				Interlocked.Add(ref _progressMaxTotal, total);
				var collectUsage = CurrentUser.StorageUnit.CollectsUsageByUserByDayByDocument;
				var transform = Locator.Current.GetRequiredService<ITransform>();
				var transactionId = Guid.CreateVersion7().ToString();

				// All files are encrypted concurrently; the per-file totals above only size the
				// progress bar.
				return Task.WhenAll(fullNames.Select(async fullName =>
				{
					try
					{
						var cancellationToken = LinkedToken;
						var ciphertext = await DoEncryptReportingProgressAsync(transform, fullName, transactionId, credentials, destinationFolderFullName, cancellationToken);

						if (wipe)
						{
							// Wipe on best effort basis
							_ = Task.Run(async () =>
							{
								// The zero buffer is sized to the ciphertext length and always
								// returned to the pool in finally.
								var zeros = Pool.Try(ciphertext.Length);
								try
								{
									await WithFileAccessErrorCheck(() =>
									{
										var r = File.Exists(fullName) ? File.WipeAndDelete(fullName, zeros, cancellationToken: cancellationToken) : 0L;
										var now = DateTime.UtcNow;

										// Usage is recorded when collection is on or when nothing
										// was wiped; a zero result also logs a wipe record with
										// the ciphertext length.
										if (collectUsage || r == 0L)
										{
											var settings = Locator.Current.GetRequiredService<ISettingsModel>();
											settings.UpdateUsage(CurrentUser, now, d => d.FilesWiped += 1, r == 0L ? (now, FileWiped.Name, fullName, 0L, ciphertext.Length) : default);
										}

										return ZeroTask;
									});
								}
								finally
								{
									Pool.Free(zeros);
								}
							});
						}
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (Exception ex)
					when (!Extensions.IsFatalException(ex))
					{
						throw new CannotDoPerFileException(Path.GetFileName(fullName), "EZ016: Cannot encrypt file", ex);
					}
				}));
			});
		}
		catch (OperationCanceledException)
		{
			// A cancel caused by a sharing violation reports zero bytes and rethrows the access
			// error; a user cancel reports the bytes processed so far.
			if (Volatile.Read(ref _cancellationDueToFileSharingViolation))
			{
				total = 0L;
				await RethrowFileAccessErrorAsync();
			}
			else
			{
				total = Volatile.Read(ref _progressProcessedTotal);
			}
		}

		CollectTransactionStats(false, 1, total);
	}

	private async Task<bool> WithFileAccessErrorCheck(Func<Task> action)
	{
		try
		{
			await action();
		}
		catch (UnauthorizedAccessException)
		{
			return await RethrowFileAccessErrorAsync();
		}
		catch (IOException ex)
		when ((ex.HResult & 0xFFFF) == 32)
		{
			// ERROR_SHARING_VIOLATION
			return await RethrowFileAccessErrorAsync();
		}

		// Returns false when the action completed without an access error.
		return false;
	}

	private async Task DoDecryptAsync(string[] fullFileNames)
	{
		StartCollectingStats(fullFileNames.Length, fullFileNames.Length == 1 ? Path.GetFileNameWithoutExtension(fullFileNames[0]) : null);

		var total = 0L;

		try
		{
			await WithFileAccessErrorCheck(() =>
			{
				foreach (var fullName in fullFileNames)
				{
					total += new FileInfo(fullName).Length;
				}

				_progressFilesMaxCount = fullFileNames.Length;
				Interlocked.Add(ref _progressMaxTotal, total);
				var collectUsage = CurrentUser.StorageUnit.CollectsUsageByUserByDayByDocument;

				return Task.WhenAll(fullFileNames.Select(async fullName =>
				{
					bool binary;
					string source;

					try
					{
						binary = BinaryDetector.IsBinaryFile(fullName, true);
						source = File.ReadAllText(fullName);
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (Exception ex)
					when (!Extensions.IsFatalException(ex))
					{
						throw new CannotDoPerFileException(Path.GetFileName(fullName), "EZ017: Cannot decrypt file", ex);
					}

					var cancellationToken = LinkedToken;

					// Set inside the write callback; usage below reads it and assumes the callback
					// ran.
					ReadOnlyMemory<byte>? plaintext = null;
					try
					{
						StartReportingProgressForSource(source, "Decrypting", Path.GetFileName(fullName));
						var transform = Locator.Current.GetRequiredService<ITransform>();

						await WriteDestinationAsync(async (destinationFullFileName, cancellationToken) =>
						{
							plaintext = (await DoDecryptReportingProgressAsync(transform, fullName, binary, source, destinationFullFileName, cancellationToken)).Array;

							if (AttachmentManager.Attaches(destinationFullFileName))
							{
								var manager = Locator.Current.GetRequiredService<IAttachmentManager>();

								if (manager.True(destinationFullFileName))
								{
									if (!manager.Untrust(destinationFullFileName))
									{
										manager.Strip(destinationFullFileName);
									}
								}
							}

							return destinationFullFileName;
						}, fullName, true, cancellationToken);
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (Exception ex)
					when (!Extensions.IsFatalException(ex))
					{
						throw new CannotDoPerFileException(Path.GetFileName(fullName), "EZ018: Cannot decrypt file", ex);
					}

					var now = DateTime.UtcNow;
					var settings = Locator.Current.GetRequiredService<ISettingsModel>();

					// Transaction reporting is fire-and-forget and does not delay the usage
					// update.
					_ = Task.Run(async () =>
						await ReportTransactionAsync(settings.NotepadPath, false, fullName, Guid.NewGuid().ToString(), [], true, now, cancellationToken));

					settings.UpdateUsage(CurrentUser, now, d =>
						{
							d.GBytesDecrypted += source.Length;
							d.AllBytesDecrypted += plaintext.Value.Length;
						}, (now, TransformModes.Decrypt, fullName, source.Length, plaintext.Value.Length));
				}));
			});
		}
		catch (OperationCanceledException)
		{
			if (Volatile.Read(ref _cancellationDueToFileSharingViolation))
			{
				total = 0L;
				await RethrowFileAccessErrorAsync();
			}
			else
			{
				total = Volatile.Read(ref _progressProcessedTotal);
			}
		}

		CollectTransactionStats(false, 1, total);
	}

	private async Task ReEncryptClosedFileAsync(string decryptedFullName)
	{
		var fileInfo = new FileInfo(decryptedFullName);
		var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
		byte[] ciphertext;
		var source = File.ReadAllBytes(decryptedFullName);
		(ciphertext, _) = await Locator.Current.GetRequiredService<ITransform>().TransformAsync(TransformModes.Encrypt, credentials, source, [], [], default);

		// Ciphertext overwrites the decrypted file's own path, and the same path is then deleted.
		var destinationFullFileName = fileInfo.FullName;
		var parents = Path.GetDirectoryName(destinationFullFileName);

		if (parents != null)
		{
			Directory.CreateDirectory(parents);
		}

		await File.WriteAllBytesAsync(destinationFullFileName, ciphertext);

		File.Delete(decryptedFullName);
	}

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
		StartCollectingStats(fullFileNames.Length, fullFileNames.Length == 1 ? Path.GetFileNameWithoutExtension(fullFileNames[0]) : null);

		var total = 0L;

		try
		{
			await WithFileAccessErrorCheck(() =>
			{
				foreach (var fullName in fullFileNames)
				{
					total += new FileInfo(fullName).Length;
				}

				_progressFilesMaxCount = fullFileNames.Length;
				Interlocked.Add(ref _progressMaxTotal, total);
				var collectUsage = CurrentUser.StorageUnit.CollectsUsageByUserByDayByDocument;

				return Task.WhenAll(fullFileNames.Select(async fullName =>
				{
					var binary = BinaryDetector.IsBinaryFile(fullName, true);
					var source = File.ReadAllText(fullName);
					var cancellationToken = LinkedToken;

					ReadOnlyMemory<byte>? decrypted = null;

					var transform = Locator.Current.GetRequiredService<ITransform>();
					var guid = Guid.CreateVersion7();
					var transactionId = guid.ToString("N");

					try
					{
						StartReportingProgressForSource(source, "Decrypting", Path.GetFileName(fullName));

						await WriteDestinationAsync(async (destinationFullFileName, cancellationToken) =>
						{
							decrypted = (await DoDecryptReportingProgressAsync(transform, fullName, binary, source, destinationFullFileName, cancellationToken)).Array;

							if (AttachmentManager.Attaches(destinationFullFileName))
							{
								var manager = Locator.Current.GetRequiredService<IAttachmentManager>();

								if (manager.True(destinationFullFileName))
								{
									if (!manager.Untrust(destinationFullFileName))
									{
										manager.Strip(destinationFullFileName);
									}
								}
							}

							return destinationFullFileName;
						}, fullName, true, cancellationToken);

						var now = DateTime.UtcNow;
						var settings = Locator.Current.GetRequiredService<ISettingsModel>();

						_ = Task.Run(async () =>
							await ReportTransactionAsync(settings.NotepadPath, false, fullName, transactionId, [], true, now, cancellationToken));

						settings.UpdateUsage(CurrentUser, now, d =>
							{
								d.GBytesDecrypted += source.Length;
								d.AllBytesDecrypted += decrypted.Value.Length;
							}, (now, TransformModes.Decrypt, fullName, source.Length, decrypted.Value.Length));
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (Exception ex)
					when (!Extensions.IsFatalException(ex))
					{
						throw new CannotDoPerFileException(Path.GetFileName(fullName), "EZ019: Cannot decrypt file", ex);
					}

					// Runs only after decryption and usage recording succeeded, since failures
					// above throw before this line.
					await ReEncryptClosedFileAsync(fullName);
				}));
			});
		}
		catch (OperationCanceledException)
		{
			if (Volatile.Read(ref _cancellationDueToFileSharingViolation))
			{
				total = 0L;
				await RethrowFileAccessErrorAsync();
			}
			else
			{
				total = Volatile.Read(ref _progressProcessedTotal);
			}
		}

		CollectTransactionStats(false, 1, total);
	}

	private async Task<string[]> DoRandomRename(string[] fullFileNames)
	{
		var result = new string[fullFileNames.Length];

		await WithFileAccessErrorCheck(() =>
		{
			StartCollectingStats(fullFileNames.Length);
			var total = 0L;

			try
			{
				// Progress for renaming counts files, not bytes.
				_progressMaxTotal = fullFileNames.Length;
				_progressFilesMaxCount = fullFileNames.Length;
				var collectUsage = CurrentUser.StorageUnit.CollectsUsageByUserByDayByDocument;

				Parallel.For(0, (long)fullFileNames.Length, static () => new List<(DateTime, TransformModes, FileWiped, string, long, long)>(), (i, l, state) =>
				{
					var cancellationToken = LinkedToken;
					var currentFullName = fullFileNames[i];
					var currentDirectoryName = Path.GetDirectoryName(currentFullName)!;
					var randomFullName = string.Empty;

					// A new GUID name is drawn until no file with that name exists in the folder.
					do
					{
						var name = Guid.NewGuid().ToString("N");
						var ext = GetExtension(name);
						string newFullName;

						if (!String.IsNullOrEmpty(ext))
						{
							// When GetExtension finds an extension in the GUID name, the last 10
							// characters are dropped from the name.
							name = name[..^10];
						}

						const string originalName = nameof(NameChange.OriginalName);

						// A path that contains OriginalName keeps that marker in the new name, so
						// the file still matches this check after renaming.
						if (currentFullName.Contains(originalName, StringComparison.OrdinalIgnoreCase))
						{
							newFullName = Path.Combine(currentDirectoryName, name + originalName + ext);
						}
						else
						{
							newFullName = Path.Combine(currentDirectoryName, name + ext);
						}

						if (!File.Exists(newFullName))
						{
							randomFullName = newFullName;
						}
					}
					while (randomFullName.Length == 0);

					File.Move(currentFullName, randomFullName);

					// Each worker collects its records locally; UpdateSettingsUsage merges them
					// once per worker at the end.
					state.Add((DateTime.UtcNow, default, FileWiped.Rename, currentFullName, 0L, 0L));

					result[i] = new FileInfo(randomFullName).FullName;

					if (PostIncrement(out var processed))
					{
						_progressFilesProcessedTotal = processed;
					}

					// Cancellation is checked only after the file has been moved, so a file
					// already renamed is never left half done.
					cancellationToken.ThrowIfCancellationRequested();

					return state;
				}, UpdateSettingsUsage);

				void UpdateSettingsUsage(List<(DateTime, TransformModes, FileWiped, string, long, long)> state)
				{
					// Records are saved only when usage collection is on; the list is cleared
					// after it is handed over.
					if (collectUsage && state.Count > 0)
					{
						var settings = Locator.Current.GetRequiredService<ISettingsModel>();
						var count = state.Count;

						settings.UpdateUsage(CurrentUser, state[^1].Item1, d =>
						{
							d.FilesWiped += count;
						}, state);

						state.Clear();
					}
				}
			}
			catch (OperationCanceledException)
			{
				if (Volatile.Read(ref _cancellationDueToFileSharingViolation))
				{
					total = 0L;
					return RethrowFileAccessErrorAsync();
				}

				total = Volatile.Read(ref _progressProcessedTotal);
			}
			catch (CannotDoPerFileException)
			{
				total = Volatile.Read(ref _progressProcessedTotal);
				throw;
			}
			catch (Exception ex)
			when (!Extensions.IsFatalException(ex))
			{
				total = Volatile.Read(ref _progressProcessedTotal);
				throw new CannotDoPerFileException(default, "EZ021: Cannot apply random names", ex);
			}

			CollectTransactionStats(true, 0, total);

			return Task.FromResult(result);
		});

		return result;
	}
}
