using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

using PelneBex.Models.Abstractions;
using PelneBex.Views;

namespace PelneBex.Abstractions;

/// <summary>
/// Per-OS contract the app resolves once; each member hides one platform difference. Two menu entry
/// points exist: INativeMenuFixup handles application-level and main-window menus, while
/// CreateMenuHelper builds individual menus from a header. Callers should use KeyModifier rather
/// than hard-coding Control so shortcuts follow the platform convention.
/// </summary>
public interface IAvaloniaPlatform
{
    /// <summary>This is the Default configuration, but MacOS replaces this with native fonts.</summary>
    void ConfigureFonts(Application application);
    
    /// <summary>Creates the platform-specific clipboard implementation.</summary>
    IModelClipboard CreateClipboard(TopLevel topLevel);
    
    /// <summary>Creates the the platform-specific native menu helper implementation.</summary>
    IMenuHelper CreateMenuHelper(string header);
    
    /// <summary>Forces the non-UI thread to use the correct threading model for the platform.</summary>
    void EnsureThreadingModel();
    
    /// <summary>Forces a hard crash of the application (GTK only for now).</summary>
    void HardCrash();
    
    /// <summary>Platform-specific key modifier (Ctrl for Windows, Cmd for Mac).</summary>
    KeyModifiers KeyModifier { get; }

    /// <summary>An instance of the platform-specific native (native menus or whatever) menu fixup for this platform.</summary>
    INativeMenuFixup NativeMenuFixup { get; }

    /// <summary>The platform identifier (e.g. "linux").</summary>
    string PlatformIdentifier { get; }

    /// <summary>To setup the main window on macOS.</summary>
    void SetupMainWindow(MainWindowDialog window, Action<IDisposable> registrator);
}
