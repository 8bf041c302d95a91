/*
 * Connects view-model interaction requests to Avalonia dialogs: file open, file save and folder
 * pickers, a yes/no notice, and the prompts and progress splash used during protection callbacks.
 * The static picker handlers turn a StorageSelectionOptions input into local path strings. They
 * resolve the start folder through ToStorageFolderAsync and dispose the storage items they obtain.
 * The instance handlers share the _splashDialog field, so a splash opened by ShowSplash or a Touch
 * callback is closed by CloseSplash or a Complete callback. Splash dialogs are resolved from a
 * scope created with the instance and released by DisposeAsync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;
using PelneBex.Models;
using PelneBex.Models.Models;
using PelneBex.Models.StringProtection;
using PelneBex.Views;
using Gardavex.Texts;

namespace PelneBex;

/// <summary>
/// Instances own a service scope, so they need asynchronous disposal once the dialogs they create
/// are no longer in use.
/// </summary>
internal class InteractionHandlers : IAsyncDisposable
{
    /// <summary>
    /// Builds a handler bound to topLevel that shows the open-file picker and outputs one local
    /// path per picked file.
    /// </summary>
    public static Func<ReactiveUI.Binding.IInteractionContext<PelneBex.Models.Models.StorageSelectionOptions, string[]>, Task> SelectFiles(
        global::Avalonia.Controls.TopLevel topLevel)
        => async context =>
        {
            var options = context.Input;
            // The start folder is resolved before the try so that the finally block disposes it
            // even when the picker throws; it is null when StartFolder is empty.
            var startFolder = await ToStorageFolderAsync(topLevel, options.StartFolder).ConfigureAwait(true);
            try
            {
                var result = await topLevel.StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
                {
                    Title = options.Title,
                    AllowMultiple = options.AllowMultiple,
                    SuggestedStartLocation = startFolder,
                    FileTypeFilter = new List<Avalonia.Platform.Storage.FilePickerFileType>(
                        options.FileTypeFilters.Select(f => new Avalonia.Platform.Storage.FilePickerFileType(f.Name) { Patterns = f.Patterns }))
                }).ConfigureAwait(true);

                // The picked files are collected so that all of them are disposed once their paths
                // have been copied out.
                var disposables = new MultipleDisposable();
                foreach (var file in result)
                {
                    disposables.Add(file);
                }
                using (disposables)
                {
                    // ToArray runs inside the using block, so every path is read before its
                    // storage item is disposed.
                    context.SetOutput(result.Select(f => f.Path.LocalPath).ToArray());
                }
            }
            finally
            {
                startFolder?.Dispose();
            }
        };

    /// <summary>
    /// Builds a handler that shows the save picker, appends DefaultExtension when the chosen name
    /// lacks it, and outputs the full path, or an empty string when the picker returns nothing.
    /// </summary>
    public static Func<ReactiveUI.Binding.IInteractionContext<PelneBex.Models.Models.StorageSelectionOptions, string>, Task> SaveFileAs(
        global::Avalonia.Controls.TopLevel topLevel)
        => async context =>
        {
            var options = context.Input;
            string name;
            do
            {
                name = await SaveFilePickerAsync(topLevel, options).ConfigureAwait(true);
                // Stops on an empty name, an empty DefaultExtension or a matching extension.
                // GetExtension keeps the leading dot, so the comparison is against the dotted
                // form.
                if (name.Length == 0 || options.DefaultExtension.Length == 0 ||
                    System.IO.Path.GetExtension(name).Equals(options.DefaultExtension, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                // Example: with DefaultExtension ".txt", a chosen "C:\a\notes" becomes
                // "C:\a\notes.txt".
                name += options.DefaultExtension;
                // The picker is shown again only when the overwrite prompt is wanted and the
                // extended name already exists. It reopens in that folder with the extended name
                // suggested, so the user confirms that file. Otherwise the extended name is
                // returned without asking.
                options = options with
                {
                    StartFolder = System.IO.Path.GetDirectoryName(name) ?? string.Empty,
                    SuggestedFileName = System.IO.Path.GetFileName(name),
                };
            }
            while (options.ShowOverwritePrompt && System.IO.File.Exists(name));
            context.SetOutput(name);
        };

    /// <summary>
    /// Shows the save picker once and returns the chosen local path, or an empty string when the
    /// result is null.
    /// </summary>
    private static async Task<string> SaveFilePickerAsync(
        global::Avalonia.Controls.TopLevel topLevel,
        StorageSelectionOptions options)
    {
        var startFolder = await ToStorageFolderAsync(topLevel, options.StartFolder).ConfigureAwait(true);
        try
        {
            // The picker receives the extension with its leading dots trimmed, while SaveFileAs
            // compares against the dotted form.
            var result = await topLevel.StorageProvider.SaveFilePickerAsync(new Avalonia.Platform.Storage.FilePickerSaveOptions
            {
                Title = options.Title,
                SuggestedStartLocation = startFolder,
                SuggestedFileName = options.SuggestedFileName,
                ShowOverwritePrompt = options.ShowOverwritePrompt,
                DefaultExtension = options.DefaultExtension.TrimStart('.').ToNullIfEmpty(),
                FileTypeChoices = new List<Avalonia.Platform.Storage.FilePickerFileType>(
                    options.FileTypeFilters.Select(f => new Avalonia.Platform.Storage.FilePickerFileType(f.Name) { Patterns = f.Patterns }))
            }).ConfigureAwait(true);

            // A using block accepts a null resource, so a null result is fine here. The picked
            // file is disposed after its path is read.
            using (result)
            {
                return result?.Path.LocalPath ?? string.Empty;
            }
        }
        finally
        {
            startFolder?.Dispose();
        }
    }

    public static Func<ReactiveUI.Binding.IInteractionContext<PelneBex.Models.Models.StorageSelectionOptions, string[]>, Task> SelectFolder(
        global::Avalonia.Controls.TopLevel topLevel)
        => async context =>
        {
            var options = context.Input;

            // The using declaration keeps the start folder alive until the picker has returned and
            // the lambda ends.
            using var startFolder = await ToStorageFolderAsync(topLevel, options.StartFolder).ConfigureAwait(true);
            var folders = await topLevel.StorageProvider.OpenFolderPickerAsync(
                new Avalonia.Platform.Storage.FolderPickerOpenOptions
                {
                    Title = options.Title,
                    AllowMultiple = options.AllowMultiple,
                    SuggestedStartLocation = startFolder
                }).ConfigureAwait(true);

            // As in SelectFiles, each picked folder is disposed once its path has been copied into
            // the output array.
            var disposables = new MultipleDisposable();
            foreach (var folder in folders)
            {
                disposables.Add(folder);
            }
            using (disposables)
            {
                var paths = folders.Select(f => f.Path.LocalPath).ToArray();
                context.SetOutput(paths);
            }
        };

    /// <summary>
    /// An empty path gives null, which leaves the picker's start location unset. Any other path is
    /// turned into a Uri and passed to the provider's lookup, whose result may itself be null.
    /// </summary>
    private static async Task<global::Avalonia.Platform.Storage.IStorageFolder?> ToStorageFolderAsync(
        global::Avalonia.Controls.TopLevel toplevel,
        string folderFullName)
    {
        global::Avalonia.Platform.Storage.IStorageFolder? startFolder = null;
        if (folderFullName.Length > 0)
        {
            startFolder = await toplevel.StorageProvider
                .TryGetFolderFromPathAsync(new Uri(folderFullName)).ConfigureAwait(true);
        }
        return startFolder;
    }

    /// <summary>
    /// The interaction output is always RxVoid.Default. The user's choice travels in the task
    /// result instead: true only when Yes is pressed.
    /// </summary>
    public static Func<ReactiveUI.Binding.IInteractionContext<RxVoid, RxVoid>, Task<bool>> FeatureNotFree(Avalonia.Controls.Window parent)
        => async (ReactiveUI.Binding.IInteractionContext<RxVoid, RxVoid> context) =>
        {
            bool answer = await MessageBox.Show(
                parent: parent,
                style: MessageBox.MessageBoxStyle.Information,
                title: Gardavex.Texts.Texts.FeatureNotFreeTitle,
                text: Gardavex.Texts.Texts.FeatureNotFreeInformation,
                buttons: MessageBox.MessageBoxButtons.YesNo).ConfigureAwait(true) == MessageBox.MessageBoxResult.Yes;
            context.SetOutput(RxVoid.Default);
            return answer;
        };

    /// <summary>
    /// Accepts 6 to 8 characters, each printable ASCII from space through tilde. For example,
    /// "123456" passes and "12345" fails.
    /// </summary>
    private static Func<string, bool> AsciiPivPinValidator { get; } = input
        => input.Length is >= 6 and <= 8 && input.All(c => c is >= ' ' and <= '~');

    /// <summary>
    /// Accepts exactly 32, 48 or 64 hex digits in either case, that is 16, 24 or 32 bytes. A
    /// 40-digit input is rejected.
    /// </summary>
    private static Func<string, bool> HexPivKeyValidator { get; } = input
        => input.Length is 32 or 48 or 64 && input.All(char.IsAsciiHexDigit);

    /// <summary>
    /// Created with the instance and used to resolve every splash dialog; DisposeAsyncCore releases
    /// it.
    /// </summary>
    private readonly Microsoft.Extensions.DependencyInjection.AsyncServiceScope _scope = ModelServices.Scope();

    /// <summary>
    /// Builds a handler for protection callbacks. Touch opens a splash and Complete closes it, and
    /// both output an empty string. Pin and Key show a validated text prompt and output whatever
    /// the dialog returns.
    /// </summary>
    public Func<ReactiveUI.Binding.IInteractionContext<ProtectionCallbackReason, string>, Task> YubiKeyKeyCollector<T, TResult>(DialogBase<T, TResult> parent) where T : ViewModelBase
    {
        return async context =>
        {
            switch (context.Input)
            {
                case ProtectionCallbackReason.Touch:
                    // Stored in the shared field so that a later Complete or CloseSplash can close
                    // it; any splash already referenced is replaced.
                    _splashDialog = ModelServices.Scoped<ProgressSplashDialog>(_scope, "touch");
                    _splashDialog.ViewModel.Title = Gardavex.Texts.Texts.DialogYubiKeyTouchPrompt;
                    _splashDialog.AlertIcon.Data = parent.StaticIcon["fingerprint_regular"];
                    // The dialog is not awaited, so the callback can return while the user touches
                    // the key. Complete closes it later.
                    _ = _splashDialog.ShowDialog(parent);
                    context.SetOutput(string.Empty);
                    break;

                case ProtectionCallbackReason.Complete:
                    _splashDialog?.Close();
                    _splashDialog = null;
                    context.SetOutput(string.Empty);
                    break;

                case ProtectionCallbackReason.Pin:
                    // Each prompt gets its own short-lived scope, disposed after the dialog
                    // closes, unlike splash dialogs, which come from the instance scope.
                    await using (var scope = ModelServices.Scope())
                    {
                        var pinDialog = ModelServices.Scoped<InputDialog>(scope);
                        pinDialog.InputTextBox.Width = 8.8 * pinDialog.InputTextBox.FontSize;
                        pinDialog.ViewModel.Title = Gardavex.Texts.Texts.DialogYubiKeyEnterPinTitle;
                        pinDialog.ViewModel.Validate = AsciiPivPinValidator;
                        var result = await pinDialog.ShowDialog<string>(parent).ConfigureAwait(true);
                        context.SetOutput(result);
                    }
                    break;

                case ProtectionCallbackReason.Key:
                    await using (var scope = ModelServices.Scope())
                    {
                        var keyDialog = ModelServices.Scoped<InputDialog>(scope);
                        // 70.4 is eight times 8.8, in step with the 64-character maximum for keys
                        // against the 8-character maximum for PINs.
                        keyDialog.InputTextBox.Width = 70.4 * keyDialog.InputTextBox.FontSize;
                        keyDialog.ViewModel.Title = Gardavex.Texts.Texts.DialogYubiKeyEnterKeyTitle;
                        keyDialog.ViewModel.Validate = HexPivKeyValidator;
                        var result = await keyDialog.ShowDialog<string>(parent).ConfigureAwait(true);
                        context.SetOutput(result);
                    }
                    break;

                default:
                    // Any other reason faults the task the handler returns.
                    throw new InvalidOperationException("Unknown ProtectionCallbackReason.");
            }
        };
    }

    /// <summary>
    /// Show the splash dialog when operations are in progress.
    /// </summary>
    public Action<ReactiveUI.Binding.IInteractionContext<string, Task>> ShowSplash<T, TResult>(
        DialogBase<T, TResult> parent,
        string? icon = null) where T : ViewModelBase
    {
        // The output is the dialog's own task, so the caller can await the splash closing. The
        // optional icon is looked up by key in the parent's StaticIcon.
        return context =>
        {
            try
            {
                _splashDialog = ModelServices.Scoped<ProgressSplashDialog>(_scope, "wait");
                _splashDialog.ViewModel.Title = context.Input;
                if (icon is not null)
                {
                    _splashDialog.AlertIcon.Data = parent.StaticIcon[icon];
                }
                var splashTask = _splashDialog.ShowDialog(parent);
                context.SetOutput(splashTask);
            }
            catch
            {
                // If resolving or showing the splash throws, a completed task is output so that a
                // caller awaiting it is not left waiting.
                context.SetOutput(Task.CompletedTask);
            }
        };
    }

    public Action<ReactiveUI.Binding.IInteractionContext<RxVoid, RxVoid>> CloseSplash()
        => context =>
        {
            // Does nothing when no splash is referenced. Clearing the field stops a later Complete
            // or CloseSplash from closing the same dialog again.
            _splashDialog?.Close();
            _splashDialog = null;
            context.SetOutput(RxVoid.Default);
        };

    /// <summary>
    /// Holds the single open splash shared by ShowSplash, CloseSplash and the Touch and Complete
    /// callbacks.
    /// </summary>
    private ProgressSplashDialog? _splashDialog;

    public async ValueTask DisposeAsync()
    {
        // Releases the shared scope before suppressing finalization, following the usual
        // async-dispose pattern.
        await DisposeAsyncCore().ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }

    [SuppressMessage("Design", "CA1063:Implement IDisposable Correctly", Justification = "<Pending>")]
    protected virtual ValueTask DisposeAsyncCore()
    {
        return _scope.DisposeAsync();
    }
}
