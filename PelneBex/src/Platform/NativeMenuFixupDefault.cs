/*
 * Rewrites Avalonia native menus so their labels and shortcuts go through the platform's menu
 * helper, and wires the main window's recent-files and File menus to the view model. Application
 * fixes the application menu and tray icon menus; MainWindow fixes the window menu and then
 * attaches the handlers. Fixing walks submenus recursively, turning "-" labels into separators and
 * other labels into stripped headers with gestures. Lookup by header runs each label through the
 * same helper, so it matches whether or not the menu has been fixed yet.
 */
namespace PelneBex.Platform;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI.Primitives.Signals;
using PelneBex.Abstractions;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.ViewModels;
using PelneBex.Views;
using Gardavex.Texts;

/// <summary>
/// This class will modify menus.
/// </summary>
/// <param name="avaloniaPlatform">The Avalonia platform.</param>
[SupportedOSPlatform("linux")]
[SupportedOSPlatform("macos")]
public sealed class NativeMenuFixupDefault(IAvaloniaPlatform avaloniaPlatform) : INativeMenuFixup
{
    private readonly IAvaloniaPlatform avaloniaPlatform = avaloniaPlatform;

    /// <summary>
    /// Fix up after creation of Application.
    /// </summary>
    /// <param name="application">The application.</param>
    public void Application(Application application)
    {
        this.FindAndFixNativeMenu(application);
        this.FixTrayMenus(application);
    }

    /// <summary>
    /// Fix up after creation of main wnd.
    /// </summary>
    /// <param name="mainWindowDialog">The main window.</param>
    public void MainWindow(MainWindowDialog mainWindowDialog)
    {
        this.FindAndFixNativeMenu(mainWindowDialog);
        this.SetupRecentFiles(mainWindowDialog);
    }

    private void FixTrayMenus(Application application)
    {
        // A null icon list means there is nothing to fix, and icons without a menu are skipped.
        var trayIcons = TrayIcon.GetIcons(application);
        if (trayIcons is null)
        {
            return;
        }

        foreach (var trayIcon in trayIcons)
        {
            if (trayIcon.Menu is not null)
            {
                this.FixNativeMenu(trayIcon.Menu);
            }
        }
    }

    private void SetupRecentFiles(MainWindowDialog mainWindowDialog)
    {
        var nativeMenu = NativeMenu.GetMenu(mainWindowDialog);
        if (nativeMenu is null)
        {
            return;
        }

        // Looks the item up by its processed "Open Recent" text; if it is not found, neither
        // handler is attached.
        var recentFilesMenuItem = this.FindNativeMenuItem(nativeMenu, this.avaloniaPlatform.CreateMenuHelper(Texts.MenuOpenRecent).Header);
        if (recentFilesMenuItem is null)
        {
            return;
        }

        var viewModel = mainWindowDialog.ViewModel;
        // Assumes the found item has a submenu.
        var recentFilesMenu = recentFilesMenuItem.Menu!;

        void OnRecentFilesNeedsUpdate(object? sender, EventArgs e)
        {
            // The menu is rebuilt each time it is about to show; with premium hidden and no
            // license it stays empty.
            if (viewModel.HidePremium == true &&
                viewModel.IsLicensed != true)
            {
                recentFilesMenu.Items.Clear();
                return;
            }

            recentFilesMenuItem.Menu!.Items.Clear();
            foreach (var item in viewModel.VisibleRecentFiles)
            {
                // Adds one entry per visible recent file, with the label shortened by
                // PathEllipsis(50), that opens the path through OpenCommand.
                var newMenuItem = new NativeMenuItem
                {
                    Header = item.PathEllipsis(50),
                    Command = viewModel.OpenCommand,
                    CommandParameter = item,
                };

                recentFilesMenuItem.Menu!.Items.Add(newMenuItem);
            }
        }

        recentFilesMenu.NeedsUpdate += OnRecentFilesNeedsUpdate;

        // The File handler is attached only when the File item is found; the recent-files handler
        // stays attached either way.
        var fileMenuItem = this.FindNativeMenuItem(nativeMenu, this.avaloniaPlatform.CreateMenuHelper(Texts.MenuFile).Header);
        if (fileMenuItem is null)
        {
            return;
        }

        async void OnFileMenuNeedsUpdate(object? sender, EventArgs e)
        {
            // Runs FileMenuOpenedCommand each time the File menu is about to show.
            await viewModel.FileMenuOpenedCommand.Execute();
        }

        fileMenuItem.Menu!.NeedsUpdate += OnFileMenuNeedsUpdate;
    }

    private NativeMenuItem? FindNativeMenuItem(NativeMenu nativeMenu, string header)
    {
        foreach (var item in nativeMenu.Items)
        {
            if (item is NativeMenuItem nativeMenuItem)
            {
                // Submenus are searched before the item itself, so the first match in depth-first
                // order wins.
                if (nativeMenuItem.Menu is not null)
                {
                    var found = this.FindNativeMenuItem(nativeMenuItem.Menu!, header);
                    if (found is not null)
                    {
                        return found;
                    }
                }

                // A null header is treated as empty text.
                var helper = this.avaloniaPlatform.CreateMenuHelper(nativeMenuItem.Header ?? string.Empty);
                if (helper.Header == header)
                {
                    return nativeMenuItem;
                }
            }
        }

        return null;
    }

    private void FindAndFixNativeMenu(AvaloniaObject avaloniaObject)
    {
        var nativeMenu = NativeMenu.GetMenu(avaloniaObject);
        if (nativeMenu is null)
        {
            return;
        }

        this.FixNativeMenu(nativeMenu);
    }

    private void FixNativeMenu(NativeMenu nativeMenu)
    {
        // An index loop lets an item be replaced in place without breaking the iteration.
        for (var i = 0; i < nativeMenu.Items.Count; i++)
        {
            if (nativeMenu.Items[i] is NativeMenuItem nativeMenuItem)
            {
                if (nativeMenuItem.Menu is not null)
                {
                    // Children are fixed first, so the whole subtree is processed before this
                    // item's header changes.
                    this.FixNativeMenu(nativeMenuItem.Menu);
                }

                if (nativeMenuItem.Header is not null)
                {
                    if (nativeMenuItem.Header == "-")
                    {
                        nativeMenu.Items[i] = new NativeMenuItemSeparator();
                    }
                    else
                    {
                        var helper = this.avaloniaPlatform.CreateMenuHelper(nativeMenuItem.Header);
                        nativeMenuItem.Header = helper.Header;
                        // The gesture is cast to KeyGesture, so the helper must return a
                        // KeyGesture or null; MenuHelperDefault gives Ctrl plus the marked letter
                        // or digit.
                        nativeMenuItem.Gesture = (KeyGesture?)helper.Gesture;
                    }
                }
            }
        }
    }
}
