using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PelneBex.Models.Abstractions;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.Models;

[SupportedOSPlatform("macos")]
internal partial class PlatformMacOS : IModelPlatform
{
    /// <summary>
    /// Runs an external tool and returns its standard output, or an empty string if it fails to
    /// start, throws or is still running after one second.
    /// </summary>
    static class SystemUtility
    {
        public static string Run(string command, params string[] arguments)
        {
            // When the absolute path does not exist, the bare file name is used so the process
            // start can resolve it through the search path.
            if (!File.Exists(command) && command.StartsWith('/'))
            {
                command = Path.GetFileName(command);
            }

            try
            {
                ProcessStartInfo psi = new(command ?? "")
                                       {
                                           RedirectStandardOutput = true
                                         , UseShellExecute        = false
                                         , CreateNoWindow         = true
                                       };
                foreach (string argument in arguments)
                {
                    psi.ArgumentList.Add(argument);
                }

                using Process? process = Process.Start(psi);
                if (process == null)
                {
                    return string.Empty;
                }

                // Output is read to the end before waiting, so a child that fills the pipe cannot
                // block while this side waits for it to exit.
                string result = process.StandardOutput.ReadToEnd();
                // Output from a process still running after one second is discarded and reported
                // as empty.
                return process.WaitForExit(TimeSpan.FromSeconds(1)) ? result : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }

    static partial class Translocation
    {
        public static string GetOriginalFolderPath(string folder)
        {
            // Only paths under /private/var that contain AppTranslocation can be relocated copies;
            // all others are returned unchanged without starting a process.
            if (!folder.StartsWith("/private/var") ||
                !folder.Contains("AppTranslocation"))
            {
                // It is already the original folder. No need to check
                return folder;
            }

            try
            {
                string output = SystemUtility.Run("/usr/sbin/security", "translocate-original-path", folder).Trim();
                // An empty reply means the tool gave nothing usable, so the given path is kept.
                if (output.Length == 0)
                {
                    return folder;
                }

                // The (?s) flag lets the capture span line breaks. The capture runs from the first
                // '/' after "Original Path:" to the last non-whitespace character, so spaces
                // inside the path are kept.
                Match match          = OriginalTranslocatedPathRegex().Match(output);
                // Output without the original path, such as an error message, keeps the given path.
                return match.Success ? match.Groups[1].Value : folder;
            }
            catch
            {
                return folder;
            }
        }

        [GeneratedRegex(@"(?s)Original Path:[^/]*(\/.*\S)")]
        private static partial Regex OriginalTranslocatedPathRegex();
    }

    public bool IsOnRemovableDevice(string path)
    {
        string root = DeviceRootPath(path);

        if (root == "/")
        {
            // Nothing is on the root directory, not even on flash drives
            // it is a virtual root folder containing mounted folders
            // If data is stored on the root folder, it is safe
            return false;
        }

        try
        {
            // Removable devices have the property [Removable Media: Yes] like this:
            // Protocol:                 SATA
            // Removable Media:          Yes
            // Virtual:                  No

            string systemInfo = SystemUtility.Run("/usr/sbin/diskutil", "info", root);
            // diskutil prints a field like "Removable Media: Yes"; the pattern also accepts
            // "Removable" as the value.
            return RemovableMediaRegex().IsMatch(systemInfo);
        }
        catch
        {
            // Ignore errors
        }

        // We didn't find out through diskutil
        // Try to find information about the root volume

        DriveInfo drive = new(root);
        return drive.DriveType == DriveType.Removable;
    }

    public string DeviceRootPath(string path)
    {
        return ModelPlatform.DeviceRootPathLinuxMacOS(path);
    }

    public string RealStartFolderPath(string pathToExecutableFile)
    {
        // The path is the full path to the executable file
        // The folder can be the original folder or a temporary folder
        // Path to real folder can be /private/var/folders/xx/yyyyyyyyyyyyyyyyyyyyyyy/T/AppTranslocation/<A-UUID-FOLDER>/d/PelneBex.app/Contents/MacOS/PelneBex"

        string path     = Path.GetFullPath(pathToExecutableFile);
        // The whole executable path is mapped, so the result is also an executable path, not a
        // folder.
        return Translocation.GetOriginalFolderPath(path);
    }

    public string PortableFolderPath(string pathToExecutableFile)
    {
        // The folder containing the executable file must be named 'MacOS'
        // Its parent folder must be named 'Contents'
        // The parent of that must be named 'PelneBex Portable.app'
        DirectoryInfo? macOSFolder       = new FileInfo(pathToExecutableFile).Directory;
        DirectoryInfo contentsFolder     = macOSFolder?.Parent!;
        DirectoryInfo bundleFolder       = contentsFolder?.Parent!;
        DirectoryInfo applicationsFolder = bundleFolder?.Parent!;
        // The executable must sit in MacOS, inside Contents, inside a bundle that has a parent
        // folder.
        if (macOSFolder?.Name != "MacOS" ||
            contentsFolder?.Name != "Contents" ||
            applicationsFolder == null)
        {
            return string.Empty;
        }

        // The application must be named 'PelneBex Portable.app'.
        // If the user renames it, it is not treated as portable
        if (!bundleFolder.Name.Equals("PelneBex Portable.app", StringComparison.OrdinalIgnoreCase)) //NOSONAR Platform folder names are case insensitive
        {
            return string.Empty;
        }

        // For example, /Volumes/USB/PelneBex Portable.app/Contents/MacOS/PelneBex gives
        // /Volumes/USB.
        return applicationsFolder.FullName;
    }

    public string WarningSymbol => "(!)";
    public string InfoSymbol    => "(i)";

    public string CopyKeyName => $"Option ⌥";

    public bool PcscMissing => false;

    /// <summary>
    /// These are metadata files that macOS writes beside user files.
    /// </summary>
    public string[] IgnoreFilePatterns { get; } = [".DS_Store", "._*", ".metadata_never_index", ".apdisk"];

    public string CultureName { get; } = System.Globalization.CultureInfo.CurrentCulture.Name;

    /// <summary>
    /// The leading dot hides the test file in normal macOS folder listings.
    /// </summary>
    public string TestNameFormat { get; } = ".{0}.tst";

    public Task<bool> IsSandboxSingleDocumentAsync(string path)
    {
        return Task.FromResult(false);
    }

    public string AppDataPath(string subPath)
    {
        // If subPath is rooted, Path.Combine discards the local data folder. GetFullPath resolves
        // any ".." segments.
        return Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), subPath));
    }

    [GeneratedRegex(@"Removable Media:\s+(Yes|Removable)", RegexOptions.IgnoreCase, "en-US")]
    private static partial Regex RemovableMediaRegex();
}
