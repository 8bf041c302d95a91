/*
 * Holds the inputs for one encryption: a passphrase, recipient and master public keys, a file name
 * with three UTC timestamps, a compression flag and a progress sink. The constructor assigns each
 * argument unchanged and does no validation, so nulls or empty lists pass through to whatever
 * reads them.
 */
namespace Gardavex.Core.Models;

public sealed record EncryptRequest
{
    public EncryptRequest(
        string passphrase,
        IReadOnlyList<PublicKey> recipients,
        IReadOnlyList<PublicKey> masterKeys,
        string originalFileName,
        DateTime creationTimeUtc,
        DateTime lastAccessTimeUtc,
        DateTime lastWriteTimeUtc,
        bool compress,
        IProgress<Progress> progress)
    {
        Passphrase = passphrase;
        Recipients = recipients;
        MasterKeys = masterKeys;
        OriginalFileName = originalFileName;
        CreationTimeUtc = creationTimeUtc;
        LastAccessTimeUtc = lastAccessTimeUtc;
        LastWriteTimeUtc = lastWriteTimeUtc;
        Compress = compress;
        Progress = progress;
    }

    public string Passphrase { get; }
    public IReadOnlyList<PublicKey> Recipients { get; }
    public IReadOnlyList<PublicKey> MasterKeys { get; }
    /// <summary>
    /// OriginalFileName and Compress are the only init-settable properties, so a with expression
    /// can change just these two on a copy.
    /// </summary>
    public string OriginalFileName { get; init; }
    public DateTime CreationTimeUtc { get; }
    public DateTime LastAccessTimeUtc { get; }
    public DateTime LastWriteTimeUtc { get; }
    public bool Compress { get; init; }
    public IProgress<Progress> Progress { get; }
}
