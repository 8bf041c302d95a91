using System.Collections.ObjectModel;
using PelneBex.Models.Abstractions;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Operations;

/// <summary>
/// Validates a batch of file pairs up front and then hands them out in fixed-size slices, smallest
/// source first, so that no work starts on a batch that would fail partway.
/// </summary>
internal class WorkLoad
{
    private int _slice;

    public long TotalBytes { get; private set; }

    private XfFilePair[] Work { get; set; } = [];

    private IList<XfFilePair> NonExisting { get; } = new List<XfFilePair>();

    private IList<XfFilePair> InsufficientRights { get; } = new List<XfFilePair>();

    private IList<XfFilePair> RelatedAccess { get; } = new List<XfFilePair>();

    private readonly int _sliceSize = 10;

    private WorkLoad() { }

    public static async Task<WorkLoad> CreateAsync(IEnumerable<XfFilePair> pairs, IModelPlatform platform, IOpenFilesCache openFilesCache, bool sourceWrite)
    {
        WorkLoad workLoad = new();
        // Each rejected pair lands in exactly one of the three failure lists; only pairs that pass
        // every check are returned here.
        XfFilePair[] unsorted = await workLoad.VerifyAsync(pairs, platform, openFilesCache, sourceWrite).ConfigureAwait(ConfigureAwaitOptions.ContinueOnCapturedContext);
        // Sorting by source length means the earliest slices hold the smallest files.
        workLoad.Work = unsorted.OrderBy(p => p.SourceLength).ToArray();

        // The failure kinds are reported in a fixed priority: missing files first, then rights,
        // then sandboxing. Only the first non-empty list is thrown, so later kinds are not
        // reported until the earlier ones are resolved.
        if (workLoad.NonExisting.Count > 0)
        {
            throw new EzException("Some files do not exist", EzStatus.NonExisting, workLoad.NonExisting.Select(fp => fp.SourceFullName));
        }

        if (workLoad.InsufficientRights.Count > 0)
        {
            throw new EzException("Some files can't be written or deleted", EzStatus.InsufficientRights, workLoad.InsufficientRights.Select(fp => fp.SourceFullName));
        }

        if (workLoad.RelatedAccess.Count > 0)
        {
            // Only file names are reported here, not full paths.
            throw new EzException("Some related files can't be created because of sandboxing", EzStatus.RelatedAccess, workLoad.RelatedAccess.Select(fp => Path.GetFileName(fp.SourceFullName)));
        }

        // This is computed only after every check has passed, so it never counts rejected pairs.
        workLoad.TotalBytes = workLoad.Work.Sum(p => p.SourceLength);
        return workLoad;
    }

    // Returns a slice of "work/files" to be handled in one "batch" operation, with a size of
    // sliceSize or less. When all work has been handed out, an empty slice is returned.
    public IEnumerable<XfFilePair> SliceOfWork() => SliceOfWork(_sliceSize);

    /// <summary>
    /// Each call advances the internal cursor, so calls must not be mixed with different sizes. The
    /// offset is the slice count times the size of the current call.
    /// </summary>
    public IEnumerable<XfFilePair> SliceOfWork(int sliceSize)
    {
        int offset = _slice * sliceSize;
        if (offset >= Work.Length)
        {
            return [];
        }

        // For example, with 23 pairs and a size of 10, calls return 10, 10 and then 23 % 10 = 3
        // pairs, and after that an empty slice.
        int count = (offset + sliceSize) > Work.Length
            ? Work.Length % sliceSize
            : sliceSize;

        // The segment is a view over Work, not a copy.
        ArraySegment<XfFilePair> segment = new(Work, offset, count);
        _slice++;

        return segment;
    }

    /// <summary>
    /// Sorts each pair into the accessible result or a failure list, running cheap checks before
    /// the asynchronous platform and cache lookups.
    /// </summary>
    private async Task<XfFilePair[]> VerifyAsync(IEnumerable<XfFilePair> pairs, IModelPlatform platform, IOpenFilesCache openFilesCache, bool sourceWrite)
    {
        Collection<string> checkedDestinationFolders = [];
        List<XfFilePair> accessiblePairs = [];
        foreach (XfFilePair xfFilePair in pairs)
        {
            FileInfo source = new(xfFilePair.SourceFullName);
            if (!source.Exists)
            {
                NonExisting.Add(xfFilePair);
                continue;
            }

            //If we don't have a directory. And it's read-only for backup (delete original).
            if (source.DirectoryName == null || (sourceWrite && source.IsReadOnly))
            {
                InsufficientRights.Add(xfFilePair);
                continue;
            }

            // Short-circuits, so the platform is queried only when the source will be written.
            bool isSandboxSingleDocument = sourceWrite && await platform.IsSandboxSingleDocumentAsync(xfFilePair.SourceFullName).ConfigureAwait(ConfigureAwaitOptions.ContinueOnCapturedContext);

            //If we don't have a writable folder, or can't create a related file, we can't do this.
            if (sourceWrite
                && (isSandboxSingleDocument || !Extensions.CanWriteRelated(xfFilePair.SourceFullName, platform, false)))
            {
                (isSandboxSingleDocument ? RelatedAccess : InsufficientRights).Add(xfFilePair);
                continue;
            }

            //If this is already open for writing, we can't.
            if (sourceWrite && await openFilesCache.LookupEncryptedAsync(xfFilePair.SourceFullName).ConfigureAwait(ConfigureAwaitOptions.ContinueOnCapturedContext) is not null)
            {
                // A pair already open in encrypted form cannot be written in place.
                InsufficientRights.Add(xfFilePair);
                continue;
            }

            //Validate that we can open the input file, i.e. we have read access (and possibly also write access if this is in-place).
            try
            {
                using FileStream inputFileStream = source.Open(FileMode.Open, sourceWrite ? FileAccess.ReadWrite : FileAccess.Read, sourceWrite ? FileShare.None : FileShare.Read);
            }
            catch
            {
                // Any open failure is treated as insufficient rights, whatever its cause.
                InsufficientRights.Add(xfFilePair);
                continue;
            }

            //The destination directory is needed only if not in-place.
            if (xfFilePair.TargetFullName.Length == 0)
            {
                // An empty target means in-place work, so there is no destination folder to check.
                accessiblePairs.Add(xfFilePair);
                continue;
            }

            DirectoryInfo destinationDirectory;
            // The target may name a folder or a file path; for a file path, its parent folder is
            // checked.
            if (Directory.Exists(xfFilePair.TargetFullName))
            {
                destinationDirectory = new DirectoryInfo(xfFilePair.TargetFullName);
            }
            else
            {
                string? path = Path.GetDirectoryName(xfFilePair.TargetFullName);
                if (path is null)
                {
                    InsufficientRights.Add(xfFilePair);
                    continue;
                }

                destinationDirectory = new DirectoryInfo(path);
            }

            //If we already know that the target folder is writable/sandboxed based on a previous file, there is no need to redo this work.
            if (!checkedDestinationFolders.Contains(destinationDirectory.FullName))
            {
                bool isTargetSandboxSingleDocument = await platform.IsSandboxSingleDocumentAsync(destinationDirectory.FullName).ConfigureAwait(ConfigureAwaitOptions.ContinueOnCapturedContext);
                // When writing in place in the source folder, that folder was already checked
                // above.
                if (!sourceWrite || destinationDirectory.FullName != source.DirectoryName)
                {
                    //Unless the source folder was already checked above, verify that we can create a related file in the destination folder.
                    if (isTargetSandboxSingleDocument || !Extensions.CanWriteRelated(destinationDirectory.FullName, platform, false))
                    {
                        (isTargetSandboxSingleDocument ? RelatedAccess : InsufficientRights).Add(xfFilePair);
                        continue;
                    }
                }

                checkedDestinationFolders.Add(destinationDirectory.FullName);
            }

            accessiblePairs.Add(xfFilePair);
        }

        return accessiblePairs.ToArray();
    }
}
