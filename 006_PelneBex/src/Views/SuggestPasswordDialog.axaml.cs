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
    public class SuggestPasswordDialog
        : DialogBase<SuggestPasswordDialogViewModel, bool>
    {
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
        internal TextBox StrongPasswordTextBox;

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
        internal Button CopyStrongButton;

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
        internal TextBox SimplePasswordTextBox;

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

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }StrongPasswordTextBox = this.FindNameScope()?.Find<TextBox>("StrongPasswordTextBox");
CopyStrongButton = this.FindNameScope()?.Find<Button>("CopyStrongButton");
SimplePasswordTextBox = this.FindNameScope()?.Find<TextBox>("SimplePasswordTextBox");
        }
    }
}
