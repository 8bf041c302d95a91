/*
 * Runs the text, shares, licence, about, start-up, theme and tray jobs against one user and one
 * shares file, both made once by SignInAndCreateSharesAsync the first time a test awaits
 * SharesFile.Value. That call also builds the service provider, so every test awaits it first. The
 * provider adds AddModelServices to test classes that run UI work inline (SameThread) and record
 * shell-opened URLs in Opened instead of opening them. Dialog view models are made in a scope and
 * passed through ActivatedAsync before use. Until waits out their throttles, and LoadedSharesAsync
 * reads the shares file back through the main window.
 */
using Gardavex.Common.Abstractions;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;
using Microsoft.Extensions.DependencyInjection;
using PelneBex.Abstractions;
using PelneBex.Implementation;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using PelneBex.Models.ViewModels;
using PelneBex.Platform;
using ReactiveUI.Primitives;
using Xunit;
using Texts = Gardavex.Texts.Texts;

namespace PelneBex.Tests;

/// <summary>
/// Jobs C1-C12 (text, shares, licence, about, start-up checks, theme, tray) through the view models
/// as AddModelServices registers them, with the program's own version, theme and platform classes,
/// the stand-in tool, a signed-in user without a licence, and the opened URLs recorded.
/// </summary>
public class JobsCTests
{
    /// <summary>
    /// The '+' in Email is checked in C6's query string. Secret is what the shares split: C3 and C4
    /// expect it back, and C2 checks the saved file does not hold it as plain text.
    /// </summary>
    private const string Email = "cleo+c@example.com", Password = "cleo's sign-in words", Secret = "Vault 7741-2290";

    /// <summary>
    /// Static and registered as the only IFileShellOpen, so URLs pile up across tests. Tests
    /// compare its count before and after, or read its last entry.
    /// </summary>
    private static readonly Urls Opened = new();

    /// <summary>
    /// Lazy&lt;T&gt; makes the user and the shares file once, and all tests share the result.
    /// </summary>
    private static readonly Lazy<Task<string>> SharesFile = new(SignInAndCreateSharesAsync);

    /// <summary>
    /// Signs a new user in, then creates a 3-of-5 shares file as C2 does behind the licence check.
    /// </summary>
    private static async Task<string> SignInAndCreateSharesAsync()
    {
        var top = Directory.CreateTempSubdirectory("pelnebex-jobs-c-");
        // The current TMPDIR is kept so it can be restored once sign-in is done.
        var temp = Environment.GetEnvironmentVariable("TMPDIR");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", top.FullName);
        // Older key files to import are looked for in the home folder: another class's must not count here.
        Environment.SetEnvironmentVariable("HOME", top.FullName);
        // The sign-in lock (a socket in TMPDIR, held while signed in) is kept apart from other test classes' users.
        Environment.SetEnvironmentVariable("TMPDIR", top.FullName);
        // Built with the model services against the program's assembly. The calls below register
        // the version, theme and platform classes, with the test classes for design mode, UI
        // thread and shell opening.
        new ServiceCollection()
            .AddModelServices(typeof(Program))
            .AddSingleton<IDesign, Design>()
            .AddSingleton<IEzVersion, EzVersion>()
            .AddSingleton<AvaloniaPlatform>()
            .AddSingleton<IAvaloniaPlatform, AvaloniaMacOS>()
            .AddSingleton<IUIThread, SameThread>()
            .AddSingleton<IVisualTheme, VisualTheme>()
            .AddSingleton<IFileShellOpen>(Opened)
            .BuildModelServiceProvider();

        // The scope lives until the method ends, so the create, sign-in and shares dialogs share
        // it.
        await using var scope = ModelServices.Scope();
        var create = await ActivatedAsync(ModelServices.Scoped<CreateUserDialogViewModel>(scope));
        (create.FirstTime, create.UserEmail, create.Password, create.Confirmation) = (true, Email, Password, Password);
        Assert.True(await create.CreateCommand.Execute().ToTask());
        var signIn = await ActivatedAsync(ModelServices.Scoped<SignInDialogViewModel>(scope));
        signIn.Password = Password;
        Assert.True(await signIn.DoSignInCommand.Execute().ToTask());
        Environment.SetEnvironmentVariable("TMPDIR", temp);

        var shares = await ActivatedAsync(ModelServices.Scoped<Slip39CreateSharesDialogViewModel>(scope));
        (shares.ShareSignInPassword, shares.AnySecret, shares.TotalShares, shares.RequiredShares) = (false, Secret, 5, 3);
        var file = Path.Combine(top.FullName, "vault-sss-json.axx");
        // The save-as prompt always answers with this path in the temporary folder.
        using var save = shares.SaveAsInteraction.RegisterHandler(c => c.SetOutput(file));
        var created = await shares.SaveAsCommand.Execute().ToTask();
        // One group is expected, with threshold 3 and 5 shares.
        Assert.Equal((3, 5), (created.Groups[0].Threshold, created.Groups[0].Shares.Count));
        return file;
    }

    private static async Task<T> ActivatedAsync<T>(T viewModel) where T : ViewModelBase
    {
        // A clipboard that does nothing is set before activation, and the ActivationTask is
        // awaited so that each view model's activation work has finished before its properties are
        // set.
        viewModel.Clipboard = new ClipboardNoOp();
        viewModel.Activator.Activate();
        await viewModel.ActivationTask;
        return viewModel;
    }

    /// <summary>
    /// Waits for what a view model works out when typing pauses (its half-second throttles).
    /// </summary>
    private static async Task Until(Func<bool> done)
    {
        // Waits at most 100 × 50 ms, about five seconds. Unlike a failing check, it returns
        // quietly when time runs out, so the assertions that follow catch a timeout.
        for (var i = 0; i < 100 && !done(); i++)
        {
            await Task.Delay(50);
        }
    }

    private static async Task<Slip39> LoadedSharesAsync()
    {
        var file = await SharesFile.Value;
        var main = ModelServices.New<MainWindowViewModel>();
        Slip39? shown = null;
        using var a = main.SelectFilesInteraction.RegisterHandler(c => c.SetOutput([file]));
        // Captures the shares that LoadShares passes to the show interaction. The result is null
        // if it was never shown.
        using var b = main.ShowSecretSharesInteraction.RegisterHandler(c => { shown = c.Input; c.SetOutput(RxVoid.Default); });
        await main.LoadSharesCommand.Execute().ToTask();
        return shown!;
    }

    [Fact]
    public async Task C1_TextDecryptsWithTheTypedPasswordOnlyAndEncryptIsGated()
    {
        await SharesFile.Value;
        await using var scope = ModelServices.Scope();
        var credentials = new XfCredentials();
        credentials.AddPasswords(["a friend's password"]);
        // The armored text is encrypted for a password the user does not hold, so only the typed
        // password can open it.
        var armor = await ModelServices.New<IXfApiFactory>().Create().EncryptTextAsync(credentials, "Meet at the mill.");
        var text = await ActivatedAsync(ModelServices.Scoped<EncryptDecryptTextViewModel>(scope));
        var notFree = 0;
        using var _ = text.FeatureNotFreeInteraction.RegisterHandler(c => { notFree++; c.SetOutput(RxVoid.Default); });

        text.InputText = "plain words";
        await Until(() => text.IsDecrypted == true);
        // Encrypt is gated, so the prompt is counted once and the input is left as typed.
        await text.EncryptCommand.Execute().ToTask();
        Assert.Equal((1, "plain words"), (notFree, text.InputText));

        text.InputText = armor;
        await Until(() => text.IsEncrypted == true);
        text.Password = "a wrong password";
        await text.DecryptCommand.Execute().ToTask();
        // A wrong password sets the wrong-password error and leaves the input as it was. The right
        // password replaces the input with the plain text.
        Assert.Equal(Texts.DialogValidationWrongPassword, text.Error);
        text.Password = "a friend's password";
        await text.DecryptCommand.Execute().ToTask();
        Assert.Equal("Meet at the mill.", text.InputText);

        // The markers are present, but the body is not valid ciphertext. Either error is accepted.
        text.InputText = "-----BEGIN GARDAVEX MESSAGE-----\nnot encrypted\n-----END GARDAVEX MESSAGE-----";
        await Until(() => text.IsEncrypted == true);
        await text.DecryptCommand.Execute().ToTask();
        Assert.Contains(text.Error, new[] { Texts.MessageFileFormatError, Texts.MessageNotEncrypted });
    }

    [Fact]
    public async Task C2_CreateSharesIsGatedAndBehindTheCheckSavesAnEncryptedSharesFile()
    {
        var file = await SharesFile.Value;
        var main = ModelServices.New<MainWindowViewModel>();
        var (notFree, asked) = (0, 0);
        using var a = main.FeatureNotFreeInteraction.RegisterHandler(c => { notFree++; c.SetOutput(RxVoid.Default); });
        // Counts whether the create dialog is reached. A count of zero shows the licence check
        // stopped the command first.
        using var b = main.CreateSecretSharesInteraction.RegisterHandler(c => { asked++; c.SetOutput(null!); });

        await main.CreateSharesCommand.Execute().ToTask();

        Assert.Equal((1, 0), (notFree, asked));
        Assert.DoesNotContain(Secret, File.ReadAllText(file));
    }

    [Fact]
    public async Task C3_LoadSharesDecryptsTheFileAndShowsItsShares()
    {
        var loaded = await LoadedSharesAsync();
        await using var scope = ModelServices.Scope();
        var show = await ActivatedAsync(ModelServices.Scoped<Slip39ShowSharesDialogViewModel>(scope));

        show.Slip39 = loaded;
        await Until(() => show.Secret.Length > 0);

        Assert.Equal(5, show.Shares.Count);
        Assert.Equal(Secret, show.Secret);
        // The description is made from the required count, 3.
        Assert.Equal(Texts.ViewSharesDescriptionFormat(3), show.Description);
    }

    [Fact]
    public async Task C4_CombineGivesTheSecretFromEnoughSharesOnly()
    {
        var shares = (await LoadedSharesAsync()).Groups[0].Shares;
        await using var scope = ModelServices.Scope();
        var combine = await ActivatedAsync(ModelServices.Scoped<Slip39CombineSharesDialogViewModel>(scope));

        // Combine adds an empty entry as each one is filled. Shares 5 and 2 give two of the three
        // needed, so no secret is expected.
        combine.Shares[0].Share = shares[4].Slip39;
        await Until(() => combine.Shares.Count == 2);
        combine.Shares[1].Share = shares[1].Slip39;
        await Until(() => combine.Error.Length > 0);
        Assert.Equal((Texts.MessageNoCombination, ""), (combine.Error, combine.Secret));

        await Until(() => combine.Shares.Count == 3);
        // A third share is enough. OK then sets Exit, with no error.
        combine.Shares[2].Share = shares[2].Slip39;
        await Until(() => combine.Secret.Length > 0);
        await combine.OkCommand.Execute().ToTask();
        Assert.Equal((Secret, "", true), (combine.Secret, combine.Error, combine.Exit));
    }

    [Fact]
    public async Task C5_EnteredLicenceIsRefusedAndNothingPassesTheCheck()
    {
        await SharesFile.Value;
        // Shaped as a licence, signed by nobody: random bytes stand where a signature goes, no key is made.
        var token = "eyJhbGciOiJFUzI1NiJ9.eyJlbWFpbCI6ImNsZW9AZXhhbXBsZS5jb20ifQ." +
            Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(64)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        await using var scope = ModelServices.Scope();
        var enter = await ActivatedAsync(ModelServices.Scoped<EnterLicenseDialogViewModel>(scope));
        var canEnter = true;
        using var can = enter.EnterLicenseCommand.CanExecute.Subscribe(v => canEnter = v);

        // Text with no token in it disables the command at once.
        enter.LicenseString = "Licence: ABCD-1234 (no token here)";
        Assert.False(canEnter);
        // Text around the token is allowed. The bad-licence error appears only after the throttle.
        enter.LicenseString = $"Your licence:\n{token}\n";
        await Until(() => enter.Error.Length > 0 && !canEnter);
        Assert.Equal(Texts.MessageTextBadLicenseString, enter.Error);
        Assert.False(canEnter);

        var main = ModelServices.New<MainWindowViewModel>();
        using var _ = main.EnterLicenseInteraction.RegisterHandler(c => c.SetOutput(token));
        await main.EnterLicenseCommand.Execute().ToTask();
        // Through the main window the same token leaves the user unlicensed and writes no
        // license.txt.
        Assert.Equal(Texts.MessageTextBadLicenseString, main.ErrorMessage);
        Assert.NotEqual(true, main.IsLicensed);
        Assert.Empty(Directory.GetFiles(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "license.txt", SearchOption.AllDirectories));
        Assert.Null(Environment.GetEnvironmentVariable("XF_PROD_JWT_LICENSE_SECRET_KEY"));
    }

    [Fact]
    public async Task C6_GetLicenceOpensTheLicencePageForFourDigitsOnly()
    {
        await SharesFile.Value;
        await using var scope = ModelServices.Scope();
        var get = await ActivatedAsync(ModelServices.Scoped<LicenseDialogViewModel>(scope));
        var before = Opened.Count;

        get.Last4 = "12a";
        // "12a" is not four digits, so no page opens. "1234" opens exactly one page.
        Assert.False(await get.LicenseCommand.Execute().ToTask());
        get.Last4 = "1234";
        Assert.True(await get.LicenseCommand.Execute().ToTask());

        Assert.Equal(before + 1, Opened.Count);
        // The page reads the user's own address back from the query, '+' included.
        var query = System.Web.HttpUtility.ParseQueryString(Opened[^1].Query);
        Assert.Equal((Email, "1234"), (query["email"], query["last4"]));
    }

    [Fact]
    public async Task C7_AboutShowsTheRealVersionsPathsAndCounts()
    {
        await SharesFile.Value;
        var user = ModelServices.New<IUsers>().Current!;
        // Saved (true) so that it counts in the about box's passwords line as 1.
        await user.UseExtraSharingPasswordAsync("a saved share password", true);
        await using var scope = ModelServices.Scope();
        var about = await ActivatedAsync(ModelServices.Scoped<AboutWindowViewModel>(scope));
        await Until(() => about.Loading == false);

        // The splash shows the assembly version and "linux-" plus the lowercased architecture.
        var runtime = $"linux-{System.Runtime.InteropServices.RuntimeInformation.OSArchitecture}".ToLowerInvariant();
        Assert.Contains($"{typeof(Program).Assembly.GetName().Version} ({runtime})", about.Splash);
        Assert.Contains(Texts.UnlicensedBlurb, about.Splash);
        Assert.True(File.Exists(about.CliToolPath));
        Assert.Equal(about.SdkApiVersion, about.CliToolApiVersion);
        Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "Synovia", "PelneBex"), about.AppSettingsDirectory);
        Assert.Equal(Texts.DecryptionPasswordsAbout(1), about.ExtraPasswordsInfo);
    }

    [Fact]
    public async Task C8_StartUpNoticesEachShowOnceAsTheSettingsRecord()
    {
        await SharesFile.Value;
        var main = ModelServices.New<MainWindowViewModel>();
        var shown = new List<string>();
        using var a = main.DownloadFreeTrialInteraction.RegisterHandler(c => { shown.Add("trial"); c.SetOutput(false); });
        using var b = main.ReleaseNotesInteraction.RegisterHandler(c => { shown.Add("notes"); c.SetOutput(true); });
        using var d = main.RequestReviewInteraction.RegisterHandler(c => { shown.Add("review"); c.SetOutput(true); });
        using var e = main.UpdateCheckInteraction.RegisterHandler(c => { shown.Add("update"); c.SetOutput(RxVoid.Default); });

        // Six starts in a row. The settings must stop each notice from showing more than once.
        for (var start = 0; start < 6; start++)
        {
            await main.ChecksWithDialogsCommand.Execute().ToTask();
        }

        // The review request comes on the first start only in a debug build (then on day 1, 3, ...).
        Assert.Equal("trial", shown[0]);
        // No notice shows twice. Trial, notes and update must all show, and review may or may not.
        Assert.Equal(shown.Distinct(), shown);
        Assert.Subset(new HashSet<string> { "notes", "review", "trial", "update" }, shown.ToHashSet());
        Assert.Superset(new HashSet<string> { "notes", "trial", "update" }, shown.ToHashSet());
        // The trial handler answered false, which the settings keep as declined.
        Assert.True((await ModelServices.New<IUsers>().Current!.Data.SettingsAsync()).Value.TrialDeclined);
    }

    [Fact]
    public async Task C9_ChosenThemeIsSavedForTheNextStart()
    {
        await SharesFile.Value;
        var main = ModelServices.New<MainWindowViewModel>();

        await main.SetThemeCommand.Execute("Dark").ToTask();

        Assert.Equal("Dark", (await ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync()).Value.Theme);
        // The header marks the chosen theme with a check mark.
        Assert.Equal(Texts.ThemeDark + " ✔", ModelServices.New<IVisualTheme>().ToHeader("Dark"));
    }

    [Fact]
    public async Task C10_HidePremiumAnswerIsKeptForTheNextStart()
    {
        await SharesFile.Value;
        // The main view model is activated here, unlike in most tests, and deactivated at the end.
        var main = await ActivatedAsync(ModelServices.New<MainWindowViewModel>());
        // As the view does with the Yes of the feature-not-free box.
        using var _ = main.FeatureNotFreeInteraction.RegisterHandler(c => { main.HidePremium = true; c.SetOutput(RxVoid.Default); });

        await main.RandomRenameCommand.Execute().ToTask();
        var settings = ModelServices.New<IGardavexDataStore>();
        // The answer is saved to the settings later, so the settings are polled until they show
        // it.
        await Until(() => settings.OpenApplicationSettings().Value.HidePremium == true);

        Assert.True((await settings.OpenApplicationSettingsAsync()).Value.HidePremium);
        main.Activator.Deactivate();
    }

    [Fact]
    public async Task C11_UpdateCheckFromTheMenuAsksEveryTimeAndHelpOpensItsPage()
    {
        await SharesFile.Value;
        var main = ModelServices.New<MainWindowViewModel>();
        var asked = 0;
        using var _ = main.UpdateCheckInteraction.RegisterHandler(c => { asked++; c.SetOutput(RxVoid.Default); });

        // Two checks from the menu give two prompts, unlike the start-up check in C8.
        await main.CheckForUpdatesCommand.Execute().ToTask();
        await main.CheckForUpdatesCommand.Execute().ToTask();
        await using var scope = ModelServices.Scope();
        (await ActivatedAsync(ModelServices.Scoped<Slip39CombineSharesDialogViewModel>(scope))).HelpCommand.Execute().Subscribe();

        Assert.Equal(2, asked);
        Assert.Equal(Texts.GardavexHelpUrl("#sss"), Opened[^1].OriginalString);
    }

    [Fact]
    public async Task C12_TrayCommandsReachTheirDialogsThroughTheMainWindow()
    {
        await SharesFile.Value;
        var (app, main) = (await ActivatedAsync(ModelServices.New<AppViewModel>()), ModelServices.New<MainWindowViewModel>());
        var calls = new List<string>();
        using var a = app.ShowInteraction.RegisterHandler(c => { calls.Add("show"); c.SetOutput(RxVoid.Default); });
        using var b = app.AboutWindowInteraction.RegisterHandler(c => { calls.Add("about"); c.SetOutput(RxVoid.Default); });
        using var d = main.FeatureNotFreeInteraction.RegisterHandler(c => { calls.Add("not free"); c.SetOutput(RxVoid.Default); });
        using var e = main.FilesRemainOpenInteraction.RegisterHandler(c => { calls.Add("open files"); c.SetOutput(RxVoid.Default); });

        await app.ShowCommand.Execute().ToTask();
        await app.AboutWindowCommand.Execute().ToTask();
        await app.OpenEncryptedFileCommand.Execute().ToTask();
        await app.SuggestPasswordCommand.Execute().ToTask();
        await app.FileCloseAllCommand.Execute().ToTask();

        // Open and suggest password each stop at the licence check. Close all raises neither the
        // not-free nor the open-files prompt.
        Assert.Equal(["show", "about", "not free", "not free"], calls);
        app.Activator.Deactivate();
    }

    /// <summary>
    /// Text counts as encrypted when a begin marker is later followed by an end marker, with any
    /// text around them. A begin marker without an end marker, or an end marker before the begin
    /// marker, counts as plain text. Empty text counts as neither.
    /// </summary>
    [Theory]
    [InlineData("-----BEGIN GARDAVEX MESSAGE-----\nAAAA\n-----END GARDAVEX MESSAGE-----", true, false)]
    [InlineData("Note:\n-----BEGIN GARDAVEX MESSAGE-----\nAAAA\n-----END GARDAVEX MESSAGE-----\n", true, false)]
    [InlineData("-----BEGIN GARDAVEX MESSAGE-----\ncut off here", false, true)]
    [InlineData("-----END GARDAVEX MESSAGE----- -----BEGIN GARDAVEX MESSAGE-----", false, true)]
    [InlineData("", false, false)]
    public void ArmorIsTextBetweenBeginAndEndMarkers(string text, bool encrypted, bool decrypted)
    {
        // Only Text is used, so the constructor is given null!.
        var armor = new TextEncryptionDecryption(null!) { Text = text };

        Assert.Equal((encrypted, decrypted), (armor.IsEncrypted, armor.IsDecrypted));
    }

    [Fact]
    public async Task ShareCountsStayWithinTwoAndTheTotal()
    {
        await SharesFile.Value;
        await using var scope = ModelServices.Scope();
        var shares = await ActivatedAsync(ModelServices.Scoped<Slip39CreateSharesDialogViewModel>(scope));

        (shares.TotalShares, shares.RequiredShares) = (4, 6);
        await Until(() => shares.RequiredShares == 4);
        Assert.Equal((4, 4), (shares.TotalShares, shares.RequiredShares));
        // A total below 2 is raised to 2, and the required count follows it: 1 becomes 2 of 2.
        shares.TotalShares = 1;
        await Until(() => shares.TotalShares == 2);
        Assert.Equal((2, 2), (shares.TotalShares, shares.RequiredShares));
    }

    private sealed class Design : IDesign
    {
        public bool IsInDesignMode => false;
    }

    /// <summary>
    /// Runs every action at once on the calling thread, so view model work ends before the call
    /// returns.
    /// </summary>
    private sealed class SameThread : IUIThread
    {
        public void Post(Action action) => action();

        public TResult Invoke<TResult>(Func<TResult> action) => action();

        public Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> action) => action();
    }

    /// <summary>
    /// Records each opened URI in the list. Opening a file records nothing and reports false.
    /// </summary>
    private sealed class Urls : List<Uri>, IFileShellOpen
    {
        public bool Open(FileInfo fileInfo) => false;

        public void Open(Uri uri) => Add(uri);
    }
}
