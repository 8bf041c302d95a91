using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Threading;
#if MAINWINDOW_UNUSED
using MessageBox;
#endif
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using Gardavex.Common.Abstractions;
using PelneBex.Abstractions;
using PelneBex.Implementation;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using PelneBex.Models.ViewModels;
using Gardavex.Sdk.Models;

namespace PelneBex.Views;

/// <summary>Main window dialog.</summary>
public partial class MainWindowDialog : DialogBase<MainWindowViewModel, bool>
{
	private readonly IEzVersion _ezVersion;
	private readonly DebugCli _debugCli;
	private readonly Inactivity _inactivity;
	[AllowNull]
	private readonly IAvaloniaPlatform _avaloniaPlatform;
	/// <summary>
	/// One-shot flag; the mouse nudge runs only on the first activation.
	/// </summary>
	private bool _hasEntered;
	private bool _isControlKeyDown;
	private bool _isClosing;

	public MainWindowDialog(
		DebugCli debugCli,
		IGardavexDataStore dataStore,
		IEzVersion ezVersion,
		Inactivity inactivity,
		IAvaloniaPlatform avaloniaPlatform)
		: this()
	{
		var applicationSettings = dataStore.OpenApplicationSettings();
		// A setting that was never stored counts as not hidden.
		ViewModel.HidePremium = applicationSettings.Value.HidePremium ?? false;
		if (ViewModel.HidePremium == true)
		{
			ShowHidePremiumFeatures(ViewModel.HidePremium == true);
		}
		_ezVersion = ezVersion;
		_debugCli = debugCli;
		_inactivity = inactivity;
		_avaloniaPlatform = avaloniaPlatform;
	}

	/// <summary>Parameterless constructor for XAML; instead, use the injected constructor.</summary>
	public MainWindowDialog()
	{
		InitializeComponent(true);
		this.WhenOpened(WhenOpened);
	}

	/// <summary>Main window must stay open.</summary>
	protected override bool AllowEscape => false;

	/// <summary>Base dialog opens; then adds this type's resources and bindings.</summary>
	protected override void WhenOpened(Action<IDisposable> c)
	{
		base.WhenOpened(c);
#if MAINWINDOW_UNUSED
		Closing += MainWindow_Closing;
		// Key-up can be missed while the pointer is outside, so the tracked state is reset on
		// leaving.
		PointerExited += (_, _) =>
		{
			_isControlKeyDown = false;
		};
		Activated += (_, _) =>
		{
			//	The first time is always hidden for some reason. Must be some kind of Avalonia bug, but this fixes it.
			if (!_hasEntered)
			{
				_hasEntered = true;
				//	Contrarily, if there is no file to process (--file option) then the window is not fully set up yet (why?).
				//	So we need to wait a bit before moving the mouse.
				if (string.IsNullOrEmpty(ViewModel.FileToOpen))
				{
					_ = Task.Run(async () =>
					{
						await Task.Delay(10);
						await Dispatcher.UIThread.InvokeAsync(() => MouseMover.MoveMouse(30));
					});
				}
				else
				{
					MouseMover.MoveMouse(30);
				}
			}
		};
		PointerEntered += (_, _) =>
		{
			// Clears the stale flag on re-entry only when no modifier is held.
			if (_avaloniaPlatform.KeyModifier == 0)
			{
				_isControlKeyDown = false;
			}
		};
		PreferencesMenu.SubmenuOpened += PreferencesMenu_NeedsUpdate;
		SetupDragAndDrop();
		SetupCopyPaste();
		_avaloniaPlatform.SetupMainWindow(this, c);

		// Each handler registration is handed to c, so it is disposed with the window's
		// subscriptions.
		c(ViewModel.LicenseInteraction.RegisterHandler(InteractionHandlers.BindContentDialog<MainWindowDialog, LicenseWindowDialog, RxVoid, RxVoid, LicenseWindowViewModel>(this)));
		c(ViewModel.AboutWindowInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, AboutWindowDialog, RxVoid, RxVoid, AboutWindowViewModel>(this)));
		c(ViewModel.AddPasswordInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, PasswordWindowDialog, string, bool, PasswordWindowViewModel>(this, r => r.Input)));
		c(ViewModel.EncryptDecryptTextInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, EncryptDecryptTextWindowDialog, RxVoid, RxVoid, EncryptDecryptTextWindowViewModel>(this)));
		c(ViewModel.ClearPasswordsInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, RxVoid>(this)));
		c(ViewModel.ClearRecentInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		c(ViewModel.SuggestPasswordInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, SuggestPasswordWindowDialog, RxVoid, RxVoid, SuggestPasswordWindowViewModel>(this)));
		c(ViewModel.CreateSecretSharesInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, SecretSharesDialog, RxVoid, Slip39, SecretSharesViewModel>(this)));
		c(ViewModel.ShowSecretSharesInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, ShowSecretSharesDialog, Slip39, RxVoid, ShowSecretSharesViewModel>(this, r => r.Input)));
		c(ViewModel.CombineSecretSharesInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, CombineSecretSharesDialog, RxVoid, RxVoid, CombineSecretSharesViewModel>(this)));
		c(ViewModel.FeatureNotFreeInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, FeatureNotFreeDialog, RxVoid, RxVoid, FeatureNotFreeViewModel>(this)));
		c(ViewModel.CreateUserInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, CreateUserDialog, RxVoid, RxVoid, CreateUserViewModel>(this)));
		c(ViewModel.ChangePasswordInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, ChangePasswordDialog, RxVoid, RxVoid, ChangePasswordViewModel>(this)));
		c(ViewModel.ChangeEmailInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, ChangeEmailDialog, RxVoid, RxVoid, ChangeEmailViewModel>(this)));
		c(ViewModel.EnterLicenseInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, EnterLicenseDialog, RxVoid, string, EnterLicenseViewModel>(this)));
		c(ViewModel.YubiKeyInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, YubiKeyWindowDialog, RxVoid, RxVoid, YubiKeyWindowViewModel>(this)));
		c(ViewModel.EncryptCopyForInteraction.RegisterHandler(InteractionHandlers.BindDialog<MainWindowDialog, EncryptCopyForDialog, RxVoid, XfCredentials, EncryptCopyForViewModel>(this)));
		c(ViewModel.SelectFilesInteraction.RegisterHandler(InteractionHandlers.SelectFiles(this)));
		c(ViewModel.FilesRemainOpenInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, FailedOpenFile[], RxVoid>(this)));
		c(ViewModel.ReEncryptionDestinationWarningInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, string[], bool>(this)));
		c(ViewModel.SaveAsInteraction.RegisterHandler(InteractionHandlers.SaveFileAs(this)));
		c(ViewModel.RenamedFilesInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, string, RxVoid>(this)));
		c(ViewModel.CancelInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, string, RxVoid>(this)));
		c(ViewModel.SelectDestinationFolderInteraction.RegisterHandler(InteractionHandlers.SelectFolder(this)));
		c(ViewModel.SelectFolderInteraction.RegisterHandler(InteractionHandlers.SelectFolder(this)));
		c(ViewModel.ConfirmWipeInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		c(ViewModel.LaunchLicensePageInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		c(ViewModel.ConfirmManyFilesInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, int, bool>(this)));
		c(ViewModel.MixedTypeFilesWarningInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		c(ViewModel.ZeroLengthWarningInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, string[], bool>(this)));
		c(ViewModel.ConfirmPasteDirectoryInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		// Answers from the modifier state tracked by the key and pointer handlers.
		c(ViewModel.IsControlKeyDownInteraction.RegisterHandler(ctx => ctx.SetOutput(_isControlKeyDown)));
		c(ViewModel.UpdateCheckInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, RxVoid>(this)));
		c(ViewModel.CliVersionMismatchInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, (string, string, string), bool>(this)));
		c(ViewModel.ReleaseNotesInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		c(ViewModel.RequestReviewInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		c(ViewModel.RemovableDriveWarningInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool>(this)));
		c(ViewModel.ExpiresSoonInfoInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, DateTime, bool>(this)));
		c(ViewModel.ExpiredCheckInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, string, bool?>(this)));
		c(ViewModel.DownloadFreeTrialInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, bool?>(this)));
		c(ViewModel.ImportPrivateKeysInteraction.RegisterHandler(InteractionHandlers.BindMessageBox<MainWindowDialog, RxVoid, RxVoid>(this)));

		// -1 marks nothing shown yet, matching the indeterminate value; the since-tick starts at 0
		// so the first update passes.
		var shownPercent = -1;
		var shownPercentSince = 0L;
		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.PermilleWorkDone), nameof(ViewModel.WorkTicker))
				.Select(_ => (ViewModel.KnownWorkSize ? ViewModel.PermilleWorkDone : -1, ViewModel.WorkTicker))
				.ObserveOn(RxSchedulers.MainThreadScheduler)
				.Subscribe(t =>
				{
					if (ViewModel.KnownWorkSize)
					{
						if (t.Item1 > 1000)
						{
							Debug.Print($"currentPercent > 1000 ({t.Item1})");
						}
						// Progress is in permille (0 to 1000). Values up to 100 are always shown.
						// Above that, an update is taken only once WorkTicker has moved past the
						// last shown tick by 200 ms, or by 50 ms once the value reaches 1000. For
						// example, 2,000,000 ticks is 200 ms, so the bar jumps at most five times
						// a second mid-run but finishes promptly.
						if (t.Item1 <= 100 || ViewModel.WorkTicker > shownPercentSince+(t.Item1 >= 1000 ? TimeSpan.FromMilliseconds(50) : TimeSpan.FromMilliseconds(200)).Ticks)
						{
							ProgressPercent.Value = t.Item1;
							shownPercent = t.Item1;
							shownPercentSince = ViewModel.WorkTicker;
						}
					}
					else
					{
						// With an unknown size the bar stays indeterminate (-1) and is refreshed
						// only after WorkTicker advances 500 units past the last refresh.
						if (ViewModel.WorkTicker >= shownPercentSince+500)
						{
							0.ToDebug($"Updating progress bar because {ViewModel.WorkTicker} >= {shownPercentSince+500}");
							ProgressPercent.Value = -1;
							shownPercent = -1;
							shownPercentSince = ViewModel.WorkTicker;
						}
					}
				}));
		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.FilesDone))
				.Select(_ => ViewModel.FilesDone)
				.Select(n => (n >= 0 ? Signal.Return(n) : Signal.Empty<int>()).Concat(n >= 0 ? Signal.Return(-1).Delay(TimeSpan.FromSeconds(5), RxSchedulers.MainThreadScheduler) : Signal.Empty<int>()))
				.Switch()
				.Subscribe(ProgressPercent.Show));

		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.Exit))
				.Select(_ => ViewModel.Exit)
				.ObserveOn(RxSchedulers.MainThreadScheduler)
				.Subscribe(success => Dispatcher.UIThread.Post(() => Close(success))));

		// Both IsLicensed and IsDebugEnabled set the debug menu's visibility; whichever changes
		// last wins.
		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.IsLicensed))
				.Select(_ => ViewModel.IsLicensed)
				.Subscribe(isLicensed => DebugMenu.IsVisible = isLicensed == true));

		//	Error messages
		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.ErrorMessage))
				.Select(_ => ViewModel.ErrorMessage)
				.Where(em => em.Length > 0)
				.SelectMany(em => this.ShowMessage(em.ReplendishFileErrorMessage(ViewModel.ErrorFile), Texts.Texts.MenuError, MessageBoxButtonType.MsOk, MessageBoxIcon.Error))
				.ObserveOn(RxSchedulers.MainThreadScheduler)
				.Subscribe(_ => ViewModel.OnMessageBoxOk(true)));

		//	Info messages
		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.InfoMessage))
				.Select(_ => ViewModel.InfoMessage)
				.Where(em => em.Length > 0)
				.SelectMany(em => this.ShowMessage(em, Texts.Texts.MenuInfo, MessageBoxButtonType.MsOk, MessageBoxIcon.Information))
				.ObserveOn(RxSchedulers.MainThreadScheduler)
				.Subscribe(_ => ViewModel.OnMessageBoxOk(true)));

		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.Title))
				.Subscribe(_ => { Title = $"{ViewModel.Title} - {_ezVersion.SemVersion}"; }));

		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.FileToOpen))
				.Select(_ => ViewModel.FileToOpen)
				.Where(f => f.Length > 0)
				.SelectMany(f => ViewModel.OnFileToOpen(f))
				.Subscribe(_ => Runtime.UpdateCheckBackgroundTask?.Start()));

		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.HidePremium))
				.Select(_ => ViewModel.HidePremium)
				.Skip(1)
				.ObserveOn(RxSchedulers.MainThreadScheduler)
				.Do(br => ShowHidePremiumFeatures(br == true))
				.Subscribe());

		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.CurrentTheme))
				.Select(_ => ViewModel.CurrentTheme)
				.Subscribe(ct =>
				{
					// An empty theme name leaves the current theme variant unchanged.
					if (ct.Length > 0)
					{
						Application.Current!.RequestedThemeVariant = VisualTheme.Theme[ct];
					}
				}));

		c(
			ViewModel
				.ObserveAny(nameof(ViewModel.IsDebugEnabled))
				.Select(_ => ViewModel.IsDebugEnabled)
				.Subscribe(isd =>
				{
					DebugMenu.IsVisible = isd ?? false;
				}));

#else
		WireMainWindow(c);
#endif
		//	Check for new stuff to do
		c(ViewModel.ChecksWithDialogsCommand.Subscribe(_ => CloseLeftOversAtStartAsync()));
		c(ViewModel.ChecksWithDialogsCommand.Execute().Subscribe());
	}

	private void ShowHidePremiumFeatures(bool c)
	{
		if (c)
		{
			ButtonPanel!.HorizontalAlignment = HorizontalAlignment.Center;
			ButtonPanel.Margin = new Thickness(12, 0, 12, 0);
		}
		else
		{
			ButtonPanel!.HorizontalAlignment = HorizontalAlignment.Right;
			ButtonPanel.Margin = new Thickness(0, 0, 12, 0);
		}
	}

	private KeyModifiers CopyKeyModifier => _avaloniaPlatform.KeyModifier;

#if MAINWINDOW_UNUSED
	private void SetupDragAndDrop()
	{
		//	Allow drag and drop
		AddHandler(DragDrop.DragOverEvent, (_, e) => e.DragEffects &= DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Copy);
		AddHandler(DragDrop.DropEvent, async (_, e) =>
		{
			if (e.Data.GetFiles() is { } files)
			{
				try
				{
					// Dropped files always go in as an encrypt request. Failures are shown as an
					// error with no specific file.
					await ViewModel.OnFilesSelected(files.Select(f => f.Path.LocalPath), ProcessCommand.Encrypt);
				}
				catch (Exception ex)
				{
					ViewModel.OnErrorGotException(ex, FailedOpenFile.Empty);
				}
			}
		});
	}

	private void SetupCopyPaste()
	{
		//	Allow copy/paste
		KeyDown += (_, e) => _ = Dispatcher.UIThread.InvokeAsync(() =>
		{
			// Holds true only while exactly the platform copy modifier is pressed, with nothing
			// else.
			_isControlKeyDown = e.KeyModifiers == CopyKeyModifier;
		});
		KeyUp += (_, e) => _ = Dispatcher.UIThread.InvokeAsync(async () =>
		{
			_isControlKeyDown = e.KeyModifiers == CopyKeyModifier;
			if (_isControlKeyDown && ViewModel.IsBusy != true)
			{
				// Only the copy modifier may accompany the key; any other modifier ignores the
				// shortcut.
				if (e.Key == Key.C && (e.KeyModifiers & ~CopyKeyModifier) == 0)
				{
					await Task.Delay(10); //	Because selection has to set first

					// Reassigning the same value runs the setter again after the copy, once the
					// selection is in place.
					ViewModel.Encrypted = ViewModel.Encrypted;
				}
				else if (e.Key == Key.V && (e.KeyModifiers & ~CopyKeyModifier) == 0)
				{
					await Task.Delay(10); //	Because selection has to set first

					await ViewModel.PasteFromClipboard(false);
				}
			}
		});
		PointerPressed += (_, e) => Task.Factory.StartNew(async () =>
		{
			_isControlKeyDown = (e.KeyModifiers & CopyKeyModifier) != 0;
			// On macOS a click with no modifier other than Meta also pastes. The click is handled
			// only if the paste succeeded.
			e.Handled = (_isControlKeyDown || OperatingSystem.IsMacOS() && (e.KeyModifiers & ~KeyModifiers.Meta) == 0)
					&& (await ViewModel.PasteFromClipboard(true)) == PasteResult.Ok;
		}, CancellationToken.None, TaskCreationOptions.None, CommonData.Scheduler);
		PointerEntered += OnPointerEventTrackControl;

		PointerEntered += (_, _) =>
		{
			// Rebuilt on each pointer entry, so the menu label follows the current clipboard
			// content.
			DragAndDrop.ContextMenu = new ContextMenu() { ItemsSource = new MenuItem[] { new() { Header = ViewModel.ClipboardHasLicense == true ? Texts.Texts.MenuClipboardLicense : Texts.Texts.MenuPaste, Command = ViewModel.PasteCommand } } };
			if (ViewModel.ClipboardHasLicense == true)
			{
				ControlFlasher.Flash(PasteButton, 5, TimeSpan.FromMilliseconds(500));
			}
		};
	}

	private void PreferencesMenu_NeedsUpdate(object? sender, EventArgs e)
	{
		//	Fix any invalid pw in preferences.
		if (ViewModel.Favorites.Any(f => f.Password.InfoCalculated?.Charset.UnknownAscii > 0))
		{
			_ = Dispatcher.UIThread.InvokeAsync(async () =>
			{
				await ViewModel.Execute(() => ViewModel.OnMessageBox(MessageBoxIcon.Alert, new MessageBox.MessageBoxButtonAttribute(Gardavex.Texts.Texts.Continue, MessageBoxResult.Done)), null);
				ViewModel.Favorites.Remove(f => f.Password.InfoCalculated?.Charset.UnknownAscii > 0);
			});
		}
		ViewModel.SetFavorites();
	}

	private async void MainWindow_Closing(object? sender, CancelEventArgs e)
	{
		// The first close request is always cancelled, so cleanup can await dialogs. The app then
		// exits through Shutdown instead. If AllowClose or the cleanup refuses, _isClosing is false
		// and a later close runs the checks again.
		if (!_isClosing)
		{
			//	This cancels the current closing.
			e.Cancel = true;

			try
			{
				ViewModel.UpdateNow = true;
				if (ViewModel.AllowClose(ViewModel.Exit ?? false))
				{

					var remainingOpenFiles = ViewModel.CloseFilesBeforeClose().ToArray();

					// Set before the awaits, so a Closing raised while cleanup is pending, or by
					// Shutdown, passes straight through.
					_isClosing = true;
					if (await CleanUpForInteractiveClose(remainingOpenFiles))
					{
						this.SaveWindowPosition();
						ViewModel.SaveData();
						// Gives background encryption of temporary files time to finish before
						// shutdown.
						await Task.Delay(500); //	In case there are background files being encrypted (--temp).

						_ = Dispatcher.UIThread.InvokeAsync(() =>
						{
							// Shutdown needs the classic desktop lifetime; any other lifetime
							// throws here and is logged by the catch below.
							var appLifetime = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime ?? throw new InvalidOperationException("CleanUpApp only supports windows");

							appLifetime.Shutdown();
						});
					}
					else
					{
						_isClosing = false;
					}
				}
			}
			catch (Exception ex)
			{
				CommonData.LastArgList.TryLogException(ex);
			}
		}
	}

	private async Task<bool> CleanUpForInteractiveClose(FailedOpenFile[] remainingOpenFiles)
	{
		// Each step only runs its prompt when files remain. An abort in a prompt, or files still on
		// disk, shows the remaining-files notice.
		var aborted = remainingOpenFiles.Length > 0 && !await ViewModel.CloseAnyTempOpenFiles(remainingOpenFiles);
		aborted = remainingOpenFiles.Length > 0 && !await ViewModel.CloseTextBoxEncryptionFiles(aborted);
		// Files held only in memory are ignored; only open paths still present on disk count.
		aborted = remainingOpenFiles.Where(f => !f.IsMainMemory).Select(f => f.File.OpenFilePath()).Any(File.Exists) || aborted;
		if (aborted)
		{
			await ShowFilesRemainOpenAsync(remainingOpenFiles);
			// Checked again after the notice, since files closed meanwhile no longer block the
			// exit.
			aborted = remainingOpenFiles.Where(f => !f.IsMainMemory).Select(f => f.File.OpenFilePath()).Any(File.Exists);
		}
		return !aborted;
	}

	private async Task ShowFilesRemainOpenAsync(IEnumerable<FailedOpenFile> remainingOpenFiles)
	{
		if (!ViewModel.IsCommandLine)
		{
			await ViewModel.Execute(() => ViewModel.ShowError(
				$"{Texts.Texts.OpenFilesRemainMessage}\n{string.Join("\n", remainingOpenFiles.Select(f => f.File.OpenFilePath())
				.Distinct()
				.Select(f => f.AppendMaxLength(50)))}", Texts.Texts.OpenFilesRemain));
		}
		else
		{
			// Without a user to ask, leftover files are logged instead of shown.
			LogUnattendedCloseFailures(remainingOpenFiles, ViewModel.RemainingOpenFiles);
		}
	}

	private static void LogUnattendedCloseFailures(IEnumerable<FailedOpenFile> remainingOpenFiles, IEnumerable<string> extraOpenPaths)
	{
		var lines = remainingOpenFiles
			.Select(file => string.IsNullOrEmpty(file.ErrorMessage)
				? file.File.EncryptedFullName
				: $"{file.File.EncryptedFullName}: [{file.ErrorMessage}]")
			.Concat(extraOpenPaths)
			.Distinct()
			.ToArray();
		if (lines.Length > 0)
		{
			// Logged only when something remains, with the paths appended using 75 as the length
			// argument.
			ModelServices.New<IEzAppContext>().TryLogException(new InvalidOperationException(Texts.Texts.OpenFilesRemainMessage.AppendPaths(lines, 75)), "unattended close all", out _);
		}
	}
#endif
}
