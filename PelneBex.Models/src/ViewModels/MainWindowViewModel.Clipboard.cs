/*
 * Reacts to clipboard changes by comparing the trimmed text and file list with the last snapshot,
 * then updating the paste flags and the menu header. When the text holds a license candidate it
 * runs the paste command at once. Otherwise it asks whether to open an activation URL found in the
 * text. A flag stops checks from overlapping.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
    [ReactiveUI.SourceGenerators.ReactiveCommand]
    public async Task CheckClipboard()
    {
        // The flag is reset in the finally block, so an exception does not block later checks.
        if (_checkingClipboard)
        {
            return;
        }
        _checkingClipboard = true;

        try
        {
            string text = Extensions.AllTrim(await Clipboard.GetTextAsync());
            string[] files = await Clipboard.GetFilesAsync();
            // If neither the text nor the files have changed, all updates are skipped.
            if (text == _lastClipboardText && MemoryExtensions.SequenceEqual<string>(files, _lastClipboardFiles))
            {
                return;
            }

            _lastClipboardText = text;
            _lastClipboardFiles = files;
            if (text.Length == 0 && files.Length == 0)
            {
                ClipboardHasLicense = false;
                PasteCommandHeader = Gardavex.Texts.Texts.MenuPaste;
                ClipboardHasData = false;
                return;
            }

            ClipboardHasLicense = licenseCandidates.ExtractCandidate(text).Length > 0;
            PasteCommandHeader = ClipboardHasLicense == true ? Gardavex.Texts.Texts.MenuEnterLicense : Gardavex.Texts.Texts.MenuPaste;
            // Plain text that is not a license does not enable paste; only a license or files do.
            ClipboardHasData = ClipboardHasLicense == true || files.Length != 0;
            if (ClipboardHasLicense == true)
            {
                await PasteCommand.Execute();
                await CheckClipboard();
                return;
            }

            await CheckClipboardForLicenseActivationUrlAsync(text);
        }
        finally
        {
            _checkingClipboard = false;
        }
    }

    private async Task CheckClipboardForLicenseActivationUrlAsync(string clipboardText)
    {
        if (clipboardText.Length == 0)
        {
            return;
        }
        if (!IsLicenseActivationUrl(clipboardText))
        {
            return;
        }

        // The page opens only if the interaction handler confirms, and the clipboard is then
        // cleared.
        if (await LaunchLicensePageInteraction.Handle(RxVoid.Default))
        {
            fileShellOpen.Open(new Uri(clipboardText));
            await Clipboard.ClearAsync();
            await CheckClipboard();
        }
    }
}
