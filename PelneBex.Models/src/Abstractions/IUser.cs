using PelneBex.Models.Models;

namespace PelneBex.Models.Abstractions;

/// <summary>
/// A loaded <c>.gardavex</c> user account. Holds the per-user data, credentials, and open-file cache.
/// </summary>
public interface IUser
{
    /// <summary>
    /// User top directory (&lt;global start folder path&gt;/.gardavex/user@email.com.gardavex)
    /// without a trailing directory separator.
    /// </summary>
    DirectoryInfo TopDirectory { get; }

    /// <summary>
    /// True if this user exists in the file system.
    /// </summary>
    bool Exists { get; }

    /// <summary>
    /// User data.
    /// </summary>
    IUserData Data { get; }

    /// <summary>
    /// User open files directory (Documents).
    /// </summary>
    DirectoryInfo OpenFilesDirectory { get; }

    /// <summary>
    /// Open files state.
    /// </summary>
    IOpenFilesCache OpenFilesCache { get; }

    /// <summary>
    /// User credentials.
    /// </summary>
    UserCredentials Credentials { get; }

    /// <summary>
    /// Loads extra user credentials.
    /// </summary>
    /// <returns>Persistent data object.</returns>
    Task<IPersistentData<ExtraCredentials>> ExtraCredentialsAsync();

    /// <summary>
    /// Loads current open files.
    /// </summary>
    Task<IPersistentData<OpenFiles>> OpenFilesAsync();

    /// <summary>
    /// Loads user recent files.
    /// </summary>
    /// <returns>Persistent data object.</returns>
    Task<IPersistentData<RecentFiles>> RecentFilesAsync();

    /// <summary>
    /// Changes this user email.
    /// </summary>
    /// <param name="email">New email.</param>
    Task ChangeEmail(string email);
}
