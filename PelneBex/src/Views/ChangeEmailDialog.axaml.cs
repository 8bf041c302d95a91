/*
 * Shows a change-email dialog that closes with true when the view model's change command reports
 * success, or closes through the cancel command, and starts with the new-email box focused.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI.Primitives;
using System;
using PelneBex.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views
{
   public partial class ChangeEmailDialog : DialogBase<ChangeEmailDialogViewModel, bool>
   {
      public ChangeEmailDialog()
      {
         InitializeComponent();
         this.WhenOpened(WhenOpened);
      }

      protected override void WhenOpened(Action<IDisposable> c)
      {
         base.WhenOpened(c);

         c(ViewModel.ChangeEmailCommand.Subscribe(ok =>
         {
            // A false result leaves the dialog open, so the user can correct the address and try
            // again.
            if (ok) Complete(ok);
         }));

         c(ViewModel.CancelCommand.Subscribe(_ =>
         {
            Complete();
         }));

         NewEmailTextBox.Focus(NavigationMethod.Tab);
      }
   }
}
