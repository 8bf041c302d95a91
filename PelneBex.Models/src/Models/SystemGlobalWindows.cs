/*
 * Uses named system mutexes to detect whether this is the only running instance and to let one
 * process at a time hold a user's sign-in. The constructor starts a background task that tries to
 * take the instance mutex, publishes the result through _isReady, and then holds the mutex until
 * _cts is cancelled; a later instance blocks there, waiting for the mutex. AcquireSignInAsync
 * holds a per-user mutex on its own task until ReleaseSignInAsync cancels that task's token. A
 * mutex is owned by the thread that took it, so each mutex is taken and released inside the same
 * task. DisposeAsync releases the sign-in first and then stops the instance task.
 */
using System.Diagnostics;
using System.Runtime.Versioning;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Models;

[SupportedOSPlatform("windows")]
internal class SystemGlobalWindows : ISystemGlobal
{
    /// <summary>
    /// Both are set only while a sign-in mutex is held and are null otherwise; ReleaseSignInAsync
    /// checks this.
    /// </summary>
    private CancellationTokenSource? _signedInCts;
    private Task? _signedInTask;
    private readonly IEzAppContext _appContext;

    public SystemGlobalWindows(IEzAppContext appContext)
    {
        _appContext = appContext;
        string instanceScopePrefix = "synovia-xfez";
        _onlyInstanceTask = Task.Run(() =>
        {
            {
                using Mutex mutex = new(true,
                    instanceScopePrefix.WithInstanceScope(_appContext),
                    out bool initiallyLocked);
                // A mutex that an earlier owner quit without releasing is acquired all the same; the
                // wait reports that as an abandoned-mutex exception, which TryTake counts as true.
                _isOnlyInstanceRunning = initiallyLocked || TryTake(mutex);
                // Signalled before any long wait, so readers of IsOnlyInstanceRunning are released
                // as soon as the first attempt is known, even if this task then blocks.
                _isReady.Set();
                if (!_isOnlyInstanceRunning)
                {
                    // At this point we know the mutex was not acquired. We will now wait until it could be
                    // acquired or until cancelled.
                    try
                    {
                        // Returns when the other instance releases the mutex or when disposal
                        // cancels _cts.
                        WaitHandle.WaitAny([mutex, _cts.Token.WaitHandle]);
                    }
                    catch (AbandonedMutexException)
                    {
                        // The running instance quit without releasing, and the mutex is now held here.
                    }
                }

                if (_cts.IsCancellationRequested)
                {
                    // We have not successfully acquired the mutex.
                    _isOnlyInstanceRunning = false;

                    return;
                }

                // Wait until cancelled.
                _cts.Token.WaitHandle.WaitOne();
                // Released on the thread that owns it; a release from another thread would throw.
                mutex.ReleaseMutex();
            }
        });
    }

    /// <summary>
    /// Field initializers run before the constructor body, so _cts and _isReady already exist when
    /// the task starts.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();
    private readonly ManualResetEventSlim _isReady = new(false);
    private Task _onlyInstanceTask;
    private bool _isOnlyInstanceRunning;

    private bool IsOnlyInstanceRunning
    {
        get
        {
            // Blocks the caller until the background task has made its first attempt.
            _isReady.Wait();
            return _isOnlyInstanceRunning;
        }
    }

    public Task<bool> IsOnlyInstanceRunningAsync()
    {
        return Task.FromResult(IsOnlyInstanceRunning);
    }

    public async Task<bool> AcquireSignInAsync(IUser user)
    {
        IPersistentData<UserSettings> ownerSettings = await user.Data.SettingsAsync();
        string mutexName =
            string.Format(
                "synovia-xfez-u-{0}", ownerSettings.Value.LocalUserId).WithInstanceScope(_appContext);
        CancellationTokenSource cts = new();
        TaskCompletionSource<bool> acquired = new();
        CancellationToken token = cts.Token;
        void Acquire()
        {
            try
            {
                {
                    using Mutex mutex = new(true,
                        mutexName,
                        out bool initiallyLocked);
                    // The check does not wait, so if another process holds this user's mutex, the
                    // sign-in fails at once.
                    if (!initiallyLocked && !TryTake(mutex))
                    {
                        // We did not lock it and could not immediately aquire it
                        acquired.SetResult(false);

                        return;
                    }

                    acquired.SetResult(true); // We acquired it.

                    // Now wait until cancelled.
                    token.WaitHandle.WaitOne();
                    mutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                // TrySetException is used because a result may already be set, for example when
                // the release fails after SetResult(true); rethrowing faults the task so that
                // awaiting it surfaces the error.
                acquired.TrySetException(ex);

                throw;
            }
        }

        Task task = Task.Run(Acquire, token);
        bool result = await acquired.Task;
        if (!result)
        {
            // The failed attempt's task is awaited before cts is disposed, so any exception it
            // raised reaches the caller.
            await task;
            cts.Dispose();
            return false;
        }

        _signedInCts = cts;
        _signedInTask = task;

        return true;
    }

    public async Task ReleaseSignInAsync()
    {
        if (_signedInCts is not {} cts || _signedInTask is not {} task)
        {
            throw new InvalidOperationException($"SignIn mutex was not acquired when attempted release.");
        }

        // Cancelling wakes the WaitOne in Acquire, which releases the mutex; awaiting the task
        // makes sure the release is done before the fields are cleared.
        await cts.CancelAsync();
        await task;
        cts.Dispose();
        _signedInCts = null;
        _signedInTask = null;
    }

    public async ValueTask DisposeAsync()
    {
        if (_signedInTask is not null)
        {
            await ReleaseSignInAsync();
        }

        if (_onlyInstanceTask is not null)
        {
            await _cts.CancelAsync();
            // Waits at most one second; a task that runs longer makes WaitAsync throw
            // TimeoutException.
            await _onlyInstanceTask.WaitAsync(TimeSpan.FromSeconds(1));
            _onlyInstanceTask = null!;
        }

        GC.SuppressFinalize(this);
    }

    public string AddUserScope(string userScope)
    {
        using Process process = Process.GetCurrentProcess();
        // Example: scope "abc" in session 1 gives "abc-1".
        return $"{userScope}-{process.SessionId}";
    }

    private static bool TryTake(Mutex mutex)
    {
        try
        {
            // A zero timeout checks without blocking.
            return mutex.WaitOne(0);
        }
        catch (AbandonedMutexException)
        {
            return true;
        }
    }
}
