namespace PelneBex.Models.ViewModels;

using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using Gardavex.Licensing.Abstractions;

/// <summary>
/// A ViewModel for the dialog to add a password
/// </summary>
public partial class AddPasswordDialogViewModel : ViewModelBase
{
    readonly private IUsers _users;
    readonly private ILicense _license;
    readonly private IFileShellOpen _fileShellOpen;
    readonly private MainWindowViewModel _mainWindowViewModel;
    [Reactive]
    private string _informationMessage = string.Empty;

    [Reactive]
    private string _password = string.Empty;

    [Reactive(SetModifier = AccessModifier.Private)]
    private bool _isLicensed = true;

    [Reactive]
    private bool? _savePermanently;

    [Reactive]
    private bool? _hidePremium;

    [Reactive]
    private string _passwordChar = "●";

    [Reactive]
    private bool? _showingPassword;

    /// <summary>
    /// Initializes a new instance of the <see cref="AddPasswordDialogViewModel"/> class.
    /// </summary>
    /// <param name="users">The user manager.</param>
    /// <param name="license">The license.</param>
    /// <param name="fileShellOpen">The the shell open file.</param>
    /// <param name="mainWindowViewModel">The main window view model.</param>
    public AddPasswordDialogViewModel(IUsers users, ILicense license, IFileShellOpen fileShellOpen, MainWindowViewModel mainWindowViewModel)
    {
        this._users = users;
        this._license = license;
        this._fileShellOpen = fileShellOpen;
        this._mainWindowViewModel = mainWindowViewModel;
        this.FeatureNotFreeInteraction = new Interaction<RxVoid, RxVoid>(null);
    }

    /// <summary>
    /// Gets a command to get help.
    /// </summary>
    [ReactiveCommand]
    private void Help()
    {
        this._fileShellOpen.Open(new Uri(Texts.GardavexHelpUrl(string.Empty)));
    }

    /// <summary>
    /// Gets a command to show or hide passwords.
    /// </summary>
    [ReactiveCommand]
    private void ShowHidePassword()
    {
        // A null state counts as hidden, so the first toggle shows the password.
        this.ShowingPassword = !this.ShowingPassword.GetValueOrDefault();
    }

    /// <summary>
    /// Gets a command to cancel.
    /// </summary>
    [ReactiveCommand]
    private void Cancel()
    {
    }

    /// <summary>
    /// Gets a command to add the password, which is defined in Password.
    /// <para>
    /// Returns true is successful.
    /// </para>
    /// </summary>
    [ReactiveCommand(CanExecute = nameof(CanAddPassword))]
    async Task<bool> AddPassword()
    {
        var extraCredentials = await this._users.Current.ExtraCredentialsAsync();

        // An identical password already present is treated as success, so nothing is added twice
        // and nothing is re-encrypted.
        if (extraCredentials.Value.Passwords.Any(p => p.Password == this.Password) == true)
        {
            return true;
        }

        extraCredentials.Value.Passwords.Add(new PasswordUsage { Password = this.Password });
        // The private keys are re-encrypted after the password is added, so they cover the new
        // list.
        await this._users.Current.Data.PrivateKeys.ReEncryptAsync(string.Empty);

        // Without saving permanently the added password stays only in the loaded credentials.
        if (this.SavePermanently == true)
        {
            await using var editableExtraCredentials = extraCredentials.BeginEdit();
            await editableExtraCredentials.SaveAsync(force: true);
        }

        return true;
    }

    /// <summary>
    /// Gets a value indicating whether gets a value indicating the CanAddPassword.
    /// </summary>
    IObservable<bool> CanAddPassword => this.ObserveAnySync(f => f.Password).Select(_ => this.Password.Length > 0);

    /// <summary>
    /// Gets a value for when save in settings.
    /// </summary>
    [ReactiveCommand]
    async Task SaveInSettings()
    {
        // An unlicensed user who ticks the box has it unticked and is shown the feature-not-free
        // interaction; the setting is left unchanged.
        if (this.SavePermanently == true && this.IsLicensed == false)
        {
            this.SavePermanently = false;
            await this.FeatureNotFreeInteraction.Handle(RxVoid.Default).ToTask();

            return;
        }

        // Disposing the edit scope at the end of the method is what writes the setting.
        await using var editableSettings = (await this._users.Current.Data.SettingsAsync()).BeginEdit();
        editableSettings.Value.SaveAddedPasswords = this.SavePermanently;
    }

    /// <summary>
    /// Gets a value indicating the interaction with the feature not free.
    /// </summary>
    public Interaction<RxVoid, RxVoid> FeatureNotFreeInteraction { get; }

    /// <inheritdoc/>
    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        // An empty password character shows the text; the dot hides it, and a null state also
        // hides it.
        c(this.ObserveAny(d => d.ShowingPassword)
            .Select(_ => this.ShowingPassword)
            .Subscribe(show => this.PasswordChar = show == true ? string.Empty : "●"));

        // Skip(1) drops the value present at subscription, so the main window is only updated by
        // later changes, not echoed back on activation.
        c(this.ObserveAny(p => p.HidePremium)
            .Skip(1)
            .Select(_ => this.HidePremium)
            .Subscribe(hp => this._mainWindowViewModel.HidePremium = hp == true));

        // Runs after the subscription above, so this copy from the main window is itself forwarded
        // back to it.
        this.HidePremium = this._mainWindowViewModel.HidePremium;
        this.IsLicensed = this._license.Status() == LicenseStatus.Valid;
        var s = (await this._users.Current.Data.SettingsAsync()).Value;
        // Saving permanently is only offered when licensed; an unset setting counts as true, so a
        // licensed user with no stored choice starts with it checked.
        this.SavePermanently = this.IsLicensed && (s.SaveAddedPasswords ?? true);

        return RxVoid.Default;
    }
}
