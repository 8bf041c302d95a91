namespace PelneBex.Models.Abstractions;

/// <summary>
/// Monitors decrypted files that are open in a process.
/// </summary>
/// <remarks>
/// Call <see cref="Add"/> after opening and <see cref="Cancel"/> before closing.
/// </remarks>
public interface IOpenProcessMonitor : IDisposable
{
    /// <summary>
    /// Raised when a monitored process has closed or is no longer accessible. The payload, a path
    /// string, is the decrypted file that was being monitored.
    /// </summary>
    IObservable<string> Closed { get; }

    /// <summary>
    /// Raised when monitoring fails. The payload is the underlying <see cref="Exception"/>.
    /// </summary>
    IObservable<Exception> Faulted { get; }

    /// <summary>
    /// Adds a process for monitoring. Call this after the process has been opened.
    /// </summary>
    /// <param name="process">Process to monitor.</param>
    /// <param name="decryptedFileFullName">Open decrypted full file path of the opened file.</param>
    void Add(Process process, string decryptedFileFullName);

    /// <summary>
    /// Makes the monitor stop monitoring this process. Call when deliberately closing.
    /// </summary>
    /// <param name="decryptedFileFullName">Open decrypted file path to stop monitoring.</param>
    void Cancel(string decryptedFileFullName);

    /// <summary>
    /// Determines whether a specific decrypted file is being monitored.
    /// </summary>
    /// <param name="decryptedFileFullName">Decrypted file path.</param>
    bool IsMonitored(string decryptedFileFullName);
}
