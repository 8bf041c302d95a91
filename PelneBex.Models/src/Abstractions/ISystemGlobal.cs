namespace PelneBex.Models.Abstractions;

/// <summary>
/// Global, one per process, Gardavex app context.
/// </summary>
public interface ISystemGlobal : IAsyncDisposable
{
    /// <summary>
    /// Determines whether this instance is the only running Gardavex instance within the current system.
    /// </summary>
    /// <returns>true if this is the only running instance; otherwise, false.</returns>
    Task<bool> IsOnlyInstanceRunningAsync();

    /// <summary>
    /// Attempts to acquire ownership for signing in the specified user.
    /// </summary>
    /// <param name="user">user to acquire sign in for, or <see langword="null"/>.</param>
    /// <returns><see langword="true"/> to acquire exclusive access and complete the sign on, or <see langword="false"/> for all other cases.</returns>
    Task<bool> AcquireSignInAsync(IUser? user);

    /// <summary>
    /// Releases sign in the current instance holds.
    /// </summary>
    Task ReleaseSignInAsync();

    /// <summary>
    /// Decorates a name with a string based on user directory path, to avoid collisions between instances.
    /// </summary>
    /// <param name="name">Global setting key name.</param>
    /// <returns>Key name decorated with a string based on user directory path.</returns>
    string AddUserScope(string name);
}
