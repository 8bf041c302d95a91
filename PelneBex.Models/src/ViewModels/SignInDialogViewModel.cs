/*
 * Drives a sign-in dialog. On activation it loads application settings, fills the language and
 * user pickers, and hands each subscription's disposable to the activation callback. A password
 * sign-in goes through the sign-in service and counts down three tries before the emergency reset
 * appears. The hardware-key path reads the first profile's settings, connects a protection object
 * and shows a progress splash. Off the UI thread it then unprotects the stored password and posts
 * the actual sign-in back to the UI thread. The view takes part through four interactions: showing
 * and closing the splash, answering protection prompts, and performing the emergency reset.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Concurrency;
using ReactiveUI.Primitives.Signals;
using ReactiveUI.SourceGenerators;


using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Operations;
using PelneBex.Models.StringProtection;
using Gardavex.Sdk;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class SignInDialogViewModel : ViewModelBase
{
    private readonly IGardavexDataStore dataStore;
    private readonly IUsers users;
    private readonly Cultures culture;
    private readonly IFileShellOpen fileShellOpen;
    private readonly SignIn signInService;
    /// <summary>
    /// Creates the disposable protection used for one hardware-key attempt; its prompt callback is
    /// bridged to YubiKeyInteraction.
    /// </summary>
    private readonly IYubiKeyPivProtectionFactory protectionFactory;
    private readonly IEzVersion ezVersion;
    private readonly IUIThread uIThread;

    public SignInDialogViewModel(
        IGardavexDataStore dataStore,
        IUsers users,
        Cultures culture,
        IFileShellOpen fileShellOpen,
        SignIn signInService,
        IYubiKeyPivProtectionFactory protectionFactory,
        IEzVersion ezVersion,
        IUIThread uIThread)
    {
        this.dataStore = dataStore;
        this.users = users;
        this.culture = culture;
        this.fileShellOpen = fileShellOpen;
        this.signInService = signInService;
        this.protectionFactory = protectionFactory;
        this.ezVersion = ezVersion;
        this.uIThread = uIThread;
        this.title = string.Empty;
        this.password = string.Empty;
        this.error = string.Empty;
        this.isEnabled = true;
        // Three wrong-password attempts are allowed; when the count reaches zero the emergency
        // reset is offered.
        this.passwordTriesLeft = 3;
        // -1 means no selection until activation sets the real indexes.
        this.selectedCulture = -1;
        this.Cultures = [];
        this.UserDisplayNames = [];
        this.selectedUser = -1;
        // Bullet mask; the ShowingPassword subscription switches it to an empty string while the
        // password is shown.
        this.PasswordChar = "●";

        // The view answers with a Task that completes when the splash closes;
        // SignInWithYubiKeyAsync inspects that task to tell whether the user closed the splash.
        this.ShowProgressSplashInteraction = new Interaction<string, Task>();
        this.CloseProgressSplashInteraction = new Interaction<RxVoid, RxVoid>();

        this.YubiKeyInteraction = new Interaction<ProtectionCallbackReason, string>();
        this.EmergencyResetInteraction = new Interaction<IUser, RxVoid>();
    }

    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        // Kept in _observableSettings so RestartTask can expose the wrapper's restart task.
        var dstoreSettings = await this.dataStore.OpenApplicationSettingsAsync();
        var observableSettings = new ObservableAppSettings(dstoreSettings);

        this._observableSettings = observableSettings;

        // Title
        this.Title = $"{Texts.DisplayNameProgram} {this.ezVersion.Version}";

        // Scale
        this.DecreaseScaleFactorCommand = new ScaleFactor(observableSettings, -0.25).ChangeScaleFactorCommand;
        // The two commands differ only in their fixed step, -0.25 or +0.25, applied to the shared
        // settings wrapper.
        this.IncreaseScaleFactorCommand = new ScaleFactor(observableSettings, 0.25).ChangeScaleFactorCommand;

        // Errors will be temporarily displayed in an error label.
        c(this.ErrorMessageDisplay());

        // Watches the GlobalScaleFactor and Culture settings, so both the scale commands and the
        // culture picker below feed this watch.
        c(observableSettings.RestartOnChanged(XfApiFactory.Start(), ["GlobalScaleFactor", "Culture"]));

        // Culture
        var culture = System.Globalization.CultureInfo.CurrentUICulture.Name;
        var cultureIndex = this.culture.IndexOf(culture);

        var displayNames = this.culture.DisplayNames.ToList();
        // The current culture's entry keeps only the text before its first space, e.g. 'English
        // (United States)' becomes 'English'.
        displayNames[cultureIndex] = this.culture[culture].Split(' ')[0];
        this.Cultures = displayNames;
        this.SelectedCulture = cultureIndex;
        // Picking another entry writes the culture at that index back into the settings.
        c(this.ObserveAny(nameof(this.SelectedCulture)).Subscribe(_ => observableSettings.Culture = this.culture[this.SelectedCulture]));

        // Users
        ObservableCollection<string> names = [];
        var observable = await this.users.AllAsync();
        // The resulting list index is what DoSignIn passes to the sign-in service and what
        // EmergencyReset uses to pick from AllAsync.
        foreach (var name in await Extensions.DisambiguateDisplayNamesAsync(observable))
        {
            names.Add(name);
        }

        this.UserDisplayNames = names;

        // The user picker matters only with two or more profiles; either way index 0 starts
        // selected.
        this.MultiUsers = this.UserDisplayNames.Count > 1;
        this.SelectedUser = 0;

        // With several users the && short-circuits, the service is not asked, and AlreadySignedIn
        // is false.
        this.AlreadySignedIn = !this.MultiUsers.GetValueOrDefault() && await this.signInService.SingleProfileUserIsSignedIn(this.users);

        c(this.ObserveAny(nameof(this.ShowingPassword)).Subscribe(_ => this.PasswordChar = this.ShowingPassword.GetValueOrDefault() ? string.Empty : "●"));

        return RxVoid.Default;
    }

    public Task RestartTask => this._observableSettings.RestartTask;

    /// <summary>
    /// Bridges the protection object's synchronous callback to the async YubiKeyInteraction. The
    /// interaction runs on the UI thread through uIThread, and the calling thread blocks on Result
    /// until the view returns a string.
    /// </summary>
    private string SyncOverAsyncInteractionCallbackWrapper(ProtectionCallbackReason reason) =>
        Task.Run(async () => await this.uIThread.Invoke(async () => await this.YubiKeyInteraction.Handle(reason))).Result;

    /// <summary>
    /// Each new Error value is emitted at once, followed by an empty string three seconds later.
    /// SwitchTo drops a pending timer when another error arrives. DistinctUntilChanged stops the
    /// written-back value from looping. Example: an error set at 0 s clears at 3 s; a second error
    /// at 2 s clears at 5 s.
    /// </summary>
    private IDisposable ErrorMessageDisplay() => this
        .ObserveAny(nameof(this.Error))
        .Select(_ => this.Error)
        .SelectMany(e => new[] { Signal.Return(e), Signal.Timer(TimeSpan.FromSeconds(3)).Select(_ => string.Empty) })
        .SwitchTo()
        .DistinctUntilChanged()
        .Subscribe(e => this.Error = e);

    [Reactive]
    private string title;

    [Reactive]
    private string password;

    [Reactive]
    private string error;

    /// <summary>
    /// Within this class, set true only by the hardware-key path after a successful sign-in.
    /// </summary>
    [Reactive]
    private bool? signedIn;

    /// <summary>
    /// Cleared while a hardware-key attempt runs.
    /// </summary>
    [Reactive(SetModifier = AccessModifier.Private)]
    private bool? isEnabled;

    [Reactive(SetModifier = AccessModifier.Private)]
    private int passwordTriesLeft;

    [Reactive]
    private int selectedCulture;

    [Reactive]
    private List<string> cultures;

    [Reactive]
    private ObservableCollection<string> userDisplayNames;

    [Reactive(SetModifier = AccessModifier.Private)]
    private bool? multiUsers;

    [Reactive]
    private int selectedUser;

    [Reactive(SetModifier = AccessModifier.Private)]
    private bool? alreadySignedIn;

    [Reactive]
    private bool? showingPassword;

    [Reactive]
    private string passwordChar;

    [Reactive]
    private ReactiveCommand<RxVoid, RxVoid> decreaseScaleFactorCommand;

    [Reactive]
    private ReactiveCommand<RxVoid, RxVoid> increaseScaleFactorCommand;

    [Reactive]
    private bool? showEmergencyReset;

    private ObservableAppSettings _observableSettings;

    [ReactiveCommand]
    private void Help() => fileShellOpen.Open(new Uri(Texts.GardavexHelpUrl()));

    [ReactiveCommand]
    private void ForgotPassword() => fileShellOpen.Open(new Uri(Texts.GardavexHelpUrl(Texts.PasswordResetId)));

    /// <summary>
    /// Toggles the flag, treating null as false, and returns the new value.
    /// </summary>
    [ReactiveCommand]
    private bool? ShowHidePassword() => this.ShowingPassword = !this.ShowingPassword.GetValueOrDefault();

    [ReactiveCommand(CanExecute = nameof(CanDoSignIn))]
    private async Task<bool> DoSignIn()
    {
        var signInResult = await this.signInService.SignInAsync(this.users, this.SelectedUser, this.Password);

        // Only wrong passwords consume a try, and the guard stops the count at zero: 3, 2, 1, 0,
        // and then further wrong passwords leave it at 0.
        if (signInResult == Models.SignInStatus.WrongPassword && this.PasswordTriesLeft > 0)
        {
            --this.PasswordTriesLeft;
        }

        // The emergency reset is offered once the tries are used up.
        this.ShowEmergencyReset = this.PasswordTriesLeft == 0;

        // Every result, success included, sets Error from SignInMessage; the error display clears
        // it after three seconds.
        this.Error = Operations.SignIn.SignInMessage(signInResult);

        return signInResult == Models.SignInStatus.Success;
    }

    /// <summary>
    /// Sign-in is enabled only while the password is non-empty.
    /// </summary>
    private IObservable<bool> CanDoSignIn => this.ObserveAnySync(nameof(this.Password)).Select(_ => 0 < this.Password.Length);

    [ReactiveCommand]
    private async Task EmergencyReset()
    {
        // Reloads the user list and takes the entry at the picker index, then lets the view handle
        // the reset for that user.
        var user = (await this.users.AllAsync())[this.SelectedUser];

        await this.EmergencyResetInteraction.Handle(user);
    }

    [ReactiveCommand]
    private void Cancel()
    {
    }

    [ReactiveCommand]
    private async Task CheckYubiKey()
    {
        // Disables the dialog for the whole attempt.
        this.IsEnabled = false;
        var triedSignIn = false;

        try
        {
            triedSignIn = await this.CheckYubiKeyInternal();
        }
        finally
        {
            // Keep disabled if we tried to use the YubiKey, don't want to keep telling the user it doesn't work.
            this.IsEnabled = !triedSignIn;
        }
    }

    private async Task<bool> CheckYubiKeyInternal()
    {
        // The hardware-key path always uses the first profile, matching the index 0 passed to
        // SignInAsync later.
        var userProfile = (await this.users.AllAsync())[0];
        var settings = (await userProfile.Data.SettingsAsync()).Value;
        var yubiKeyKeys = settings.YubiKeyConfiguration.Keys.ToArray();

        // Without at least one fully configured key nothing is tried, and CheckYubiKey re-enables
        // the dialog.
        if (!(yubiKeyKeys.Any(k => k.IsFullyConfigured())))
        {
            return false;
        }

        // The protection object lives only for this attempt and is disposed after
        // SignInWithYubiKeyAsync returns, which includes the background unprotect it awaits.
        using var protection = this.protectionFactory.Create(this.SyncOverAsyncInteractionCallbackWrapper);

        return await this.SignInWithYubiKeyAsync(protection, yubiKeyKeys);
    }

    private async Task<bool> SignInWithYubiKeyAsync(IStringProtection protection, YubiKeyData[] yubiKeyKeys)
    {
        var parameters = await protection.ConnectAsync(yubiKeyKeys.Select(k => k.ToProtectionParameters()));

        // A null result means no configured key could be connected.
        if (parameters == null)
        {
            return false;
        }

        // The connected key's Scope is matched against serial numbers to find the slot and
        // encrypted password to use.
        var key = yubiKeyKeys.FirstOrDefault(k => k.SerialNumber == parameters.Scope);

        if (key == null)
        {
            return false;
        }

        // Awaiting Handle yields the splash's Task without waiting for the splash to close.
        var dialogTask = await this.ShowProgressSplashInteraction.Handle(Texts.DialogYubiKeyLooking);

        // Waiting and unprotecting run on the thread pool so the UI thread stays free to show the
        // splash and answer protection prompts through the callback wrapper.
        var decryptTask = Task.Run(async () =>
        {
            try
            {
                await protection.ReadyAsync();
                // Read before the close below is posted, so this dialog's own close is not taken
                // for an early close by the user.
                var closedEarly = dialogTask.IsCompleted;

                // This dialog might get closed early. Try and resolve the race condition without relying too much on magic delays.
                this.uIThread.Post(async () =>
                {
                    try
                    {
                        await this.CloseProgressSplashInteraction.Handle(RxVoid.Default);
                    }
                    catch
                    {
                    }
                });

                // If the splash task had already completed, the dialog was closed before the key
                // became ready, so no unprotect is attempted and the attempt counts as not tried.
                if (closedEarly)
                {
                    return false;
                }

                var password = await protection.UnprotectAsync(key.Slot, key.EncryptedPassword);

                // An empty result counts as a failed unprotect, so the dialog is re-enabled.
                if (password.Length == 0)
                {
                    return false;
                }

                // Sign-in is posted to the UI thread because it updates bound properties. This
                // method returns true before that work finishes, so the dialog stays disabled
                // until a failure re-enables it here.
                this.uIThread.Post(async () =>
                {
                    try
                    {
                        var signInStatus = await this.signInService.SignInAsync(this.users, 0, password);
                        if (signInStatus == Models.SignInStatus.Success)
                        {
                            this.SignedIn = true;
                        }
                        else
                        {
                            this.Error = Operations.SignIn.SignInMessage(signInStatus);
                            this.IsEnabled = true;
                        }
                    }
                    catch (Exception x) when (!x.IsFatalException())
                    {
                        // Any non-fatal exception during sign-in is reported as a wrong password.
                        this.Error = Operations.SignIn.SignInMessage(Models.SignInStatus.WrongPassword);
                        this.IsEnabled = true;
                    }
                });

                return true;
            }
            catch (Exception x) when (!x.IsFatalException())
            {
                // Non-fatal failures while waiting or unprotecting count as not tried, so
                // CheckYubiKey re-enables the dialog.
                return false;
            }
        }).ConfigureAwait(false);

        var decrypted = await decryptTask;

        return decrypted;
    }

    public Interaction<string, Task> ShowProgressSplashInteraction { get; }

    public Interaction<RxVoid, RxVoid> CloseProgressSplashInteraction { get; }

    /// <summary>
    /// Answered with a string for each prompt reason; reached through
    /// SyncOverAsyncInteractionCallbackWrapper, which blocks until the view replies.
    /// </summary>
    public Interaction<ProtectionCallbackReason, string> YubiKeyInteraction { get; }

    /// <summary>
    /// Handled by the view for the user picked in the list.
    /// </summary>
    public Interaction<IUser, RxVoid> EmergencyResetInteraction { get; }
}
