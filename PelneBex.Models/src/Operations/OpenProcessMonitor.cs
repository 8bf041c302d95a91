using System.Diagnostics;
using ReactiveUI.Primitives.Signals;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Operations;

/// <summary>
/// Monitors open processes for removal of temporary files.
/// </summary>
internal class OpenProcessMonitor : IOpenProcessMonitor
{
    private readonly Dictionary<string, Monitor> _monitored = [];
    private readonly Signal<string> _closed = new();
    private readonly Signal<Exception> _faulted = new();

    private bool _isDisposed;

    /// <summary>
    /// Gets an observable for files that could be removed.
    /// </summary>
    public IObservable<string> Closed => _closed;

    /// <summary>
    /// Gets an observable for faulty processes.
    /// </summary>
    public IObservable<Exception> Faulted => _faulted;

    /// <summary>
    /// Adds the specified process for monitoring.
    /// </summary>
    /// <param name="process">The process.</param>
    /// <param name="decryptedFullName">The decrypted full name.</param>
    public void Add(Process process, string decryptedFullName)
    {
        // Each monitor owns its token source; it is cancelled and disposed when the monitor is
        // removed.
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        // Replaces any earlier monitor for the same file, so Add never throws on a duplicate key.
        Cancel(decryptedFullName);

        Monitor monitor = new Monitor(async () =>
        {
            using var i = process;
            // Waits up to three seconds first, because a program that exits at once may only have
            // handed the file to another instance.
            using (var cancelFast = new CancellationTokenSource())
            {
                cancelFast.CancelAfter(TimeSpan.FromSeconds(3));
                try
                {
                    await process.WaitForExitAsync(cancelFast.Token);
                }
                catch (OperationCanceledException)
                {
                }
            }
            // A quick exit removes the monitor without reporting the file as closed.
            if (process.HasExited)
            {
                // Both this Cancel and the later one can run off the calling thread while the
                // dictionary is unsynchronized.
                if (!cancellationTokenSource.IsCancellationRequested)
                    Cancel(decryptedFullName);
                return;
            }
            var canceled = false;
            try
            {
                await process.WaitForExitAsync(cancellationTokenSource.Token);
            }
            catch (Exception ex) when (ex is ObjectDisposedException or TaskCanceledException)
            {
                canceled = true;
            }
            // Removes the entry only while this monitor still owns it; a monitor that was cancelled,
            // for example replaced by a newer Add, leaves the newer entry alone.
            if (!cancellationTokenSource.IsCancellationRequested)
                Cancel(decryptedFullName);
            // Only a real exit reports the file; cancellation through Cancel or Dispose never
            // does.
            if (!canceled && process.HasExited)
            {
                _closed.OnNext(decryptedFullName);
            }
        }, cancellationTokenSource);
        _monitored.Add(decryptedFullName, monitor);
        monitor.Start(ex => _faulted.OnNext(ex));
    }

    /// <summary>
    /// Cancels monitoring of process exited.
    /// </summary>
    /// <param name="decryptedFullName">Full name of the decrypted.</param>
    public void Cancel(string decryptedFullName)
    {
        if (_monitored.Remove(decryptedFullName, out Monitor? monitor))
        {
            monitor.Cancel();
            monitor.Dispose();
        }
    }

    /// <summary>
    /// Determines whether the specified file is monitored.
    /// </summary>
    /// <param name="decryptedFullName">The decrypted full name.</param>
    /// <returns>
    ///   <c>true</c> if the specified file is monitored; otherwise, <c>false</c>.
    /// </returns>
    public bool IsMonitored(string decryptedFullName)
    {
        if (_monitored.TryGetValue(decryptedFullName, out Monitor? _))
            return true;

        return false;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_isDisposed || !disposing)
            return;

        // Copies the keys first because Cancel removes entries while they are enumerated.
        foreach (var fullName in _monitored.Keys.ToArray())
        {
            Cancel(fullName);
        }

        _isDisposed = true;
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs one monitoring task and reports its base exception through the callback when the task
    /// faults.
    /// </summary>
    private sealed class Monitor(Func<Task> monitor, CancellationTokenSource cancellationTokenSource) : IDisposable
    {
        private Task? _task;
        private bool _isDisposed;

        public void Start(Action<Exception> faulted)
        {
            _task = monitor();
            // The continuation runs only on fault, so normal completion and cancellation report
            // nothing.
            _task.ContinueWith(t => faulted(t.Exception!.GetBaseException()), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed || !disposing)
                return;

            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();

            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
