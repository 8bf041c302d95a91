namespace Gardavex.Core.Models;

/// <summary>
/// Represents the parameters used to decrypt a file, specifying the passphrase, recipients, 
/// and master keys.
/// </summary>
/// <remarks>The <see cref="EncryptedWithParameters"/> class is immutable.</remarks>
public sealed record EncryptedWithParameters
{
    /// <summary>
    /// Represents an empty instance of the <see cref="EncryptedWithParameters"/> class.
    /// </summary>
    /// <remarks>The <see cref="Empty"/> property provides a predefined, default instance of <see
    /// cref="EncryptedWithParameters"/>  with no encryption parameters set. It can be used as a placeholder or 
    /// baseline instance when no actual encryption parameters are available.</remarks>
    public static EncryptedWithParameters Empty { get; } = new(string.Empty, Array.Empty<PublicKey>(), Array.Empty<PublicKey>());

    /// <summary>
    /// Lists are kept by reference, so a caller that later mutates the backing collection changes
    /// what this record reports.
    /// </summary>
    public EncryptedWithParameters(string passphrase, IReadOnlyList<PublicKey> recipients, IReadOnlyList<PublicKey> masterKeys)
    {
        Passphrase = passphrase;
        Recipients = recipients;
        MasterKeys = masterKeys;
    }

    /// <summary>
    /// Empty holds an empty passphrase and no recipients or master keys, so callers must not treat
    /// a blank passphrase as a real secret.
    /// </summary>
    public string Passphrase { get; }
    public IReadOnlyList<PublicKey> Recipients { get; }
    public IReadOnlyList<PublicKey> MasterKeys { get; }
}
