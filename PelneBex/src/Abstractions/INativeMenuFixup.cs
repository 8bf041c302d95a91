using Avalonia;

using PelneBex.Views;

namespace PelneBex.Abstractions;

/// <summary>This interface is used to tell the Avalonia app if it can "smart" create native menus.</summary>
public interface INativeMenuFixup
{
    /// <summary>Called during Avalonia post setup to set platform-specific native menus (to move menu outside the app on
    /// Mac).</summary>
    /// <param name="application">To set the Application.NativeMenu.</param>
    void Application(Application application);
    
    /// <summary>Called to create the main window menu.</summary>
    void MainWindow(MainWindowDialog window);
}
