using System.Runtime.Versioning;
using PelneBex.Models.Abstractions;

namespace PelneBex.Platform;

/// <summary>
/// Menu helper.
/// </summary>
[SupportedOSPlatform("windows")]
public class MenuHelperWindows : IMenuHelper
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MenuHelperWindows"/> class.
    /// </summary>
    /// <param name="header">The header text.</param>
    public MenuHelperWindows(string header)
    {
        // The header is stored as given; no null or empty check is made.
        Header = header;
    }

    /// <summary>
    /// Gets the header.
    /// </summary>
    public string Header { get; }

    /// <summary>
    /// Gets the gesture.
    /// </summary>
    public object? Gesture => null;
}
