using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using ReactiveUI;
using ReactiveUI.Primitives.Disposables;
using Gardavex.Common.Extensions;
#if MAINWINDOW_UNUSED
using PelneBex.Models.Dispatchers;
#endif
using PelneBex.Models;
using PelneBex.Models.ViewModels;
using Gardavex.Texts;

namespace PelneBex.Views;

public partial class MainWindowDialog : DialogBase<MainWindowViewModel, bool>
{
#if MAINWINDOW_UNUSED
    // The menu subscription of the last opening; the next opening disposes it first.
    private IDisposable? _mainMenuSubscription;
#endif

    private void ButtonExit_Click(object? sender, RoutedEventArgs e)
    {
        MenuExit_Click(sender, e);
    }

    private void MenuExit_Click(object? sender, EventArgs e)
    {
        if (!Design.IsDesignMode)
        {
            Close();
        }
    }

    private async void FileMenu_Opened(object? sender, RoutedEventArgs e)
    {
        if (!Design.IsDesignMode)
        {
#if MAINWINDOW_UNUSED
            // The window stays disabled until both menus are rebuilt, so no item is clicked while
            // its list is empty.
            IsEnabled = false;
            var opener = this.Get<MenuItem>("Opener").Get<MenuItem>("OpenerMenu");
            opener.Items.Clear();

            var keyopener = this.Get<MenuItem>("Keyopener").Get<MenuItem>("KeyopenerMenu");
            keyopener.Items.Clear();

            await ViewModel.EnumerateContextKeyHandlespaces(this);

            RecentMenu.ItemsSource = await AppServices.ServiceProvider.RecentMenuData(MenuExit_Click);

            _mainMenuSubscription?.Dispose();
            _mainMenuSubscription = this.IfIsNotNull<Menu, IDisposable>(
                this.FindControl<Menu>("MainMenu"),
                 (menu) =>
                 {
                     // On macOS the open state of a submenu is not relied on. The list is
                     // refreshed and the opener enabled while the pointer is over the menu.
                     return OperatingSystem.IsMacOS() ? menu.WhenAnyValue(m => m.IsPointerOver).Subscribe(async (pointerOver) =>
                     {
                         opener.IsEnabled = pointerOver;
                         if (pointerOver)
                         {
                             // Awaited, not blocked on, so the UI thread stays free for the
                             // call to resume on.
                             await ViewModel.EnumerateContextKeyHandlespaces(this);
                         }
                     }) : RecentMenu.WhenAnyValue(m => m.IsSubMenuOpen).Subscribe(async (isOpen) =>
                     {
                         if (isOpen)
                         {
                             await ViewModel.EnumerateContextKeyHandlespaces(this);
                         }
                     });
                 }
                 );

            PreferencesMenu.IsEnabled = true;
            IsEnabled = true;
#else
            FileMenuOpenedAsync();
#endif
        }
    }

    private void DebugMenu_ClickRe(object? sender, RoutedEventArgs e)
    {
        DebugMenu_Click(sender, e);
    }

    private void DebugMenu_Click(object? sender, EventArgs e)
    {
        // A null debug flag counts as off, so the first toggle turns debug on.
        ViewModel.IsDebugEnabled = !ViewModel.IsDebugEnabled.GetValueOrDefault();

        if (sender is NativeMenuItem nativeMenuItem)
        {
            nativeMenuItem.IsChecked = ViewModel.IsDebugEnabled.GetValueOrDefault();
        }

        DebugMenu.Header = ViewModel.IsDebugEnabled.GetValueOrDefault() ? Texts.TurnDebugOff : Texts.TurnDebugOn;
    }

    internal static string[] ReadDroppedFilePaths(DragEventArgs e)
    {
        // A missing file list is treated as empty, so the result is an empty array rather than
        // null.
        var items = e.DataTransfer.TryGetFiles() ?? [];
        // Every dropped item is disposed when this method returns, so only the local path strings
        // survive and callers must not keep the storage items.
        using var disposables = new MultipleDisposable();
        foreach (IDisposable item in items.Cast<IDisposable>())
        {
            disposables.Add(item);
        }

        return items.Select(si => si.Path.LocalPath).ToArray();
    }

    /// <summary>
    /// Only a copy-modifier drag checks the payload: the drop must be exactly one path and that
    /// path must be encrypted. A plain drag is accepted for any file set, so it becomes a move.
    /// </summary>
    internal static bool IsSingleEncryptedFileDrop(DragEventArgs e, bool validateEncryptedFile)
    {
        if (!e.DataTransfer.Contains(DataFormat.File))
        {
            return false;
        }

        if (!validateEncryptedFile)
        {
            return true;
        }

        var files = ReadDroppedFilePaths(e);
        return files.Length == 1 && files[0].IsEncrypted();
    }

    private void OnDragOverFiles(object? sender, DragEventArgs e)
    {
        // The modifier state is sampled here as well as in the key handlers, because key events
        // may not arrive while a drag is in progress.
        e.Handled = true;
        _isControlKeyDown = e.KeyModifiers.HasFlag(CopyKeyModifier);
        e.DragEffects = IsSingleEncryptedFileDrop(e, _isControlKeyDown) ?
                            _isControlKeyDown ? DragDropEffects.Copy : DragDropEffects.Move
                          : DragDropEffects.None;
    }

    private void OnKeyDownTrackControl(object? _, KeyEventArgs e)
    {
        _isControlKeyDown = e.KeyModifiers.HasFlag(CopyKeyModifier);
    }

    private void OnKeyUpTrackControl(object? _, KeyEventArgs e)
    {
        _isControlKeyDown = e.KeyModifiers.HasFlag(CopyKeyModifier);
    }

    private void OnPointerPressedTrackControl(object? _, PointerPressedEventArgs e)
    {
        _isControlKeyDown = e.KeyModifiers.HasFlag(CopyKeyModifier);
    }

    private void OnPointerEventTrackControl(object? _, PointerEventArgs e)
    {
        _isControlKeyDown = e.KeyModifiers.HasFlag(CopyKeyModifier);
    }
}
