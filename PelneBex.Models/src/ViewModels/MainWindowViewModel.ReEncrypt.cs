using System.Text;
using System.Text.Json;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Sdk;
using Gardavex.Sdk.Models;
using Texts = Gardavex.Texts.Texts;

namespace PelneBex.Models.ViewModels;

/// <summary>
/// The main window.
/// </summary>
public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    /// <summary>
    /// Triggered by LoadShares.
    /// </summary>
    private async Task LoadSharesAsync()
    {
        var files = await SelectFilesInteraction.Handle(StorageSelectionOptions.OpenEncrypted);
        if (files.Length == 0)
        {
            return;
        }

        var firstItem = new FileInfo(files[0]);
        // The size check only looks at the first selected file and only when it exists on disk; a
        // missing file falls through to the open attempt.
        if (firstItem is { Exists: true } && firstItem.Length > 50_000)
        {
            // Secret shares are *really* small. Let them know that they
            // shouldn't even try
            ErrorMessage = "The selected file does not contain secret shares.";
        }
        else
        {
            XfFileResult[] results = [];
            bool retry;
            do
            {
                // A file access error ends the whole open, with no password retry.
                if (!await WithFileAccessErrorCheck(async () =>
                        results = await DecryptFileToMemoryAsync(files)))
                {
                    return;
                }

                // Looping only while some file failed and the user supplied another password; the
                // results array is passed again so the next attempt sees what already opened.
                retry = results.Failed().Length > 0 &&
                        await AddPasswordInteraction.Handle(Texts.DialogTextWrongPasswordOpen);
            } while (retry);

            Slip39? secretSharePolicy = null;

            try
            {
                // Any failure to parse the decrypted content as a Slip39 policy is swallowed here,
                // so a non-share file ends in the same error message as an oversized one.
                secretSharePolicy = JsonSerializer.Deserialize(Encoding.UTF8.GetString(results[0].Value), typeof(Slip39), SourceGenerationContext.Relaxed) as Slip39;
            }
            catch
            {
            }

            if (secretSharePolicy == null)
            {
                ErrorMessage = "The selected file does not contain secret shares.";
            }
            else
            {
                await ShowSecretSharesInteraction.Handle(secretSharePolicy);
            }
        }
    }

    /// <summary>
    /// Asks to continue if count is too large.
    /// </summary>
    /// <param name="count">Count of files selected.</param>
    /// <returns><c>true</c> if the count is okay, <c>false</c> if user answered NO.</returns>
    private async Task<bool> Confirm(int count)
    {
        // Counts at or below the threshold proceed without asking.
        if (count <= _manyFilesThreshold)
        {
            return true;
        }

        return await ConfirmManyFilesInteraction.Handle(count);
    }

#if APP_SHARE
    /// <summary>
    /// Triggered by AppShare.
    /// </summary>
    private async Task DoAppShare()
    {
        var sharedPasswords = await SelectFilesInteraction.Handle(StorageSelectionOptions.OpenEncrypted);

        // Only the first selected file is read; none selected gives null.
        var encryptedFullName = sharedPasswords.FirstOrDefault();

        if (encryptedFullName == null)
        {
            return;
        }

        await BeCancelableBusyAsync(true, async () =>
            {
                var openFiles = await CurrentUser.XfASync.OpenAsync<OpenFile>(encryptedFullName);
                // Anything other than exactly one opened file does nothing and shows no error.
                if (openFiles.Length == 1)
                {
                    var sharedPasswordsJson = openFiles[0].SecretContent;
                    bool ok;
                    await using (var reader = new XdReader(sharedPasswordsJson))
                    {
                        ok = await CurrentUser.XfASync.ReadLocalPasswordsAsync(reader);
                        if (!ok)
                        {
                            // When the local passwords can't be read directly, the content is
                            // tried as a whole shared-password document, whose owner is registered
                            // before reading again from the same reader.
                            var userKey = SharedLocalPasswords.ParseWhole(sharedPasswordsJson);
                            if (userKey != null)
                            {
                                var passwordOwner = await PasswordOwner.FromStoredPasswords(
                                    userKey.PasswordsEncrypted.AsStream(), CacheManager.LocalPasswordsPath);
                                if (passwordOwner != null)
                                {
                                    // Registering under the owner id replaces any earlier entry
                                    // for the same owner.
                                    CurrentUser.AccessedUsers[passwordOwner.OwnerId] = passwordOwner;
                                    ok = await CurrentUser.XfASync.ReadLocalPasswordsAsync(reader);
                                }
                            }
                        }
                    }

                    if (ok)
                    {
                        return;
                    }

                    await DisplayErrorAsync(new("Read the shared passwords from a different temporary file."));
                }

            });
    }

    /// <summary>
    /// Clears a license from the clipboard, if confirmed.
    /// </summary>
    private async Task ClearClipboardLicense()
    {
        if (await ConfirmClipboardClearAsync())
        {
            await Clipboard.ClearAsync();
            ClipboardHasLicense = false;
        }
    }
#endif

    /// <summary>
    /// Renames the selected files at random and lists the new names.
    /// </summary>
    private async Task RandomRenameAndListAsync()
    {
        if (await Licensed())
        {
            string[] files;

            files = await SelectFilesInteraction.Handle(StorageSelectionOptions.RandomRename);
            if (files.Length > 0)
            {
                string[] newNames = [];
                // Cancelable only when a single file is selected.
                await BeCancelableBusyAsync(files.Length == 1,
                    async () => newNames = await Transform().RandomRenameFilesAsync(files, this));
                if (newNames.Length > 0)
                {
                    // Keeps at most 26 entries: indexes 0 to 25 take the new name if one exists,
                    // else the original path. With 40 files, entries 0 to 24 are names and entry
                    // 25 becomes an ellipsis; with exactly 26 files all 26 names are shown.
                    var truncatedNames = files.Select((_, i) => i > 25 ? null : newNames.Length > i ? newNames[i] : files[i])
                        .Take(26)
                        .ToArray()!;
                    if (files.Length > 26)
                    {
                        truncatedNames[25] = "…";
                    }

                    await RenamedFilesInteraction.Handle(string.Join("\n", truncatedNames));
                    // Counts every selected file as done, even when fewer new names came back than
                    // files were selected.
                    FilesDone = files.Length;
                }
            }
        }
    }

    /// <summary>
    /// Triggered by ReEncryptClosed.
    /// </summary>
    /// <param name="decryptedFullName">Open file, if any, that is only decrypted file on disk.</param>
    private async Task ReEncryptClosed(string? decryptedFullName)
    {
        // A null or unknown name gives no cached entry, and nothing is re-encrypted.
        var openFile = CurrentUser.OpenFilesCache.LookupDecrypted(decryptedFullName);
        if (openFile != null)
        {
            try
            {
                var openFiles = await ProbeReEncryptDestinationsAsync([openFile], interactive: true);

                await BeBusyAsync(async () =>
                    {
                        var results = (await Transform().ReEncryptOpenFilesAsync(await CurrentUser.DecryptionXfCredentialsAsync(), openFiles, this)).Failed();
                        // Files that failed to re-encrypt stay open; they are listed in the error message.
                        if (results.Length > 0)
                        {
                            ErrorMessage = Texts.OpenFilesRemainMessage.AppendPaths(results);
                        }
                    });
            }
            catch (XfException wrongPassword) when (wrongPassword.ExitCode == XfStatus.OperationCanceled)
            {
                // wrong user
            }
            catch (Exception exception) when (!exception.IsFatalException())
            {
                appContext.TryLogException(exception, "re-encrypt on close", out _);
                ErrorMessage = Extensions.AppendPaths(exception.Message, [decryptedFullName!], 75);
            }
        }
    }

    /// <summary>
    /// Asks the user where everything should re-encrypt to.
    /// This information is then recorded in the passed objects.
    /// </summary>
    /// <param name="openFiles">Everything that needs re-encryption.</param>
    /// <param name="interactive">Ask the user through a dialog or just go?</param>
    /// <returns>Copies of the open file with the new encryption destinations.</returns>
    private async Task<OpenFile[]> ProbeReEncryptDestinationsAsync(
        IEnumerable<OpenFile> openFiles,
        bool interactive = false)
    {
        var allFiles = openFiles.ToArray();
        // Only single-secret files are probed; all others are left out of the returned array
        // entirely.
        var toProbe = allFiles.Where(openFile => openFile.IsSingleSecret).ToArray();

        // the result of the encryption destination probe
        OpenFile[] probedFiles = toProbe.Length == 0
            ? Array.Empty<OpenFile>()
            : await BeBusyAsync(
                () => Task.FromResult(UnwritableDestinations(toProbe)));

        // set of single secret open files, i.e. "*.xd.txt", that couldn't be written
        HashSet<OpenFile> excluded = new();
        // Files returned by the probe are the ones whose destination couldn't be written, so they
        // are excluded from the as-is list.
        foreach (var item in probedFiles)
        {
            excluded.Add(item);
        }

        // the included single secret open files that are left "as is"
        var targetFiles = allFiles
            .Where(openFile =>
                openFile.IsSingleSecret &&
                !excluded.Contains(openFile))
            .ToList();

        // In the interactive case, ask the user to select a new destination for
        // the re-encryption of the ones whose probing has failed.
        if (probedFiles.Length > 0 && interactive)
        {
            // If the user declines the warning, the failed files are dropped and not re-encrypted.
            if (await ReEncryptionDestinationWarningInteraction.Handle(
                    probedFiles.Select(openFile => openFile.EncryptedFullName).ToArray()))
            {
                foreach (var openFile in probedFiles)
                {
                    var encryptedFullName = await SelectOpenFileForSaveAsync(openFile);
                    // An empty name means no destination was chosen; that file is skipped.
                    if (encryptedFullName.Length > 0)
                    {
                        // A copy with the new destination is added; the probed object itself is
                        // left unchanged.
                        targetFiles.Add(openFile.WithEncryptedFullName(encryptedFullName));
                    }
                }
            }
        }

        return targetFiles.ToArray();
    }
}
