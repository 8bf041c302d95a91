using Gardavex.Sdk.Models;

namespace PelneBex.Models.Abstractions;

/// <summary>
/// Per-user encrypted private keys loaded from disk.
/// </summary>
public interface IPrivateKeys
{
    /// <summary>
    /// Setting file full path (Settings/private-keys.txt).
    /// </summary>
    string FullName { get; }

    /// <summary>
    /// Runs a key import dialog and imports any selected private key files.
    /// </summary>
    /// <returns><see langword="true"/> if one or more private key files were imported, otherwise <see langword="false"/>.</returns>
    Task<bool> ImportAsync();

    /// <summary>
    /// Load encrypted private key pairs from disk.
    /// </summary>
    Task<XfEncryptedKeys> LoadAsync();

    /// <summary>
    /// Change password: all encrypted private keys are re-encrypted with the current password.
    /// Use after a successful user sign-in with a new password.
    /// </summary>
    Task ReEncryptAsync(string oldPassword);
}

/// <summary>
/// Builds the private keys for one user from the private keys file in that user's settings.
/// </summary>
internal interface IPrivateKeysFactory
{
    /// <summary>
    /// Creates per-user encrypted private keys loaded from disk.
    /// </summary>
    /// <param name="user">User that the keys belong to.</param>
    /// <param name="privateKeysPath">Path of the private keys file in the user settings.</param>
    /// <returns>Per-user encrypted private keys loaded from disk.</returns>
    IPrivateKeys Create(IUser user, string privateKeysPath);
}
