/*
 * A view model for a dialog that clears a user's stored passwords. On activation it reads the
 * user's extra credentials to show how many passwords are stored. The ClearPasswords command
 * empties that list and the last share password inside an edit scope.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Abstractions;
using PelneBex.Models.Abstractions;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class ClearPasswordsDialogViewModel : ViewModelBase
{
	public ClearPasswordsDialogViewModel(IUsers users, IFileShellOpen fileShellOpen)
	{
		_users = users;
		_fileShellOpen = fileShellOpen;
		// A count of -1 marks that the stored passwords have not been counted yet; the label
		// starts from the zero-count text until activation loads the real count.
		_passwordCount = -1;
		_passwordCountText = Texts.LabelClearPasswords(0);
	}

	protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> onDispose)
	{
		// ReSharper disable once UseDeconstruction
		var extraCredentials = (await _users.Current.ExtraCredentialsAsync()).Value;
		PasswordCount = extraCredentials.Passwords.Count;
		PasswordCountText = Texts.LabelClearPasswords(PasswordCount);

		return RxVoid.Default;
	}

	[ReactiveCommand]
	private void Help() => _fileShellOpen.Open(new Uri(Texts.GardavexHelpUrl()));

	[ReactiveCommand]
	private void Cancel()
	{
	}

	[ReactiveCommand]
	private async Task<bool> ClearPasswords()
	{
		// The scope is disposed asynchronously when the method returns, after both values have
		// been cleared.
		await using IEditScope<Common.Models.ExtraCredentials> extraCredentials = (await _users.Current.ExtraCredentialsAsync()).BeginEdit();
		extraCredentials.Value.Passwords.Clear();
		extraCredentials.Value.LastSharePassword = string.Empty;
		return true;
	}

	[Reactive]
	private int _passwordCount;

	[Reactive]
	private string _passwordCountText;

	private readonly IUsers _users;
	private readonly IFileShellOpen _fileShellOpen;
}
