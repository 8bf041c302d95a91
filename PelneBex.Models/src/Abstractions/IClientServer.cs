namespace PelneBex.Models.Abstractions;

/// <summary>
/// Sends and receives local IPC messages.
/// </summary>
/// <remarks>
/// Produces <see cref="IFileOpenModel.FileToOpen"/> updates for the model given to
/// <see cref="ServerStartListen"/>.
/// </remarks>
public interface IClientServer : IDisposable
{
    /// <summary>
    /// Updates from other instances are written into the given model through FileToOpen.
    /// </summary>
    void ServerStartListen(IFileOpenModel fileOpenModel);

    /// <summary>
    /// Returns a task with a success flag, so a sender can tell whether the message was handled.
    /// </summary>
    Task<bool> ClientOpenFile(string filename);
}
