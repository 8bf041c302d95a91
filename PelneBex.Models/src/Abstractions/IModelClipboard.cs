namespace PelneBex.Models.Abstractions;

/// <summary>
/// System clipboard actions.
/// </summary>
public interface IModelClipboard
{
    /// <summary>
    /// Gets text from the system clipboard, or <see langword="null"/> if the clipboard does not contain any.
    /// </summary>
    Task<string?> GetTextAsync();

    /// <summary>
    /// Sets text on the system clipboard.
    /// </summary>
    Task SetTextAsync(string text);

    /// <summary>
    /// Gets file paths on the system clipboard.
    /// </summary>
    Task<string[]> GetFilesAsync();

    /// <summary>
    /// Clears the system clipboard.
    /// </summary>
    Task ClearAsync();
}
