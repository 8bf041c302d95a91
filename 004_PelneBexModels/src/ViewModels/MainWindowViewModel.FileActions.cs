using System.IO.Enumeration;
using Avalonia;
using Avalonia.Platform.Storage;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Diagnostics;
using PelneBex.Models.Errors;
using Gardavex.Licensing;
using Gardavex.Sdk.Extensions;
using Gardavex.Sdk.Models;
using Gardavex.Texts;
using Gardavex.Words;
using Ako = Gardavex.Licensing.Ako;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    private static readonly string[] DateFormats =
        ["yyyy-MM-dd_HHmmss", "MM-dd HH:mm"];

    /// <summary>
    /// Without a valid address there are no credentials to decrypt with, so the user gets a message
    /// and nothing is opened.
    /// </summary>
    private async Task DoOpenAsync(string encryptedFullName)
    {
        if (!ViaAdress.IsValidAddress)
        {
            ServiceMessage = "From no from reach to here.";
            await Message101.OffAsync();

            return;
        }

        // Credentials are fetched only after the address check passes. The callback asks the
        // background for a private key only when one is needed.
        var credentials = await ViaAdress.GetCredentialsAsync(
            gtd => Message101.SendAsync<SelectPrivateKeyForBackground, RxVoid, nint>(default));

        await MainLogic.DecryptOpenDocumentWithWindowAsync(encryptedFullName, credentials);
    }

    private async Task SelectFilesAndEncryptToFolderForAsync(
        Sdk.Models.XfCredentials credentials)
    {
        await SelectFilesAndEncryptToFolderAsync(credentials, MainModel.RememberedEncryptFolder, false);
    }

    /// <summary>
    /// When wipe is true, each source file is wiped before it is encrypted. The finished document
    /// is copied into resultFolder and then wiped from its working place.
    /// </summary>
    private async Task SelectFilesAndEncryptToFolderAsync(
        Sdk.Models.XfCredentials credentials,
        string? startFolder, bool wipe)
    {
        var (filesToEncrypt, resultFolder) =
            await SelectFilesAndToFolderAsync(startFolder);

        // An empty file list and an empty folder both end here with the same "+0" message, and
        // nothing is encrypted.
        if (filesToEncrypt.Length == 0)
        {
            ServiceMessage = string.Format(UiTexts.SelectFilesTitle, "+0");
            return;
        }

        if (resultFolder.Length == 0)
        {
            ServiceMessage = string.Format(UiTexts.SelectFilesTitle, "+0");
            return;
        }

        var i = 0;
        try
        {
            // The background queue is paused for the whole batch. The finally block restarts it,
            // even when credentials fail partway through.
            Sdk.Services.BusyQueue.Suspend();
            foreach (var fullFileName in filesToEncrypt)
            {
                if (wipe)
                {
                    await settings.WipeFileAsync(fullFileName);
                }

                var xf = await new Sdk.Models.XfDocument(fullFileName).CreateNewAsync(
                    c => credentials, (progress, action) =>
                    {
                        ServiceMessage = string.Format(UiTexts.EncryptingFileProgress, action,
                            fullFileName, progress);

                        broadcast.Raise(new(progress));
                    });
                // The counter is 1-based here, so the third of five files reads "3 of 5". The
                // recent-items count is taken before this file is added.
                ServiceMessage = string.Format(UiTexts.SelectFilesReady, ++i, filesToEncrypt.Length, xf.FileName,
                    MainModel.Last10EncryptedItems.Count);

                void DoNothingNext(Action action)
                {
                }

                await xf.CopyToAndWipeAsync(Path.Combine(resultFolder, xf.FileName), settings.WipeFileAsync, DoNothingNext);
                MainModel.Last10EncryptedItems.Add(Path.Combine(resultFolder, xf.FileName));

                // This is set for each file but saved only once, after the loop. A
                // BadCredentialsException skips the save, so the already encrypted files are not
                // saved as remembered either.
                MainModel.RememberedEncryptFolder = resultFolder;
            }

            // This is reached only after every file has been encrypted and copied.
            await MainModel.SaveUserDataModelAsync();
        }
        catch (BadCredentialsException e)
        {
            ServiceMessage = UiTextLine.Grab(e.Message, 0);
        }
        finally
        {
            Sdk.Services.BusyQueue.Restart();
        }
    }

    /// <summary>
    /// Both pickers start at startFolder if it resolves, and otherwise at the open-files directory.
    /// Documents that already have the Xf extension are always dropped.
    /// </summary>
    private async Task<(string[] FilesToEncrypt, string ResultFolder)> SelectFilesAndToFolderAsync(string? startFolder)
    {
        var topLevel = ShareUtility.GetTopLevelFromApplicationLifetime();

        var filesToEncrypt = await topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = true,
            Title = UiTexts.SelectFilesTitle,
            SuggestedStartLocation = await topLevel.StorageProvider.TryGetFolderFromPathAsync(startFolder ?? string.Empty)
                                     ?? await topLevel.StorageProvider.TryGetFolderFromPathAsync(CurrentUser.OpenFilesDirectory.FullName)
        });

        var resultFolder = await topLevel.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            AllowMultiple = false,
            Title = UiTexts.SelectResultFolderTitle,
            SuggestedStartLocation = await topLevel.StorageProvider.TryGetFolderFromPathAsync(startFolder ?? string.Empty)
                                     ?? await topLevel.StorageProvider.TryGetFolderFromPathAsync(CurrentUser.OpenFilesDirectory.FullName)
        });
        // Cancelling the result folder cancels the whole operation, even when files were chosen.
        if (resultFolder.Count == 0)
        {
            return ([], string.Empty);
        }

        // Choosing no files is not a cancel. It opens a second picker, and every file under that
        // folder, at any depth, is taken.
        if (filesToEncrypt.Count == 0)
        {
            var filesInFolder = await SelectFilesFromFolderRecursively(files => files.Where(IsNotXf).ToArray());
            return (filesInFolder, resultFolder[0].Path.LocalPath);
        }

        return
        (
            [.. filesToEncrypt.Select(p => p.Path.LocalPath).Where(IsNotXf)],
            resultFolder[0].Path.LocalPath
        );
    }

    private async Task<string[]> SelectFilesFromFolderRecursively(Func<string[], string[]> filter)
    {
        var folderTask = ShareUtility.GetTopLevelFromApplicationLifetime().StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            AllowMultiple = false,
            Title = UiTexts.SelectSourceFolderTitle
        });

        // A cancelled folder picker gives an empty array, so the filter still runs and the caller
        // sees zero files.
        var files = await folderTask.ContinueWith(t  => t.Result.Count == 0 
            ? []
            : Directory.GetFiles(t.Result[0].Path.LocalPath, "*.*", SearchOption.AllDirectories));

        return filter(files);
    }

    /// <summary>
    /// complete and sticky are passed into each wipe call and read back, so the outcome builds up
    /// across the whole list instead of being reset for each file.
    /// </summary>
    private async Task DoWipeAsync(string[] fullFileNames)
    {
        var complete = FileWipeOutcome.Completed;
        var sticky = FileWipeOutcome.None;
        var done = 0;

        foreach (var fullFileName in fullFileNames)
        {
            if (this is not IWorkModel busy)
            {
                continue;
            }

            // Cancellation is checked before each file. Files already wiped stay wiped, and the
            // message reports how many were done and how many remain.
            if (busy.CancelCommand.CanExecute(default))
            {
                ServiceMessage = string.Format(UiTexts.WipeOutcomeMessage, "Cancel", done, fullFileNames.Length, fullFileNames.Length - done, done == fullFileNames.Length ? "0" : string.Empty, "?");
                return;
            }

            ServiceMessage = $"Wiping {Path.GetFileName(fullFileName)} ...";
            // These short delays give the UI time to show the per-file status before and after
            // each wipe.
            await Task.Delay(10);
            (complete, sticky) = await settings.WipeFileAsync(fullFileName, complete, sticky);
            await Task.Delay(20);
            ServiceMessage = string.Format(UiTexts.WipeOutcomeMessage, complete, ++done, fullFileNames.Length, fullFileNames.Length - done,
                done == fullFileNames.Length ? "0" : string.Empty, "?");
        }
        await Task.Delay(10);
        ServiceMessage = string.Format(UiTexts.WipeOutcomeMessage, complete, ++done, fullFileNames.Length, fullFileNames.Length - done,
            done == fullFileNames.Length ? "0" : string.Empty, done == fullFileNames.Length ? complete : FileWipeOutcome.None);
    }

    /// <summary>
    /// A failed licence update, a wipe-list file or a backup file stops processing of the remaining
    /// paths. Every path through this method returns false. Paths that no longer exist are skipped
    /// quietly.
    /// </summary>
    private async Task<bool> EncryptDecryptOpenLicenseAsync(string[] paths)
    {
        foreach (var path in paths)
        {
            if (!File.Exists(path))
            {
                continue;
            }

            var filename = Path.GetFileName(path);

            if (filename.Equals(settings.LicenseDistributionFileName, StringComparison.OrdinalIgnoreCase)
                || filename.Equals(settings.LicenseFileName, StringComparison.OrdinalIgnoreCase))
            {
                if (!await TryUpdateLicenseAsync(await File.ReadAllTextAsync(path)))
                {
                    ServiceMessage = string.Format(UiTexts.ApiCode301Message, Path.GetFileName(path));

                    return false;
                }

                continue;
            }

            if (filename.Equals(settings.WipeFileName, StringComparison.OrdinalIgnoreCase) || filename.EndsWith($".{settings.WipeFileName}", StringComparison.OrdinalIgnoreCase))
            {
                ServiceMessage = string.Format(UiTexts.WipeOutcomeMessage, "Invalid", 0, 0, 0, "0", FileWipeOutcome.None);

                return false;
            }

            if (filename.Equals(settings.BackupFileName, StringComparison.OrdinalIgnoreCase) || filename.EndsWith($".{settings.BackupFileName}", StringComparison.OrdinalIgnoreCase))
            {
                ServiceMessage = string.Format(UiTexts.BackupValiateMessage);

                return false;
            }

            // Share and profile files are moved, not copied, into the open-files directory. The
            // recent-items list is updated to point at the new location.
            if (filename.EndsWith($".{settings.ShareFileName}", StringComparison.OrdinalIgnoreCase) || filename.EndsWith($".{settings.ProfileFileName}", StringComparison.OrdinalIgnoreCase))
            {
                var destFilename = Path.Combine(CurrentUser.OpenFilesDirectory.FullName, filename);

                // On a name clash a timestamp is put before the extension, giving
                // "name-yyyy-MM-dd_HHmmss.ext". Each pass rebuilds the name from the original
                // focus, so the last date wins; suffixes never pile up.
                if (File.Exists(destFilename))
                {
                    var focus = destFilename;
                    foreach (DateTime date in Confirm.Date.In(DateFormats))
                    {
                        var part = date.ToString(DateFormats.First(), MainLogic.Culture);
                        if (focus.EndsWith($".{settings.ShareFileName}", StringComparison.OrdinalIgnoreCase))
                        {
                            destFilename = $"{focus[..^(settings.ShareFileName.Length + 1)]}-{part}.{settings.ShareFileName}";
                            continue;
                        }
                        destFilename = $"{focus[..^(settings.ProfileFileName.Length + 1)]}-{part}.{settings.ProfileFileName}";
                    }
                }
                File.Move(path, destFilename);
                ServiceMessage = string.Format(UiTexts.DropAccepted, Path.GetFileName(path));

                MainModel.RecentlyUsedItems.Remove(path);
                MainModel.RecentlyUsedItems.Add(destFilename);
                continue;
            }

            // There is no continue here, so a text-record file also goes on to the Xf extension
            // check below.
            if (Path.GetExtension(filename) is var ext1 && TextRecords.FileNameExtension.Equals(ext1, StringComparison.OrdinalIgnoreCase))
            {
                if (File.Exists(path))
                {
                    await Message101.SendAsync<OpenXfBackground, string>(path);
                }
            }

            if (Path.GetExtension(filename) is var ext && XfDocument.Extension.Equals(ext, StringComparison.OrdinalIgnoreCase))
            {
                await Message101.SendAsync<AddXfBackground, string>(path);
                continue;
            }
        }

        return false;
    }

    private async Task<bool> ManyFilesOk(int count)
    {
        if (count == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// This returns leftover files whose names match none of the ignore patterns, compared
    /// case-insensitively and searched at any depth.
    /// </summary>
    private Task<string[]> VerifyDocumentsFolderEmptyAsync()
    {
        if (!CurrentUser.OpenFilesDirectory.Exists)
        {
            return Task.FromResult<string[]>([]);
        }

        var files = CurrentUser.OpenFilesDirectory.GetFiles("*", SearchOption.AllDirectories);
        if (files.Length != 0)
        {
            return Task.FromResult(files
                .Where(fn => !settings.IgnoreFilePatterns.Any(p => FileSystemName.MatchesSimpleExpression(p, fn.Name, true)))
                .Select(fi => fi.FullName)
                .ToArray());
        }

        // Subdirectories are deleted only when no files at all are present. If the only files
        // present match ignore patterns, the result is empty but the folders stay.
        foreach (var directory in CurrentUser.OpenFilesDirectory.GetDirectories())
        {
            directory.Delete(true);
        }

        return Task.FromResult<string[]>([]);
    }

    private async Task<bool> TryUpdateLicenseAsync(string licenseString)
    {
        var topLevel = ShareUtility.GetTopLevelFromApplicationLifetime();
        var activationLicense = await MainLogic.ActivateLicenseAsync(licenseCache);

        License license;
        try
        {
            license = await Ako.UpdateAsync(licenseString, activationLicense,
                CurrentUser.OpenFilesDirectory.FullName);
        }
        catch (ApiCodeException e)
        {
            ServiceMessage = UiTextLine.Grab(e.Message, 0);

            return false;
        }

        var fileName = Path.GetFileName(license.FileName);

        Message101.TryPublish(new CorrectLicense(licenseString), Message.Create<string>(topLevel, fileName));

        return true;
    }

    [Reactive] public partial bool? Cancelable { get; set; } = false;

    [Reactive] public partial CancellationTokenSource? BusyCancellation { get; set; } = null;

    public Interaction<string, RxVoid> CancelInteraction { get; } = new();

    /// <summary>
    /// The token source is disposed before it is cleared, so no reference to a disposed source is
    /// left in the property.
    /// </summary>
    private void UnCancelable()
    {
        Cancelable = false;
        BusyCancellation?.Dispose();
        BusyCancellation = null;
    }

    /// <summary>
    /// With single set, the count is forced to 1 and then back to 0, whatever work was already
    /// counted. Otherwise calls nest, and cancelability is cleared only when the last one ends.
    /// </summary>
    private async Task BeCancelableBusyAsync(bool single, Func<Task> action)
    {
        if (action is null)
        {
            return;
        }

        // Each call makes a new token source and replaces the one that was there before.
        BusyCancellation = new();
        ThreadBusyCount = single
            ? 1
            : ThreadBusyCount + 1;

        try
        {
            await action();
        }
        finally
        {
            ThreadBusyCount = single
                ? 0
                : ThreadBusyCount - 1;

            // The finally block runs even when the action throws, so the busy count is always
            // lowered.
            if (ThreadBusyCount == 0)
            {
                UnCancelable();
            }
        }
    }
}
