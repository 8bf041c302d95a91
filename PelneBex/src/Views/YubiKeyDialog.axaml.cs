/*
 * Connects the YubiKey dialog to its view model each time it opens. It registers handlers for the
 * progress splash and key interactions, re-renders the notes with hyperlinks whenever they change,
 * and completes the dialog on a successful enable/disable, on cancel, or on disconnection. Each
 * subscription is passed to the callback `c`, and the shared handlers object is added to
 * AsyncDisposables.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using ReactiveUI.Primitives;
using PelneBex.Models;

namespace PelneBex.Views;

/// <summary>
/// A modal dialog for YubiKey tasks.
/// </summary>
public partial class YubiKeyDialog
    : DialogBase<
        Models.ViewModels.YubiKeyDialogViewModel, bool>
{

    /// <summary>
    /// Creates a new instance.
    /// </summary>
    public YubiKeyDialog()
    {
        InitializeComponent();

        // The wiring runs on open, after InitializeComponent has created the named controls it
        // uses.
        this.WhenOpened(WhenOpened);
    }

    /// <inheritdoc/>
    protected override void WhenOpened(
        Action<IDisposable> c)
    {
        base.WhenOpened(c);

        var handlers = new InteractionHandlers();

        AsyncDisposables.Add(handlers);

        c(ViewModel.ShowProgressSplashInteraction.RegisterHandler(
            handlers.ShowSplash(this)));

        c(ViewModel.CloseProgressSplashInteraction.RegisterHandler(
            context => {
                try {
                    handlers.CloseSplash()(context);
                    CancelButton.Focus(NavigationMethod.Tab);
                }
                catch { }
            }));

        c(ViewModel.YubiKeyInteraction.RegisterHandler(
            handlers.YubiKeyKeyCollector(this)));

        c(ViewModel.ObserveAny(nameof(ViewModel.Notes))
            .Subscribe(_ => this.FindControl<TextBlock>(nameof(Notes))!
                .RenderWithHyperlinks(ViewModel.Notes)));

        c(ViewModel.EnableDisableYubiKeyCommand
            .Subscribe(ok => {
                // Only a true result closes the dialog; false leaves it open.
                if (ok) Complete(ok);
            }));

        c(ViewModel.CancelCommand
            .Subscribe(_ => Complete()));

        c(ViewModel.ObserveAny(nameof(ViewModel.WasDisconnected))
            .Subscribe(_ => {
                // A null value counts as not disconnected.
                if (ViewModel.WasDisconnected ?? false) Complete(true);
            }));

        // Runs last, so any interaction the check raises already has a handler.
        c(ViewModel.CheckYubiKeyCommand.Execute().Subscribe());
    }
}
