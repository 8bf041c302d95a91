using System;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;

namespace PelneBex.Models.Models;

public static class ModelPlatform
{
    // We only need the below on platforms that supports mounted drives at run time.

    [SupportedOSPlatform("linux")]
    [SupportedOSPlatform("macos")]
    internal static string DeviceRootPathLinuxMacOS(
        string path)
    {
        // Made absolute first so relative paths and ".." segments compare against absolute drive
        // names.
        path = Path.GetFullPath(path);

        // Longest matching drive name wins, so a nested mount such as "/mnt/data" beats "/".
        // Matching is ordinal, so case-sensitive.
        string[] candidates =
            DriveInfo.GetDrives()
                .Select(static di => di.Name)
                .Where(name =>
                    path.StartsWith(name, StringComparison.Ordinal))
                .OrderByDescending(static name => name.Length)
                .ToArray();

        if (candidates.Length > 0)
        {
            return candidates[0];
        }

        // Not expected, but on a weird system, perhaps?
        return "/";
    }
}
