/*
 * Pairs a list of key pairs with a JSON string of re-encrypted account data, both stored as
 * passed.
 */
namespace Gardavex.Core.Models;

public sealed record PrivateKeyImportResult
{
    public PrivateKeyImportResult(IReadOnlyList<KeyPair> loadedKeyPairs, string reEncryptedAccountsJson)
    {
        LoadedKeyPairs = loadedKeyPairs;
        ReEncryptedAccountsJson = reEncryptedAccountsJson;
    }

    public IReadOnlyList<KeyPair> LoadedKeyPairs { get; }
    public string ReEncryptedAccountsJson { get; }
}
