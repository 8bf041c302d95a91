/*
 * Lets the user encrypt or decrypt a block of text in place with a sharing password. On activation
 * it wires observers that mask the password, rate its strength, and re-check the text format half
 * a second after the text or password stops changing. It then loads the license status, the
 * save-passwords setting and the last share password. Encrypt and Decrypt run InputText through
 * the shared TextEncryptionDecryption object and write the result back into InputText, which
 * re-runs the format check and so changes which command is enabled. Actions that need a license
 * raise FeatureNotFreeInteraction instead of acting.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Operations;
using Gardavex.Licensing.Abstractions;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class EncryptDecryptTextViewModel : ViewModelBase
{
    private readonly IFileShellOpen fileShellOpen;
    private readonly ILicense license;
    private readonly RandomNameGenerator randomNameGeneratorStrong;
    private readonly IStrengthMeter strengthMeter;
    private readonly TextEncryptionDecryption textEncryptionDecryption;
    private readonly IUsers users;
    private readonly MainWindowViewModel mainWindowViewModel;

    public EncryptDecryptTextViewModel(
        IFileShellOpen fileShellOpen,
        ILicense license,
        RandomNameGenerator randomNameGenerator,
        IStrengthMeter strengthMeter,
        TextEncryptionDecryption textEncryptionDecryption,
        IUsers users,
        IDesign design,
        MainWindowViewModel mainWindowViewModel)
    {
        this.fileShellOpen = fileShellOpen;
        this.license = license;
        this.randomNameGeneratorStrong = randomNameGenerator;
        this.strengthMeter = strengthMeter;
        this.textEncryptionDecryption = textEncryptionDecryption;
        this.users = users;
        this.mainWindowViewModel = mainWindowViewModel;
        // A view must handle this interaction; Encrypt and SaveInSettings await it whenever the
        // license is not valid.
        this.FeatureNotFreeInteraction = new Interaction<RxVoid, RxVoid>(null);
        // In the designer, sample values fill the error and the strength bar so the layout can be
        // previewed.
        this.error = design.IsInDesignMode ? "Something is fishy!" : string.Empty;
        this.password = string.Empty;
        this.passwordChar = "●";
        this.passwordStrength = design.IsInDesignMode ? 50 : 0;
        this.inputText = string.Empty;
    }

    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> disposable)
    {
        // Configure
        disposable(this.ObserveAny(nameof(this.ShowingPassword))
            .Subscribe(_ => PasswordChar = ShowingPassword == true ? string.Empty : "●"));
        // Strength follows every password keystroke at once, with no throttle, since it does not
        // touch the text.
        disposable(this.ObserveAny(nameof(this.Password))
            .Subscribe(_ => PasswordStrength = strengthMeter.StrengthPercent(Password)));
        // Throttled so the format check runs once typing pauses, and marshalled back to the UI
        // thread before Error and the IsEncrypted and IsDecrypted flags are set.
        disposable(this.ObserveAny(nameof(this.InputText))
            .Throttle(TimeSpan.FromSeconds(0.5))
            .ObserveOn(RxSchedulers.MainThreadScheduler)
            .Subscribe(_ => Error = TextFormatMessage(InputText)));
        // Password changes also re-run the format check, which replaces Error; this clears a
        // wrong-password message left by Decrypt once the user edits the password.
        disposable(this.ObserveAny(nameof(this.Password))
            .Throttle(TimeSpan.FromSeconds(0.5))
            .ObserveOn(RxSchedulers.MainThreadScheduler)
            .Subscribe(_ => Error = TextFormatMessage(InputText)));
        // The first notification is dropped, so only later changes made here are copied back to
        // the main window.
        disposable(this.ObserveAny(nameof(this.HidePremium))
            .Skip(1)
            .Subscribe(_ => this.mainWindowViewModel.HidePremium = HidePremium == true));
        this.HidePremium = this.mainWindowViewModel.HidePremium;

        // Update license
        IsLicensed = this.license.Status() == Gardavex.Licensing.Abstractions.LicenseStatus.Valid;

        // Load current settings, for the extra sharing password to use automatically, and remember the extra sharing password setting
        UserSettings data = (await this.users.Current.Data.SettingsAsync()).Value;
        // Saving is on only with a valid license; when licensed and the setting was never stored
        // it defaults to true.
        this.SavePermanently = IsLicensed == true && (data.SaveAddedPasswords ?? true);

        // Load the last share password.
        ExtraCredentials extraCredentials = (await this.users.Current.ExtraCredentialsAsync()).Value;
        // Assigning the password here fires the strength and throttled format observers like a
        // typed change.
        Password = extraCredentials.LastSharePassword;

        return RxVoid.Default;
    }

    /// <summary>
    /// Besides returning the message, this sets IsEncrypted and IsDecrypted, which drive CanEncrypt
    /// and CanDecrypt. Encrypt and Decrypt set Text again themselves before running, so they do not
    /// depend on this call.
    /// </summary>
    private string TextFormatMessage(string value)
    {
        this.textEncryptionDecryption.Text = value;
        IsEncrypted = this.textEncryptionDecryption.IsEncrypted;
        IsDecrypted = this.textEncryptionDecryption.IsDecrypted;
        // Text that reads as neither encrypted nor decrypted gets the format error; no text is no
        // error yet. An empty string means no error.
        return value.Length == 0 || (IsEncrypted == true) || (IsDecrypted == true) ? string.Empty : Gardavex.Texts.Texts.MessageFileFormatError;
    }

    [Reactive]
    private string error;

    [Reactive]
    private bool? hidePremium = null;

    #region Encrypt

    public Interaction<RxVoid, RxVoid> FeatureNotFreeInteraction { get; }

    [Reactive]
    private bool? isDecrypted;

    [Reactive]
    private bool? isEncrypted;

    [Reactive(SetModifier = AccessModifier.Private)]
    private bool? isLicensed;

    [ReactiveCommand]
    private void Help()
    {
        this.fileShellOpen.Open(new Uri(Gardavex.Texts.Texts.GardavexHelpUrl()));
    }

    [ReactiveCommand]
    private void Cancel()
    {
    }

    [ReactiveCommand(CanExecute = nameof(CanEncrypt))]
    private async Task Encrypt()
    {
        // Without a license the prompt is shown and the text is left unchanged.
        if (IsLicensed != true)
        {
            await FeatureNotFreeInteraction.Handle(RxVoid.Default).ToTask();
            return;
        }

        // The credentials carry the typed sharing password, stored only if SavePermanently is on,
        // plus the current user's own password.
        Gardavex.Sdk.Models.XfCredentials xfEncryptionCredentials = await this.users.Current.UseExtraSharingPasswordAsync(Password, SavePermanently == true);
        xfEncryptionCredentials.AddPasswords([this.users.Current.Credentials.Password]);
        this.textEncryptionDecryption.Text = this.InputText;
        // Replacing InputText with the encrypted text triggers the format check, which then
        // enables Decrypt and disables Encrypt.
        InputText = await this.textEncryptionDecryption.EncryptAsync(xfEncryptionCredentials);
    }

    private IObservable<bool> CanEncrypt
    {
        get
        {
            // Encrypt is enabled only for non-empty text that the format check reads as decrypted.
            return this.ObserveAnySync(nameof(this.IsDecrypted), nameof(this.InputText)).Select(_ => this.IsDecrypted == true && this.InputText.Length > 0);
        }
    }

    [Reactive(SetModifier = AccessModifier.Private)]
    private bool? savePermanently;

    [ReactiveCommand]
    private async Task SaveInSettings()
    {
        // The check box binds one way, so a click toggles the value here. Turning saving off is
        // always allowed. Turning it on without a license reverts it to false and shows the
        // not-free prompt, and nothing is written.
        SavePermanently = SavePermanently != true;
        if (SavePermanently == true)
        {
            if (IsLicensed != true)
            {
                SavePermanently = false;
                await FeatureNotFreeInteraction.Handle(RxVoid.Default).ToTask();
                return;
            }
        }

        // The new value is written through an edit scope that is disposed asynchronously when the
        // block ends.
        await using (IEditScope<UserSettings> data = (await this.users.Current.Data.SettingsAsync()).BeginEdit())
        {
            data.Value.SaveAddedPasswords = this.SavePermanently;
        }
    }

    #endregion

    #region Decrypt

    [Reactive]
    private string password;

    [Reactive]
    private string passwordChar;

    [Reactive]
    private int passwordStrength;

    [ReactiveCommand]
    private void SuggestPassword()
    {
        // A suggested password is shown at once so the user can read it before sharing it.
        this.Password = this.randomNameGeneratorStrong.StrongPassword();
        this.ShowingPassword = true;
        this.SuggestedPassword = true;
    }

    [Reactive]
    private bool? showingPassword;

    [ReactiveCommand]
    private void ShowHidePassword()
    {
        // A null value counts as hidden, so the first toggle shows the password.
        this.ShowingPassword = !(this.ShowingPassword == true); // Nullable toggle
    }

    [Reactive]
    private bool? suggestedPassword;

    [ReactiveCommand(CanExecute = nameof(CanDecrypt))]
    private async Task Decrypt()
    {
        // The typed password is tried with the user's own and saved passwords, whether or not it
        // is saved.
        Gardavex.Sdk.Models.XfCredentials typed = await this.users.Current.UseExtraSharingPasswordAsync(Password, SavePermanently == true);
        // The typed password is appended after the user's own and saved decryption credentials.
        Gardavex.Sdk.Models.XfCredentials xfDecryptionCredentials = await this.users.Current.DecryptionXfCredentialsAsync();
        xfDecryptionCredentials.Add(typed);
        this.textEncryptionDecryption.Text = this.InputText;
        try
        {
            // A null result means none of the credentials opened the text; the text stays as it
            // was and the wrong-password message is shown.
            string? result = await this.textEncryptionDecryption.DecryptAsync(xfDecryptionCredentials);
            if (result != null)
            {
                InputText = result;
            }
            else
            {
                Error = Gardavex.Texts.Texts.DialogValidationWrongPassword;
            }
        }
        catch (Gardavex.Sdk.XfException exception) when (exception.ExitCode == (int)Sdk.Models.XfStatusCode.FileFormatError)
        {
            // Only file-format failures are caught here and mapped by sub-status to zero-length,
            // not-encrypted or a general format message; other exceptions propagate.
            Error = exception.SubStatusCode switch
            {
                Sdk.Models.XfSubStatusCode.ZeroLength => Gardavex.Texts.Texts.MessageZeroLength,
                Sdk.Models.XfSubStatusCode.NotEncrypted => Gardavex.Texts.Texts.MessageNotEncrypted,
                _ => Gardavex.Texts.Texts.MessageFileFormatError
            };
        }
    }

    private IObservable<bool> CanDecrypt
    {
        get
        {
            // Unlike CanEncrypt, this checks only the format flag, not the text length.
            return this.ObserveAnySync(nameof(this.IsEncrypted)).Select(_ => this.IsEncrypted == true);
        }
    }

    #endregion

    #region Text

    [Reactive]
    private string inputText;

    [ReactiveCommand(CanExecute = nameof(CanCopy))]
    private async Task Copy()
    {
        await Clipboard.SetTextAsync(this.InputText);
    }

    private IObservable<bool> CanCopy
    {
        get
        {
            // Copying is enabled whenever there is any text, whether plain or encrypted.
            return this.ObserveAnySync(nameof(this.InputText)).Select(_ => this.InputText.Length > 0);
        }
    }

    #endregion
}
