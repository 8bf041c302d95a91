/*
 * Drives the registered view models end to end against one user who is created and signed in once.
 * SignedIn runs CreateUserAndSignInAsync on first access. That setup points XDG_DATA_HOME and
 * TMPDIR at a fresh temporary folder and builds the static ModelServices provider with minimal
 * design, version, UI-thread and theme services. It then returns the outcomes of creating the
 * user, of a wrong-password sign-in and of a right-password sign-in. Every test awaits
 * SignedIn.Value before its own work, so the tests can run in any order.
 */
using Microsoft.Extensions.DependencyInjection;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Operations;
using PelneBex.Models.ViewModels;
using ReactiveUI.Primitives;
using Xunit;
using Texts = Gardavex.Texts.Texts;

// View models read the one static ModelServices provider, which other test classes build too, so
// test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelneBex.Tests;

/// <summary>
/// The view models resolved as the program registers them (AddModelServices), with the tool
/// stand-in next to the tests and a temporary folder as the app's top directory (XDG_DATA_HOME).
/// </summary>
public class ModelsTests
{
    private const string Email = "ann@example.com", Password = "correct horse battery", Plain = "Meet at noon.";

    /// <summary>
    /// Lazy in its default thread-safe mode runs the setup at most once, and every test that awaits
    /// Value gets the same task and therefore the same tuple.
    /// </summary>
    private static readonly Lazy<Task<(bool Created, bool WrongSignedIn, string WrongError, bool SignedIn)>> SignedIn =
        new(CreateUserAndSignInAsync);

    private static async Task<(bool, bool, string, bool)> CreateUserAndSignInAsync()
    {
        var top = Directory.CreateTempSubdirectory("pelnebex-models-");
        // Both variables are set before the provider is built, so every user file and lock the
        // tests create goes under this one fresh folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", top.FullName);
        // The sign-in locks live in the temporary folder: a folder of its own keeps other classes' users out.
        Environment.SetEnvironmentVariable("TMPDIR", top.FullName);
        // The provider is not stored. Building it is what fills the static ModelServices that the
        // view models and the tests below resolve from. SameThread runs posted and invoked work
        // inline on the caller's thread, so no UI loop is needed.
        new ServiceCollection()
            .AddModelServices(typeof(ModelsTests))
            .AddSingleton<IDesign, NoDesign>()
            .AddSingleton<IEzVersion, Version1>()
            .AddSingleton<IUIThread, SameThread>()
            .AddSingleton<IVisualTheme, NoTheme>()
            .BuildModelServiceProvider();

        await using var scope = ModelServices.Scope();
        var create = await ActivatedAsync(ModelServices.Scoped<CreateUserDialogViewModel>(scope));
        create.FirstTime = true;
        create.UserEmail = Email;
        create.Password = create.Confirmation = Password;
        var created = await create.CreateCommand.Execute().ToTask();

        var signIn = await ActivatedAsync(ModelServices.Scoped<SignInDialogViewModel>(scope));
        signIn.Password = "wrong password";
        var wrongSignedIn = await signIn.DoSignInCommand.Execute().ToTask();
        var wrongError = signIn.Error;
        signIn.Password = Password;
        return (created, wrongSignedIn, wrongError, await signIn.DoSignInCommand.Execute().ToTask());
    }

    private static async Task<T> ActivatedAsync<T>(T viewModel) where T : ViewModelBase
    {
        viewModel.Activator.Activate();
        await viewModel.ActivationTask;
        return viewModel;
    }

    [Fact]
    public async Task CreatedUserSignsInWithTheRightPasswordOnly()
    {
        var (created, wrongSignedIn, wrongError, signedIn) = await SignedIn.Value;

        Assert.True(created);
        Assert.False(wrongSignedIn);
        Assert.Equal(Texts.DialogValidationWrongPassword, wrongError);
        Assert.True(signedIn);
        // The current user is read through a newly resolved IUsers after the setup's scope has
        // been disposed, so the sign-in must persist beyond that scope.
        Assert.Equal(Email, ModelServices.New<IUsers>().Current!.Credentials.KeyPair.Email);
    }

    [Fact]
    public async Task TextViewModelDecryptsWhatWasEncrypted()
    {
        await SignedIn.Value;
        await using var scope = ModelServices.Scope();
        var viewModel = await ActivatedAsync(ModelServices.Scoped<EncryptDecryptTextViewModel>(scope));

        // Encrypt is licensed only: this is what it runs once the licence check has passed.
        var user = ModelServices.New<IUsers>().Current!;
        var credentials = await user.UseExtraSharingPasswordAsync("share password", false);
        credentials.AddPasswords([user.Credentials.Password]);
        var text = ModelServices.New<TextEncryptionDecryption>();
        text.Text = Plain;
        viewModel.InputText = await text.EncryptAsync(credentials);

        // Polls IsEncrypted up to 100 times at 50 ms each, which is about five seconds, and then
        // runs Decrypt whatever the flag says. If the flag never turns true in time, the failure
        // shows up in the final assertion.
        for (var i = 0; i < 100 && viewModel.IsEncrypted != true; i++)
        {
            await Task.Delay(50);
        }

        await viewModel.DecryptCommand.Execute().ToTask();
        Assert.Equal(Plain, viewModel.InputText);
    }

    [Fact]
    public async Task PremiumCommandIsRefusedWhileUnlicensed()
    {
        await SignedIn.Value;
        var viewModel = ModelServices.New<MainWindowViewModel>();
        var notFree = 0;
        var selected = 0;
        // Each handler counts its calls and completes the interaction with an empty output so the
        // command is not left waiting. Disposing a and b at the end of the test removes both
        // handlers.
        using var a = viewModel.FeatureNotFreeInteraction.RegisterHandler(c => { notFree++; c.SetOutput(RxVoid.Default); });
        using var b = viewModel.SelectFilesInteraction.RegisterHandler(c => { selected++; c.SetOutput([]); });

        await viewModel.WipeFilesCommand.Execute().ToTask();

        // One refusal and no file picker shows that the command stops at the licence check before
        // it asks for any files.
        Assert.Equal(1, notFree);
        Assert.Equal(0, selected);
    }

    [Fact]
    public async Task YubiKeyCannotBeEnabledWithoutADevice()
    {
        await SignedIn.Value;
        await using var scope = ModelServices.Scope();
        var viewModel = await ActivatedAsync(ModelServices.Scoped<YubiKeyDialogViewModel>(scope));

        // The device check runs before the enable command. With no device present, enabling must
        // return false and set the not-connected text. NotEqual(true) lets both false and null
        // pass for the connected flag.
        await viewModel.CheckYubiKeyCommand.Execute().ToTask();
        var enabled = await viewModel.EnableDisableYubiKeyCommand.Execute().ToTask();

        Assert.NotEqual(true, viewModel.IsYubiKeyConnected);
        Assert.False(enabled);
        Assert.Equal(Texts.DialogYubiKeyNotConnected, viewModel.YubiKeyError);
    }

    private sealed class NoDesign : IDesign
    {
        public bool IsInDesignMode => false;
    }

    private sealed class Version1 : IEzVersion
    {
        public Version Version => new(1, 0, 0, 0);

        public string Runtime => "linux-x64";

        public string Architecture => "x64";
    }

    private sealed class SameThread : IUIThread
    {
        public void Post(Action action) => action();

        public TResult Invoke<TResult>(Func<TResult> action) => action();

        public Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> action) => action();
    }

    private sealed class NoTheme : IVisualTheme
    {
        public string ToHeader(string name) => name;

        public Task SaveCurrentAsync(string name) => Task.CompletedTask;

        public string LightThemeName => "Light";

        public string DarkThemeName => "Dark";

        public string SystemThemeName => "Default";
    }
}
