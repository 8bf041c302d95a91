/*
 * Dialog that completes with the typed text when the input command emits a non-empty string,
 * completes without a value on cancel, and focuses its text box once opened.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI.Primitives;

namespace PelneBex.Views;

public partial class InputDialog : DialogBase<Models.ViewModels.InputDialogViewModel, string>
{
    public InputDialog()
    {
        InitializeComponent();
        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);
        c(ViewModel.InputCommand.Subscribe(s =>
        {
            // An empty string is ignored, so the dialog stays open.
            if (s.Length > 0)
            {
                Complete(s);
            }
        }));

        c(ViewModel.CancelCommand.Subscribe(_ => Complete()));
        InputTextBox.Focus(NavigationMethod.Tab);
    }
}
