namespace PelneBex.Platform;

using PelneBex.Models.Abstractions;

/// <summary>
/// IModelClipboard that do nothing.
/// </summary>
public class ClipboardNoOp : IModelClipboard
{
    /// <summary>
    /// Clears data.
    /// </summary>
    /// <returns>The Task.</returns>
    public Task ClearAsync()
    {
        // This implementation stands in when no platform clipboard exists: writes are dropped and
        // reads return nothing.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Gets files.
    /// </summary>
    /// <returns>The files.</returns>
    public Task<string[]> GetFilesAsync()
    {
        // Returns an empty array, never null, matching the default clipboard when it finds no
        // files.
        return Task.FromResult(Array.Empty<string>());
    }

    /// <summary>
    /// Gets text.
    /// </summary>
    /// <returns>The text.</returns>
    public Task<string?> GetTextAsync()
    {
        // Null text here means the same as an empty clipboard in the default implementation.
        return Task.FromResult<string?>(null);
    }

    /// <summary>
    /// Sets text.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The Task.</returns>
    public Task SetTextAsync(string value)
    {
        return Task.CompletedTask;
    }
}
