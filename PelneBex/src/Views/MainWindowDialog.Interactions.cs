/*
 * Handles file drops and pointer events for the main window dialog, and answers view-model
 * interactions by showing modal dialogs and message boxes owned by that dialog. OnDrop records the
 * modifier-key state in a dialog field and passes dropped paths to the encrypt/decrypt command;
 * ProvideControlKeyState later reports that recorded state back. HandlerScope reaches the dialog's
 * fields through its Dialog reference, which must be set before any handler runs. Each interaction
 * handler shows one window, awaits it, and writes a result with context.SetOutput; dialog windows
 * come from a per-call service scope that is disposed once the handler finishes. Confirmation
 * boxes that carry a DontShowAgain key count NotShown as consent, while the warning boxes report
 * whether they were displayed.
 */
using System.Globalization;
using Avalonia.Input;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.ViewModels;
using Gardavex.Sdk.Models;
using static Gardavex.Texts.Texts;
using DontShowAgain = PelneBex.Models.Models.DontShowAgain;

namespace PelneBex.Views;

/// Main window dialog
public partial class MainWindowDialog : DialogBase<MainWindowViewModel, bool>
{
    // ReSharper disable once AsyncVoidMethod
    private async void OnDrop(object? sender, DragEventArgs e)
    {
        try
        {
            // Marked handled before anything else, so the drop stays handled even when a later
            // step throws.
            e.Handled = true;
            // Stored in a field rather than a local because ProvideControlKeyState reads it later,
            // when the view model asks for the modifier state of the most recent drop.
            _isControlKeyDown = e.KeyModifiers.HasFlag(CopyKeyModifier);

            // Only drops that IsSingleEncryptedFileDrop accepts for this modifier state reach the
            // command; any other drop ends here with no further action.
            if (IsSingleEncryptedFileDrop(e, _isControlKeyDown))
            {
                // The paths are copied into an array before execution, and awaiting the command
                // lets its failures reach the catch below.
                await ViewModel.EncryptDecryptFilesCommand.Execute(ReadDroppedFilePaths(e).ToArray());
            }
        }
        catch (Exception ex) when (!ex.IsFatalException())
        {
            // In an async void handler an escaping exception cannot be caught by a caller, so
            // non-fatal errors become an error message and fatal ones still propagate.
            SetErrorMessage($"{ex.Message}");
        }
    }

    private sealed partial class HandlerScope
    {
        /// <summary>
        /// Assigned after construction; any handler that runs before that fails with a
        /// NullReferenceException.
        /// </summary>
        public MainWindowDialog Dialog = null!;
        public int shownPercent;
        public long shownPercentSince;

        /// Handler for the pointer-leaves-window event
        internal void OnPointerLeave(object? sender, PointerEventArgs e)
        {
            // Resetting the flag makes the next pointer entry wait for the delay again.
            Dialog._hasEntered = false;
        }

        // ReSharper disable once AsyncVoidMethod
        internal async void OnShowDelayed(object? sender, EventArgs e)
        {
            // Async void, so the event source does not wait for the delay to finish.
            await WaitForDelay();
        }

        /// Handler for the pointer-enters-window event
        // ReSharper disable once AsyncVoidMethod
        internal async void OnPointerEnter(object? sender, PointerEventArgs e)
        {
            // The delay applies only to the first entry after a leave; repeated enter events while
            // already inside skip it.
            if (!Dialog._hasEntered)
            {
                await WaitForDelay();
            }

            // Set only after the delay, so an enter that arrives during the wait still sees false
            // and waits as well.
            Dialog._hasEntered = true;
        }

        internal async Task ShowLicenseDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            // The scope is disposed asynchronously when the method returns, which is after the
            // dialog has closed, so scoped services outlive the window.
            await using var scope = ModelServices.Scope();

            // The dialog's bool result is discarded, so the interaction always completes with
            // RxVoid.
            await ModelServices.Scoped<LicenseDialog>(scope).ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowAboutDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            await ModelServices.Scoped<AboutDialog>(scope).ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowAddPasswordDialog(IInteractionContext<string, bool> context)
        {
            await using var scope = ModelServices.Scope();

            var dialog =
                ModelServices
                   .Scoped<AddPasswordDialog>(scope);
            // The interaction input becomes the message text shown inside the password dialog.
            dialog.InformationMessage = context.Input;

            var result = await dialog.ShowDialog<bool>(Dialog);

            // Forwards whatever bool the dialog closes with to the view model.
            context.SetOutput(result);
        }

        internal async Task ShowEncryptDecryptTextDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            await ModelServices
                 .Scoped<EncryptDecryptTextDialog>(scope)
                 .ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowClearPasswordsDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            await ModelServices
                 .Scoped<ClearPasswordsDialog>(scope)
                 .ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ConfirmClearRecent(IInteractionContext<RxVoid, bool> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                DialogTextClearRecent,
                MessageBox.MessageBoxButtons.OkCancel,
                DontShowAgain.ClearRecent);

            // Ok counts as consent, and so does NotShown, which covers the case where the user
            // earlier chose not to see this box again; Cancel gives false.
            context.SetOutput(result is MessageBox.MessageBoxResult.Ok or MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ShowSlip39CreateSharesDialog(IInteractionContext<RxVoid, Slip39> context)
        {
            await using var scope = ModelServices.Scope();

            var slip39CreateSharesDialog = ModelServices.Scoped<Slip39CreateSharesDialog>(scope);
            // This is null when the create dialog closes without producing shares, and that null
            // is still passed on as the output.
            var slip39 = await slip39CreateSharesDialog.ShowDialog<Slip39>(Dialog);

            // The output is set before the shares dialog opens, and both dialogs are resolved from
            // the same scope.
            context.SetOutput(slip39);

            if(slip39 is not null)
            {
                var slip39ShowSharesDialog = ModelServices.Scoped<Slip39ShowSharesDialog>(scope);

                // The show dialog's view model receives the object just created, so it displays
                // those shares.
                slip39ShowSharesDialog.ViewModel.Slip39 = slip39;

                await slip39ShowSharesDialog.ShowDialog<bool>(Dialog);
            }
        }

        internal async Task ShowSlip39ShowSharesDialog(IInteractionContext<Slip39, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            var dialog = ModelServices.Scoped<Slip39ShowSharesDialog>(scope);

            // The Slip39 passed in by the view model is what this dialog shows.
            dialog.ViewModel.Slip39 = context.Input;

            await dialog.ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowSlip39CombineSharesDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            // Uses the non-generic ShowDialog, since no result is read from this dialog.
            await ModelServices
                 .Scoped<Slip39CombineSharesDialog>(scope)
                 .ShowDialog(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowChangePasswordDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            var dialog = ModelServices.Scoped<ChangePasswordDialog>(scope);

            await dialog.ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowChangeEmailDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            var dialog = ModelServices.Scoped<ChangeEmailDialog>(scope);

            await dialog.ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowEnterLicenseDialog(IInteractionContext<RxVoid, string> context)
        {
            await using var scope = ModelServices.Scope();

            var dialog = ModelServices.Scoped<EnterLicenseDialog>(scope);

            // Whatever string the dialog closes with is returned, which can be null if it closes
            // without one.
            var licenseKey = await dialog.ShowDialog<string>(Dialog);

            context.SetOutput(licenseKey);
        }

        internal async Task ShowYubiKeyDialog(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();

            await ModelServices
                 .Scoped<YubiKeyDialog>(scope)
                 .ShowDialog<bool>(Dialog);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowEncryptCopyForDialog(IInteractionContext<RxVoid, XfCredentials> context)
        {
            await using var scope = ModelServices.Scope();

            var credentials = await ModelServices
                                   .Scoped<EncryptCopyForDialog>(scope)
                                   .ShowDialog<XfCredentials>(Dialog);

            context.SetOutput(credentials);
        }

        internal async Task ConfirmReEncryptDestination(IInteractionContext<string[], bool> context)
        {
            // The input paths are appended to the warning text so the user sees which destinations
            // are affected.
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                ReEncryptionDestinationWarning.AppendPaths(context.Input, 75),
                MessageBox.MessageBoxButtons.YesNo);

            // No DontShowAgain key is passed here, so only an explicit Yes gives true.
            context.SetOutput(result == MessageBox.MessageBoxResult.Yes);
        }

        internal async Task ShowInformationMessage(IInteractionContext<string, RxVoid> context)
        {
            await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Information,
                string.Empty,
                context.Input,
                MessageBox.MessageBoxButtons.Ok);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowOperationCanceled(IInteractionContext<string, RxVoid> context)
        {
            // The interaction input is placed into the cancellation message format.
            var message = string.Format(OperationCanceledFormat, context.Input);

            await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Error,
                string.Empty,
                message,
                MessageBox.MessageBoxButtons.Ok);

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ConfirmWipe(IInteractionContext<RxVoid, bool> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                Confirmation(MessageTextConfirmWipe),
                MessageBox.MessageBoxButtons.YesNo,
                DontShowAgain.Wipe);

            // Yes or NotShown means proceed with the wipe; No gives false.
            context.SetOutput(result is MessageBox.MessageBoxResult.Yes or MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ConfirmLaunchLicensePage(IInteractionContext<RxVoid, bool> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Information,
                string.Empty,
                MessageTextLaunchLicensePage,
                MessageBox.MessageBoxButtons.YesNo);

            context.SetOutput(result == MessageBox.MessageBoxResult.Yes);
        }

        internal async Task ConfirmManyFiles(IInteractionContext<int, bool> context)
        {
            // The input count is passed into the message text, so the warning states how many
            // files are involved.
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                Confirmation(MessageTextConfirmManyFiles(context.Input)),
                MessageBox.MessageBoxButtons.OkCancel,
                DontShowAgain.ManyFiles);

            // Ok or a suppressed box lets the operation continue.
            context.SetOutput(result is MessageBox.MessageBoxResult.Ok or MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ConfirmMixedFiles(IInteractionContext<RxVoid, bool> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                Confirmation(MixedFilesWarning),
                MessageBox.MessageBoxButtons.OkCancel,
                DontShowAgain.MixedFiles);

            // Same consent rule as the other suppressible confirmations: Ok or NotShown gives
            // true.
            context.SetOutput(result is MessageBox.MessageBoxResult.Ok or MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ConfirmZeroLength(IInteractionContext<string[], bool> context)
        {
            // The warning text is built first and the affected paths are then appended to it.
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                Confirmation(ZeroLengthWarning).AppendPaths(context.Input, 75),
                MessageBox.MessageBoxButtons.OkCancel,
                DontShowAgain.ZeroLength);

            context.SetOutput(result is MessageBox.MessageBoxResult.Ok or MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ConfirmPasteDirectory(IInteractionContext<RxVoid, bool> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                Confirmation(MessageTextConfirmPasteDirectory),
                MessageBox.MessageBoxButtons.OkCancel,
                DontShowAgain.PasteDirectory);

            context.SetOutput(result is MessageBox.MessageBoxResult.Ok or MessageBox.MessageBoxResult.NotShown);
        }

        internal void ProvideControlKeyState(IInteractionContext<RxVoid, bool> context)
        {
            // Synchronous because no window is shown; it returns the value OnDrop captured, which
            // stays false until a drop has recorded it.
            context.SetOutput(Dialog._isControlKeyDown);
        }

        internal async Task CheckForUpdates(IInteractionContext<RxVoid, RxVoid> context)
        {
            // Fails with ArgumentNullException before any box appears when no version information
            // has been set on the dialog.
            ArgumentNullException.ThrowIfNull(Dialog._ezVersion, nameof(Dialog._ezVersion));

            if (await MessageBox.Show(
                    Dialog,
                    MessageBox.MessageBoxStyle.Information,
                    UpdateCheckTitle,
                    UpdateCheckInformation,
                    MessageBox.MessageBoxButtons.GoCancel) == MessageBox.MessageBoxResult.Go)
            {
                // The download address is built from the stored version and runtime and opened
                // only when the user picks Go; Cancel opens nothing.
                ModelServices
                   .New<IFileShellOpen>()
                   .Open(new Uri(string.Format(UrlDownloadGardavexFormat, Dialog._ezVersion.Version, Dialog._ezVersion.Runtime)));
            }

            context.SetOutput(RxVoid.Default);
        }

        internal async Task ShowCliVersionMismatch(IInteractionContext<(string, string, string), bool> context)
        {
            // The three tuple items fill the message placeholders in order.
            var message = string.Format(CliVersionMismatchWarning, context.Input.Item1, context.Input.Item2, context.Input.Item3);

            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                message,
                MessageBox.MessageBoxButtons.YesNo,
                DontShowAgain.CliVersionMismatch);

            // Yes opens the help page for this mismatch; No only closes the box.
            if (result == MessageBox.MessageBoxResult.Yes)
            {
                ModelServices.New<IFileShellOpen>().Open(new Uri(GardavexHelpUrl(CliVersionMismatchHelpId)));
            }

            // True whenever the box was actually shown, whether the answer was Yes or No; false
            // only when it was suppressed.
            context.SetOutput(result != MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ShowReleaseNotes(IInteractionContext<RxVoid, bool> context)
        {
            // Only Yes counts; a suppressed box yields false, so no page opens and the output is
            // false.
            var showNotes = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Information,
                string.Empty,
                ReleaseNotesInformation,
                MessageBox.MessageBoxButtons.YesNo,
                DontShowAgain.ReleaseNotes) == MessageBox.MessageBoxResult.Yes;

            if (showNotes)
            {
                ModelServices.New<IFileShellOpen>().Open(new Uri(ReleaseNotesUrl));
            }

            context.SetOutput(showNotes);
        }

        internal async Task RequestReview(IInteractionContext<RxVoid, bool> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Information,
                string.Empty,
                RequestReviewQuestion,
                MessageBox.MessageBoxButtons.OkCancel,
                DontShowAgain.RequestReview);

            // The review page opens only for an explicit Ok.
            var review = result == MessageBox.MessageBoxResult.Ok;
            if (review)
            {
                ModelServices.New<IFileShellOpen>().Open(new Uri(RequestReviewUrl));
            }

            // Reports true for Ok or a suppressed box, so NotShown is treated like agreement even
            // though nothing was opened.
            context.SetOutput(review || result == MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ShowRemovableDriveWarning(IInteractionContext<RxVoid, bool> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                DialogTitleRemovableDrive,
                DialogTextRemovableDriveUnplugWarning,
                MessageBox.MessageBoxButtons.Ok,
                DontShowAgain.RemovableDrive);

            // With only an Ok button, the output says whether the warning was displayed rather
            // than what the user chose.
            context.SetOutput(result != MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task ShowExpiresSoon(IInteractionContext<DateTime, bool> context)
        {
            // Converted to local time so the displayed expiry matches the user's clock, then
            // formatted with the "g" short date and time pattern of the current culture.
            var expires = context.Input.ToLocalTime();

            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                DialogTextExpiresSoonInfo(expires.ToString("g", CultureInfo.CurrentCulture)),
                MessageBox.MessageBoxButtons.Ok,
                DontShowAgain.ExpiresSoon);

            // True whenever the notice was displayed, false only when it was suppressed.
            context.SetOutput(result != MessageBox.MessageBoxResult.NotShown);
        }

        internal async Task AskYesNoCancel(IInteractionContext<string, bool?> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                context.Input,
                MessageBox.MessageBoxButtons.YesNoCancel);

            // Three-way answer: Cancel maps to null, Yes to true, and any other result such as No
            // to false.
            context.SetOutput(result == MessageBox.MessageBoxResult.Cancel ? null : result == MessageBox.MessageBoxResult.Yes);
        }

        internal async Task AskFreeTrial(IInteractionContext<RxVoid, bool?> context)
        {
            var result = await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Information,
                string.Empty,
                DownloadFreeTrialQuestion,
                MessageBox.MessageBoxButtons.YesNoCancel);

            // Same mapping as AskYesNoCancel: Cancel gives null, Yes gives true, and any other
            // result gives false.
            context.SetOutput(result == MessageBox.MessageBoxResult.Cancel ? null : result == MessageBox.MessageBoxResult.Yes);
        }

        internal async Task ShowPrivateKeysImported(IInteractionContext<RxVoid, RxVoid> context)
        {
            await MessageBox.Show(
                Dialog,
                MessageBox.MessageBoxStyle.Information,
                string.Empty,
                DialogTextPrivateKeysImported,
                MessageBox.MessageBoxButtons.Ok);

            // The message box result is ignored; the interaction completes once the box closes.
            context.SetOutput(RxVoid.Default);
        }
    }
}
