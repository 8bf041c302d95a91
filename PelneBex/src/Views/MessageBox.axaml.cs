/*
 * Builds a message dialog whose icon, text and row of buttons come from a style and a button set,
 * and reports which choice closed it. Create assembles the window: title, icon, hyperlinked text,
 * one button per choice and an Escape handler. It also records the default button so the Activated
 * handler can focus it. Show calls Create and asks the view model whether the box should appear
 * under the opt-out setting. It then waits on the Closed event through a TaskCompletionSource, so
 * callers get Result only after the window is disposed.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using PelneBex.Models;
using PelneBex.Models.Models;
using PelneBex.Models.ViewModels;
using Gardavex.Texts;
using Texts = Gardavex.Texts;

namespace PelneBex.Views;

public partial class MessageBox : DialogBase<MessageBoxViewModel, bool>
{
    /// <summary>
    /// Set by AddButton for the button marked default and focused on every activation, so keyboard
    /// input starts on that button.
    /// </summary>
    private Button? _defaultButton;

	public MessageBox()
	{
		InitializeComponent();
		this.WhenOpened(WhenOpened);
		Activated += (_, _) => _defaultButton?.Focus(NavigationMethod.Tab);
	}

	public enum MessageBoxButtons 
	{ 
		Ok,
		OkCancel,
		YesNo,
		YesNoCancel,
		EncryptWipeCancel,
		GoCancel,
		CopyOk,
	}

    public enum MessageBoxResult
    {
	    None,
		Ok,
		Cancel,
		Yes, 
		No, 
		Encrypt,
		Wipe,
		Go,
		NotShown,
    }

	public enum MessageBoxStyle 
	{ 
		None, 
		Information, 
		Warning, 
		Error 
	}

	/// <summary>
	/// Starts as Ok in Create and is replaced by the default button's result, then by whichever
	/// button or Escape closes the box. For YesNo, closing the window any other way yields No.
	/// </summary>
	public MessageBoxResult Result { get; set; }
	
	public static MessageBox Create(MessageBoxStyle style, string text, MessageBoxButtons buttons)
    {
        return Create(style, string.Empty, text, buttons, DontShowAgain.None);
    }

	public static MessageBox Create(MessageBoxStyle style, string title, string text, MessageBoxButtons buttons, DontShowAgain dontShowAgain = DontShowAgain.None)
	{
		var messageBox = new MessageBox();
        // An empty title leaves the window title from the markup. Otherwise the title becomes the
        // program name, then the version, then the given title.
        if (title.Length > 0)
        {
            messageBox.Title = $"{Texts.Texts.DisplayNameProgram} {messageBox.ViewModel.EzVersion.Version} {title}";
        }

		messageBox.ViewModel.DontShowAgain = dontShowAgain;

		// MessageBoxStyle.None reaches the throwing arm, so Create rejects it even though the enum
		// defines it.
		var iconId = style switch
		{
			MessageBoxStyle.Information => "book_information_regular",
			MessageBoxStyle.Warning => "warning_regular",
			MessageBoxStyle.Error => "error_circle_regular",
			_ => throw new InvalidOperationException($"Unexpected style value '{style}'")
		};

		var icon = messageBox.FindControl<Avalonia.Controls.PathIcon>("MessageIcon")!;
        // If the resource is missing, the icon keeps whatever geometry the markup gave it.
        if (Application.Current!.TryFindResource(iconId, out var resource))
        {
            icon.Data = (Avalonia.Media.Geometry)resource!;
        }

        messageBox.FindControl<TextBlock>("MessageText")!.RenderWithHyperlinks(text);

        var buttonPanel = messageBox.FindControl<StackPanel>("Buttons")!;

		// Fallback result, which the default button added below overwrites.
		messageBox.Result = MessageBoxResult.Ok;

		// A button with onClick runs only that callback and leaves the box open; the others store
		// their result and close. If several were marked default, the last one added would win.
		void AddButton(string text, MessageBoxResult result, bool isDefault, Func<Task>? onClick = default)
		{
			var button = new Button
			{
				Content = text,
				HorizontalAlignment = HorizontalAlignment.Center,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				MinWidth = 80,
				IsDefault = isDefault
			};
			button.Classes.Add("accent");
			button.Click += async (_, _) =>
			{
				if (onClick != default)
				{
					await onClick();
				}
				else
				{
					messageBox.Result = result;
					messageBox.Close();
				}
			};
			buttonPanel.Children.Add(button);

			if (isDefault)
			{
				messageBox._defaultButton = button;
				messageBox.Result = result;
			}
		}

		// Each set marks exactly one default button. Ok, GoCancel and CopyOk make the affirmative
		// button default; the other sets make Cancel or No the default.
		if (buttons == MessageBoxButtons.Ok)
		{
			AddButton(Texts.Texts.ButtonOk, MessageBoxResult.Ok, true);
		}

		if (buttons == MessageBoxButtons.OkCancel)
		{
			AddButton(Texts.Texts.ButtonOk, MessageBoxResult.Ok, false);
			AddButton(Texts.Texts.ButtonCancel, MessageBoxResult.Cancel, true);
		}

		if (buttons == MessageBoxButtons.YesNo)
		{
			AddButton(Texts.Texts.ButtonYes, MessageBoxResult.Yes, false);
			AddButton(Texts.Texts.ButtonNo, MessageBoxResult.No, true);
		}

		if (buttons == MessageBoxButtons.YesNoCancel)
		{
			AddButton(Texts.Texts.ButtonYes, MessageBoxResult.Yes, false);
			AddButton(Texts.Texts.ButtonNo, MessageBoxResult.No, false);
			AddButton(Texts.Texts.ButtonCancel, MessageBoxResult.Cancel, true);
		}

		if (buttons == MessageBoxButtons.EncryptWipeCancel)
		{
			AddButton(Texts.Texts.ButtonEncrypt, MessageBoxResult.Encrypt, false);
			AddButton(Texts.Texts.ButtonWipe, MessageBoxResult.Wipe, false);
			AddButton(Texts.Texts.ButtonCancel, MessageBoxResult.Cancel, true);
		}

		if (buttons == MessageBoxButtons.GoCancel)
		{
			AddButton(Texts.Texts.ButtonGo, MessageBoxResult.Go, true);
			AddButton(Texts.Texts.ButtonCancel, MessageBoxResult.Cancel, false);
		}

		if (buttons == MessageBoxButtons.CopyOk)
		{
			// Copy puts the original unrendered text on the clipboard and keeps the dialog open.
			// Its None result is never stored because the callback path skips the assignment.
			AddButton(Texts.Texts.ButtonCopy, MessageBoxResult.None, false, async () =>
			{
                await messageBox.ViewModel.Clipboard.SetTextAsync(text);
			});
			AddButton(Texts.Texts.ButtonOk, MessageBoxResult.Ok, true);
		}

		// Escape always yields Cancel, even for the Ok and YesNo sets, which have no Cancel
		// button.
		messageBox.KeyUp += (_, e) => 
		{
			if (e.Key == Key.Escape)
			{
				e.Handled = true;
				messageBox.Result = MessageBoxResult.Cancel;
				messageBox.Close();
			}
		};

		return messageBox;
    }

	#pragma warning disable IDE0060 // Remove unused parameter
	
	public static Task<MessageBoxResult> Show(Window parent, MessageBoxStyle style, string title, string text, MessageBoxButtons buttons)
	{
        return Show(parent, style, title, text, buttons, DontShowAgain.None);
    }	
    
    public static async Task<MessageBoxResult> Show(Window parent, MessageBoxStyle style, string title, string text, MessageBoxButtons buttons, DontShowAgain dontShowAgain)
	{
		var box = MessageBox.Create(style, title, text, buttons, dontShowAgain);
        // The box is built before this check; when the user opted out it is disposed unshown and
        // NotShown is returned.
        var shouldShow = await box.ViewModel.ShouldShow(dontShowAgain);
        if (!shouldShow)
        {
            await box.DisposeAsync();
            return MessageBoxResult.NotShown;
        }

        // Completes from the Closed event, which covers both paths. A non-modal Show returns at
        // once and gives no result.
        var taskCompletionSource = new TaskCompletionSource<MessageBoxResult>();

		async void OnClosed(object? sender, EventArgs eventArgs)
		{
			await box.DisposeAsync();
			// Disposal finishes before the result is set, so the awaiting caller resumes only
			// after cleanup.
			taskCompletionSource.TrySetResult(box.Result);
		}

		box.Closed += OnClosed;

		// A null or hidden parent falls back to a non-modal window that has no owner.
		if(parent is { IsVisible: true })
		{
			await box.ShowDialog(parent);
		}
		else
		{
			box.Show();
		}

		return await taskCompletionSource.Task;
    }
}
