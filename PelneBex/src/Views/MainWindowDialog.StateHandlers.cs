/*
 * Drives the main window's reaction to view-model state. The window's own methods answer
 * interactions: they open child dialogs, refresh premium-feature visibility, check the clipboard
 * and deal with leftover files. The nested HandlerScope mostly pairs a getter, which reads one
 * view-model value when given an RxVoid trigger, with an applier that pushes that value onto
 * controls or follows it with a message box and a reset. The progress pair also keeps the fields
 * shownPercent and shownPercentSince between calls, so the trailing dots can animate.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using System.Collections;
using PelneBex.Models;
using PelneBex.Models.Models;
using PelneBex.Models.ViewModels;
using Gardavex.Sdk;
using Gardavex.Texts;
using Texts = Gardavex.Texts;

namespace PelneBex.Views
{
    public partial class MainWindowDialog : DialogBase<MainWindowViewModel, bool>
    {
        private async void FileMenuOpenedAsync()
        {
            // In the designer previewer the command is skipped, so the menu does nothing there.
            if (Design.IsDesignMode)
                return;

            await ViewModel.FileMenuOpenedCommand.Execute();
        }

        private async Task NewUserDialogAsync(IInteractionContext<RxVoid, RxVoid> context)
        {
            // The dialog is resolved from this scope, and the scope is disposed only after the
            // dialog has closed and any new instance has been started.
            await using (var scope = ModelServices.Scope())
            {
                var newUserDialog = ModelServices.Scoped<CreateUserDialog>(scope);
                newUserDialog.ViewModel.FirstTime = false;

                var created = await newUserDialog.ShowDialog<bool>(this);
                // The output is set before the window may close, so the interaction finishes
                // whether or not a user was created.
                context.SetOutput(RxVoid.Default);

                if (created)
                {
                    // Start gardavex, with no (empty) files to open
                    Models.Extensions.StartNewInstance(
                        XfApiFactory.Start().StartArgs(string.Empty));

                    // After a user is created, a fresh instance is started with an empty argument
                    // and this window closes.
                    Close();
                }
            }
        }

        private async Task SuggestPasswordDialogAsync(
            IInteractionContext<RxVoid, RxVoid> context)
        {
            await using (var scope = ModelServices.Scope())
            {
                var suggestPasswordDialog = ModelServices.Scoped<SuggestPasswordDialog>(scope);

                // A visible window owns the dialog modally and the output waits for it to close; a
                // hidden window shows it non-modally and sets the output straight away.
                if (IsVisible)
                    await suggestPasswordDialog.ShowDialog<bool>(this);
                else
                    suggestPasswordDialog.Show();

                context.SetOutput(RxVoid.Default);
            }
        }

        private async Task RefreshFeatureStatus(IInteractionContext<RxVoid, RxVoid> context)
        {
            var vm = ViewModel;

            // The same context is handed to the FeatureNotFree handler, and its boolean result
            // becomes HidePremium.
            vm.HidePremium = await InteractionHandlers.FeatureNotFree(this).Invoke(context);
        }

        private async Task UpdateClipboardElapsedView()
        {
            try
            {
                await ViewModel.CheckClipboardCommand.Execute();
                // The inactivity tracker is pinged only after a successful check; a non-fatal
                // exception skips the ping and is swallowed here, while fatal ones still
                // propagate.
                _inactivity?.Ping();
            }
            catch (Exception ex) when (!ex.IsFatalException())
            {
                // Swallow.
            }
        }

        /// <summary>
        /// Being async void, any failure of the command cannot be awaited or caught by the caller.
        /// </summary>
        private async void UpdateDontShowAgainAsync() 
        {
            await ViewModel.UpdateDontShowAgainCommand.Execute();
        }

        /// <summary>
        /// Files that are still open take precedence: they are reported and true is returned
        /// without asking for leftovers. Otherwise it returns true for no leftovers, Cancel or
        /// Wipe, and only Encrypt returns the view model's own result.
        /// </summary>
        private async Task<bool> HandleOrphanedFilesAsync(
            FailedOpenFile[] remainingOpenFiles)
        {
            if (remainingOpenFiles.Length > 0)
            {
                await ShowFilesRemainOpenAsync(remainingOpenFiles);
                return true;
            }

            string[] files = await ViewModel.GetLeftOversCommand.Execute();

            // With no leftover files, no message box is shown at all.
            if (files.Length == 0)
                return true;

            var msgResult = await MessageBox.Show(this,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                Texts.Texts.DialogTextOrphanedDocumentsFiles.AppendPaths(files, 75),
                MessageBox.MessageBoxButtons.EncryptWipeCancel);

            if (msgResult == MessageBox.MessageBoxResult.Encrypt)
                return await ViewModel.EncryptFilesElsewhereAsync(files);

            if (msgResult == MessageBox.MessageBoxResult.Wipe)
                await ViewModel.WipeFilesAsync(files);

            return true;
        }

        private async Task ShowFilesRemainOpenAsync(IEnumerable<FailedOpenFile> remainingOpenFiles)
        {
            // Each failed file is listed by its EncryptedFullName; the only button is OK, so the
            // result does not change what happens next.
            var result = await MessageBox.Show(this,
                MessageBox.MessageBoxStyle.Warning,
                string.Empty,
                Texts.Texts.DialogTextOrphanedDocumentsFiles.AppendPaths(remainingOpenFiles
                    .Select(f => f.File.EncryptedFullName)
                    .ToArray(), 75),
                MessageBox.MessageBoxButtons.Ok);
        }

        private sealed partial class HandlerScope
        {
            internal (int, int) GetProgressSnapshot(RxVoid _)
            {
                // The snapshot pairs the per-mille progress with the work ticker.
                return (Dialog.ViewModel.PermilleWorkDone, Dialog.ViewModel.WorkTicker);
            }

            internal void UpdateProgressPercent((int, int) progress)
            {
                // The bar value is updated even when the text below is left alone.
                Dialog.ProgressPercent.Value = progress.Item1;
                // Once work is complete, a file count is set or the work is canceled, this returns
                // early, so the final message from ShowFilesProcessed is not overwritten.
                if (progress.Item1 == 1000 || Dialog.ViewModel.PermilleWorkDone == 1000 || Dialog.ViewModel.FilesDone != -1 || Dialog.ViewModel.Canceled.GetValueOrDefault())
                    return;

                // The per-mille value is rounded to the nearest percent: 734 gives (734+5)/10 =
                // 73, and 995 already shows 100.
                int percent = (progress.Item1 + 5) / 10;
                long now = Environment.TickCount64;
                // The dot timer restarts only when the shown percent changes.
                if (percent != shownPercent)
                {
                    shownPercent = percent;
                    shownPercentSince = now;
                }

                long elapsed = now - shownPercentSince;
                // Dots count time spent at the same percent: under 500 ms there are none, 500–999
                // ms gives 1, 1000–1499 ms gives 2, 1500–1999 ms gives 3, and 2000 ms wraps back
                // to 1.
                int dots = elapsed < 500 ? 0 : (int)(elapsed / 500 - 1) % 3 + 1;
                // The dots are padded with 3 - dots spaces, so the text keeps the same width as
                // they cycle.
                Dialog.ProgressPercent.ProgressTextFormat = $"{new string(' ', 3)} {percent}% {new string('.', dots)}{new string(' ', 3 - dots)}";
                Dialog.ProgressPercent.ShowProgressText = true;
                Dialog.ProgressPercent.IsVisible = true;
            }

            internal int GetFilesDone(RxVoid _)
            {
                return Dialog.ViewModel.FilesDone;
            }

            internal void ShowFilesProcessed(int count)
            {
                // Setting 1000 here makes later UpdateProgressPercent calls return early.
                Dialog.ViewModel.PermilleWorkDone = 1000;
                // A count of -1 hides the progress text and bar and leaves FilesDone at -1.
                if (count == -1)
                {
                    Dialog.ProgressPercent.ShowProgressText = false;
                    Dialog.ProgressPercent.IsVisible = false;
                    Dialog.ViewModel.FilesDone = -1;
                    return;
                }

                // A canceled run shows the canceled text instead of the processed count.
                Dialog.ProgressPercent.ProgressTextFormat = Dialog.ViewModel.Canceled.GetValueOrDefault()
                    ? Texts.Texts.FilesCanceledMessage
                    : Texts.Texts.FilesProcessedMessage(count);
                Dialog.ProgressPercent.ShowProgressText = true;
                Dialog.ProgressPercent.IsVisible = true;
            }

            internal bool? GetExitRequested(RxVoid _)
            {
                return Dialog.ViewModel.Exit;
            }

            internal void CloseOnExit(bool? exit)
            {
                // Only true closes the dialog; null and false leave it open.
                if (exit.GetValueOrDefault())
                    Dialog.Close();
            }

            internal bool? GetIsLicensed(RxVoid _)
            {
                return Dialog.ViewModel.IsLicensed;
            }

            internal void UpdateUnlicensedBanner(bool? licensed)
            {
                // A null licence state counts as unlicensed, so the banner is shown.
                Dialog.UnlicensedBanner.IsVisible = !licensed.GetValueOrDefault();
            }

            internal string GetErrorMessage(RxVoid _)
            {
                return Dialog.ViewModel.ErrorMessage;
            }

            internal IObservable<MessageBox.MessageBoxResult> ShowErrorMessage(string message)
            {
                // The message box task is wrapped as an observable, so it can be chained with
                // ClearErrorMessage.
                return Signal.FromAsync(() => MessageBox.Show(Dialog,
                    MessageBox.MessageBoxStyle.Error,
                    string.Empty,
                    message,
                    MessageBox.MessageBoxButtons.CopyOk));
            }

            internal void ClearErrorMessage(MessageBox.MessageBoxResult _)
            {
                // The message is cleared after the box is dismissed, whichever button was chosen.
                Dialog.ViewModel.ErrorMessage = string.Empty;
            }

            internal string GetInfoMessage(RxVoid _)
            {
                return Dialog.ViewModel.InfoMessage;
            }

            internal IObservable<MessageBox.MessageBoxResult> ShowInfoMessage(string message)
            {
                return Signal.FromAsync(() => MessageBox.Show(Dialog,
                    MessageBox.MessageBoxStyle.Information,
                    string.Empty,
                    message,
                    MessageBox.MessageBoxButtons.Ok));
            }

            internal void ClearInfoMessage(MessageBox.MessageBoxResult _)
            {
                // The info message is cleared after the box is dismissed, like the error message.
                Dialog.ViewModel.InfoMessage = string.Empty;
            }

            internal void UpdateTitle(RxVoid _)
            {
                Dialog.Title = Dialog.ViewModel.Title;
            }

            internal string GetFileToOpen(RxVoid _)
            {
                return Dialog.ViewModel.FileToOpen;
            }

            internal IObservable<RxVoid> OpenFile(string fileName)
            {
                // The observable from OpenCommand completes before ClearFileToOpen resets the
                // name.
                return Dialog.ViewModel.OpenCommand.Execute(fileName);
            }

            internal void ClearFileToOpen(RxVoid _)
            {
                Dialog.ViewModel.FileToOpen = string.Empty;
            }

            internal bool? GetHidePremium(RxVoid _)
            {
                return Dialog.ViewModel.HidePremium;
            }

            internal void ApplyHidePremium(bool? hidePremium)
            {
                // A null HidePremium counts as false, so premium features are not hidden.
                Dialog.ShowHidePremiumFeatures(hidePremium.GetValueOrDefault());
            }

            internal string GetCurrentTheme(RxVoid _)
            {
                return Dialog.ViewModel.CurrentTheme;
            }

            internal bool? GetIsDebugEnabled(RxVoid _)
            {
                return Dialog.ViewModel.IsDebugEnabled;
            }

            internal void ApplyDebugEnabled(bool? enabled)
            {
                // Throws ArgumentNullException when _debugCli is null, before its Enabled flag is
                // set.
                ArgumentNullException.ThrowIfNull(Dialog._debugCli, nameof(Dialog._debugCli));
                Dialog._debugCli.Enabled = enabled.GetValueOrDefault();
            }

            internal async Task ShowFilesRemainOpenAsync(
                IInteractionContext<FailedOpenFile[], RxVoid> context)
            {
                await Dialog.ShowFilesRemainOpenAsync(context.Input);
                // The output is set only after the user closes the warning.
                context.SetOutput(RxVoid.Default);
            }

            internal async void UpdateDontShowAgain()
            {
                // Being async void, failures of this command cannot be observed by whoever calls
                // it.
                await Dialog.ViewModel.UpdateDontShowAgainCommand.Execute();
            }
        }
    }
}
