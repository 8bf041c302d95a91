/*
 * Tags a KeyPair with an integer index, stored as given.
 */
namespace Gardavex.Core.Models;

public sealed record LoadedKeyPair
{
    public LoadedKeyPair(KeyPair keyPair, int index)
    {
        KeyPair = keyPair;
        Index = index;
    }

    public KeyPair KeyPair { get; }
    public int Index { get; }
}
