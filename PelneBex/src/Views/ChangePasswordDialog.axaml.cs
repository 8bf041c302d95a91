using Avalonia.Input;
using ReactiveUI.Primitives;
using Avalonia.Interactivity;
using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

/// <summary>
/// Changes the signed-in user's password; the result is true once changed.
/// </summary>
public partial class ChangePasswordDialog : DialogBase<ChangePasswordDialogViewModel, bool>
{
    public ChangePasswordDialog()
    {
        InitializeComponent();
        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        // A false result keeps the dialog open with the validation errors shown.
        c(ViewModel.ChangePasswordCommand.Subscribe(ok => { if (ok) Complete(ok); }));
        c(ViewModel.CancelCommand.Subscribe(_ => Complete()));

        c(ViewModel.ObserveAny(nameof(ViewModel.PasswordStrength))
            .Subscribe(_ => PasswordStrengthBar.Foreground = ViewModel.PasswordStrength.ToStrengthColor()));

        ChangeButton.GotFocus += (_, _) => ViewModel.ValidationEnabled = true;

        CurrentPasswordTextBox.Focus(NavigationMethod.Tab);
    }

    /// <summary>
    /// A suggested password must be typed again, not pasted, into the confirmation.
    /// </summary>
    private void TextBox_PastingFromClipboard(object? sender, RoutedEventArgs e) =>
        e.Handled = ViewModel.SuggestedPassword == true;
}
