/*
 * Supplies the macOS behaviour of IAvaloniaPlatform: font resources, clipboard and menu helpers,
 * and native-menu fixups for the main window. ConfigureFonts stores the app and monospace font
 * family resources, then registers a class handler so each window opened afterwards gets tuned
 * text options when it uses "System Font". Menu labels are processed by MenuHelperDefault, and Alt
 * is reported as the key modifier.
 */
#pragma warning disable SA1649 // File name should match first type name.

namespace PelneBex.Platform;

using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Input;
using global::Avalonia.Interactivity;
using global::Avalonia.Media;
using PelneBex.Abstractions;
using PelneBex.Models.Abstractions;
using PelneBex.Views;

/// <summary>
/// Avalonia MacOS platform.
/// </summary>
/// <param name="avaloniaPlatform">AvaloniaPlatform.</param>
[SupportedOSPlatform("macos")]
internal sealed class AvaloniaMacOS(AvaloniaPlatform avaloniaPlatform) : IAvaloniaPlatform
{
    private readonly AvaloniaPlatform avaloniaPlatform = avaloniaPlatform;

    /// <inheritdoc/>
    public void ConfigureFonts(Application application)
    {
        // If "System Font" does not resolve but the bundled Inter does, SetFontFamilyResource
        // moves Inter to the front.
        this.avaloniaPlatform.SetFontFamilyResource(application, "AppFontFamily", "System Font", "fonts:Inter#Inter");
        this.avaloniaPlatform.SetFontFamilyResource(application, "MonospaceFontFamily", this.avaloniaPlatform.MonospaceFamilies);

        // The handler is registered on the Window class, so it covers every window opened after
        // this call, not windows already open.
        Window.WindowOpenedEvent.AddClassHandler<Window>(
                static (sender, _) => ConfigureFonts(sender as Window),
                RoutingStrategies.Bubble | RoutingStrategies.Direct);
    }

    /// <inheritdoc/>
    public IModelClipboard CreateClipboard(TopLevel topLevel)
    {
        // Falls back to a clipboard that does nothing when the top level has no clipboard.
        return topLevel.Clipboard is { } clipboard ? new ClipboardDefault(clipboard) : new ClipboardNoOp();
    }

    /// <inheritdoc/>
    public IMenuHelper CreateMenuHelper(string header)
    {
        return new MenuHelperDefault(header);
    }

    /// <inheritdoc/>
    public void EnsureThreadingModel()
    {
        // Not needed.
    }

    /// <inheritdoc/>
    public void HardCrash()
    {
        // FailFast ends the process at once, skipping finally blocks and finalizers.
        Environment.FailFast("An immediate hard crash was requested.");
    }

    /// <inheritdoc/>
    public KeyModifiers KeyModifier => KeyModifiers.Alt;

    /// <inheritdoc/>
    public INativeMenuFixup NativeMenuFixup => new NativeMenuFixupDefault(this);

    /// <inheritdoc/>
    public string PlatformIdentifier => OperatingSystem.IsMacOS() ? "macos" : "linux";

    /// <inheritdoc/>
    public void SetupMainWindow(MainWindowDialog mainWindow, Action<IDisposable> setupTimer)
    {
        // Applies the native menu fixups to the main window, including the recent-files and File
        // menu handlers.
        this.NativeMenuFixup.MainWindow(mainWindow);
    }

    private static void ConfigureFonts(Window? window)
    {
        // Only windows whose font family name is "System Font" get the wider letter spacing and
        // unhinted antialiased text below.
        if (window is null || window.FontFamily.Name != "System Font")
        {
            return;
        }

        window.LetterSpacing = 0.7;

        TextOptions.SetTextOptions(window, new TextOptions
        {
            TextRenderingMode = TextRenderingMode.Antialias,
            TextHintingMode = TextHintingMode.None,
            BaselinePixelAlignment = BaselinePixelAlignment.Unaligned,
        });
    }
}
