/*
 * Pairs a passphrase with a key-pair list; a with expression can replace only the list.
 */
namespace Gardavex.Core.Models;

public sealed record Identity
{
    public Identity(string passphrase, IReadOnlyList<KeyPair> keyPairs)
    {
        Passphrase = passphrase;
        KeyPairs = keyPairs;
    }

    public string Passphrase { get; }
    public IReadOnlyList<KeyPair> KeyPairs { get; init; }
}
