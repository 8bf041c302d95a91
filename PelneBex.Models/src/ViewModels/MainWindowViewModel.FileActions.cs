using System.IO.Enumeration;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using Gardavex.Licensing;
using Gardavex.Sdk.Extensions;
using Gardavex.Sdk.Models;
using Gardavex.Texts;
using Gardavex.Words;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    private static readonly string[] DateFormats =
        ["yyyy-MM-dd_HHmmss", "MM-dd HH:mm"];

    /// <summary>
    /// Decrypts the file with the current user's credentials into the documents folder and opens it.
    /// </summary>
    private async Task DoOpenAsync(string encryptedFullName)
    {
        await WithFileAccessErrorCheck(async () => await Transform().DecryptAndOpenAsync(await CurrentUser.DecryptionXfCredentialsAsync(), encryptedFullName, this));
    }

    private async Task SelectFilesAndEncryptToFolderForAsync(
        Sdk.Models.XfCredentials credentials)
    {
        await EncryptCopyForAsync(credentials);
    }

    /// <summary>
    /// Selects files and a destination folder, then encrypts the files there; wipe removes the sources.
    /// </summary>
    private async Task SelectFilesAndEncryptToFolderAsync(
        Sdk.Models.XfCredentials credentials,
        string? startFolder, bool wipe)
    {
        await SelectFilesForEncryptionTask(credentials, wipe, startFolder);
    }

    private async Task<string[]> SelectFilesFromFolderRecursively(Func<string[], string[]> filter)
    {
        return await SelectFolderFilesAsync(filter);
    }

    /// <summary>
    /// Hands dropped, pasted or command-line paths to the open-files handling.
    /// </summary>
    private async Task<bool> EncryptDecryptOpenLicenseAsync(string[] paths)
    {
        return await HandleOpenFilesAsync(paths);
    }

    private async Task<bool> ManyFilesOk(int count)
    {
        if (count == 0)
        {
            return false;
        }

        return await Confirm(count);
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
                .Where(fn => !platform.IgnoreFilePatterns.Any(p => FileSystemName.MatchesSimpleExpression(p, fn.Name, true)))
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

        // Each call makes a new token source and replaces the one that was there before, and the
        // last run's file count gives way to this run's progress.
        BusyCancellation = new();
        FilesDone = -1;
        ThreadBusyCount = single
            ? 1
            : ThreadBusyCount + 1;

        try
        {
            await action();
        }
        catch (Sdk.XfException canceled) when (canceled.ExitCode == XfStatus.OperationCanceled)
        {
            // Cancel stopped the tool; the progress bar shows the run as canceled.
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
