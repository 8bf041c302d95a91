namespace PelneBex.Platform;

using Avalonia.Input.Platform;
using PelneBex.Models.Abstractions;

/// <summary>
/// Clipboard.
/// </summary>
/// <param name="clipboard">Avalonia IClipboard.</param>
[SupportedOSPlatform("windows")]
[SupportedOSPlatform("macos")]
internal class ClipboardDefault(Avalonia.Input.Platform.IClipboard clipboard) : IModelClipboard
{
    private readonly Avalonia.Input.Platform.IClipboard clipboard = clipboard;

    /// <summary>
    /// Clears data.
    /// </summary>
    /// <returns>The Task.</returns>
    public Task ClearAsync()
    {
        return this.clipboard.ClearAsync();
    }

    /// <summary>
    /// Gets files.
    /// </summary>
    /// <returns>The files.</returns>
    public async Task<string[]> GetFilesAsync()
    {
        // A null result means the clipboard holds no files, so an empty array is returned rather
        // than null.
        var data = await this.clipboard.TryGetFilesAsync();
        if (data is null)
        {
            return [];
        }

        // The paths are copied out before the storage items are disposed; the finally block
        // disposes every item even if reading a path throws.
        try
        {
            return [.. data.Select(f => f.Path.LocalPath)];
        }
        finally
        {
            foreach (var item in data)
            {
                item.Dispose();
            }
        }
    }

    /// <summary>
    /// Gets text.
    /// </summary>
    /// <returns>The text.</returns>
    public Task<string?> GetTextAsync()
    {
        return this.clipboard.TryGetTextAsync();
    }

    /// <summary>
    /// Sets text.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The Task.</returns>
    public Task SetTextAsync(string value)
    {
        return this.clipboard.SetTextAsync(value);
    }
}
