using System.Net.Sockets;
using System.Runtime.Versioning;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Models;

/// <summary>
/// macOS-native variant of the single-instance locks, using Unix-domain sockets instead of named pipes.
///
/// On macOS the .NET named pipe transport is an AF_UNIX socket under the per-process
/// <c>TMPDIR</c> (e.g. <c>/var/folders/.../T/CoreFxPipe_&lt;name&gt;</c>), so no two processes can ever
/// share one and the lock problem is inherent — see https://github.com/dotnet/runtime/issues/125411.
///
/// Using <see cref="UnixDomainSocketEndPoint"/> directly side-steps the runtime pipe implementation and
/// relocates the endpoint from <c>TMPDIR</c> to <c>/tmp</c>, which is identical for every process of
/// the user. The semantics mirror <see cref="SystemGlobalWindows"/>: bind-exclusive, held until
/// released or disposed.
/// </summary>
[SupportedOSPlatform("macos")]
internal class SystemGlobalMacOS : ISystemGlobal
{
    // A bound Unix socket never recovers addressing from a crashed owner by itself: rebinding fails with
    // EADDRINUSE until the socket file is removed. We therefore unlink leftover endpoints ourselves — but
    // ONLY after confirming (via a connect probe that is refused) that nobody is listening behind them.
    // Unlinking a live socket would be catastrophic: it would orphan the running instance and let a *second*
    // instance acquire a lock that still looks taken, breaking single-instance entirely.

    private (global::System.Net.Sockets.Socket Listener, string Path)? _onlyInstanceLock;
    /// <summary>
    /// Null means no sign-in lock is held; at most one is held per instance.
    /// </summary>
    private (global::System.Net.Sockets.Socket Listener, string Path)? _signedInLock;
    private readonly IEzAppContext _appContext;

    public SystemGlobalMacOS(IEzAppContext appContext)
    {
        _appContext = appContext;
        // The instance lock is attempted once, here. A null result is final for this object's
        // lifetime.
        _onlyInstanceLock = TryAcquireSocketLock(AddUserScope("synovia-xfez-instance".WithInstanceScope(_appContext)));
    }

    public Task<bool> IsOnlyInstanceRunningAsync()
    {
        // Reports the constructor's bind result and never retries.
        return Task.FromResult(_onlyInstanceLock != null);
    }

    public async Task<bool> AcquireSignInAsync(IUser user)
    {
        // A second sign-in while one is held fails instead of replacing it, so the caller must
        // release first.
        if (_signedInLock != null)
        {
            return false;
        }

        IPersistentData<UserSettings> settings = await user.Data.SettingsAsync();
        // Keyed by local user id, instance scope and OS user, so two processes signing into the
        // same local user contend for one endpoint.
        string name = AddUserScope($"synovia-xfez-signin-u-{settings.Value.LocalUserId}".WithInstanceScope(_appContext));
        _signedInLock = TryAcquireSocketLock(name);
        return _signedInLock != null;
    }

    public Task ReleaseSignInAsync()
    {
        if (_signedInLock == null)
        {
            // Releasing without holding the lock is a caller error.
            throw new InvalidOperationException("SignIn lock was not acquired when attempted release.");
        }

        ReleaseLock(_signedInLock);
        _signedInLock = null;
        return Task.CompletedTask;
    }

    private static void ReleaseLock((global::System.Net.Sockets.Socket Listener, string Path)? lockInfo)
    {
        if (lockInfo == null)
        {
            return;
        }

        // Closing an AF_UNIX listener leaves its socket file behind. Deleting it spares the next
        // bind the stale-endpoint probe.
        lockInfo.Value.Listener.Dispose();
        TryDelete(lockInfo.Value.Path);
    }

    /// <summary>
    /// Atomically "acquire" the lock by binding a listening Unix-domain socket.
    ///
    /// Ownership is decided by <c>bind(2)</c> winning or losing — a deterministic kernel verdict, so a
    /// concurrent second instance reliably loses. One AF_UNIX quirk is handled here: if the path already
    /// exists but nothing is listening behind it (a crashed owner), the endpoint is unlinked and rebound,
    /// turning an otherwise permanently wedged instance lock back into a recoverable one.
    /// </summary>
    private static (global::System.Net.Sockets.Socket Listener, string Path)? TryAcquireSocketLock(string name)
    {
        // Socket paths are limited to 104 bytes on macOS (sockaddr_un), so keep the endpoint directly under
        // /tmp, not the per-process TMPDIR: identical for every process of the user, and re-derivable by the
        // next launch after a crash. ".sock" suffix guarantees the UTF-8 path comfortably fits the limit.
        string path = Path.Combine("/tmp", $"{name}.sock");
        // The first attempt allows exactly one stale-endpoint recovery.
        return TryBind(path, path, staleRetry: false);
    }

    private static (global::System.Net.Sockets.Socket Listener, string Path)? TryBind(string path, string cleanupPath, bool staleRetry)
    {
        var listener = new global::System.Net.Sockets.Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        try
        {
            listener.Bind(new UnixDomainSocketEndPoint(path));
            // Listening is what lets a later probe tell a live owner from a stale file.
            // Connections are never accepted.
            listener.Listen(1);
            return (listener, cleanupPath);
        }
        catch (SocketException sx) when (sx.SocketErrorCode == SocketError.AddressAlreadyInUse && !staleRetry && cleanupPath != null)
        {
            // The path exists — either another live instance owns it, or the file is a crashed
            // owner's. Disambiguate with a connect probe over a *different* socket (a socket that already
            // called bind() cannot connect anywhere): a connection means a live owner, connection refused
            // means we are looking at a stale endpoint.
            listener.Dispose();

            // Disposing the probe also drops any connection made to a live owner.
            using var probe = new global::System.Net.Sockets.Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            // The owner never accepts, so earlier probes fill its backlog; a blocking connect would
            // then wait forever, a non-blocking one answers "would block" at once.
            probe.Blocking = false;
            try
            {
                probe.Connect(new UnixDomainSocketEndPoint(path));
                // A live owner answered, so this process does not get the lock.
                return null;
            }
            catch (SocketException busy) when (busy.SocketErrorCode == SocketError.WouldBlock)
            {
                return null;
            }
            catch (SocketException)
            {
                TryDelete(cleanupPath);
                // With staleRetry set, another EADDRINUSE falls to the general catch and returns
                // null, so there is at most one retry and no loop.
                return TryBind(path, cleanupPath, staleRetry: true);
            }
        }
        catch
        {
            // Any other bind or listen failure means no lock rather than an exception.
            listener.Dispose();
            return null;
        }
    }

    /// <summary>
    /// Null and deletion errors are ignored. A leftover file is handled by the next acquire's
    /// probe.
    /// </summary>
    private static void TryDelete(string? path)
    {
        if (path == null)
        {
            return;
        }

        try
        {
            File.Delete(path);
        }
        catch
        {
            // Best effort.
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Fields are nulled after release, so a repeated dispose is a no-op because ReleaseLock
        // returns on null.
        ReleaseLock(_signedInLock);
        _signedInLock = null;
        ReleaseLock(_onlyInstanceLock);
        _onlyInstanceLock = null;
    }

    public ValueTask DisposeAsync()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Key the lock to the current OS user. <c>/tmp</c> — where the socket file lives — is shared by
    /// every user on the machine, and sockets, unlike Windows named pipes, cannot carry an ACL that
    /// isolates another user. Without this, a second user logged in alongside another user would be
    /// refused and the winner would be chosen by whichever user started first. Windows needs no such
    /// scoping — its pipe namespace is naturally per user.
    /// </summary>
    public string AddUserScope(string name)
    {
        string user = Environment.UserName;
        // A blank user name falls back to "unknown", so all such users share one scope.
        return $"{name}-{(String.IsNullOrWhiteSpace(user) ? "unknown" : user)}";
    }
}
