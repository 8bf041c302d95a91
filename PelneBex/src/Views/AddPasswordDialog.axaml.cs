/*
 * A dialog that completes with true when the add-password command reports success, and completes
 * without a value on cancel; it sets up these subscriptions each time it opens.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Primitives;
using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views
{
	public partial class AddPasswordDialog
		: DialogBase<AddPasswordDialogViewModel, bool>
	{
		public AddPasswordDialog()
		{
			InitializeComponent();
			this.WhenOpened(WhenOpened);
		}

		public string? InformationMessage
		{
			// Write-only, so callers can set the message but not read it back.
			set => ViewModel.InformationMessage = value;
		}

		protected override void WhenOpened(Action<IDisposable> c)
		{
			base.WhenOpened(c);

			c(ViewModel.AddPasswordCommand.Subscribe(ok =>
			{
				// A false result leaves the dialog open.
				if (ok)
				{
					Complete(ok);
				}
			}));

			c(ViewModel.CancelCommand.Subscribe(_ =>
			{
				Complete();
			}));

			c(ViewModel.FeatureNotFreeInteraction.RegisterHandler(
				async context =>
					ViewModel.HidePremium = await InteractionHandlers.FeatureNotFree(this)(context)));

			PasswordTextBox.Focus(NavigationMethod.Tab);
		}
	}
}
