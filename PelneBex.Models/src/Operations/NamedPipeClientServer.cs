/*
 * Hands a file path from a new process to an instance already running for a signed-in user, over a
 * named pipe whose name PipeName derives from the user's LocalUserId. ClientOpenFile writes the
 * path as one line to that pipe; ServerStartListen starts a background loop that reads one line
 * per connection and sets FileToOpen when the path is an existing encrypted file. Dispose cancels
 * the loop and waits for it to end.
 */
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Gardavex.Common.Abstractions;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Operations;

internal sealed class NamedPipeClientServer : IClientServer
{
#pragma warning disable IDE0064 // Make fields readonly
    #pragma warning disable S2223
    private Task? _listener;
    #pragma warning restore S2223
#pragma warning restore IDE0064 // Make fields readonly

    private readonly CancellationTokenSource _cts;

    public NamedPipeClientServer(ISystemGlobal systemGlobal, IUsers users, IEzAppContext appContext)
    {
        SystemGlobal = systemGlobal;
        Users = users;
        AppContext = appContext;
        _cts = new CancellationTokenSource();
    }

    public void ServerStartListen(IFileOpenModel fileOpenModel)
    {
        // The token only prevents the task from starting if already cancelled; the loop itself
        // checks _cts.
        _listener = Task.Run(() => ListenerThreadAsync(fileOpenModel), _cts.Token);
    }

    public async Task<bool> ClientOpenFile(string filename)
    {
        IList<IUser> users = await Users.AllAsync();
        foreach(IUser user in users)
        {
            // The first signed-in user ends the loop: success, timeout and IO errors all return
            // true.
            if(!await SystemGlobal.IsUserAlreadySignedInAsync(user))
            {
                continue;
            }

            string pipeName = await PipeName(user);
            try
            {
                await using NamedPipeClientStream full = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
                await full.ConnectAsync(TimeSpan.FromSeconds(5), _cts.Token);
                await using (StreamWriter writer = new StreamWriter(full))
                {
                    await writer.WriteLineAsync(filename);
                    writer.Close();
                    return true;
                }
            }
            catch(TimeoutException)
            {
                return true;
            }
            catch(IOException)
            {
                return true;
            }
        }

        // False only when no listed user is signed in.
        return false;
    }

    private ISystemGlobal SystemGlobal;

    private IUsers Users;

    private IEzAppContext AppContext;

    private async Task<string> PipeName(IUser user)
    {
        IPersistentData<Common.Models.UserSettings> settings = await user.Data.SettingsAsync();
        // Example: LocalUserId 42 gives "synovia-xfez-u-42", then extended with instance and user
        // scope.
        var result = SystemGlobal.AddUserScope($"synovia-xfez-u-{settings.Value.LocalUserId}".WithInstanceScope(AppContext, '-'));
        // Off Windows a pipe is a socket file, kept under /tmp like the sign-in lock rather than the
        // per-process temp folder, so the other process finds it.
        return OperatingSystem.IsWindows() ? result : Path.Combine("/tmp", result);
    }

    private async Task ListenerThreadAsync(IFileOpenModel fileOpenModel)
    {
        // The server listens on the current user's pipe, the same name clients build for each
        // signed-in user.
        string pipeName = await PipeName(Users.Current);
        while(!_cts.IsCancellationRequested)
        {
            // A fresh server instance per iteration; await using disposes it after each client, so
            // one connection is served at a time.
            await using NamedPipeServerStream pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In);
            try
            {
                await pipeServer.WaitForConnectionAsync(_cts.Token);
                StreamReader reader = new StreamReader(pipeServer);
                string? filename = await reader.ReadLineAsync();

                if(filename is not null && filename.IsExistingEncryptedFile())
                {
                    // The client's impersonated account must match this process's user name,
                    // otherwise the path is ignored.
                    if(pipeServer.GetImpersonationUserName() == Environment.UserName)
                    {
                        fileOpenModel.FileToOpen = filename;
                    }
                }
            }
            catch(ObjectDisposedException)
            {
            }
            catch(IOException)
            {
            }
            catch(OperationCanceledException)
            {
            }
        }
    }

    public void Dispose()
    {
        if(_listener is null)
        {
            return;
        }

        // Cancel ends WaitForConnectionAsync with OperationCanceledException, which the loop
        // swallows before seeing the cancelled token and exiting; Wait blocks until then.
        _cts.Cancel();
        _listener.Wait();
        _listener = null;
        _cts.Dispose();
    }
}
