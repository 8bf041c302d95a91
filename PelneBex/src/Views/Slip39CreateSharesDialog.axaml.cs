using Avalonia.Input;
using ReactiveUI.Primitives;
using PelneBex.Models.ViewModels;
using Slip39 = PelneBex.Models.Models.Slip39;

namespace PelneBex.Views;

/// <summary>
/// Splits a secret into shares and saves them; the result is the saved shares, or null.
/// </summary>
public partial class Slip39CreateSharesDialog : DialogBase<Slip39CreateSharesDialogViewModel, Slip39>
{
    public Slip39CreateSharesDialog()
    {
        InitializeComponent();
        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        // A cancelled save returns null and keeps the dialog open.
        c(ViewModel.SaveAsCommand.Subscribe(shares => { if (shares is not null) Complete(shares); }));
        c(ViewModel.CancelCommand.Subscribe(_ => Complete()));
        c(ViewModel.SaveAsInteraction.RegisterHandler(InteractionHandlers.SaveFileAs(this)));

        ShareSignInCheckBox.Focus(NavigationMethod.Tab);
    }
}
