using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Models;

/// <summary>
/// Provides various functionality based on "app context", like output paths.
/// </summary>
internal class EzAppContext : IEzAppContext
{
    /// <summary>
    /// Captured once per process, so every log name from this run shares the same timestamp.
    /// </summary>
    private static readonly DateTime InvocationTime = DateTime.Now;

    private readonly string _topDirectoryPath;
    private readonly string _configDirectoryPath;

    // Directory to put singleton files, like lock files to control single instances, single
    // color setting, etc. The path depends on if the start is portable or not.
    public DirectoryInfo TopDirectory => new(_topDirectoryPath);

    // Directory where configuration files go. TopDirectory/Configuration.
    public DirectoryInfo ConfigDirectory => new(_configDirectoryPath);

    // Scopes per-instance state to a single install: empty for a global (real) install, and a
    // per-instance id derived from the portable folder path for a portable one.
    public string InstanceScope { get; }

    public EzAppContext(IAppLocation appLocation, IModelPlatform platform)
    {
        _topDirectoryPath = GetTopDirectoryPath(appLocation, platform);
        _configDirectoryPath = Path.Combine(_topDirectoryPath, "Configuration");
        // A non-portable install gets an empty scope.
        InstanceScope = appLocation.IsPortable()
            ? GetInstanceScope(_topDirectoryPath)
            : string.Empty;

        // This runs on every construction and deletes old logs before anything else is logged.
        CleanUpLogs();
    }

    //Returns a stable id for the portable instance rooted at the given path, derived from its
    //normalized path.
    private static string GetInstanceScope(string portableInstancePath)
    {
        // Trailing separators are trimmed and the text is upper-cased, so paths differing only in
        // case or a trailing slash yield the same id. The id is "p" followed by 8 hex characters
        // from the first 4 bytes of the hash.
        string normalized = Path.GetFullPath(portableInstancePath)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            .ToUpperInvariant();
        byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(normalized));
        return "p" + Convert.ToHexStringLower(digest.AsSpan(0, 4));
    }

    // Returns a named log file name in the current "Configuration" folder. The name is formatted
    // to be sorted by time and is related to the current invocation time.
    public string CurrentLogName(string suffix) => $"{InvocationTime:yyyyMMdd-HHmmss}-{suffix}.log";

    private void CleanUpLogs()
    {
        if (!ConfigDirectory.Exists)
        {
            return;
        }

        // Keep 25 latest log files.
        List<FileInfo> log = ConfigDirectory.GetFiles()
            .Where(f => f.Extension == ".log")
            .OrderByDescending(f => f.LastWriteTime)
            .ToList();

        // Files are ordered newest first, so indexes from 25 upward are the oldest. Fewer than 26
        // logs means nothing is deleted.
        for (int i = 25; i < log.Count; i++)
        {
            log[i].Delete();
        }
    }

    /// <summary>
    /// Returns the full path to the most recent log file ending with <em>suffix</em>.
    /// </summary>
    /// <param name="nameWithoutExtension">Base file name without extension.</param>
    /// <returns>The full path to the file if found, otherwise empty string.</returns>
    public string MostRecentLogPath(string nameWithoutExtension)
    {
        if (!ConfigDirectory.Exists)
        {
            return string.Empty;
        }

        FileInfo? log = ConfigDirectory.GetFiles()
            .Where(f => f.Name.EndsWith(nameWithoutExtension + ".log", StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(f => f.LastWriteTime)
            .ToArray()
            .FirstOrDefault();

        return log?.FullName ?? string.Empty;
    }

    // Best-effort: combine a recent cli crash log (if any) with the exception into one log file.
    public bool TryLogException(Exception ex, string reason, [NotNullWhenAttribute(true)] out string? message)
    {
        StringBuilder errorBuilder = new();

        string previousCrashLog = MostRecentLogPath("cli-crash");
        if (previousCrashLog.Length > 0)
        {
            FileInfo cliCrashLog = new(previousCrashLog);
            // A crash log is merged only if it was written within the last 5 seconds. It is then
            // deleted so it is not merged twice.
            if (cliCrashLog.Exists && IsFresh(cliCrashLog))
            {
                errorBuilder.AppendLine(ExceptionHeader("Cli crash log", cliCrashLog.LastWriteTimeUtc)).AppendLine();
                errorBuilder.Append(File.ReadAllText(cliCrashLog.FullName).Trim()).AppendLine().AppendLine();
                cliCrashLog.Delete();
            }
        }

        errorBuilder.AppendLine(ExceptionHeader("Ez " + reason, DateTime.UtcNow)).AppendLine();
        errorBuilder.Append(ex.ToString().Trim());

        // The error text is set even when it cannot be written, so callers can still show it.
        message = errorBuilder.ToString();
        if (!ConfigDirectory.Exists)
        {
            return false;
        }

        File.WriteAllText(Path.Combine(ConfigDirectory.FullName, CurrentLogName("exception")), message);
        return true;
    }

    private static bool IsFresh(FileInfo file) => DateTime.UtcNow - file.LastWriteTimeUtc < TimeSpan.FromSeconds(5);

    public string ExceptionHeader(string title, DateTime at)
    {
        IEzVersion ezVersion = ModelServices.New<IEzVersion>();
        return $"---------- {title} at {at} version {ezVersion.Version} on {ezVersion.Runtime} ----------";
    }

    private static string GetTopDirectoryPath(IAppLocation appLocation, IModelPlatform platform)
    {
        // Priority is portable folder first, then the root of a writable removable device, and
        // otherwise the per-user app data path.
        if (appLocation.IsPortable())
        {
            return Path.GetFullPath(Path.Combine(appLocation.PortableFolderPath, "Synovia/PelneBex"));
        }

        if (appLocation is null || !appLocation.IsRealDeviceRemovable || !appLocation.IsRealRootWritable)
        {
            return platform.AppDataPath("Synovia/PelneBex");
        }

        return Path.GetFullPath(Path.Combine(appLocation.RealRootPath, "Synovia/PelneBex"));
    }
}
