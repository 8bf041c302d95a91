/*
 * A view model for a change-password dialog. Reactive subscriptions set up on activation validate
 * the current password and the new password, mask or show the password, and rate its strength. The
 * ChangePassword command first checks the confirmation and the current password, then decrypts the
 * user's stored key pair with the current password. If that works, it re-encrypts the private
 * keys, stores the credentials and the encrypted key pair, and saves them in an edit scope.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Abstractions;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.ViewModels;

public partial class ChangePasswordDialogViewModel : ViewModelBase, IPasswordValidationModel
{
	public ChangePasswordDialogViewModel(
		IXfApiFactory apiFactory,
		IUsers users,
		TransformFactory transform,
		RandomNameGenerator randomNameGenerator,
		IStrengthMeter strengthMeter,
		IDesign design)
	{
		_apiFactory = apiFactory;
		_users = users;
		_transform = transform;
		_randomNameGenerator = randomNameGenerator;
		_strengthMeter = strengthMeter;

		_currentPassword = string.Empty;
		KeyPair = XfKeyPair.Empty;
		_password = string.Empty;
		_confirmation = string.Empty;
		_passwordChar = "●";
		// Design mode shows a strength of 50 so the meter is visible; at runtime it starts at
		// zero.
		_passwordStrength = design.IsInDesignMode ? 50 : 0;
	}

	protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> onDispose)
	{
		// The rule reports the wrong-password text only when validation is on and either the
		// current password is empty or KeyPair is null.
		onDispose(this.ValidationRule(
			nameof(CurrentPassword),
			this.ObserveAnySync(nameof(CurrentPassword), nameof(KeyPair), nameof(ValidationEnabled)).Select(
				_ => CurrentPasswordValidationRule(CurrentPassword, KeyPair, ValidationEnabled)),
			Texts.DialogValidationWrongPassword));

		// Any edit to the current password resets KeyPair to Empty, which is not null, so a
		// wrong-password error from an earlier failed decrypt clears.
		onDispose(this.ObserveAnySync(nameof(CurrentPassword)).Subscribe(_ => { KeyPair = XfKeyPair.Empty; }));

		onDispose(this.PasswordValidation());
		onDispose(this.ConfirmationValidation());

		// A null ShowingPassword counts as hidden; an empty mask character means the text is shown
		// as typed.
		onDispose(this.ObserveAny(nameof(ShowingPassword)).Subscribe(_ => { PasswordChar = ShowingPassword.GetValueOrDefault() ? string.Empty : "●"; }));
		onDispose(this.ObserveAny(nameof(Password)).Subscribe(_ => { PasswordStrength = _strengthMeter.StrengthPercent(Password); }));

		return Task.FromResult(RxVoid.Default);
	}

	private static bool CurrentPasswordValidationRule(string currentPassword, XfKeyPair? keyPair, bool validationEnabled)
	{
		if (!validationEnabled) return true;

		if (currentPassword.Length == 0) return false;

		return keyPair is not null;
	}

	[ReactiveCommand]
	private void Cancel()
	{
	}

	/// <summary>
	/// Enablement uses the same rule as the current-password validation, so a failed decrypt
	/// disables the command while validation is on, until the current password changes.
	/// </summary>
	[ReactiveCommand(CanExecute = nameof(CanChangePassword))]
	private async Task<bool> ChangePassword()
	{
		// The first failed attempt turns validation on, so errors appear only after the user tries
		// to submit; an empty current password is such a failure too.
		if (!this.IsConfirmationValid() || CurrentPassword.Length == 0)
		{
			ValidationEnabled = true;
			return false;
		}

		// The stored encrypted key pairs are decrypted with the current password; a null result
		// means the password did not decrypt them.
		XfKeyPair? keyPair = await _apiFactory.Create().DecryptKeyPairAsync(CurrentPassword, _users.Current.Data.EncryptedKeyPairs);
		if (keyPair is null)
		{
			KeyPair = null;
			return false;
		}

		// The decrypted pair is copied with the new password attached, so it can be stored under
		// the new credentials.
		KeyPair = new XfKeyPair(keyPair) { Password = Password };

		await ChangePasswordAsync();

		return true;
	}

	private IObservable<bool> CanChangePassword() =>
		this.ObserveAnySync(nameof(CurrentPassword), nameof(KeyPair), nameof(ValidationEnabled)).Select(
			_ => CurrentPasswordValidationRule(CurrentPassword, KeyPair, ValidationEnabled));

	[ReactiveCommand]
	private void SuggestPassword()
	{
		Password = _randomNameGenerator.StrongPassword();
		ShowingPassword = true;
		SuggestedPassword = true;
	}

	[ReactiveCommand]
	private void ShowHidePassword()
	{
		// GetValueOrDefault treats null as false, so the first toggle from an unset state shows
		// the password.
		ShowingPassword = !ShowingPassword.GetValueOrDefault();
	}

	[Reactive]
	private string _currentPassword;

	[Reactive]
	private XfKeyPair? _keyPair;

	[Reactive]
	private string _password;

	[Reactive]
	private string _confirmation;

	[Reactive]
	private bool _validationEnabled;

	[Reactive]
	private string _passwordChar;

	[Reactive]
	private bool? _showingPassword;

	[Reactive(SetModifier = AccessModifier.Private)]
	private bool? _suggestedPassword;

	[Reactive]
	private int _passwordStrength;

	private async Task ChangePasswordAsync()
	{
		// When the new password equals the current one, nothing is re-encrypted or saved, but
		// ChangePassword still returns true.
		if (CurrentPassword == Password) return;

		IUser user = _users.Current;
		// The private keys are re-encrypted with the new password before the credentials and the
		// encrypted key pair are updated in the edit scope.
		await user.Data.PrivateKeys.ReEncryptAsync(Password);

		await using (IEditScope<Common.Models.ExtraCredentials> extraCredentials = (await user.ExtraCredentialsAsync()).BeginEdit())
		{
			user.Credentials.Password = Password;
			user.Credentials.KeyPair = KeyPair;

			// The key pair assigned just above is encrypted for this user, and the result replaces
			// the stored encrypted key pair before the scope is saved.
			XfEncryptedKeyPair encryptedKeyPair = await _transform.Create(user, CancellationToken.None).EncryptKeyPairAsync(user.Credentials.KeyPair);
			user.Data.SaveEncryptedKeyPair(encryptedKeyPair);

			await extraCredentials.SaveAsync();
		}
	}

	private readonly IXfApiFactory _apiFactory;
	private readonly IUsers _users;
	private readonly TransformFactory _transform;
	private readonly RandomNameGenerator _randomNameGenerator;
	private readonly IStrengthMeter _strengthMeter;
}
