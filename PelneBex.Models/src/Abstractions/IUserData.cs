using Gardavex.Common.Models;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Abstractions;

/// <summary>
/// Per-user persistent data: settings, encrypted key pairs, the license state and the private keys.
/// </summary>
public interface IUserData
{
    /// <summary>
    /// User settings persistent data object.
    /// </summary>
    Task<IPersistentData<UserSettings>> SettingsAsync();

    /// <summary>
    /// Sign-in key pairs for this user as stored on disk.
    /// </summary>
    IEnumerable<XfEncryptedKeyPair> EncryptedKeyPairs { get; }

    /// <summary>
    /// Stores the pair and returns it with the path it was saved under; callers should keep the
    /// returned value.
    /// </summary>
    XfEncryptedKeyPair SaveEncryptedKeyPair(XfEncryptedKeyPair encryptedKeyPair);

    /// <summary>
    /// Refreshes the license state.
    /// </summary>
    /// <param name="writeLicense">License refresh argument.</param>
    Task RefreshLicenseAsync(string writeLicense);

    /// <summary>
    /// Encrypted private keys.
    /// </summary>
    IPrivateKeys PrivateKeys { get; }
}

/// <summary>
/// Builds a user from its account directory on disk.
/// </summary>
internal interface IUserFactory
{
    /// <summary>
    /// The directory need not exist yet; IUser.Exists reports whether it does.
    /// </summary>
    IUser Create(DirectoryInfo userDirectory);
}
