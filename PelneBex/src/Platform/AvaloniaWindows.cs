using System;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using PelneBex.Abstractions;
using PelneBex.Models.Abstractions;
using PelneBex.Views;

namespace PelneBex.Platform;

/// <summary>
/// Avalonia Windows.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal sealed class AvaloniaWindows : global::PelneBex.Abstractions.IAvaloniaPlatform
{
    /// <summary>
    /// Raising a native exception ends the process outside managed exception handling, so no catch
    /// or finally block runs.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    private static extern void RaiseException(uint dwExceptionCode, uint dwExceptionFlags, uint nNumberOfArguments, IntPtr lpArguments);

    private readonly AvaloniaPlatform _avaloniaPlatform;

    /// <summary>
    /// Initializes a new instance of the <see cref="AvaloniaWindows"/> class.
    /// </summary>
    /// <param name="avaloniaPlatform">Base class.</param>
    public AvaloniaWindows(AvaloniaPlatform avaloniaPlatform)
    {
        _avaloniaPlatform = avaloniaPlatform;
        // This fixup has empty methods, so calling it in SetupMainWindow changes nothing on
        // Windows.
        NativeMenuFixup = new NativeMenuFixupWindows();
    }

    /// <summary>
    /// Configure the fonts to use Inter explicitly, mainly for Linux.
    /// </summary>
    /// <param name="app">The application where to set the fonts.</param>
    public void ConfigureFonts(global::Avalonia.Application app)
    {
        // Segoe UI is tried first; the embedded Inter font is used where it is absent.
        _avaloniaPlatform.SetFontFamilyResource(
            app,
            "AppFontFamily",
            ["Segoe UI", "fonts:Inter#Inter"]);

        _avaloniaPlatform.SetFontFamilyResource(
            app,
            "MonospaceFontFamily",
            _avaloniaPlatform.MonospaceFamilies);
    }

    /// <summary>
    /// Creates a new clipboard instance.
    /// </summary>
    /// <param name="topLevel">The top level controll where to get the clipboard from.</param>
    /// <returns>A clipboard instance.</returns>
    public IModelClipboard CreateClipboard(TopLevel topLevel)
        => topLevel.Clipboard is { } clipboard
            ? new ClipboardDefault(clipboard)
            : new ClipboardNoOp();

    /// <summary>
    /// Create a menu helper.
    /// </summary>
    /// <param name="header">The header to use.</param>
    /// <returns>A menu helper.</returns>
    public IMenuHelper CreateMenuHelper(string header) => new MenuHelperWindows(header);

    /// <summary>
    /// Ensure MainThread is STA.
    /// </summary>
    /// <exception cref="InvalidOperationException">If it's not STA.</exception>
    public void EnsureThreadingModel()
    {
        // The apartment state is fixed once the thread starts, so an async Main, whose
        // continuations need not run on an STA thread, cannot be repaired here and must fail.
        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
        {
            throw new InvalidOperationException("The main thread must be STA, async Task Main() is not supported on Windows.");
        }
    }

    /// <summary>
    /// Fail-fast C# crash - bypassing .NET diagnostics and GUI synchronization!
    /// </summary>
    public void HardCrash()
    {
        // Windows EXCEPTION_ACCESS_VIOLATION
        RaiseException(0xC0000005, 0, 0, IntPtr.Zero);
    }

    /// <inheritdoc/>
    public KeyModifiers KeyModifier => KeyModifiers.Control;

    /// <inheritdoc/>
    public INativeMenuFixup NativeMenuFixup { get; }

    /// <summary>
    /// Gets the platform identifier.
    /// </summary>
    public string PlatformIdentifier => "win";

    /// <summary>
    /// Setup main window.
    /// </summary>
    /// <param name="mainWindow">The main window.</param>
    /// <param name="disposable">Opens up for clean up.</param>
    public void SetupMainWindow(MainWindowDialog mainWindow, Action<IDisposable> disposable)
    {
        NativeMenuFixup.MainWindow(mainWindow);
        // The subscription is handed to the caller so it ends with the window's lifetime; without
        // it the handler keeps the window referenced.
        disposable(mainWindow
            .GetObservable(Window.WindowStateProperty)
            .Subscribe(windowState =>
            {
                // A minimized window is hidden and dropped from the taskbar, so it can only come
                // back through code that shows it again.
                if (windowState == WindowState.Minimized)
                {
                    mainWindow.ShowInTaskbar = false;
                    mainWindow.Hide();
                }

                // Only Normal restores the taskbar entry; a window returning straight to Maximized
                // keeps ShowInTaskbar false.
                if (windowState == WindowState.Normal)
                {
                    mainWindow.ShowInTaskbar = true;
                }
            }));
    }
}
