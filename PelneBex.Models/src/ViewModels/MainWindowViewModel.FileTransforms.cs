/*
 * Runs encryption, decryption, re-encryption, wiping and random renaming for the main window. Each
 * operation takes a transform from Transform() and credentials from CurrentUser, then passes the
 * view model itself to the transform. Every public method runs inside WithFileAccessErrorCheck,
 * and some wrappers call Do methods that wrap again. Results leave through captured locals or the
 * FilesDone property.
 */
using System.Threading.Tasks;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Gardavex.Sdk;
using Gardavex.Sdk.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;

using ReactiveUI;

using Microsoft.Extensions.DependencyInjection;

using Gardavex.Words.Abstractions;
using System.Collections.Generic;

using Gardavex.Licensing;




namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    public async Task ReEncryptOpenFilesAsync(OpenFile[] openFiles)
    {
        await WithFileAccessErrorCheck(async () =>
        {
            var transform = Transform();
            // Re-encrypting open files uses the decryption credentials, not the encryption ones.
            var credentials = await CurrentUser.DecryptionXfCredentialsAsync();
            var results = await transform.ReEncryptOpenFilesAsync(credentials, openFiles, this);

            // Only successes are counted: with 5 results of which 2 failed, FilesDone becomes 3.
            FilesDone = results.Length - results.Failed().Length;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the files in <paramref name="openFiles"/> except those that
    /// would be re-encrypted and whose destination folder is not writable.
    /// Returns <paramref name="openFiles"/> unchanged when there's nothing
    /// to exclude.
    /// </summary>
    public async Task<IEnumerable<OpenFile>> FilterDecryptableFolderWritableAsync(OpenFile[] openFiles)
    {
        // Only files whose cached state maps to ReEncrypt need a writable destination, so only
        // these are probed.
        var toProbe = openFiles
            .Where(openFile => new FileInfo(openFile.DecryptedFullName).ToReEncryptAction(openFile, CurrentUser.OpenFilesCache) == ReEncryptAction.ReEncrypt)
            .ToArray();

        if (toProbe.Length == 0)
        {
            return openFiles;
        }

        // Probing the file system runs on a pool thread to keep the caller's thread free.
        var unwritable = await Task.Run(() => UnwritableDestinations(toProbe));
        if (unwritable.Length == 0)
        {
            return openFiles;
        }

        // A set makes each exclusion check constant-time instead of rescanning the unwritable
        // array for every file.
        var excluded = new HashSet<OpenFile>(unwritable);
        // The Where is deferred, so the filter runs each time the caller enumerates the result.
        return openFiles
            .Where(openFile => !excluded.Contains(openFile));
    }

    public async Task EncryptToFolderAsync(string[] fullFileNames, string[] folders)
    {
        await WithFileAccessErrorCheck(async () =>
        {
            var transform = Transform();
            var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
            // Only the first folder is used. The true sits where DoEncryptAsync passes its wipe
            // flag.
            await transform.EncryptFilesAsync(credentials, fullFileNames, folders[0], true, this);
        });
    }

    public async Task DoWipeAsync(string[] fullFileNames)
    {
        await WithFileAccessErrorCheck(() => Transform().WipeFilesAsync(fullFileNames, this));
    }

    public async Task<XfFileResult[]> DecryptFileToMemoryAsync(string[] files)
    {
        // Starting empty means a failed check returns an empty array rather than null.
        XfFileResult[] results = [];
        await WithFileAccessErrorCheck(async () =>
        {
            var transform = Transform();
            var credentials = await CurrentUser.DecryptionXfCredentialsAsync();
            // Only the first file name is decrypted, whatever the length of files.
            results = await transform.DecryptFileToMemoryAsync(credentials, files[0]);
        });
        return results;
    }

    public async Task ReEncryptAsync(string[] files)
    {
        await WithFileAccessErrorCheck(() => DoReEncryptAsync(files));
    }

    public async Task DoRenameAsync(string[] files)
    {
        // Starting empty means a failed rename fails the length check below and returns early.
        string[] newNames = [];
        await WithFileAccessErrorCheck(async () =>
        {
            newNames = await DoRandomRename(files);
        });

        // A failed rename leaves newNames short; then there is nothing to list.
        if (newNames.Length < files.Length)
        {
            return;
        }

        var renamedList = string.Join(
            Environment.NewLine,
            files.Select((file, i) => Path.GetFileName(file) + " -> " + Path.GetFileName(newNames[i])));

        // The renamed files are listed for the user, one "old -> new" pair per line.
        await RenamedFilesInteraction.Handle(renamedList);
    }

    public async Task WipeFilesAsync(string[] files)
    {
        await WithFileAccessErrorCheck(() => DoWipeAsync(files));
    }

    public async Task DoEncryptNotEncryptedFiles(string[] notEncryptedFiles)
    {
        await WithFileAccessErrorCheck(async () =>
        {
            var credentials = await CurrentUser.EncryptionXfCredentialsAsync();
            // An empty destination folder and wipe set to true are passed through to
            // EncryptFilesAsync.
            await DoEncryptAsync(credentials, notEncryptedFiles, true, String.Empty);
        });
    }

    public async Task DecryptAsync(string[] files)
    {
        await WithFileAccessErrorCheck(() => DoDecryptAsync(files));
    }

    public async Task DoEncryptAsync(
        XfCredentials credentials,
        string[] notEncryptedFullNames,
        bool wipe,
        string destinationFolderFullName)
    {
        // DoEncryptAsync is also called from inside another check, so the same failure may pass
        // through two checks.
        await WithFileAccessErrorCheck(async () => await Transform().
            EncryptFilesAsync(
                credentials,
                notEncryptedFullNames,
                destinationFolderFullName,
                wipe,
                this));
    }

    public async Task DoDecryptAsync(string[] fullFileNames)
    {
        await WithFileAccessErrorCheck(async () =>
        {
            var transform = Transform();

            var credentials = await CurrentUser.DecryptionXfCredentialsAsync();
            await transform.DecryptFilesAsync(credentials, fullFileNames, this);
        });
    }

    public Func<Task<bool>> ReEncryptOpenFilesJob(OpenFile[] openFiles)
    {
        // Nothing runs when the job is built; the work and the bool from WithFileAccessErrorCheck
        // come only when the returned delegate is invoked.
        return async () => await WithFileAccessErrorCheck(async () =>
        {
            var transform = Transform();
            var credentials = await CurrentUser.DecryptionXfCredentialsAsync();
            var results = await transform.ReEncryptOpenFilesAsync(credentials, openFiles, this);

            FilesDone = results.Length - results.Failed().Length;
        });
    }
}
