using System.Runtime.Versioning;
using Avalonia;
using PelneBex.Abstractions;
using PelneBex.Views;

namespace PelneBex.Platform;

/// <summary>
/// Native menu support for Windows.
/// </summary>
[SupportedOSPlatform("windows")]
internal class NativeMenuFixupWindows : INativeMenuFixup
{
    /// <inheritdoc/>
    public void Application(global::Avalonia.Application target)
    {
    }

    /// <inheritdoc/>
    public void MainWindow(MainWindowDialog target)
    {
    }
}
