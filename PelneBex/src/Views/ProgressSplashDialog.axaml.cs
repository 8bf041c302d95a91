/*
 * Avalonia dialog view, typed by its view model and a bool result, that loads its markup and then
 * registers its WhenOpened member through the WhenOpened call.
 */
using Avalonia.Controls;
using ReactiveUI;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views
{
    public partial class ProgressSplashDialog : DialogBase<ProgressSplashDialogViewModel, bool>
    {
        public ProgressSplashDialog()
        {
            InitializeComponent();

            this.WhenOpened(WhenOpened);
        }
    }
}
