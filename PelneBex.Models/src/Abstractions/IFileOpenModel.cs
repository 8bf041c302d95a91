namespace PelneBex.Models.Abstractions;

/// <summary>
/// A model that can open a file.
/// </summary>
public interface IFileOpenModel
{
    /// <summary>
    /// Write-only, so senders push a path and never read one back.
    /// </summary>
    string FileToOpen { set; }
}
