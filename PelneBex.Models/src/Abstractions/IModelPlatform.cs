namespace PelneBex.Models.Abstractions;

/// <summary>
/// Current platform facts not otherwise available from the BCL.
/// </summary>
public interface IModelPlatform
{
    /// <summary>
    /// True if the given start folder is on a removable device.
    /// </summary>
    bool IsOnRemovableDevice(string startFolderPath);

    /// <summary>
    /// Device root directory path.
    /// </summary>
    string DeviceRootPath(string startFolderPath);

    /// <summary>
    /// Resolves <paramref name="startFolderPath"/> to its real path.
    /// </summary>
    string RealStartFolderPath(string startFolderPath);

    /// <summary>
    /// List of file path globbing patterns to ignore when encrypting.
    /// </summary>
    string[] IgnoreFilePatterns { get; }

    /// <summary>
    /// The culture name, e.g. "en" or "sv".
    /// </summary>
    string CultureName { get; }

    /// <summary>
    /// Format of the name of the probe file that tests whether a folder can be written.
    /// </summary>
    string TestNameFormat { get; }

    /// <summary>
    /// Warning sentence start symbol.
    /// </summary>
    string WarningSymbol { get; }

    /// <summary>
    /// Info sentence start symbol.
    /// </summary>
    string InfoSymbol { get; }

    /// <summary>
    /// Platform-specific "copy key" command name, e.g. ⌘c.
    /// </summary>
    string CopyKeyName { get; }

    /// <summary>
    /// True if the native PC/SC support is missing.
    /// </summary>
    bool PcscMissing { get; }

    /// <summary>
    /// Determines whether the current process is a sandbox process for an application that packages a "main" single document.
    /// </summary>
    /// <param name="packageFileName">The file name of the package to evaluate for sandbox single document main support.</param>
    /// <returns>true if sandbox single document main registration is needed; otherwise, false.</returns>
    Task<bool> IsSandboxSingleDocumentAsync(string packageFileName);

    /// <summary>
    /// Path to the user-local application data directory for a named app, suitable for per-user persistent storage.
    /// </summary>
    /// <param name="appName">App name.</param>
    /// <returns>Path to the user-local application data directory.</returns>
    string AppDataPath(string appName);

    /// <summary>
    /// Folder of a portable install, found from the path of the running executable.
    /// </summary>
    /// <param name="executablePath">Path of the running executable.</param>
    /// <returns>Folder of the portable install, or an empty string if the install is not portable.</returns>
    string PortableFolderPath(string executablePath);
}
