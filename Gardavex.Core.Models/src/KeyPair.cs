/*
 * Describes one key: an email, serialized key text, public key, creation time and encrypted bytes.
 */
namespace Gardavex.Core.Models;

public sealed record KeyPair
{
    public KeyPair(string email, string serializedKeyPair, PublicKey publicKey, DateTimeOffset createdUtc, byte[] encryptedBytes)
    {
        Email = email;
        SerializedKeyPair = serializedKeyPair;
        PublicKey = publicKey;
        CreatedUtc = createdUtc;
        EncryptedBytes = encryptedBytes;
    }

    public string Email { get; }
    public string SerializedKeyPair { get; }
    public PublicKey PublicKey { get; }
    public DateTimeOffset CreatedUtc { get; }
    /// <summary>
    /// Record equality compares this array by reference, so two instances holding separate arrays
    /// with equal bytes are unequal.
    /// </summary>
    public byte[] EncryptedBytes { get; }
}
