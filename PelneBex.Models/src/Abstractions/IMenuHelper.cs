namespace PelneBex.Models.Abstractions;

/// <summary>
/// Information for the main window menu.
/// </summary>
public interface IMenuHelper
{
    /// <summary>
    /// Header text. May contain an "_&lt;char&gt;_" in the beginning of the text, to indicate the access key.
    /// </summary>
    string Header { get; }

    /// <summary>
    /// Keyboard shortcut, or <see langword="null"/>.
    /// </summary>
    object? Gesture { get; }
}
