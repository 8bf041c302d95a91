using Avalonia.Input;
using ReactiveUI.Primitives;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

/// <summary>
/// Clears the signed-in user's extra passwords; the result is true once cleared.
/// </summary>
public partial class ClearPasswordsDialog : DialogBase<ClearPasswordsDialogViewModel, bool>
{
    public ClearPasswordsDialog()
    {
        InitializeComponent();
        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        c(ViewModel.ClearPasswordsCommand.Subscribe(ok => { if (ok) Complete(ok); }));
        c(ViewModel.CancelCommand.Subscribe(_ => Complete()));

        CancelButton.Focus(NavigationMethod.Tab);
    }
}
