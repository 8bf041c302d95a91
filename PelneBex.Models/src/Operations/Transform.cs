/*
 * Encrypts, decrypts, re-encrypts, wipes and randomly renames files by checking the paths,
 * building a WorkLoad and handing its slices to IXfApi one at a time. IXfApi progress messages are
 * turned into per-mille progress on an IWorkModel. Each slice's reported byte count is added to a
 * running base, so the next slice's percentage continues where the last one ended. Decrypted
 * copies opened for viewing are recorded in the user's open-files cache, and
 * ReEncryptOpenFilesAsync later wipes or re-encrypts them and removes their entries. Each
 * validation helper collects every failing path and throws one EzException listing them.
 */
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;
using Gardavex.Texts;

namespace PelneBex.Models.Operations;

internal class Transform : ITransform
{
    private IXfApi xfApi;

    private IUser user;

    private IFileShellOpen shellOpen;

    /// <summary>
    /// Used only by RandomRenameFilesAsync to pick replacement file names.
    /// </summary>
    private RandomNameGenerator nameGenerator;

    private IModelPlatform platform;

    public Transform( IXfApi xfApi, IUser user, IFileShellOpen shell, RandomNameGenerator rnd, IModelPlatform platform )
    {
        this.xfApi = xfApi;
        this.user = user;
        shellOpen = shell;
        nameGenerator = rnd;
        this.platform = platform;
    }

    /// <summary>
    /// Read from the user on each access rather than stored, so every operation uses whatever cache
    /// the user currently exposes.
    /// </summary>
    private IOpenFilesCache OpenFilesCache => user.OpenFilesCache;

    /// <summary>
    /// Paths whose names already mark them as encrypted are dropped when the work load is built,
    /// not rejected. When wipe is set, the progress denominator is doubled to count the source
    /// wipe. For example, 100 bytes of input with wipe gives a total of 200.
    /// </summary>
    public async Task EncryptFilesAsync( XfCredentials credentials, string[] notEncryptedFullNames, string destinationFolderFullName, bool wipe, IWorkModel workModel )
    {
        AssertNotSystemProtected( notEncryptedFullNames );
        WorkLoad forProcessing = await ToWorkLoadAsync( notEncryptedFullNames, destinationFolderFullName, wipe );
        long alreadyCompletedBytes = 0;
        // The loop ends only when SliceOfWork returns an empty batch, so it depends on each call
        // handing out the next unprocessed part of the work load.
        for( XfFilePair[] slice = forProcessing.SliceOfWork().ToArray(); slice.Length > 0; slice = forProcessing.SliceOfWork().ToArray() )
        {
            long thisSliceBytes = await EncryptSliceAsync( credentials,
                slice,
                wipe,
                workModel,
                forProcessing.TotalBytes + (wipe ? forProcessing.TotalBytes : 0),
                alreadyCompletedBytes );
            // The slice's count is the last TotalDone reported inside it, so adding it moves the
            // base for the next slice's percentages.
            alreadyCompletedBytes += thisSliceBytes;
        }
    }

    private async Task<WorkLoad> ToWorkLoadAsync( string[] notEncryptedFullNames, string destinationFolderFullName, bool sourceWrite )
    {
        // Each target path is built from the destination folder, and the compression flag comes
        // from the source name. The sourceWrite argument is the wipe flag, so source write access
        // matters only when the sources will be wiped.
        return await WorkLoad.CreateAsync(
            notEncryptedFullNames.Where( f => !f.IsEncrypted() )
                .Select( f => new XfFilePair( f, f.ToEncryptedName( destinationFolderFullName ), string.Empty, f.CompressBeforeEncrypt() ) ),
            platform,
            OpenFilesCache,
            sourceWrite );
    }

    public async Task<XfEncryptedKeyPair> EncryptKeyPairAsync( XfKeyPair keyPair )
    {
        return await xfApi.EncryptKeyPairAsync( keyPair );
    }

    private async Task<long> EncryptSliceAsync( XfCredentials credentials,
        IEnumerable<XfFilePair> slice,
        bool wipe,
        IWorkModel workModel,
        long totalBytes,
        long alreadyCompletedBytes )
    {
        // Captured by the callback and overwritten by every message, so it ends as the final
        // message's TotalDone. It stays 0 if no message arrives.
        long thisSliceBytes = 0;
        await xfApi.EncryptFilesAsync( credentials,
                false,
                wipe,
                slice,
                m =>
                {
                    thisSliceBytes = ProgressAction( m, workModel, totalBytes, alreadyCompletedBytes );
                } );

        return thisSliceBytes;
    }

    public async Task<XfFileResult[]> ReEncryptFilesAsync( XfCredentials decryptionCredentials,
        XfCredentials encryptionCredentials,
        string[] files,
        IWorkModel workModel )
    {
        // Sources are opened for write because decryption is in place and the decrypted file is
        // then encrypted with wipe.
        WorkLoad forProcessing = await ToDecryptWorkLoadAsync( files, true );
        List<XfFileResult> resultAll = [];

        long alreadyCompletedBytes = 0;
        long totalBytes = forProcessing.TotalBytes * 4;

        // Slices of one file each, so every decrypted file can be re-encrypted before the next
        // file is decrypted.
        for( XfFilePair[] slice = forProcessing.SliceOfWork( 1 ).ToArray(); slice.Length > 0; slice = forProcessing.SliceOfWork( 1 ).ToArray() )
        {
            (long thisSliceBytes, XfFileResult[] resultDecrypted) = await DecryptSliceAsync( decryptionCredentials,
                slice,
                workModel,
                totalBytes,
                alreadyCompletedBytes );
            alreadyCompletedBytes += thisSliceBytes;

            // Index 0 is the only result, because the slice holds a single file.
            XfFileResult decrypted = resultDecrypted[0];
            // The returned array holds only decryption results. The encryption step adds nothing
            // to it.
            resultAll.AddRange( resultDecrypted );

            if( !decrypted.Success )
            {
                // A failed decryption is still reported in the results, but that file is not
                // re-encrypted.
                continue;
            }

            XfFilePair oldSource = slice.First();

            // The decrypted file becomes the source, and the original encrypted path becomes the
            // target.
            XfFilePair decryptedPair = new( decrypted.FileName, oldSource.SourceFullName )
            {
                CompressBeforeEncrypt = decrypted.FileName.CompressBeforeEncrypt()
            };

            // The estimate is replaced with the real figure: add two passes over the decrypted
            // length, minus what decryption reported. For example, a total of 400, 100 bytes
            // reported and 90 decrypted bytes gives 400 + 180 − 100 = 480.
            totalBytes += (decryptedPair.SourceLength * 2) - thisSliceBytes;

            // The wipe flag is true, so the plaintext left by the decryption step is wiped after
            // encrypting.
            long encryptedWritten = await EncryptSliceAsync( encryptionCredentials,
                [decryptedPair],
                true,
                workModel,
                totalBytes,
                alreadyCompletedBytes );
            alreadyCompletedBytes += encryptedWritten;
        }

        return resultAll.ToArray();
    }

    public async Task<XfFileResult[]> DecryptFilesAsync( XfCredentials credentials, string[] files, IWorkModel workModel )
    {
        // Both checks look only at files that exist. Missing or unreadable paths pass here and are
        // handled later by the work load or IXfApi.
        AssertNotZeroLength( files );
        AssertValidGuid( files );

        WorkLoad forProcessing = await ToDecryptWorkLoadAsync( files, true );
        List<XfFileResult> resultAll = [];
        long alreadyCompletedBytes = 0;

        for( XfFilePair[] slice = forProcessing.SliceOfWork().ToArray(); slice.Length > 0; slice = forProcessing.SliceOfWork().ToArray() )
        {
            (long thisSliceBytes, XfFileResult[] decrypted) = await DecryptSliceAsync( credentials,
                slice,
                workModel,
                forProcessing.TotalBytes * 2,
                alreadyCompletedBytes );
            alreadyCompletedBytes += thisSliceBytes;
            resultAll.AddRange( decrypted );
        }

        return resultAll.ToArray();
    }

    public async Task<XfFileResult[]> DecryptFileToMemoryAsync( XfCredentials credentials, string file )
    {
        // Existence is checked first, so a missing file is reported as non-existing rather than as
        // unreadable.
        AssertExists( [file] );
        AssertCanRead( [file] );
        AssertNotZeroLength( [file] );
        AssertValidGuid( [file] );

        // A null result becomes an empty array, and an empty value is reported as failure.
        byte[] value = await xfApi.DecryptFileAsync( credentials, file ) ?? [];

        return
        [
            new XfFileResult( file, string.Empty, value.Length != 0 )
            {
                Value = value
            }
        ];
    }

    private async Task<WorkLoad> ToDecryptWorkLoadAsync( string[] files, bool sourceWrite )
    {
        // The decrypted output goes into the encrypted file's own directory. GetDirectoryName
        // returns null for a root path, which is rejected with an ArgumentException.
        return await WorkLoad.CreateAsync( files.Select( f => new XfFilePair( f, Path.GetDirectoryName( f ) ?? throw new ArgumentException( "Invalid source file name, it can't be a root directory.", nameof( files ) ) ) ),
            platform,
            OpenFilesCache,
            sourceWrite );
    }

    private async Task<(long thisSliceBytes, XfFileResult[] decrypted)> DecryptSliceAsync( XfCredentials credentials,
        IEnumerable<XfFilePair> slice,
        IWorkModel workModel,
        long totalBytes,
        long alreadyCompletedBytes )
    {
        long thisSliceBytes = 0;
        XfFileResult[] decrypted = await xfApi.DecryptFilesInPlaceAsync( credentials,
            slice,
            m =>
            {
                thisSliceBytes = ProgressAction( m, workModel, totalBytes, alreadyCompletedBytes );
            } );

        return (thisSliceBytes, decrypted);
    }

    /// <summary>
    /// Looks up the cache by the encrypted file's full name. On a hit, it returns the decrypted
    /// copy recorded for it.
    /// </summary>
    private async Task<(bool success, FileInfo? info)> TryAlreadyOpenAsync( FileInfo encryptedInfo )
    {
        OpenFile? entry = await OpenFilesCache.LookupEncryptedAsync( encryptedInfo.FullName );
        if( entry is null )
        {
            return (false, null);
        }

        return (true, new FileInfo( entry.DecryptedFullName ));
    }

    public async Task<XfFileResult[]> DecryptAndOpenAsync( XfCredentials credentials, string encryptedFullName, IWorkModel workModel )
    {
        AssertNotSystemProtected( [encryptedFullName] );
        AssertExists( [encryptedFullName] );
        AssertCanRead( [encryptedFullName] );
        AssertNotZeroLength( [encryptedFullName] );
        AssertValidGuid( [encryptedFullName] );

        FileInfo encryptedInfo = new( encryptedFullName );
        (bool success, FileInfo? info) = await TryAlreadyOpenAsync( encryptedInfo );
        FileInfo decryptedInfo = info!;

        if( success )
        {
            // An existing decrypted copy is reopened without decrypting again. It is marked
            // read-only when the encrypted file is a sandboxed single document or cannot be
            // overwritten.
            if( await platform.IsSandboxSingleDocumentAsync( encryptedInfo.FullName ) || !encryptedInfo.CanOverwrite( platform, false ) )
            {
                decryptedInfo.IsReadOnly = true;
            }

            if( !shellOpen.Open( decryptedInfo ) )
            {
                throw new EzException( "Files do not exist.", EzStatus.NonExisting, [decryptedInfo.FullName] );
            }

            return
            [
                new XfFileResult( encryptedInfo.FullName, decryptedInfo.Name, true )
            ];
        }

        // On failure this result is returned unchanged, and nothing is cached or opened.
        XfFileResult[] decryptedFileOrMemory = await DecryptForOpenAsync( credentials, encryptedInfo, workModel );

        if( decryptedFileOrMemory[0].Success )
        {
            decryptedInfo = new FileInfo( decryptedFileOrMemory[0].FileName );
            // The cache entry is written before the shell open, so it remains even if the open
            // fails and throws.
            await OpenFilesCache.AddOrUpdateAsync( encryptedInfo.FullName, decryptedInfo.FullName, decryptedFileOrMemory[0].OriginalFileName );

            if( await platform.IsSandboxSingleDocumentAsync( encryptedInfo.FullName ) || !encryptedInfo.CanOverwrite( platform, false ) )
            {
                decryptedInfo.IsReadOnly = true;
            }

            if( !shellOpen.Open( decryptedInfo ) )
            {
                throw new EzException( "Files do not exist.", EzStatus.NonExisting, [decryptedInfo.FullName] );
            }
        }

        return decryptedFileOrMemory;
    }

    public async Task<XfFileResult[]> ReEncryptOpenFilesAsync( XfCredentials credentials, IEnumerable<OpenFile> openFiles, IWorkModel workModel )
    {
        ArgumentNullException.ThrowIfNull( openFiles );

        List<OpenFile> wipeOnly = [];
        List<OpenFile> encryptAndWipe = [];
        List<OpenFile> nonExisting = [];
        List<OpenFile> locked = [];
        List<XfFileResult> results = [];

        long totalBytes = 0;

        // Each entry is sorted into one of four groups. The total counts a wipe-only file once and
        // a re-encrypted file twice, once for encrypting and once for wiping.
        foreach( OpenFile entry in openFiles )
        {
            FileInfo decryptedInfo = new( entry.DecryptedFullName );
            switch( decryptedInfo.ToReEncryptAction( entry, OpenFilesCache ) )
            {
                case ReEncryptAction.NonExisting:
                    nonExisting.Add( entry );
                    break;
                case ReEncryptAction.Locked:
                    locked.Add( entry );
                    break;
                case ReEncryptAction.WipeOnly:
                    totalBytes += decryptedInfo.Length;
                    wipeOnly.Add( entry );
                    break;
                case ReEncryptAction.ReEncrypt:
                    totalBytes += 2 * decryptedInfo.Length;
                    encryptAndWipe.Add( entry );
                    break;
            }
        }

        // Entries whose decrypted copy is gone only lose their cache entry and are reported as
        // successful.
        foreach( OpenFile removeOnly in nonExisting )
        {
            await OpenFilesCache.RemoveDecryptedAsync( removeOnly.DecryptedFullName );
            results.Add( new XfFileResult( removeOnly.EncryptedFullName, removeOnly.OriginalName, true ) );
        }

        // This base carries on from the wipe loop into the encrypt loop, so both share one
        // progress bar.
        long alreadyCompletedBytes = 0;
        foreach( OpenFile entry in wipeOnly )
        {
            FileInfo decrypted = new( entry.DecryptedFullName );
            bool changeAttributes = decrypted.IsReadOnly;

            // Read-only is cleared so the wipe can write the file. If the wipe throws, the
            // attribute is restored when the file still exists, and the exception is passed on.
            decrypted.IsReadOnly = false;
            long thisFileBytes = 0;
            try
            {
                await xfApi.WipeFilesAsync( new[] { entry.DecryptedFullName }, m =>
                {
                    thisFileBytes = ProgressAction( m, workModel, totalBytes, alreadyCompletedBytes );
                } );
            }
            catch
            {
                decrypted.Refresh();
                if( decrypted.Exists & changeAttributes )
                {
                    decrypted.IsReadOnly = true;
                }
                throw;
            }

            alreadyCompletedBytes += thisFileBytes;
            await OpenFilesCache.RemoveDecryptedAsync( entry.DecryptedFullName );
            results.Add( new XfFileResult( entry.EncryptedFullName, entry.OriginalName, true ) );
        }

        foreach( OpenFile entry in encryptAndWipe )
        {
            long thisFileBytes = 0;
            // The file pair comes from the cache entry, with wipe set. The IXfApi result is
            // discarded, and the entry is reported as successful.
            _ = await xfApi.EncryptFilesAsync( credentials,
                true,
                true,
                new[] { entry.ToXfFilePair() },
                m =>
                {
                    thisFileBytes = ProgressAction( m, workModel, totalBytes, alreadyCompletedBytes );
                } );
            alreadyCompletedBytes += thisFileBytes;
            await OpenFilesCache.RemoveDecryptedAsync( entry.DecryptedFullName );
            results.Add( new XfFileResult( entry.EncryptedFullName, entry.OriginalName, true ) );
        }

        // Locked entries stay in the cache and are reported as failures.
        foreach( OpenFile lockedEntry in locked )
        {
            results.Add( new XfFileResult( lockedEntry.EncryptedFullName, lockedEntry.OriginalName, false ) );
        }

        return results.ToArray();
    }

    public async Task<string[]> RandomRenameFilesAsync( string[] fileFullNames, IWorkModel workModel )
    {
        // All paths are checked before anything is renamed, so a bad path stops the whole batch.
        AssertNotSystemProtected( fileFullNames );
        AssertExists( fileFullNames );
        await AssertCanWriteRelatedAsync( fileFullNames );
        AssertCanReadWrite( fileFullNames );
        await AssertCanSourceWriteAsync( fileFullNames );

        int done = 0;
        string[] newFileFullNames = new string[fileFullNames.Length];
        for( int i = 0; i < fileFullNames.Length; i++ )
        {
            // Draws 8-character random names in the same directory, keeping the extension, until
            // none collides with an existing file.
            do
            {
                string newName = nameGenerator.RandomWord( 8 );

                newFileFullNames[i] = Path.Combine( Path.GetDirectoryName( fileFullNames[i] )!, newName + Path.GetExtension( fileFullNames[i] ) );
            }
            while( File.Exists( newFileFullNames[i] ) );

            File.Move( fileFullNames[i], newFileFullNames[i] );

            ++done;
            // For example, with 3 files progress goes 333, 666 and 1000, and the last value is
            // clamped to 999.
            WorkDoneProgress( workModel, (done * 1000) / fileFullNames.Length );
        }

        return newFileFullNames;
    }

    public async Task WipeFilesAsync( string[] files, IWorkModel workModel )
    {
        AssertNotSystemProtected( files );

        // There is no destination, because wiping only touches the sources. The denominator is the
        // plain total of bytes.
        WorkLoad forProcessing = await WorkLoad.CreateAsync( files.Select( f => new XfFilePair( f, string.Empty ) ), platform, OpenFilesCache, true );
        long alreadyCompletedBytes = 0;
        for( XfFilePair[] slice = forProcessing.SliceOfWork().ToArray(); slice.Length > 0; slice = forProcessing.SliceOfWork().ToArray() )
        {
            long thisSliceBytes = await WipeSliceAsync( slice, workModel, forProcessing.TotalBytes, alreadyCompletedBytes );
            alreadyCompletedBytes += thisSliceBytes;
        }
    }

    private async Task<long> WipeSliceAsync( IEnumerable<XfFilePair> slice, IWorkModel workModel, long totalBytes, long alreadyCompletedBytes )
    {
        long thisSliceBytes = 0;
        await xfApi.WipeFilesAsync( slice.Select( s => s.SourceFullName ),
                m =>
                {
                    thisSliceBytes = ProgressAction( m, workModel, totalBytes, alreadyCompletedBytes );
                } );

        return thisSliceBytes;
    }

    private async Task<XfFileResult[]> DecryptForOpenAsync( XfCredentials credentials, FileInfo encrypted, IWorkModel workModel )
    {
        long totalBytes = encrypted.Length;
        // The file is decrypted into the user's open-files directory. Progress uses a base of 0
        // and the encrypted length as its total.
        XfFileResult[] decryptedFiles = await xfApi.DecryptToAndKeepFileAsync( credentials,
            encrypted,
            user.OpenFilesDirectory,
            m =>
            {
                _ = ProgressAction( m, workModel, totalBytes, 0 );
            } );

        return decryptedFiles;
    }

    private static long ProgressAction( XfMessage m, IWorkModel workModel, long totalBytes, long alreadyCompletedBytes )
    {
        if( totalBytes > 0 )
        {
            // For example, a base of 200, TotalDone of 50 and a total of 1000 gives 250. The check
            // on total avoids division by zero.
            int perMille = (int) (((alreadyCompletedBytes + m.TotalDone) * 1000) / totalBytes);
            WorkDoneProgress( workModel, perMille );
        }

        // Returns the cumulative count, which the callers store as the bytes done for the slice or
        // file.
        return m.TotalDone;
    }

    private static void WorkDoneProgress( IWorkModel workModel, int permilleDone )
    {
        // Clamped to 10 through 999, so a running operation never reads as 0 or as finished. For
        // example, 3 becomes 10 and 1000 becomes 999.
        permilleDone = permilleDone < 10 ? 10 : permilleDone > 999 ? 999 : permilleDone;

        // A changed value resets WorkTicker. An unchanged one increments it, so the ticker counts
        // messages received since progress last moved.
        if( permilleDone != workModel.PermilleWorkDone )
        {
            workModel.WorkTicker = 0;
            workModel.PermilleWorkDone = permilleDone;
        }
        else
        {
            ++workModel.WorkTicker;
        }
    }

    private static void AssertNotSystemProtected( IEnumerable<string> paths )
    {
        string[] restricted = paths.Where( SpecialFolders.IsInSystemProtectedFile ).ToArray();
        if( restricted.Length > 0 )
        {
            throw new EzException( "Files are in a system protected location.", EzStatus.SystemProtected, restricted );
        }
    }

    private static void AssertExists( IEnumerable<string> paths )
    {
        string[] absent = paths.Where( p => !File.Exists( p ) ).ToArray();
        if( absent.Length > 0 )
        {
            throw new EzException( "Files do not exist.", EzStatus.NonExisting, absent );
        }
    }

    private static void AssertNotZeroLength( IEnumerable<string> paths )
    {
        // Missing files are skipped here and are left to other checks.
        string[] zero = paths.Where( p => File.Exists( p ) && new FileInfo( p ).Length == 0 ).ToArray();
        if( zero.Length > 0 )
        {
            throw new EzException( "Files are empty.", EzStatus.ZeroLength, zero );
        }
    }

    private async Task AssertCanSourceWriteAsync( IEnumerable<string> paths )
    {
        List<string> openFiles = [];

        foreach( string s in paths )
        {
            // A path found in the cache as an encrypted source with an open decrypted copy counts
            // as not writable.
            if( await OpenFilesCache.LookupEncryptedAsync( s ) is not null )
            {
                openFiles.Add( s );
            }
        }

        if( openFiles.Count > 0 )
        {
            throw new EzException( "Files can't be written.", EzStatus.InsufficientRights, openFiles );
        }
    }

    private static void AssertValidGuid( IEnumerable<string> paths )
    {
        // Only existing, readable files are checked, so unreadable ones are not reported as
        // unencrypted.
        string[] missingMagicGuid = paths.Where( p => File.Exists( p ) && CanRead( p ) && !IsEncrypted( p ) ).ToArray();
        if( missingMagicGuid.Length > 0 )
        {
            throw new EzException( "Files do not start with a valid GUID.", EzStatus.NotEncrypted, missingMagicGuid );
        }
    }

    private static void AssertCanReadWrite( IEnumerable<string> paths )
    {
        string[] denied = paths.Where( p => !CanReadWrite( p ) ).ToArray();
        if( denied.Length > 0 )
        {
            throw new EzException( "Files can't be written.", EzStatus.InsufficientRights, denied );
        }
    }

    private static bool CanReadWrite( string path )
    {
        FileInfo f = new( path );
        try
        {
            // Opened with FileShare.None, so a file held open elsewhere fails the check. Any
            // exception gives false.
            using( _ = f.Open( FileMode.Open, FileAccess.ReadWrite, FileShare.None ) )
            {
                return true;
            }
        }
        catch
        {
            return false;
        }
    }

    private async Task AssertCanWriteRelatedAsync( IEnumerable<string> paths )
    {
        List<string> sandboxed = [];
        List<string> readOnly = [];

        string[] pathsArray = paths.ToArray();

        foreach( string s in pathsArray )
        {
            // A sandboxed file is reported only as sandboxed, even if it would also fail the write
            // check. The sandbox error is thrown first, and both errors list bare file names
            // rather than full paths.
            if( await platform.IsSandboxSingleDocumentAsync( s ) )
            {
                sandboxed.Add( Path.GetFileName( s ) );
            }
            else if( !Extensions.CanWriteRelated( s, platform, false ) )
            {
                readOnly.Add( Path.GetFileName( s ) );
            }
        }

        if( sandboxed.Count > 0 )
        {
            throw new EzException( "Related files can't be created because of sandboxing.", EzStatus.RelatedAccess, sandboxed );
        }

        if( readOnly.Count > 0 )
        {
            throw new EzException( "Related files can't be created because the directory can't be written.", EzStatus.InsufficientRights, readOnly );
        }
    }

    private static void AssertCanRead( IEnumerable<string> paths )
    {
        string[] denied = paths.Where( p => !CanRead( p ) ).ToArray();
        if( denied.Length > 0 )
        {
            throw new EzException( "Files can't be read.", EzStatus.InsufficientRights, denied );
        }
    }

    private static bool CanRead( string path )
    {
        FileInfo f = new( path );
        try
        {
            // Any open or access failure gives false.
            using( _ = f.Open( FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
                return true;
            }
        }
        catch
        {
            return false;
        }
    }

    internal static bool IsEncrypted( string path )
    {
        using( FileStream f = File.OpenRead( path ) )
        {
            byte[] guid = new byte[16];
            // A file shorter than 16 bytes cannot hold the marker, so it counts as not encrypted.
            if( f.Length < guid.Length )
            {
                return false;
            }

            f.ReadExactly( guid );

            // The first 16 bytes are read as a Guid and compared with MagicGuid.Value.
            return new Guid( guid ) == MagicGuid.Value;
        }
    }
}
