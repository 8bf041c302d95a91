using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Logging;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Gardavex.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using PelneBex.Models.ViewModels;
using PelneBex.Views;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives.Signals;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(PelneBex.Tests.AppTests))]

namespace PelneBex.Tests;

public class AppTests
{
    /// <summary>
    /// The program's own App and services on the headless platform, over a fresh profile.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("pelnebex-app-").FullName);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        var services = Program.BuildServiceProvider();
        // As Program.MainInternal does from the (here empty) settings.
        ModelServices.New<Cultures>().SetBestCurrent(string.Empty);
        return AppBuilder.Configure(() => new TestApp(services))
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .UseReactiveUI(_ => { });
    }

    /// <summary>
    /// The start-up steps (settings, tool check, sign-in) need the desktop lifetime, which the
    /// headless platform has not; the dialogs are opened by the tests instead.
    /// </summary>
    private sealed class TestApp(ServiceProvider services) : App(services)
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

        await using (var scope = ModelServices.Scope())
        {
            var createUser = ModelServices.Scoped<CreateUserDialogViewModel>(scope);
            createUser.UserEmail = "user@mail.example";
            createUser.Password = createUser.Confirmation = "Correct-Horse-42";
            Assert.True(await createUser.CreateCommand.Execute());
        }

        Assert.Equal(SignInStatus.Success, await ModelServices.New<SignIn>().SignInAsync(users, 0, "Correct-Horse-42"));
    }
}
