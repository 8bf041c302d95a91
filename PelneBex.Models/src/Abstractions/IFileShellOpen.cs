namespace PelneBex.Models.Abstractions;

/// <summary>
/// Opens a file or URI in the platform shell.
/// </summary>
public interface IFileShellOpen
{
    /// <summary>
    /// Opens the given file in the platform shell. Returns false if the platform refuses or if
    /// prerequisites for the call are missing.
    /// </summary>
    bool Open(FileInfo fileInfo);

    /// <summary>
    /// Opens the given URI in the platform shell.
    /// </summary>
    void Open(Uri uri);
}
