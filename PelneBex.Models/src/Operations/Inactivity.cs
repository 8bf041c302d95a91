/*
 * Tracks whether Ping has gone uncalled for Delay, using a one-shot timer that sets IsInactive
 * when it fires. Each Ping clears IsInactive and restarts the timer; a zero delay disables the
 * timer, so IsInactive then stays false. Each notification from observing Delay pings again with
 * the new value.
 */
using System;
using System.Threading;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;

namespace PelneBex.Models.Operations;

public partial class Inactivity : ReactiveObject, IDisposable
{
    readonly TimeSpan DefaultDelay = TimeSpan.FromMinutes(1);

    private void Elapsed(object? state)
    {
        IsInactive = true;
    }

    private Timer? _timer;

    private IDisposable? _subscription;

    public Inactivity()
    {
        // Delay is still zero here, so the timer starts disabled until a Ping with a nonzero
        // delay.
        _timer = new Timer(Elapsed, null, Delay == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : Delay, Timeout.InfiniteTimeSpan);
        _subscription = this.ObserveAny(nameof(Delay)).Subscribe(_ => Ping());
    }

    public void Ping()
    {
        Ping(Delay);
    }

    public void Ping(TimeSpan delay)
    {
        ObjectDisposedException.ThrowIf(_timer is null, this);
        IsInactive = false;
        // The period is infinite, so the callback fires at most once per Ping, on a thread-pool
        // thread.
        _timer.Change(delay == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : delay, Timeout.InfiniteTimeSpan);
    }

    [Reactive]
    public partial TimeSpan Delay { get; set; }

    [Reactive]
    public partial bool IsInactive { get; set; }

    protected virtual void Dispose(bool disposing)
    {
        if(!disposing)
        {
            return;
        }

        _subscription?.Dispose();
        _subscription = null;
        _timer?.Dispose();
        _timer = null;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
