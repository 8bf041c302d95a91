using System.Diagnostics.CodeAnalysis;

namespace PelneBex.Models.Abstractions;

/// <summary>
/// Process-wide application context.
/// </summary>
public interface IEzAppContext
{
    /// <summary>
    /// The app root directory.
    /// </summary>
    DirectoryInfo TopDirectory { get; }

    /// <summary>
    /// The app config directory.
    /// </summary>
    DirectoryInfo ConfigDirectory { get; }

    /// <summary>
    /// Scope prefix for global mutex names, so multiple installations can coexist.
    /// </summary>
    string InstanceScope { get; }

    /// <summary>
    /// Name of the current log file, ending with the given suffix.
    /// </summary>
    /// <param name="suffix">End of the log file name, before the extension.</param>
    string CurrentLogName(string suffix);

    /// <summary>
    /// Path to the most recent log file.
    /// </summary>
    /// <param name="fileName">Log file name.</param>
    string MostRecentLogPath(string fileName);

    /// <summary>
    /// Log the exception.
    /// </summary>
    /// <param name="exception">The exception to log.</param>
    /// <param name="reason">What was being done when the exception occurred, for the log header.</param>
    /// <param name="message">The text of the log entry.</param>
    /// <returns><see langword="true"/> if logging succeeded, <see langword="false"/> if logging failed.</returns>
    bool TryLogException(Exception exception, string reason, [NotNullWhen(true)] out string? message);

    /// <summary>
    /// Generates an exception log header with date and time and some system facts.
    /// </summary>
    /// <param name="message">Log message.</param>
    /// <param name="loggedAt">Logged time stamp, UTC.</param>
    string ExceptionHeader(string message, DateTime loggedAt);
}
