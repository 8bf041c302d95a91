using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Themes.Fluent;
using ReactiveUI.Primitives;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

/// <summary>
/// Modal dialog that asks the user for a license e-mail + the last four
/// characters of their license key.
/// </summary>
public partial class LicenseDialog : DialogBase<LicenseDialogViewModel, bool>
{
    public LicenseDialog()
    {
        InitializeComponent();

        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        c(this.ViewModel!.LicenseCommand.Subscribe(ok =>
        {
            // A false result keeps the dialog open for correcting the entry.
            if (ok)
            {
                Complete(ok);
            }
        }));

        // Cancel completes without passing a result.
        c(this.ViewModel!.CancelCommand.Subscribe(_ => Complete()));

        // Focus starts in the last-four box, not e-mail.
        Last4TextBox.Focus(NavigationMethod.Tab);
    }
}
