/*
 * A dialog view model that collects an email, password and confirmation, creates an encrypted key
 * pair for them through the API factory and stores it as a user. Activation opens the application
 * settings, wires the validation rules and reactive subscriptions, and then sets the heading and
 * button texts once from FirstTime and IsEmergencyReset, so those flags must be set before
 * activation. The Create command is enabled only while the email is valid and the password matches
 * its confirmation. It returns false to report a validation failure, and on first-time setup it
 * also stores the best-fitting culture.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using Gardavex.Common;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class CreateUserDialogViewModel :
    ViewModelBase,
    IEmailValidationModel,
    IPasswordValidationModel
{
    private readonly IXfApiFactory _apiFactory;
    private readonly IUsers _users;
    private readonly IGardavexDataStore _dataStore;
    private readonly RandomNameGenerator _randomNameGenerator;
    private readonly IStrengthMeter _strengthMeter;
    private readonly Cultures _cultures;
    /// <summary>
    /// Null until WhenActivatedAsync assigns it.
    /// </summary>
    private ObservableAppSettings? _observableSettings;

    public CreateUserDialogViewModel(
        IXfApiFactory apiFactory,
        IUsers users,
        IGardavexDataStore dataStore,
        RandomNameGenerator randomNameGenerator,
        IStrengthMeter strengthMeter,
        IEzVersion ezVersion,
        IDesign design,
        Cultures cultures)
    {
        _apiFactory = apiFactory;
        _users = users;
        _dataStore = dataStore;
        _randomNameGenerator = randomNameGenerator;
        _strengthMeter = strengthMeter;
        _cultures = cultures;
        ExitCancelButtonText = Texts.ButtonExit;
        HeadingPromptText = Texts.HeadingCreateNewUser;
        UserEmail = string.Empty;
        Password = string.Empty;
        Confirmation = string.Empty;
        PasswordChar = "●";
        Title = $"{Texts.DisplayNameProgram} {ezVersion.Version}";
        // In design mode the strength meter starts at 50 so it shows a partly filled bar; at
        // runtime it stays 0 until Password changes.
        PasswordStrength = design.IsInDesignMode ? 50 : 0;
        ActionButtonLabel = Texts.ButtonCreate;
    }

    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        _observableSettings = new ObservableAppSettings(await _dataStore.OpenApplicationSettingsAsync());

        SupportsScaleFactor = false;
        // Both commands share the same settings wrapper and step the scale factor by 0.25 in
        // opposite directions.
        DecreaseScaleFactorCommand = new ScaleFactor(_observableSettings, -0.25).ChangeScaleFactorCommand;
        IncreaseScaleFactorCommand = new ScaleFactor(_observableSettings, 0.25).ChangeScaleFactorCommand;

        c(this.EmailValidation());
        c(this.PasswordValidation());
        c(this.ConfirmationValidation());
        // A null ShowingPassword counts as false, so the mask character stays until the flag is
        // explicitly true.
        c(this.ObserveAny(nameof(ShowingPassword))
            .Subscribe(_ => PasswordChar = ShowingPassword.GetValueOrDefault() ? string.Empty : "●"));
        c(this.ObserveAny(nameof(Password))
            .Subscribe(_ => PasswordStrength = _strengthMeter.StrengthPercent(Password)));
        // The restart is tied to GlobalScaleFactor changes only, and like the other subscriptions
        // it is disposed through c when the view model deactivates.
        c(_observableSettings.RestartOnChanged(XfApiFactory.Start(), nameof(ApplicationSettings.GlobalScaleFactor)));

        // FirstTime outranks IsEmergencyReset here. If both are true, the heading is the
        // first-time one, but the action button below still reads Reset.
        HeadingPromptText = FirstTime.GetValueOrDefault()
            ? Texts.HeadingCreateUserFirstTimeSetup
            : IsEmergencyReset ? Texts.HeadingEmergencyReset : Texts.HeadingCreateNewUser;
        ActionButtonLabel = IsEmergencyReset ? Texts.ButtonReset : Texts.ButtonCreate;
        SupportsScaleFactor = false;
        ExitCancelButtonText = FirstTime.GetValueOrDefault() ? Texts.ButtonExit : Texts.ButtonCancel;

        return RxVoid.Default;
    }

    /// <summary>
    /// Both properties dereference settings that only activation creates, so reading them earlier
    /// throws a NullReferenceException.
    /// </summary>
    public bool Restarted => _observableSettings!.Restarted;
    public Task RestartTask => _observableSettings!.RestartTask;

    [ReactiveCommand(CanExecute = nameof(CanCreate))]
    private async Task<bool> Create()
    {
        // This repeats the checks even though CanCreate already gates the command. On failure it
        // switches ValidationEnabled on and reports false without calling the API.
        if (!this.IsEmailValid() || !this.IsConfirmationValid())
        {
            ValidationEnabled = true;
            return false;
        }

        XfEncryptedKeyPair? encryptedKeyPair = null;
        try
        {
            // Each attempt gets a fresh API instance from the factory, and BeBusyAsync wraps the
            // call while it runs.
            encryptedKeyPair = await BeBusyAsync(async () => await _apiFactory.Create().CreateKeyPairAsync(Password, UserEmail));
        }
        catch (XfException ex) when (ex.ExitCode == (int)XfStatusCode.InvalidEmail)
        {
            // Only the InvalidEmail exit code is handled. It attaches the error to UserEmail, and
            // any other XfException propagates out of the command.
            ValidationEnabled = true;
            ValidationContext.SetError(nameof(UserEmail), Texts.DialogValidationInvalidEmail);
            return false;
        }
        // This runs only after key pair creation succeeded.
        await _users.CreateAsync(encryptedKeyPair, User);

        // on first time we set best culture
        if (FirstTime.GetValueOrDefault())
        {
            // This opens a separate settings instance from the one activation wraps, and await
            // using disposes the edit session when the block ends.
            await using var editSettings = (await _dataStore.OpenApplicationSettingsAsync()).BeginEdit();
            editSettings.Value.Culture = _cultures.SetBestCurrent(editSettings.Value.Culture);
        }

        return true;
    }

    IObservable<bool> CanCreate()
    {
        // The condition is re-evaluated on every change to any of the three properties. For
        // example, a valid email with "x" and "x" yields true, while "x" and "y" or an empty
        // password yields false.
        return this.ObserveAnySync(nameof(UserEmail), nameof(Password), nameof(Confirmation))
            .Select(_ => ValidationHelperExtensions.IsEmailValid(UserEmail) && Password.Length > 0 && Password == Confirmation);
    }

    [ReactiveCommand]
    private void SuggestPassword()
    {
        // Setting Password also fires the strength subscription from activation, so the meter
        // updates for the suggested value.
        Password = _randomNameGenerator.StrongPassword();
        ShowingPassword = true;
        SuggestedPassword = true;
    }

    [ReactiveCommand]
    private void ShowHidePassword()
    {
        // A null value is treated as false, so the first toggle shows the password.
        ShowingPassword = !ShowingPassword.GetValueOrDefault();
    }

    [ReactiveCommand]
    private void Exit()
    {
    }

    [Reactive]
    public partial string ExitCancelButtonText { get; set; }

    [Reactive]
    public partial bool? SupportsScaleFactor { get; private set; }

    [Reactive]
    public partial ReactiveCommand<RxVoid, RxVoid>? DecreaseScaleFactorCommand { get; set; }

    [Reactive]
    public partial ReactiveCommand<RxVoid, RxVoid>? IncreaseScaleFactorCommand { get; set; }

    [Reactive]
    public partial bool? FirstTime { get; set; }

    [Reactive]
    public partial string HeadingPromptText { get; set; }

    [Reactive]
    public partial string? UserEmail { get; set; }

    [Reactive]
    public partial IUser? User { get; set; }

    [Reactive]
    public partial string? Password { get; set; }

    [Reactive]
    public partial string Confirmation { get; set; }

    [Reactive]
    public partial bool ValidationEnabled { get; set; }

    [Reactive]
    public partial string PasswordChar { get; set; }

    [Reactive]
    public partial bool? ShowingPassword { get; set; }

    /// <summary>
    /// Only SuggestPassword sets this, and nothing here resets it to false.
    /// </summary>
    [Reactive]
    public partial bool SuggestedPassword { get; private set; }

    [Reactive]
    public partial string Title { get; set; }

    [Reactive]
    public partial int PasswordStrength { get; set; }

    [Reactive]
    public partial bool IsEmergencyReset { get; set; }

    [Reactive]
    public partial string ActionButtonLabel { get; set; }
}
