using PelneBex.Models;
using PelneBex.Models.ViewModels;
using ReactiveUI.Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI.Primitives;

namespace PelneBex.Views;

/// <summary>
/// Dialog allowing the user to create a new user.
/// </summary>
public partial class CreateUserDialog : DialogBase<CreateUserDialogViewModel, bool>
{
    /// <summary>Initializes a new instance of the <see cref="CreateUserDialog"/> class.</summary>
    public CreateUserDialog()
    {
        // Must run before the WhenOpened wiring, which uses the named controls CreateButton,
        // UserNameTextBox and PasswordStrengthBar that this call sets up.
        InitializeComponent();

        Extensions.WhenOpened(this, WhenOpened);
    }

    /// <summary>
    /// Wires the view-model commands and property changes to the dialog when it is opened.
    /// </summary>
    /// <param name="c">Receives each subscription so that it can be disposed later.</param>
    protected override async void WhenOpened(Action<IDisposable> c)
    {
        // Base wiring runs first and adds its subscriptions to the same disposal callback.
        base.WhenOpened(c);

        // Create outcome: close on success, leave the dialog open on failure so the user can retry.
        c(ViewModel.CreateCommand.Subscribe(
            ok => { if (ok) Complete(ok); },
            ex => throw ex));

        // Exit always closes the dialog cleanly.
        c(ViewModel.ExitCommand.Subscribe(_ => Complete()));

        // The scale-factor commands exist only once the view model's activation has finished.
        await ViewModel.ActivationTask;

        // The two scale-factor commands close the dialog once the restart task has completed.
        c(ViewModel.IncreaseScaleFactorCommand.Subscribe(async _ => await RestartComplete()));
        // Both scale commands share RestartComplete, so either one closes the dialog only after
        // the restart task finishes.
        c(ViewModel.DecreaseScaleFactorCommand.Subscribe(async _ => await RestartComplete()));

        // Color the strength bar in real time as the password strength changes.
        c(ViewModel.ObserveAny(nameof(CreateUserDialogViewModel.PasswordStrength))
            .Subscribe(_ => PasswordStrengthBar.Foreground = ViewModel.PasswordStrength.ToStrengthColor()));

        // Enable validation when the Create button first receives focus.
        CreateButton.GotFocus += (_, __) => ViewModel.ValidationEnabled = true;

        // Focus the user-name field for zero-friction typing on open.
        UserNameTextBox.Focus(NavigationMethod.Tab);
    }

    /// <summary>
    /// Closes the dialog after the restart task of the view model has completed.
    /// </summary>
    private async Task RestartComplete()
    {
        // The dialog stays open until the restart task has completed.
        await ViewModel.RestartTask;
        // Closes without passing a result, as Exit does. Only a successful create passes true.
        Complete();
    }

    /// <summary>
    /// Blocks clipboard pasting into the confirmation field while a suggested password is in use.
    /// </summary>
    /// <param name="sender"> The event sender. </param>
    /// <param name="e"> The event arguments. </param>
    private void TextBox_PastingFromClipboard(object? sender, RoutedEventArgs e) => e.Handled = ViewModel.SuggestedPassword;
}
