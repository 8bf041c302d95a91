/*
 * Encrypts and decrypts whole byte arrays by streaming them through an API object that the factory
 * creates fresh for each call. Credentials come from the delegate at call time, so every operation
 * uses the current ones.
 */
using Gardavex.Common.Abstractions;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Data;

internal sealed class EzSdkProtection : IGardavexProtection
{
    private IXfApiFactory factory;
    private Func<XfCredentials> getCredentials;

    public EzSdkProtection(IXfApiFactory factory, Func<XfCredentials> getCredentials)
    {
        this.factory = factory;
        this.getCredentials = getCredentials;
    }

    public async Task<byte[]> ProtectAsync(byte[] cleartext, string? originalFilename)
    {
        using MemoryStream input = new MemoryStream(cleartext, writable: false);
        using MemoryStream output = new MemoryStream();

        // The original file name, which may be null, goes in with the data so that decryption can
        // return it.
        await factory.Create().EncryptFileAsync(getCredentials.Invoke(), originalFilename, input, output);

        // The encrypted result is copied out of the output stream before the stream is disposed.
        return output.ToArray();
    }

    public async Task<byte[]> UnprotectAsync(byte[] protectedBytes)
    {
        using MemoryStream input = new MemoryStream(protectedBytes, writable: false);
        using MemoryStream output = new MemoryStream();

        string originalFilename = await factory.Create().DecryptFileAsync(getCredentials.Invoke(), input, output);

        // An empty recovered file name counts as a failed decryption, so this throws instead of
        // returning the output.
        if (originalFilename.Length == 0)
        {
            throw new InvalidOperationException("The protected payload could not be decrypted.");
        }

        return output.ToArray();
    }
}
