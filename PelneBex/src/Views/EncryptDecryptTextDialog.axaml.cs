/*
 * Wires the view model to the dialog once it opens: cancelling completes the dialog, password
 * strength recolours the strength bar, and the feature-not-free interaction sets HidePremium.
 */
using System;
using Avalonia.Input;
using ReactiveUI.Primitives;
using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

public partial class EncryptDecryptTextDialog : DialogBase<EncryptDecryptTextViewModel, bool>
{
    public EncryptDecryptTextDialog()
    {
        InitializeComponent();

        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        // Each subscription goes to c rather than being kept here.
        c(ViewModel.CancelCommand.Subscribe(_ =>
        {
            Complete();
        }));

        c(ViewModel.ObserveAny(nameof(ViewModel.PasswordStrength)).Subscribe(_ =>
        {
            // Re-reads PasswordStrength on every property notification the observable emits.
            PasswordStrengthBar.Foreground = ViewModel.PasswordStrength.ToStrengthColor();
        }));

        c(ViewModel.FeatureNotFreeInteraction.RegisterHandler(async context =>
        {
            ViewModel.HidePremium = await InteractionHandlers.FeatureNotFree(this)(context);
        }));

        // Gives the input box focus so typing can start at once.
        InputTextBox.Focus(NavigationMethod.Tab);
    }
}
