using Gardavex.Sdk.Models;

namespace PelneBex.Models.Abstractions;

/// <summary>
/// Discovery and creation of <see cref="IUser"/> accounts.
/// </summary>
public interface IUsers
{
    /// <summary>
    /// Gets a list of all registered users.
    /// </summary>
    Task<IList<IUser>> AllAsync();

    /// <summary>
    /// Determines whether a user is signed in.
    /// </summary>
    bool IsSignedIn { get; }

    /// <summary>
    /// Currently signed in user, or <see langword="null"/> if not signed in.
    /// </summary>
    IUser? Current { get; }

    /// <summary>
    /// Sets the current user.
    /// </summary>
    /// <param name="user">Current user to set, or <see langword="null"/> for none.</param>
    Task SetCurrentAsync(IUser? user);

    /// <summary>
    /// Creates and saves user directory, data and settings.
    /// </summary>
    /// <param name="encryptedKeyPair">Encrypted key pair.</param>
    /// <param name="currentUser">Current user, or <see langword="null"/> if not exists.</param>
    Task CreateAsync(XfEncryptedKeyPair encryptedKeyPair, IUser? currentUser);
}
