using PelneBex.Models.Models;

namespace PelneBex.Models.Abstractions;

/// <summary>
/// Maps encrypted files to decrypted ones. Used to handle opening, cleaning up and re-encrypting them.
/// </summary>
public interface IOpenFilesCache
{
    /// <summary>
    /// Sets current user and starts updating state from current user open files directory.
    /// </summary>
    /// <param name="user">Current user or <see langword="null"/>.</param>
    Task SetUserAsync(IUser? user);

    /// <summary>
    /// Gets all encrypted and decrypted open files for the current user.
    /// </summary>
    IReadOnlyList<OpenFile> AllOpenFiles { get; }

    /// <summary>
    /// Gets all recently opened and encrypted open files.
    /// </summary>
    IReadOnlyList<string> AvailableRecentFiles { get; }

    /// <summary>
    /// Gets a value displaying a <see cref="RxVoid.Default"/> every time a open file is encrypted or decrypted.
    /// </summary>
    IObservable<RxVoid> OpenFilesChanged { get; }

    /// <summary>
    /// Looks up the state for the given decrypted file path.
    /// </summary>
    /// <param name="decryptedPath">Decrypted file path.</param>
    /// <returns>Lookup state.</returns>
    OpenFile LookupDecrypted(string decryptedPath);

    /// <summary>
    /// Lookup the state for a potential encrypted file path.
    /// </summary>
    /// <param name="encryptedPath">Encrypted file path.</param>
    /// <returns>Lookup state.</returns>
    Task<OpenFile> LookupEncryptedAsync(string encryptedPath);

    /// <summary>
    /// Determines whether the specified file is open in a process.
    /// </summary>
    /// <param name="decryptedPath">Unencrypted file path.</param>
    /// <returns><see langword="true"/> if the file is open in a process, otherwise <see langword="false"/>.</returns>
    public bool IsOpenInProcess(string decryptedPath);

    /// <summary>
    /// Add or update a decrypted-encrypted file mapping to a recently opened and still encrypted cache file.
    /// </summary>
    /// <param name="encryptedFilePath">Encrypted file path.</param>
    /// <param name="decryptedFilePath">Decrypted file path.</param>
    /// <param name="originalName">Original file name kept in the encrypted file.</param>
    Task AddOrUpdateAsync(string encryptedFilePath, string decryptedFilePath, string originalName);

    /// <summary>
    /// Clears recently opened or encrypted files state and cache.
    /// </summary>
    Task ClearRecentFilesAsync();

    /// <summary>
    /// Removed all state on a single decrypted file.
    /// </summary>
    Task RemoveDecryptedAsync(string decryptedFilePath);
}
