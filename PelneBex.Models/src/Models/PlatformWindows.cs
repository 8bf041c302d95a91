/*
 * Windows answers to the platform questions the models ask, using the .NET Path and DriveInfo
 * APIs: the root of a path's drive, whether that drive is removable, the folder of a portable
 * install and a per-company folder under local application data. It also supplies fixed values:
 * file names to ignore, display symbols, the copy-key label, a test-name format and the current
 * culture name. IsOnRemovableDevice relies on DeviceRootPath; the other members stand alone.
 */
using System.Runtime.Versioning;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Models;

[SupportedOSPlatform("windows")]
internal class PlatformWindows : IModelPlatform
{
    public bool IsOnRemovableDevice(string path)
    {
        // A path that yields no root returns false without querying any drive.
        string root = DeviceRootPath(path);
        if (root.Length == 0)
        {
            return false;
        }

        DriveInfo driveInfo = new(root);
        return driveInfo.DriveType == DriveType.Removable;
    }

    public string DeviceRootPath(string path)
    {
        // Relative paths are resolved against the current directory first, so "data\x" gets the
        // current drive's root, such as "C:\", instead of none.
        path = Path.GetFullPath(path);
        return Path.GetPathRoot(path) ?? string.Empty;
    }

    public string RealStartFolderPath(string startFolderCurrentDirectory)
    {
        // Returned unchanged on Windows.
        return startFolderCurrentDirectory;
    }

    /// <summary>
    /// Only an executable named exactly PelneBexPortable.exe, in any letter case, marks a
    /// portable install; an empty result means not portable.
    /// </summary>
    public string PortableFolderPath(string path)
    {
        string fileName = Path.GetFileName(path);
        if (!fileName.Equals("PelneBexPortable.exe", StringComparison.OrdinalIgnoreCase))
        {
            return string.Empty;
        }

        // Example: "D:\Tools\PelneBexPortable.exe" gives "D:\Tools"; a null directory becomes
        // empty, which callers read as not portable.
        return Path.GetDirectoryName(path) ?? string.Empty;
    }

    public string[] IgnoreFilePatterns { get; } = ["Desktop.ini", "Thumbs.db", "ehthumbs.db"];

    public string WarningSymbol => "⚠";

    public string InfoSymbol => "ⓘ";

    public string CopyKeyName => "Ctrl ⌃";

    /// <summary>
    /// Read once at construction, so later culture changes are not seen.
    /// </summary>
    public string CultureName { get; } = System.Globalization.CultureInfo.CurrentCulture.Name;

    public string TestNameFormat { get; } = "{0}.tst";

    public bool PcscMissing => false;

    public Task<bool> IsSandboxSingleDocumentAsync(string testPath)
    {
        return Task.FromResult(false);
    }

    public string AppDataPath(string company)
    {
        // The company name is appended to the local application-data folder and the result made
        // absolute.
        return Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            company));
    }
}
