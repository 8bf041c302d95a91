using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

using PelneBex.Models.ViewModels;

using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;

namespace PelneBex.Views
{
    public partial class SuggestPasswordDialog
        : DialogBase<SuggestPasswordDialogViewModel, bool>
    {
        public SuggestPasswordDialog()
        {
            InitializeComponent();

            this.WhenOpened(WhenOpened);
        }

        protected override void WhenOpened(Action<IDisposable> c)
        {
            base.WhenOpened(c);

            c(ViewModel.CopyPasswordCommand
                .Subscribe(ok =>
                {
                    if (ok) Complete(ok);
                }));

            c(ViewModel.CancelCommand
                .Subscribe(_ => Complete()));

            // Focus strong password copy button
            CopyStrongButton.Focus(NavigationMethod.Tab, KeyModifiers.None);
        }
    }
}
