/*
 * Suggests one strong and one simple password from RandomNameGenerator. Both are generated on each
 * activation, each can be regenerated by its own command, and CopyPassword copies one of them to
 * the clipboard.
 */
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Operations;
using Gardavex.Sdk.Extensions;

namespace PelneBex.Models.ViewModels;

public partial class SuggestPasswordDialogViewModel : ViewModelBase
{
	private readonly RandomNameGenerator _randomNameGenerator;

	public SuggestPasswordDialogViewModel(RandomNameGenerator randomNameGenerator)
	{
		_randomNameGenerator = randomNameGenerator;
		StrongPassword = string.Empty;
		SimplePassword = string.Empty;
	}

	protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
	{
		StrongPassword = _randomNameGenerator.StrongPassword();
		SimplePassword = _randomNameGenerator.SimplePassword();
		return Task.FromResult(RxVoid.Default);
	}

	[Reactive] public partial string StrongPassword { get; set; }

	[Reactive] public partial string SimplePassword { get; set; }

	#region Commands

	[ReactiveCommand]
	private void Cancel()
	{
	}

	[ReactiveCommand]
	private async Task<bool> CopyPassword(string cp)
	{
		// The command parameter picks the password, "Strong" or "Simple"; any other value throws
		// before the clipboard is touched.
		var pw = cp switch
		{
			"Strong" => StrongPassword,
			"Simple" => SimplePassword,
			_ => throw new InvalidOperationException($"Unknown command parameter '{cp}'.")
		};
		await Clipboard.SetTextAsync(pw);
		return true;
	}

	[ReactiveCommand]
	private string SuggestStrongPassword()
	{
		// The new password is stored in the property and also returned as the command's result.
		return StrongPassword = _randomNameGenerator.StrongPassword();
	}

	[ReactiveCommand]
	private string SuggestSimplePassword()
	{
		return SimplePassword = _randomNameGenerator.SimplePassword();
	}

	#endregion
}
