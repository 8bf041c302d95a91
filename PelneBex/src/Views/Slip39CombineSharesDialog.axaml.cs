/*
 * Code-behind for a dialog that lists shares and shows a prompt, secret and error from its view
 * model. In design mode it fills these with sample values; at runtime, on opening, it closes the
 * dialog on cancel or once Exit turns true, then focuses the first item.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using PelneBex.Models;

namespace PelneBex.Views;

public partial class Slip39CombineSharesDialog : DialogBase<Models.ViewModels.Slip39CombineSharesDialogViewModel, RxVoid>
{
    public Slip39CombineSharesDialog()
    {
        InitializeComponent();
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            ViewModel.Prompt = "A prompt goes here:";
            ViewModel.Shares.Clear();
            ViewModel.Shares.AddRange(new Models.ViewModels.ShareViewModel[]
            {
                new (){ Share = "Share 1"},
                new (){ Share = "Share 2"},
                new (){ Share = "Share 3"}
            });
            ViewModel.Secret = "Password";
            ViewModel.Error = "Error message goes here, and it's so long it really has to wrap...!";
        }
        else
        {
            // The open-time subscriptions are only registered outside design mode.
            this.WhenOpened(WhenOpened);
        }
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        c(ViewModel.CancelCommand.Subscribe(_ => Complete()));
        c(ViewModel.ObserveAny(nameof(ViewModel.Exit)).Subscribe(_ =>
        {
            // Exit is nullable, and null counts as false, so only an explicit true closes the
            // dialog.
            if (ViewModel.Exit ?? false)
            {
                Complete();
            }
        }));

        SetFocus();
    }

    private void SetFocus()
    {
        // LINQ First throws if the first item container has no focusable descendant.
        Items.ContainerFromIndex(0)
            .GetVisualDescendants()
            .OfType<IInputElement>()
            .First(x => x.Focusable)
            .Focus();
    }

    /// <summary>
    /// Moves the caret back to the start of a text box that loses focus. It throws if the sender is
    /// not a TextBox.
    /// </summary>
    private void LostFocusHandler(object? sender, RoutedEventArgs e)
    {
        (sender as TextBox ?? throw new ArgumentException("Sender is not a TextBox", nameof(sender))).CaretIndex = 0;
    }
}
