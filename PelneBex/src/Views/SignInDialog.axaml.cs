using Avalonia.Input;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

/// <summary>
/// Signs a user in; the result is true once signed in (by password or YubiKey).
/// </summary>
public partial class SignInDialog : DialogBase<SignInDialogViewModel, bool>
{
    public SignInDialog()
    {
        InitializeComponent();
        this.WhenOpened(WhenOpened);
    }

    protected override async void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        c(ViewModel.DoSignInCommand.Subscribe(ok =>
        {
            // A failed sign-in keeps the dialog open; the error and tries left are shown.
            if (ok) Complete(ok);
        }));

        c(ViewModel.CancelCommand.Subscribe(_ => Complete(false)));

        // A YubiKey sign-in reports success only through SignedIn.
        c(ViewModel.ObserveAny(nameof(ViewModel.SignedIn)).Subscribe(_ =>
        {
            if (ViewModel.SignedIn == true) Complete(true);
        }));

        var handlers = new InteractionHandlers();
        AsyncDisposables.Add(handlers);
        c(ViewModel.ShowProgressSplashInteraction.RegisterHandler(handlers.ShowSplash(this)));
        c(ViewModel.CloseProgressSplashInteraction.RegisterHandler(handlers.CloseSplash()));
        c(ViewModel.YubiKeyInteraction.RegisterHandler(handlers.YubiKeyKeyCollector(this)));

        c(ViewModel.EmergencyResetInteraction.RegisterHandler(async context =>
        {
            await using var scope = ModelServices.Scope();
            var createUserDialog = ModelServices.Scoped<CreateUserDialog>(scope);
            createUserDialog.ViewModel.IsEmergencyReset = true;
            createUserDialog.ViewModel.User = context.Input;
            // The e-mail box is disabled for a reset, so the key pair is made for the user's own e-mail.
            createUserDialog.ViewModel.UserEmail = context.Input.Data.EncryptedKeyPairs.First().Email;
            await createUserDialog.ShowDialog<bool>(this);
            context.SetOutput(RxVoid.Default);
        }));

        PasswordTextBox.Focus(NavigationMethod.Tab);

        // The settings behind a culture change exist only after activation. A change starts a new
        // instance, and this one closes once it has started.
        await ViewModel.ActivationTask;
        c(ViewModel.ObserveAny(nameof(ViewModel.SelectedCulture)).Skip(1).Subscribe(async _ =>
        {
            await ViewModel.RestartTask;
            Complete(false);
        }));

        c(ViewModel.CheckYubiKeyCommand.Execute().Subscribe());
    }
}
