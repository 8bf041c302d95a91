/*
 * Sends the files the user picks to license activation, in-place decryption or encryption, asking
 * the user through interactions before each step that needs a choice. HandleOpenFilesAsync picks
 * the path: a single file with a license candidate updates the license, and a single encrypted
 * file is decrypted at once. Any other selection goes through the mixed-type, empty-file and
 * file-count checks, then decryption, then encryption. File work runs inside
 * WithFileAccessErrorCheck, and FilesDone is set only when that check succeeds.
 */
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Gardavex.Sdk.Models;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
    {
        /// <summary>
        /// Repeats until every file decrypts or the user declines to add a password. For example,
        /// with 5 files and 2 failing, FilesDone becomes 3; if one of the 2 still fails on the
        /// retry, it becomes 4.
        /// </summary>
        private async Task DecryptInPlaceAsync(string[] fullFileNames)
        {
            var done = 0;
            while (true)
            {
                // Assigned inside the lambda, so it needs a starting value; if the check fails,
                // the method returns before it is read.
                var results = Array.Empty<XfFileResult>();

                if (!await WithFileAccessErrorCheck(async () =>
                        results = await Transform().DecryptFilesAsync(await CurrentUser.DecryptionXfCredentialsAsync(), fullFileNames, this)))
                    return;

                var failed = results.Failed();
                // Counts the files decrypted over all passes, as each retry holds only the failed files.
                done += fullFileNames.Length - failed.Length;
                FilesDone = done;

                if (failed.Length == 0)
                    break;

                // Declining the password prompt leaves the failed files encrypted and ends the
                // loop.
                if (!await AddPasswordInteraction
                        .Handle(Texts.DialogTextUnknownPassword.AppendPaths(failed)))
                    break;

                fullFileNames = failed;
            }
        }

        private async Task EncryptFilesAsync(string[] fullFileNames)
        {
            if (!await WithFileAccessErrorCheck(() =>
                    DoEncryptNotEncryptedFiles(fullFileNames)))
                return;

            FilesDone = fullFileNames.Length;
        }

        private async Task<bool> HandleOpenFilesAsync(string[] paths)
        {
            if (paths.Length == 0)
                return false;

            var selectedFileNames = paths.RecurseFolders();

            // True when exactly one path was given and it expands to one file different from that
            // path, such as a folder holding one file. This skips the license lookup and the
            // direct single-file decryption.
            var ignoreCommandLineKey = paths.Length == 1 &&
                selectedFileNames.Length == 1 &&
                paths[0] != selectedFileNames[0];

            var serial = string.Empty;
            if (selectedFileNames.Length == 1 && !ignoreCommandLineKey)
            {
                var candidates = ModelServices.New<ILicenseCandidates>();

                serial = candidates
                        .CandidatesFromFiles(selectedFileNames)
                        .FirstOrDefault()
                     ?? string.Empty;
            }

            if (serial.Length != 0)
                return await TryUpdateLicenseAsync(serial);

            var encryptedFiles = selectedFileNames.Encrypted().ToArray();
            var notEncryptedFiles = selectedFileNames.NotEncrypted().ToArray();

            // Holding Ctrl bypasses the direct decryption, so the file takes the general path
            // below instead.
            if (encryptedFiles.Length == 1 &&
                selectedFileNames.Length == 1 &&
                !ignoreCommandLineKey &&
                !await IsControlKeyDownInteraction.Handle(RxVoid.Default))
            {
                if (IsLicensed == true)
                    await BeCancelableBusyAsync(true, async () =>
                        await DecryptInPlaceAsync(encryptedFiles));
                else
                    await FeatureNotFreeInteraction.Handle(RxVoid.Default);

                // Reports success only when licensed, since otherwise nothing was decrypted.
                return IsLicensed == true;
            }

            if (encryptedFiles.Length > 0 && notEncryptedFiles.Length > 0)
            {
                if (!await MixedTypeFilesWarningInteraction.Handle(RxVoid.Default))
                    return false;

                // After the user accepts the mixed-type warning, the encrypted files are dropped,
                // so only the unencrypted ones get encrypted.
                encryptedFiles = [];
            }

            // Only unencrypted files are checked for zero length, and the user must confirm before
            // they are encrypted.
            var zeroLength = notEncryptedFiles.Where(f => new FileInfo(f).Length == 0).ToArray();
            if (zeroLength.Length > 0 && !await ZeroLengthWarningInteraction.Handle(zeroLength))
                return false;

            if (!await ManyFilesOk(encryptedFiles.Length + notEncryptedFiles.Length))
                return false;

            // Decryption runs before encryption, each as its own cancelable busy operation.
            if (encryptedFiles.Length > 0)
                await BeCancelableBusyAsync(encryptedFiles.Length == 1,
                        async () => await DecryptInPlaceAsync(encryptedFiles));

            if (notEncryptedFiles.Length > 0)
                await BeCancelableBusyAsync(notEncryptedFiles.Length == 1,
                    async () => await EncryptFilesAsync(notEncryptedFiles));

            return true;
        }

        private async Task<bool> HandleSelectAndEncryptFilesAsync(string[] fullFileNames)
        {
            var folders = await SelectDestinationFolderInteraction
                .Handle(StorageSelectionOptions.Folder with
                {
                    Title = Texts.DialogTitleSelectDestinationFolder,
                    AllowMultiple = false,
                });

            // An empty folder selection still returns true; only a file access failure returns
            // false.
            if (folders.Length == 0)
                return true;

            if (!await WithFileAccessErrorCheck(() =>
                    EncryptToFolderAsync(fullFileNames, folders)))
                return false;

            FilesDone = fullFileNames.Length;

            return true;
        }

        private async Task PasteLicenseAsync()
        {
            // The list pattern matches only a non-empty key, and the clipboard is cleared only
            // after the license update succeeds.
            if (await EnterLicenseInteraction
                    .Handle(RxVoid.Default) is [_, ..] licenseKey)
            {
                if (await TryUpdateLicenseAsync(licenseKey))
                    await Clipboard.ClearAsync();
            }
        }
    }
}
