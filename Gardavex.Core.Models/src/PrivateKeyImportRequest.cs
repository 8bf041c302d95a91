/*
 * Carries the inputs for a private key import: a list of passphrases, a re-encryption passphrase
 * and a user email, all stored unchecked.
 */
namespace Gardavex.Core.Models;

public sealed record PrivateKeyImportRequest
{
    public PrivateKeyImportRequest(IReadOnlyList<string> passphrases, string reEncryptPassphrase, string userEmail)
    {
        Passphrases = passphrases;
        ReEncryptPassphrase = reEncryptPassphrase;
        UserEmail = userEmail;
    }

    public IReadOnlyList<string> Passphrases { get; }
    public string ReEncryptPassphrase { get; }
    public string UserEmail { get; }
}
