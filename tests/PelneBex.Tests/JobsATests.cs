/*
 * Drives the start-up, user and credential scenarios through the application's own service
 * provider and view models on the headless Avalonia UI thread, checking files on disk as well as
 * view-model state. Each test creates a Profile, which points the data-home and temp environment
 * variables at a new folder and builds the services over it. RestartAsync and Profile.Start
 * rebuild the services later to act as a new run of the program. View models are activated with
 * ActivatedAsync before use, and dialogs opened by handlers are found as owned windows with
 * OwnedAsync. GatedAsync counts how an unlicensed main window answers a command.
 */
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using Gardavex.Sdk.Abstractions;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using PelneBex.Models.ViewModels;
using PelneBex.Views;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Signals;
using Xunit;
using Texts = Gardavex.Texts.Texts;

namespace PelneBex.Tests;

/// <summary>
/// Jobs A1-A12 (start, users, credentials) through the program's own services (Program.BuildServiceProvider),
/// each over a fresh profile, on the headless Avalonia thread. Gated jobs begin behind the licence check.
/// </summary>
public class JobsATests
{
    /// <summary>
    /// Two users and two passwords; the passwords differ, so either can serve as the wrong one.
    /// </summary>
    private const string Ann = "ann@example.com", Bob = "bob@example.com", Pw1 = "Apple-Pie-7", Pw2 = "Banana-Split-5";

    [AvaloniaFact]
    public async Task A1_StartChecksTheToolAndAsksForAUserOnlyTheFirstTime()
    {
        using var profile = new Profile();
        // The tool check the program makes at start, run before any user exists.
        var api = ModelServices.New<IXfApiFactory>().Create();
        var info = await api.CliToolInformationAsync();
        Assert.True(api.IsSdkCompatibleWith(new Version(info.CliToolApiVersion)));
        // With no user yet, the app view model reports a first-time start.
        Assert.True(await FirstTimeStartupAsync());

        Assert.True(await CreateUserAsync(Ann, Pw1));
        // The services are rebuilt over the same folder, so the created user is found on disk and
        // the first-time flag turns false.
        profile.Start();
        Assert.False(await FirstTimeStartupAsync());

        // A second start, whose temp folder is its own, still finds this one running and hands its file to it.
        var first = ModelServices.New<ISystemGlobal>();
        Assert.Equal(SignInStatus.Success, await SignInAsync(0, Pw1));
        // Activated so its FileToOpen can receive the path the second instance sends.
        var main = await ActivatedAsync(ModelServices.New<MainWindowViewModel>());
        // Single, since only one user exists; its path is the file handed over.
        var file = Directory.GetFiles(profile.Top, "Keys-*.axx", SearchOption.AllDirectories).Single();
        // Profile.Dispose restores TMPDIR afterwards.
        Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateTempSubdirectory().FullName);
        await using var second = new SystemGlobalMacOS(ModelServices.New<IEzAppContext>());
        // The first run holds the instance lock, so only it reports being the only instance.
        Assert.True(await first.IsOnlyInstanceRunningAsync());
        Assert.False(await second.IsOnlyInstanceRunningAsync());

        // Sends the path as a second launch would; the first run's main window should set
        // FileToOpen.
        Assert.True(await new NamedPipeClientServer(second, ModelServices.New<IUsers>(), ModelServices.New<IEzAppContext>()).ClientOpenFile(file));
        // Polls up to 100 times, 20 ms apart (about two seconds), because the hand-over arrives
        // asynchronously.
        for (var i = 0; i < 100 && main.FileToOpen != file; i++)
        {
            await Task.Delay(20);
        }

        Assert.Equal(file, main.FileToOpen);
    }

    [AvaloniaFact]
    public async Task A2_CreateUserShowsTheMistakesThenPutsTheKeyPairInTheUsersFolder()
    {
        using var profile = new Profile();
        // A service scope for the dialog's scoped services, disposed at the end of the test.
        await using var scope = ModelServices.Scope();
        var create = await ActivatedAsync(ModelServices.Scoped<CreateUserDialogViewModel>(scope));
        create.FirstTime = true;
        // Enabled before the fields are set, so the errors below appear at once.
        create.ValidationEnabled = true;
        (create.UserEmail, create.Password, create.Confirmation) = ("ann@example", Pw1, Pw2);

        // Now reads the command's current CanExecute value; the rejected address and the differing
        // confirmation keep it false.
        Assert.False(Now(create.CreateCommand.CanExecute));
        Assert.True(create.HasErrors);
        Assert.Contains(Texts.DialogValidationInvalidEmail, create.GetErrors(nameof(create.UserEmail)).Cast<string>());
        Assert.Contains(Texts.DialogValidationConfirmPassword, create.GetErrors(nameof(create.Confirmation)).Cast<string>());

        (create.UserEmail, create.Confirmation) = (Ann, Pw1);
        Assert.False(create.HasErrors);
        Assert.True(await create.CreateCommand.Execute());
        // The key pair is written to the user's Settings folder, under the profile's data folder,
        // as Keys-<email>.axx.
        Assert.True(File.Exists(Path.Combine(profile.Top, "Synovia", "PelneBex", Ann, "Settings", $"Keys-{Ann}.axx")));
    }

    [AvaloniaFact]
    public async Task A3_WrongPasswordCountsDownTheTriesAndThenOffersTheReset()
    {
        using var profile = new Profile();
        await CreateUserAsync(Ann, Pw1);
        await using var scope = ModelServices.Scope();
        var signIn = await ActivatedAsync(ModelServices.Scoped<SignInDialogViewModel>(scope));
        // The second password is wrong for this user.
        signIn.Password = Pw2;

        List<(int, bool)> tries = [];
        // Four failures: three use up the tries, and the fourth shows the count stays at zero.
        for (var i = 0; i < 4; i++)
        {
            Assert.False(await signIn.DoSignInCommand.Execute());
            tries.Add((signIn.PasswordTriesLeft, signIn.ShowEmergencyReset == true));
        }

        // The tries left go 2, 1, 0, and the emergency reset is offered from the third failure on.
        Assert.Equal(new[] { (2, false), (1, false), (0, true), (0, true) }, tries);
    }

    [AvaloniaFact]
    public async Task A4_EmergencyResetFromSignInGivesTheUserANewPassword()
    {
        using var profile = new Profile();
        await CreateUserAsync(Ann, Pw1);
        await using var scope = ModelServices.Scope();
        // The real window is shown so the reset can open the create-user dialog as a window it
        // owns.
        var dialog = ModelServices.Scoped<SignInDialog>(scope);
        dialog.Show();
        var signIn = await ActivatedAsync(dialog.ViewModel);
        signIn.Password = Pw2;
        // Three failures bring the tries to zero, which enables the reset.
        for (var i = 0; i < 3; i++)
        {
            await signIn.DoSignInCommand.Execute();
        }

        // Not awaited: the command waits on the dialog it opens, so the test must find and fill
        // that dialog first.
        var reset = signIn.EmergencyResetCommand.Execute().ToTask();
        var create = (await OwnedAsync<CreateUserDialog>(dialog)).ViewModel;
        Assert.True(create.IsEmergencyReset);
        Assert.Equal(Ann, create.UserEmail);
        // The reset sets as the new password the one that failed to sign in before.
        create.Password = create.Confirmation = Pw2;
        Assert.True(await create.CreateCommand.Execute());

        // The reset key pair is the user's now: the new password signs in.
        Assert.True(await signIn.DoSignInCommand.Execute());
        Assert.False(reset.IsFaulted);
    }

    [AvaloniaFact]
    public async Task A5_ChangedPasswordSignsInTheOldOneNotAndOldFilesStillOpen()
    {
        using var profile = new Profile();
        // These files are encrypted under the first password and must still open after the change.
        await SignedInAsync(Ann, Pw1);
        var files = PlainFiles(profile, "a", "b");
        // Given plain files, the command encrypts each one to the -txt.axx name used later.
        await ModelServices.New<MainWindowViewModel>().EncryptDecryptFilesCommand.Execute(files);
        await using (var scope = ModelServices.Scope())
        {
            var change = await ActivatedAsync(ModelServices.Scoped<ChangePasswordDialogViewModel>(scope));
            change.Password = change.Confirmation = Pw2;
            // No current password has been given yet, so the change is refused.
            Assert.False(await change.ChangePasswordCommand.Execute());
            // The new password given as the current one is wrong, and the error is reported on
            // CurrentPassword.
            change.CurrentPassword = Pw2;
            Assert.False(await change.ChangePasswordCommand.Execute());
            Assert.Contains(Texts.DialogValidationWrongPassword, change.GetErrors(nameof(change.CurrentPassword)).Cast<string>());
            change.CurrentPassword = Pw1;
            Assert.True(await change.ChangePasswordCommand.Execute());
        }

        // A restart makes sign-in read the re-saved key pair from disk.
        await RestartAsync(profile);
        Assert.Equal(SignInStatus.WrongPassword, await SignInAsync(0, Pw1));
        Assert.Equal(SignInStatus.Success, await SignInAsync(0, Pw2));
        // The files encrypted before the change decrypt again, each back to its own name as
        // content.
        await ModelServices.New<MainWindowViewModel>().EncryptDecryptFilesCommand.Execute([.. files.Select(f => f.Replace(".txt", "-txt.axx"))]);
        Assert.All(files, f => Assert.Equal(Path.GetFileName(f), File.ReadAllText(f)));
    }

    [AvaloniaFact]
    public async Task A6_ChangedEmailResavesTheKeyPairUnderTheNewEmail()
    {
        using var profile = new Profile();
        await SignedInAsync(Ann, Pw1);
        await using var scope = ModelServices.Scope();
        var change = await ActivatedAsync(ModelServices.Scoped<ChangeEmailDialogViewModel>(scope));
        // A rejected address, so the command cannot run.
        change.NewEmail = "ann.b@example";
        Assert.False(Now(change.ChangeEmailCommand.CanExecute));

        change.NewEmail = "ann.b@example.org";
        Assert.True(await change.ChangeEmailCommand.Execute());
        var settings = Path.Combine(profile.Top, "Synovia", "PelneBex", Ann, "Settings");
        // Only the new key file remains: the user's folder keeps the old address while the file
        // name takes the new one.
        Assert.Equal(new[] { "Keys-ann.b@example.org.axx" }, Directory.GetFiles(settings, "Keys-*").Select(Path.GetFileName));
        await RestartAsync(profile);
        Assert.Equal(SignInStatus.Success, await SignInAsync(0, Pw1));
        var user = ModelServices.New<IUsers>().Current!;
        Assert.Equal("ann.b@example.org", user.Credentials.KeyPair.Email);

        // The user store, reached through the concrete UserData, holds one sign-in key; replacing
        // it with a display name updates the user's settings.
        var store = await ((UserData)user.Data).UserStoreAsync();
        var key = (await store.GetSignInKeysAsync()).Single();
        await store.ReplaceSignInKeyAsync(key, key, "Ann B", "ann.b@example.org");
        Assert.Equal("Ann B", (await user.Data.SettingsAsync()).Value.UserDisplayName);
    }

    [AvaloniaFact]
    public async Task A7_AddedPasswordOpensFilesItIsForAndClearEmptiesThePasswords()
    {
        using var profile = new Profile();
        var ann = await SignedInAsync(Ann, Pw1);
        var files = PlainFiles(profile, "c", "d");
        var main = ModelServices.New<MainWindowViewModel>();
        var transform = ModelServices.New<TransformFactory>().Create(ann, CancellationToken.None);
        // The files are encrypted under an extra sharing password (Pw2), not the sign-in one, so
        // opening them needs that password to be added.
        await transform.EncryptFilesAsync(await ann.UseExtraSharingPasswordAsync(Pw2, false), files, Path.GetDirectoryName(files[0])!, true, main);
        var asked = 0;
        // Each time decryption lacks a password, this handler opens the add-password dialog and
        // answers with its result; the using removes the handler at the end.
        using var handler = main.AddPasswordInteraction.RegisterHandler(async context =>
        {
            await using var scope = ModelServices.Scope();
            var add = await ActivatedAsync(ModelServices.Scoped<AddPasswordDialogViewModel>(scope));
            var notFree = 0;
            // Unlicensed, saving permanently raises feature-not-free once and leaves
            // SavePermanently false.
            using var _ = add.FeatureNotFreeInteraction.RegisterHandler(c => { notFree++; c.SetOutput(RxVoid.Default); });
            add.SavePermanently = true;
            await add.SaveInSettingsCommand.Execute();
            Assert.Equal((false, 1), (add.SavePermanently, notFree));
            // The first answer is a wrong password and the second the right one, so the handler
            // runs twice.
            add.Password = ++asked == 1 ? Pw1 + "x" : Pw2;
            context.SetOutput(await add.AddPasswordCommand.Execute());
        });

        await main.EncryptDecryptFilesCommand.Execute([.. files.Select(f => f.Replace(".txt", "-txt.axx"))]);
        Assert.Equal(2, asked);
        Assert.All(files, f => Assert.Equal(Path.GetFileName(f), File.ReadAllText(f)));

        await using (var scope = ModelServices.Scope())
        {
            var clear = await ActivatedAsync(ModelServices.Scoped<ClearPasswordsDialogViewModel>(scope));
            // Two passwords are held at this point, and clearing removes them all.
            Assert.Equal(2, clear.PasswordCount);
            Assert.True(await clear.ClearPasswordsCommand.Execute());
        }

        Assert.Empty((await ann.ExtraCredentialsAsync()).Value.Passwords);
    }

    [AvaloniaFact]
    public async Task A8_SuggestPasswordIsGatedAndBehindTheGateSuggestsNewOnes()
    {
        using var profile = new Profile();
        await SignedInAsync(Ann, Pw1);
        // Unlicensed, the command shows feature-not-free once and does not raise its dialog
        // interaction.
        var (notFree, opened) = await GatedAsync(m => m.SuggestPasswordInteraction, m => m.SuggestPasswordCommand.Execute().ToTask());
        Assert.Equal((1, 0), (notFree, opened));

        await using var scope = ModelServices.Scope();
        // The dialog's view model is created directly, as it would be behind the gate.
        var suggest = await ActivatedAsync(ModelServices.Scoped<SuggestPasswordDialogViewModel>(scope));
        var (strong, simple) = (suggest.StrongPassword, suggest.SimplePassword);
        await suggest.SuggestStrongPasswordCommand.Execute();
        await suggest.SuggestSimplePasswordCommand.Execute();
        Assert.NotEqual(strong, suggest.StrongPassword);
        Assert.NotEqual(simple, suggest.SimplePassword);
        // The strong suggestion is longer than the simple one.
        Assert.True(suggest.StrongPassword.Length > suggest.SimplePassword.Length);
    }

    [AvaloniaFact]
    public async Task A9_AnotherUserIsGatedAndBehindTheGateGetsItsOwnFolder()
    {
        using var profile = new Profile();
        await SignedInAsync(Ann, Pw1);
        var (notFree, opened) = await GatedAsync(m => m.CreateUserInteraction, m => m.CreateUserCommand.Execute().ToTask());
        Assert.Equal((1, 0), (notFree, opened));

        // A second user created as a non-first-time user.
        Assert.True(await CreateUserAsync(Bob, Pw2, firstTime: false));
        var top = Path.Combine(profile.Top, "Synovia", "PelneBex");
        // Each user gets a folder named by its address with one key file; Order sorts the relative
        // paths to match the expected array.
        Assert.Equal(
            new[] { Path.Combine(Ann, "Settings", $"Keys-{Ann}.axx"), Path.Combine(Bob, "Settings", $"Keys-{Bob}.axx") },
            Directory.GetFiles(top, "Keys-*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(top, f)).Order());
        await RestartAsync(profile);
        var users = await ModelServices.New<IUsers>().AllAsync();
        await using var scope = ModelServices.Scope();
        var signIn = await ActivatedAsync(ModelServices.Scoped<SignInDialogViewModel>(scope));
        Assert.True(signIn.MultiUsers);
        // SelectedUser is an index; the second user's position is found among the addresses of the
        // stored key pairs.
        signIn.SelectedUser = users.Select(u => u.Data.EncryptedKeyPairs.Single().Email).ToList().IndexOf(Bob);
        signIn.Password = Pw2;
        Assert.True(await signIn.DoSignInCommand.Execute());
    }

    [AvaloniaFact]
    public async Task A10_ScaleFactorAndLanguageAreSavedAndRestartTheProgram()
    {
        using var profile = new Profile();
        // The settings are wrapped for change notification; a change to either named property asks
        // TrueStart for a restart.
        var settings = new ObservableAppSettings(await ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync());
        var start = new TrueStart();
        using var restart = settings.RestartOnChanged(start, nameof(ApplicationSettings.GlobalScaleFactor), nameof(ApplicationSettings.Culture));

        // The saved value checked below is 1.25.
        await new ScaleFactor(settings, 0.25).ChangeScaleFactorCommand.Execute();
        // Awaiting each restart before the next change gives one start per change, two in all.
        await settings.RestartTask;
        settings.Culture = "de-DE";
        await settings.RestartTask;

        Assert.Equal(2, start.Starts);
        // The rebuilt services read the settings back from disk.
        profile.Start();
        var saved = (await ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync()).Value;
        Assert.Equal((1.25, "de-DE"), (saved.GlobalScaleFactor, saved.Culture));
    }

    [AvaloniaFact]
    public async Task A11_YubiKeyIsGatedAndBehindTheGateItsDialogSaysNotConnected()
    {
        using var profile = new Profile();
        await SignedInAsync(Ann, Pw1);
        var (notFree, opened) = await GatedAsync(m => m.YubiKeyInteraction, m => m.YubiKeyCommand.Execute().ToTask());
        Assert.Equal((1, 0), (notFree, opened));

        // Behind the gate the command raises the interaction; the main window's handler opens the dialog.
        var main = ModelServices.New<MainWindowDialog>();
        main.Show();
        await Task.Delay(200);
        Dispatcher.UIThread.RunJobs();
        // Raised directly because the command is gated; not awaited, since the handler waits on
        // the dialog it opens.
        var shown = main.ViewModel.YubiKeyInteraction.Handle(RxVoid.Default).ToTask();
        var yubiKey = await OwnedAsync<YubiKeyDialog>(main);
        // Polls for up to about two seconds until the dialog fills its notes.
        for (var i = 0; i < 100 && yubiKey.ViewModel.Notes is not { Length: > 0 }; i++)
        {
            await Task.Delay(20);
        }

        // NotEqual(true) accepts both false and null.
        Assert.NotEqual(true, yubiKey.ViewModel.IsYubiKeyConnected);
        Assert.Contains(Texts.DialogYubiKeyNotConnected, yubiKey.ViewModel.Notes);
        Assert.False(shown.IsFaulted);
        main.Hide();
    }

    [AvaloniaFact]
    public async Task A12_InactivityTimeoutIsKeptButOnlyALicensedRunExitsAfterTheIdleTime()
    {
        using var profile = new Profile();
        await SignedInAsync(Ann, Pw1);
        var main = ModelServices.New<MainWindowViewModel>();
        // The timeout value 5 is saved in the application settings even unlicensed.
        await main.SetInactivityTimeoutCommand.Execute(5);
        Assert.Equal(5, (await ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync()).Value.InactivityTimeout);

        await ActivatedAsync(main);
        // Unlicensed activation leaves the timeout at zero, so the program does not exit when
        // idle.
        Assert.Equal(TimeSpan.Zero, main.InactivityTimeout);

        // Behind the gate activation sets the kept timeout; a short one stands in for it here.
        main.InactivityTimeout = TimeSpan.FromMilliseconds(200);
        // Polls until the view model sets Exit after the 200 ms idle time.
        for (var i = 0; i < 100 && main.Exit != true; i++)
        {
            await Task.Delay(20);
        }

        Assert.True(main.Exit);
    }

    /// <summary>
    /// Subscribes, takes any value delivered synchronously and unsubscribes at once; without such a
    /// value it returns false.
    /// </summary>
    private static bool Now(IObservable<bool> canExecute)
    {
        var now = false;
        canExecute.Subscribe(value => now = value).Dispose();
        return now;
    }

    /// <summary>
    /// Activation runs the start-up checks, after which FirstTimeStartup is read.
    /// </summary>
    private static async Task<bool> FirstTimeStartupAsync()
    {
        var app = await ActivatedAsync(ModelServices.New<AppViewModel>());
        return app.FirstTimeStartup;
    }

    /// <summary>
    /// Fills the create-user dialog with matching password and confirmation and returns whether the
    /// command succeeded.
    /// </summary>
    private static async Task<bool> CreateUserAsync(string email, string password, bool firstTime = true)
    {
        await using var scope = ModelServices.Scope();
        var create = await ActivatedAsync(ModelServices.Scoped<CreateUserDialogViewModel>(scope));
        (create.FirstTime, create.UserEmail) = (firstTime, email);
        create.Password = create.Confirmation = password;
        return await create.CreateCommand.Execute();
    }

    private static async Task<IUser> SignedInAsync(string email, string password)
    {
        Assert.True(await CreateUserAsync(email, password));
        // User index 0 is the first user on disk, the only one at this point.
        Assert.Equal(SignInStatus.Success, await SignInAsync(0, password));
        return ModelServices.New<IUsers>().Current!;
    }

    private static Task<SignInStatus> SignInAsync(int user, string password) =>
        ModelServices.New<SignIn>().SignInAsync(ModelServices.New<IUsers>(), user, password);

    /// <summary>
    /// Signs out (the sign-in lock is held until then) and starts the program's services again.
    /// </summary>
    private static async Task RestartAsync(Profile profile)
    {
        // The lock is released only while someone is signed in.
        if (ModelServices.New<IUsers>().IsSignedIn)
        {
            await ModelServices.New<ISystemGlobal>().ReleaseSignInAsync();
        }

        profile.Start();
    }

    /// <summary>
    /// Runs a main-window command unlicensed: how often it showed feature-not-free and how often it raised the
    /// interaction behind the gate.
    /// </summary>
    private static async Task<(int NotFree, int Raised)> GatedAsync(
        Func<MainWindowViewModel, Interaction<RxVoid, RxVoid>> interaction, Func<MainWindowViewModel, Task> command)
    {
        var main = ModelServices.New<MainWindowViewModel>();
        var (notFree, raised) = (0, 0);
        using var a = main.FeatureNotFreeInteraction.RegisterHandler(c => { notFree++; c.SetOutput(RxVoid.Default); });
        // Both handlers answer at once, so the command completes without any window.
        using var b = interaction(main).RegisterHandler(c => { raised++; c.SetOutput(RxVoid.Default); });
        await command(main);
        return (notFree, raised);
    }

    private static string[] PlainFiles(Profile profile, params string[] names)
    {
        var folder = Directory.CreateDirectory(Path.Combine(profile.Top, "files")).FullName;
        var files = names.Select(n => Path.Combine(folder, $"{n}.txt")).ToArray();
        // Each file's content is its own name (a.txt contains "a.txt"), which the tests compare
        // after decryption.
        Array.ForEach(files, f => File.WriteAllText(f, Path.GetFileName(f)));
        return files;
    }

    private static async Task<T> ActivatedAsync<T>(T viewModel) where T : ViewModelBase
    {
        // Activate starts activation; ActivationTask completes once the view model's activation
        // work is done.
        viewModel.Activator.Activate();
        await viewModel.ActivationTask;
        return viewModel;
    }

    /// <summary>
    /// The dialog a handler opened over the given window, once its view model is activated.
    /// </summary>
    private static async Task<T> OwnedAsync<T>(Window owner) where T : Window
    {
        // Up to 200 tries, 20 ms apart (about four seconds), running queued UI jobs each time so
        // the handler can open the window.
        for (var i = 0; i < 200; i++)
        {
            Dispatcher.UIThread.RunJobs();
            if (owner.OwnedWindows.OfType<T>().FirstOrDefault() is { DataContext: ViewModelBase viewModel } dialog)
            {
                await viewModel.ActivationTask;
                // The dialog wires its commands shortly after it opened (Extensions.WhenOpened).
                await Task.Delay(100);
                Dispatcher.UIThread.RunJobs();
                return dialog;
            }

            await Task.Delay(20);
        }

        throw new TimeoutException($"{typeof(T).Name} did not open.");
    }

    /// <summary>
    /// A restart's new instance: a command that does nothing (the test host is not started again).
    /// </summary>
    private sealed class TrueStart : IXfStart
    {
        /// <summary>
        /// Counts restart requests; A10 expects two.
        /// </summary>
        public int Starts { get; private set; }

        public string[] StartArgs(string fileNameWithoutExtension)
        {
            Starts++;
            return ["true"];
        }
    }

    /// <summary>
    /// A fresh profile folder (also the temp folder) with the program's services
    /// built over it; the previous provider and folders are put back on dispose.
    /// </summary>
    private sealed class Profile : IDisposable
    {
        /// <summary>
        /// Reflection reaches the private static provider field, so a profile can save and restore
        /// the provider it replaces.
        /// </summary>
        private static readonly FieldInfo Global =
            typeof(ModelServices).GetField("_serviceProvider", BindingFlags.NonPublic | BindingFlags.Static)!;

        /// <summary>
        /// Captured at construction, before Start changes them, so Dispose can put them back.
        /// </summary>
        private readonly object? _previous = Global.GetValue(null);
        private readonly string? _dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string? _temp = Environment.GetEnvironmentVariable("TMPDIR");

        public Profile() => Start();

        /// <summary>
        /// The property initializer runs before the constructor body, so the folder exists when
        /// Start first runs.
        /// </summary>
        public string Top { get; } = Directory.CreateTempSubdirectory("pelnebex-jobs-a-").FullName;

        /// <summary>
        /// As the program starts: its services over this profile, the culture from the (here unset) settings.
        /// </summary>
        public void Start()
        {
            // Releases the previous run's locks before a new provider replaces it.
            ReleaseLocks();
            // Data home and temp both point at this folder, so settings, user folders and instance
            // files land here.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Top);
            Environment.SetEnvironmentVariable("TMPDIR", Top);
            Program.BuildServiceProvider();
            ModelServices.New<Cultures>().SetBestCurrent(string.Empty);
        }

        public void Dispose()
        {
            ReleaseLocks();
            // Puts back the provider that was set before this profile, even if that was null.
            Global.SetValue(null, _previous);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            Environment.SetEnvironmentVariable("TMPDIR", _temp);
        }

        /// <summary>
        /// The instance and sign-in locks and the open-file pipe (shared by every process of the OS user) go as they do
        /// when the program quits.
        /// </summary>
        private void ReleaseLocks()
        {
            // Only a provider built by this profile is disposed; the one present before it is left
            // untouched.
            if (Global.GetValue(null) != _previous)
            {
                // Blocks on the asynchronous dispose, since Start and Dispose are synchronous.
                ModelServices.New<ISystemGlobal>().DisposeAsync().AsTask().Wait();
                ModelServices.New<IClientServer>().Dispose();
            }
        }
    }
}
