/*
 * Runs a dialog that collects a license string and completes with it, or with an empty string on
 * cancel. Once the dialog opens, it subscribes to the view model's enter and cancel commands to
 * finish the dialog. It also watches the Error and LicenseString properties to redraw the error
 * text, clear the instructions and move focus. Whenever the window gains focus or the pointer
 * enters it, the view model is asked to check the clipboard, and any exception from that check is
 * swallowed.
 */
using System;
using System.Threading.Tasks;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

using ReactiveUI.Primitives;

using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

public partial class EnterLicenseDialog 
    : DialogBase<EnterLicenseDialogViewModel, string>
{
    public EnterLicenseDialog()
    {
        InitializeComponent();

        // Designer mode can't and won't initialize with the proper VM, so we do it here
        // so developers can inspect at Design Time
        if (Design.IsDesignMode)
        {
            ViewModel.Error = "This is an error message.";
        }
        else
        {
            // Outside design mode, the subscriptions are wired through the WhenOpened override
            // below.
            this.WhenOpened(WhenOpened);
        }

        GotFocus += OnWindowGotFocus;
        PointerEntered += OnWindowPointerEntered;
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        c(ViewModel.EnterLicenseCommand
            .Subscribe(ok =>
                {
                    // A false result leaves the dialog open so the user can correct the entry.
                    if (ok)
                        Complete(ViewModel.LicenseString);
                }));

        c(ViewModel.CancelCommand
            .Subscribe(_ =>
            {
                // Cancel completes with an empty string instead of the current license text.
                Complete(string.Empty);
            }));

        c(ViewModel
            .ObserveAny(nameof(ViewModel.Error))
            .Subscribe(_ =>
            {
                this.FindControl<TextBlock>(nameof(Error))!
                    .RenderWithHyperlinks(ViewModel.Error);
            }));

        c(ViewModel
            .ObserveAny(nameof(ViewModel.LicenseString))
            .Subscribe(_ =>
            {
                var haveLicense = !string.IsNullOrEmpty(ViewModel.LicenseString);

                var instructions = this.FindControl<TextBlock>(nameof(Instructions))!;
                // The instructions are cleared only when the license is empty and they still show
                // text, so repeated empty updates don't redraw them.
                if (!haveLicense
                    && !string.IsNullOrEmpty(instructions.Text))
                {
                    instructions.RenderWithHyperlinks(string.Empty);
                }

                // For example, once a license appears, focus lands on OK, and clearing it moves
                // focus back to Cancel.
                this.FindControl<Button>(haveLicense ? nameof(OkButton) : nameof(CancelButton))!
                    .Focus(NavigationMethod.Tab);
            }));

    }

    /// <summary>
    /// Async void handlers can't pass exceptions back to a caller, so both of them go through the
    /// wrapper that swallows failures.
    /// </summary>
    private async void OnWindowGotFocus(object? sender, RoutedEventArgs e)
    {
        await CheckClipboardExceptionSafe();
    }

    private async void OnWindowPointerEntered(object? sender, PointerEventArgs e)
    {
        await CheckClipboardExceptionSafe();
    }

    private async Task CheckClipboardExceptionSafe()
    {
        try
        {
            await ViewModel.CheckClipboardAsync();
        }
        catch
        {
            // We have seen a report of 
            // System.TimeoutException: A task was canceled. 
            // From this deep in the stack. Not being able to see 
            // the clipboard must not be fatal.
        }
    }
}
