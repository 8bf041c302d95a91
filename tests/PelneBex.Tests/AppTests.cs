using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Logging;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using PelneBex.Models.ViewModels;
using PelneBex.Views;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives.Signals;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(PelneBex.Tests.AppTests))]

namespace PelneBex.Tests;

public class AppTests
{
    private static readonly string Top = Directory.CreateTempSubdirectory("pelnebex-app-").FullName;
    private static ServiceProvider? _services;
    private static ReactiveUI.Primitives.Concurrency.ISequencer? _uiScheduler;

    /// <summary>
    /// The program's own App and services on the headless platform, over a fresh profile.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
    {
        var defaultScheduler = RxSchedulers.MainThreadScheduler;
        return AppBuilder.Configure<TestApp>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .UseReactiveUI(_ => { })
            .AfterSetup(_ =>
            {
                // The dispatcher scheduler runs only inside these tests; others keep the default.
                _uiScheduler = RxSchedulers.MainThreadScheduler;
                RxSchedulers.MainThreadScheduler = defaultScheduler;
            });
    }

    /// <summary>
    /// Makes the program's services (built once, as Program does) the static ModelServices provider
    /// until disposed. Other test classes build their own provider and profile folder; both, and
    /// the main-thread scheduler, are put back afterwards, so test order does not matter.
    /// </summary>
    private static IDisposable ProgramServices()
    {
        var global = typeof(ModelServices).GetField("_serviceProvider", BindingFlags.NonPublic | BindingFlags.Static)!;
        var (previous, previousTop, previousScheduler) =
            (global.GetValue(null), Environment.GetEnvironmentVariable("XDG_DATA_HOME"), RxSchedulers.MainThreadScheduler);
        RxSchedulers.MainThreadScheduler = _uiScheduler ?? previousScheduler;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Top);
        if (_services is null)
        {
            _services = Program.BuildServiceProvider();
            // As Program.MainInternal does from the (here empty) settings.
            ModelServices.New<Cultures>().SetBestCurrent(string.Empty);
        }

        global.SetValue(null, _services);
        return new Restore(() =>
        {
            global.SetValue(null, previous);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousTop);
            RxSchedulers.MainThreadScheduler = previousScheduler;
        });
    }

    private sealed class Restore(Action restore) : IDisposable
    {
        public void Dispose() => restore();
    }

    /// <summary>
    /// The program's App (its styles and icons) without its start-up steps (settings, tool check,
    /// sign-in), which need the desktop lifetime; the dialogs are opened by the tests instead.
    /// It starts beside the other test classes, so the program's services are set up only by the tests.
    /// </summary>
    public sealed class TestApp : App
    {
        public override void OnFrameworkInitializationCompleted()
        {
        }
    }

    /// <summary>
    /// Collects what Avalonia logs as a warning or error (binding errors, missing resources).
    /// </summary>
    private sealed class Problems : List<string>, ILogSink
    {
        public bool IsEnabled(LogEventLevel level, string area) => level >= LogEventLevel.Warning;

        public void Log(LogEventLevel level, string area, object? source, string messageTemplate) =>
            Add($"{area}: {messageTemplate}");

        public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues) =>
            Add($"{area}: {messageTemplate} {string.Join(", ", propertyValues)}");
    }

    /// <summary>
    /// The windows a job opens, as the program registers them.
    /// </summary>
    public static TheoryData<Type> JobDialogs =>
    [
        typeof(MainWindowDialog), typeof(CreateUserDialog), typeof(SignInDialog), typeof(ChangePasswordDialog),
        typeof(ChangeEmailDialog), typeof(AddPasswordDialog), typeof(ClearPasswordsDialog), typeof(SuggestPasswordDialog),
        typeof(EncryptDecryptTextDialog), typeof(EncryptCopyForDialog), typeof(Slip39CreateSharesDialog),
        typeof(Slip39ShowSharesDialog), typeof(Slip39CombineSharesDialog), typeof(EnterLicenseDialog),
        typeof(LicenseDialog), typeof(AboutDialog), typeof(YubiKeyDialog), typeof(InputDialog), typeof(MessageBox),
    ];

    [AvaloniaTheory]
    [MemberData(nameof(JobDialogs))]
    public async Task DialogShowsWithoutBindingOrResourceProblems(Type dialogType)
    {
        using var programServices = ProgramServices();
        await SignedInAsync();
        var problems = new Problems();
        Logger.Sink = problems;
        await using var scope = ModelServices.Scope();

        var dialog = (Window)scope.ServiceProvider.GetRequiredService(dialogType);
        dialog.Show();
        Dispatcher.UIThread.RunJobs();
        dialog.Hide();

        Assert.Empty(problems);
        // A missing icon resource leaves its PathIcon without data, with nothing logged.
        Assert.DoesNotContain(dialog.GetLogicalDescendants().OfType<PathIcon>(), icon => icon.Data is null);
    }

    /// <summary>
    /// The dialogs of the main window need a signed-in user: created and signed in as the
    /// create-user and sign-in dialogs do it, through the tool.
    /// </summary>
    private static async Task SignedInAsync()
    {
        var users = ModelServices.New<IUsers>();
        if (users.IsSignedIn)
        {
            return;
        }

        // The sign-in lock is per local user id and process; other test classes hold theirs.
        await using (var settings = (await ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync()).BeginEdit())
        {
            settings.Value.NextLocalUserId = 100;
        }

        await using (var scope = ModelServices.Scope())
        {
            var createUser = ModelServices.Scoped<CreateUserDialogViewModel>(scope);
            // As on the program's first start, which also stores the culture: with none stored, the sign-in
            // dialog would save the current one and restart the program, here the test host.
            createUser.FirstTime = true;
            createUser.UserEmail = "user@mail.example";
            createUser.Password = createUser.Confirmation = "Correct-Horse-42";
            Assert.True(await createUser.CreateCommand.Execute());
        }

        Assert.Equal(SignInStatus.Success, await ModelServices.New<SignIn>().SignInAsync(users, 0, "Correct-Horse-42"));
    }
}
