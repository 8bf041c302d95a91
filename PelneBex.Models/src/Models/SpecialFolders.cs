/*
 * Reports whether a path is a file marked with the System attribute, or lies inside one of the
 * well-known system folders. The folder list is computed once, when the class is first used.
 * Special folders that the current platform lacks come back as empty strings and are dropped. The
 * remaining folders get a trailing separator, so matching works on whole folder names.
 */
using System;
using System.IO;
using System.Linq;

namespace PelneBex.Models.Models;

internal static class SpecialFolders
{
    private static readonly string[] _rawSystemProtected =
    [
        Environment.GetFolderPath(Environment.SpecialFolder.AdminTools),
        Environment.GetFolderPath(Environment.SpecialFolder.CommonAdminTools),
        Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
        Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86),
        Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms),
        Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
        Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup),
        Environment.GetFolderPath(Environment.SpecialFolder.Cookies),
        Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
        Environment.GetFolderPath(Environment.SpecialFolder.History),
        Environment.GetFolderPath(Environment.SpecialFolder.InternetCache),
        Environment.GetFolderPath(Environment.SpecialFolder.LocalizedResources),
        Environment.GetFolderPath(Environment.SpecialFolder.NetworkShortcuts),
        Environment.GetFolderPath(Environment.SpecialFolder.PrinterShortcuts),
        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
        Environment.GetFolderPath(Environment.SpecialFolder.Programs),
        Environment.GetFolderPath(Environment.SpecialFolder.Resources),
        Environment.GetFolderPath(Environment.SpecialFolder.SendTo),
        Environment.GetFolderPath(Environment.SpecialFolder.StartMenu),
        Environment.GetFolderPath(Environment.SpecialFolder.Startup),
        Environment.GetFolderPath(Environment.SpecialFolder.System),
        Environment.GetFolderPath(Environment.SpecialFolder.SystemX86),
        Environment.GetFolderPath(Environment.SpecialFolder.Windows)
    ];

    /// <summary>
    /// The trailing separator stops a folder from matching a sibling that shares its prefix:
    /// C:\Windows becomes C:\Windows\, so C:\Windows\x matches but C:\WindowsApps\x does not.
    /// Dropping empty entries first matters, because an empty entry would become a bare separator
    /// and match every rooted path.
    /// </summary>
    private static readonly string[] _systemProtected = _rawSystemProtected.Where(f => f.Length > 0)
                                                                            .Select(f => f + Path.DirectorySeparatorChar)
                                                                            .ToArray();

    /// <summary>
    /// The folder check compares text only, ignoring case, so the path should already be full and
    /// normalized. A relative path, or one with .. segments, is compared exactly as written.
    /// </summary>
    public static bool IsInSystemProtectedFile(string path)
    {
        return IsProtectedFile(path) ||
               _systemProtected.Any(f => path.StartsWith(f, StringComparison.CurrentCultureIgnoreCase)); //NOSONAR Path not case sensitive
    }

    internal static bool IsProtectedFile(string path)
    {
        // FileInfo.Exists is false for a missing path and for a directory, so both give false
        // here. Only an existing file's attributes decide the result.
        FileInfo fi = new(path);
        return fi.Exists && fi.Attributes.HasFlag(FileAttributes.System);
    }
}
