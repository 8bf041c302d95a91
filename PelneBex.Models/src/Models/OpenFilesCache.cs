/*
 * Tracks pairs of decrypted and encrypted files, keyed by decrypted full name, plus a newest-first
 * list of encrypted paths, and saves both through the user's persistent data. SetUserAsync must
 * run before any call that writes the store, because UpdateOpenFilesStateStore throws while the
 * state holders are null. Each change to the open files raises OpenFilesChanged. A background task
 * filters the recent list down to paths that still exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;

using Gardavex.Common;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Models;

internal sealed class OpenFilesCache
    : IOpenFilesCache, IDisposable
{
    /// <summary>
    /// AvailableRecentFiles waits at most this long for the filter task, then returns whatever
    /// snapshot is current.
    /// </summary>
    private static readonly TimeSpan AvailabilityTimeout =
        TimeSpan.FromMilliseconds(100);

    private IOpenProcessMonitor _openProcessMonitor;
    /// <summary>
    /// Keyed by decrypted full name, so adding the same decrypted path again replaces the earlier
    /// pair.
    /// </summary>
    private readonly Dictionary<string, OpenFilePairState>
        _openFiles = [];

    private readonly Signal<RxVoid> _openFilesChanged = new();
    private readonly List<string> _recentFiles = [];
    /// <summary>
    /// The filter task replaces this whole array, so readers see either the old array or the new
    /// one.
    /// </summary>
    private string[] _availableRecentFiles = [];
    private Task _filterTask;
    private IPersistentData<OpenFiles> _openFilesState;
    private IPersistentData<RecentFiles> _recentFilesState;

    public OpenFilesCache(
        IOpenProcessMonitor openProcessMonitor)
    {
        _openProcessMonitor = openProcessMonitor;
    }

    public IReadOnlyList<string> AvailableRecentFiles
    {
        get
        {
            // The wait result is ignored, so slow File.Exists checks can leave the previous or
            // unfiltered list in place.
            _ = StartOrJoinFilterAvailableRecentFiles()
                .Wait(AvailabilityTimeout);

            return _availableRecentFiles;
        }
    }

    public IReadOnlyList<OpenFile> AllOpenFiles
    {
        get
        {
            List<OpenFile> all = [];
            all.AddRange(
                _openFiles.Values.Select(
                    static state => new OpenFile(state)));

            return all.AsReadOnly();
        }
    }

    /// <summary>
    /// StartWith gives each new subscriber one immediate signal before any later changes.
    /// </summary>
    public IObservable<RxVoid> OpenFilesChanged =>
        _openFilesChanged.StartWith(RxVoid.Default);

    public void Dispose() => _openFilesChanged.Dispose();

    public async Task SetUserAsync(
        IUser user)
    {
        _openFilesState = await user.OpenFilesAsync();
        _recentFilesState = await user.RecentFilesAsync();
        // Loaded entries are merged by decrypted name, and entries already in the dictionary are
        // not cleared here.
        foreach (OpenFilePairState item in _openFilesState.Value.Files)
        {
            _openFiles[item.Decrypted.FullName] = item;
        }

        _openFilesChanged.OnNext(RxVoid.Default);

        _recentFiles.Clear();
        _recentFiles.AddRange(_recentFilesState.Value.Files);
        // The unfiltered list is published at once, so readers have data before the existence
        // check finishes.
        _availableRecentFiles = _recentFiles.ToArray();
        _ = StartOrJoinFilterAvailableRecentFiles();
    }

    private Task StartOrJoinFilterAvailableRecentFiles()
    {
        Task task = _filterTask;
        // A new filter starts only when none is running, and otherwise callers join the running
        // task.
        if (task is null || task.IsCompleted)
        {
            // The list is copied so the background task never enumerates it while it changes.
            string[] candidates = _recentFiles.ToArray();
            _ = _filterTask =
                Task.Run(
                    () =>
                        _availableRecentFiles =
                            [.. candidates.Where(File.Exists)]);
        }

        return _filterTask;
    }

    [SuppressMessage(
        "csharpsquid",
        "S2589:Boolean expressions should not be gratuitous")]
    public OpenFile LookupDecrypted(
        string decryptedFullName)
    {
        if (_openFiles.TryGetValue(
            decryptedFullName, out OpenFilePairState value))
        {
            return new OpenFile(value);
        }

        return null;
    }

    public async Task<OpenFile> LookupEncryptedAsync(
        string encryptedFullName)
    {
        // This is a linear scan, because the dictionary is keyed by decrypted name, and the first
        // match wins.
        OpenFilePairState openFile =
            _openFiles.Values.FirstOrDefault(
                i => i.Encrypted.FullName == encryptedFullName);

        if (openFile is null)
        {
            return null;
        }

        // When the decrypted copy is gone, the pair is removed from the cache and the store, and
        // the caller gets null.
        if (!File.Exists(openFile.Decrypted.FullName))
        {
            await RemoveDecryptedAsync(openFile.Decrypted.FullName);
            return null;
        }

        return new OpenFile(openFile);
    }

    public bool IsOpenInProcess(string decryptedFullName) =>
        _openProcessMonitor.IsMonitored(decryptedFullName);

    public async Task AddOrUpdateAsync(
        string encryptedFullName,
        string decryptedFullName,
        string originalName)
    {
        // FileInfo reads length and write time now, and Length throws FileNotFoundException if the
        // file is missing.
        OpenFilePairState openFile =
            new() {
                Decrypted = Metadata(new FileInfo(decryptedFullName)),
                Encrypted = Metadata(new FileInfo(encryptedFullName)),
                OriginalName = originalName,
            };

        _openFiles[openFile.Decrypted.FullName] = openFile;

        _openFilesChanged.OnNext(RxVoid.Default);

        // Only the in-memory list changes here, so the available list reflects it after the next
        // filter run.
        UpdateRecentFiles(_recentFiles, encryptedFullName);

        await UpdateOpenFilesStateStore();
    }

    public async Task ClearRecentFilesAsync()
    {
        _recentFiles.Clear();

        await UpdateOpenFilesStateStore();
    }

    private async Task UpdateOpenFilesStateStore()
    {
        ArgumentNullException.ThrowIfNull(_openFilesState);
        ArgumentNullException.ThrowIfNull(_recentFilesState);

        await using (IEditScope<OpenFiles> editor =
            _openFilesState.BeginEdit())
        {
            // Both full lists are rewritten on every save, and each edit scope is disposed before
            // the next one begins.
            editor.Value.Files = [.. _openFiles.Values];
        }

        await using (IEditScope<RecentFiles> editor =
            _recentFilesState.BeginEdit())
        {
            editor.Value.Files = [.. _recentFiles];
        }
    }

    private static void UpdateRecentFiles(
        IList<string> recentFiles, string encryptedFullName)
    {
        int index;
        // Every copy of the path is removed first, so it appears only once after the insert.
        while ((index = recentFiles.IndexOf(encryptedFullName)) >= 0)
        {
            recentFiles.RemoveAt(index);
        }

        // With 25 entries that do not include the path, this trims to 24, and the insert brings
        // the count back to 25 with the newest at index 0.
        while (recentFiles.Count >= 25)
        {
            recentFiles.RemoveAt(recentFiles.Count - 1);
        }

        recentFiles.Insert(0, encryptedFullName);
    }

    public async Task RemoveDecryptedAsync(
        string decryptedFullName)
    {
        ArgumentNullException.ThrowIfNull(_openFilesState);

        // The result is ignored, so an unknown name still raises the signal, cancels monitoring
        // and rewrites the store.
        _ = _openFiles.Remove(decryptedFullName);

        _openFilesChanged.OnNext(RxVoid.Default);

        _openProcessMonitor.Cancel(decryptedFullName);

        await UpdateOpenFilesStateStore();
    }

    private static FileMetadata Metadata(
        FileInfo fileInfo) =>
        new()
        {
            FullName = fileInfo.FullName,
            LastWriteUtc = fileInfo.LastWriteTimeUtc,
            Length = fileInfo.Length,
        };
}
