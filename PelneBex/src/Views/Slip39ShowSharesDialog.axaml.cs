/*
 * Defines a dialog that displays a set of shares and returns a ShareSet. In the designer it fills
 * in sample text; at run time it wires the cancel command to close the dialog once it is opened.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using PelneBex.Models;
using PelneBex.Models.ViewModels;
using Gardavex.Sdk.Models.XfSlip39;
using Gardavex.Texts;
using Control = Avalonia.Controls.Control;

namespace PelneBex.Views;

public partial class Slip39ShowSharesDialog : DialogBase<Slip39ShowSharesDialogViewModel, ShareSet>
{
    public Slip39ShowSharesDialog()
    {
        InitializeComponent();
        // Sample description and shares are only for the designer preview; at run time the open
        // hook is registered instead.
        if (Design.IsDesignMode)
        {
            ViewModel.Description = Texts.ViewSharesDescriptionFormat(99);
            ViewModel.Shares.AddRange(new[] { "Share 1", "Share 2", "Share 3" });
        }
        else
        {
            this.WhenOpened(WhenOpened);
        }
    }
    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);
        // Cancel completes the dialog with no result; the subscription is handed to c rather than
        // kept here.
        c(ViewModel.CancelCommand.Subscribe(_ => Complete()));
    }
}
