using Avalonia.Input;
using ReactiveUI.Primitives;
using Gardavex.Sdk.Models;
using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

/// <summary>
/// Asks for the sharing password; the result is the credentials to encrypt the copy with, or null.
/// </summary>
public partial class EncryptCopyForDialog : DialogBase<EncryptCopyForDialogViewModel, XfCredentials>
{
    public EncryptCopyForDialog()
    {
        InitializeComponent();
        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        c(ViewModel.EncryptForCommand.Subscribe(credentials => Complete(credentials)));
        c(ViewModel.CancelCommand.Subscribe(_ => Complete()));

        // The answer sets HidePremium, which hides the save-permanently box unless licensed.
        c(ViewModel.FeatureNotFreeInteraction.RegisterHandler(
            async context => ViewModel.HidePremium = await InteractionHandlers.FeatureNotFree(this)(context)));

        c(ViewModel.ObserveAny(nameof(ViewModel.PasswordStrength))
            .Subscribe(_ => PasswordStrengthBar.Foreground = ViewModel.PasswordStrength.ToStrengthColor()));

        PasswordTextBox.Focus(NavigationMethod.Tab);
    }
}
