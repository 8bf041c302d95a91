/*
 * Runs the Avalonia application's startup: it either shows a stored crash message or runs the
 * normal flow. The normal flow applies the saved theme, queries the CLI tool, holds its bundle
 * files open and checks API compatibility. It then runs the version, first-run and sign-in dialogs
 * before showing the main window. The service provider is kept in Resources and read back by
 * GetService, while dialogs come from ModelServices, often inside a scope that lives as long as
 * the dialog. Startup swaps DesktopLifetime.MainWindow from one dialog to the next, and everything
 * collected in one MultipleDisposable is released on Exit.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;
using Gardavex.Common.Abstractions;
using PelneBex.Abstractions;
using PelneBex.Implementation;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.ViewModels;
using PelneBex.Views;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Texts;
using Texts = Gardavex.Texts;

namespace PelneBex;

public class App: Application
{
    /// <summary>
    /// Chains to the parameterless constructor, then stores the provider before building the view
    /// model; a null provider fails at the GetRequiredService call despite the null-forgiving
    /// operator.
    /// </summary>
    public App(ServiceProvider? serviceProvider): this()
    {

        // Persist  the service provider. This is used to create
        // attached dialogs with DI. 
        Resources[typeof(IServiceProvider)] = serviceProvider;

        var viewModel = ModelServices.New<AppViewModel>();
        DataContext = viewModel;

        // Hands the view model the platform's menu helper factory as a delegate; it is not invoked
        // here.
        viewModel.CreateMenuHelper = serviceProvider!.GetRequiredService<IAvaloniaPlatform>().CreateMenuHelper;
    }
    
    public App()
    {
    }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private IClassicDesktopStyleApplicationLifetime DesktopLifetime =>
        (IClassicDesktopStyleApplicationLifetime?)ApplicationLifetime ??
        throw new InvalidOperationException("Can't get ApplicationLifetime.");

    public Window MainWindow => DesktopLifetime.MainWindow ??
                                throw new InvalidOperationException("Can't get ApplicationLifetime.MainWindow.");

    /// <summary>
    /// Falls back to an empty array so the list patterns below never see null.
    /// </summary>
    private string[] Args => DesktopLifetime.Args ?? [];

    private IServiceProvider ServiceProvider =>
        (IServiceProvider?)Resources[typeof(IServiceProvider)] ??
        throw new InvalidOperationException("Can't find IServiceProvider.");

    /// <summary>
    /// Unlike GetRequiredService, a missing registration here becomes an InvalidOperationException
    /// naming the service type.
    /// </summary>
    private TService GetService<TService>() =>
        ServiceProvider.GetService<TService>() ??
        throw new InvalidOperationException($"Can't get service for {typeof(TService).Name}.");

    public override void OnFrameworkInitializationCompleted()
    {
        // In design mode neither the fonts nor the startup flow run.
        if (!Design.IsDesignMode)
        {
            GetService<IAvaloniaPlatform>().ConfigureFonts(this);
        }

        if (!Design.IsDesignMode)
        {
            Initialize();
        }

        base.OnFrameworkInitializationCompleted();

        return;

        void Initialize()
        {
            // Only the first argument is compared, against the first entry of
            // Program.ExceptionArgument; arguments like [that value, x, payload] select the
            // exception view, which then reads the payload from the third argument.
            if (Args is [var a0, ..] && a0 == Program.ExceptionArgument[0])
            {
                InitializeExceptionView();
                return;
            }

            InitializeNormalView();
        }
    }

    /// <summary>
    /// Opens, read-only, each file in the CLI tool's directory whose name equals one of the listed
    /// names, ignoring case, either bare or with one of the listed extensions. It keeps the handles
    /// in the returned collection until that is disposed. For example libSkiaSharp.so and
    /// GARDAVEXCLI.EXE match, but libSkiaSharp.so.1 does not. Failures, for one file or the whole
    /// directory, are swallowed, so the result may hold fewer handles or none.
    /// </summary>
    private static MultipleDisposable LockBundleFiles(string cliToolPath)
    {
        string[] fileNames =
        [
            "av_libglesv2", "libHarfBuzzSharp", "libSkiaSharp", "GardavexCli", "Yubico.NativeShims"
        ];

        string[] extensions = [".exe", ".dll", ".so", ".dylib"];

        var disposables = new MultipleDisposable();

        try
        {
            // Cant  use ModelServices.New<IAppLocation>().CurrentAppExecutableFullName, which points the the gardavex.ez.dll.
            // Because we maybe just want to package the the gardavex.ez.dll and gardavex.dll not the gardavex.cli.dll.
            // So, instead use the CLI tool path.
            var directory = Path.GetDirectoryName(cliToolPath);

            // A path with no directory part yields an empty collection.
            if (directory == null)
            {
                return disposables;
            }

            var files = Directory
                    .EnumerateFiles(directory)
                    .Where(fullName =>
                        fileNames.Any
                        (fileName =>
                            Path.GetFileName(fullName).Equals(fileName, StringComparison.OrdinalIgnoreCase) ||
                            extensions.Any
                            (@extension =>
                                Path.GetFileName(fullName).Equals(fileName + @extension,
                                    StringComparison.OrdinalIgnoreCase))));

            foreach (var file in files)
            {
                try
                {
                    // FileShare.Read lets others read the file while this handle is open but not
                    // open it for writing.
                    disposables.Add(File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read));
                }
                catch
                {
                    // continue
                }
            }
        }
        catch
        {
            // continue
        }

        return disposables;
    }

    private async Task SetTheme()
    {
        // The settings edit is disposed when the method returns; only its Theme value is used, as
        // the key into VisualTheme.Theme.
        await using var edit = (await ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync()).BeginEdit();

        RequestedThemeVariant = VisualTheme.Theme[edit.Value.Theme];
    }

    private async Task<bool> CreateUserAndOrSignIn()
    {
        // Version check might touch application settings.
        if (!await SharedVersionCheck())
        {
            return false;
        }

        if (!await CreateUserFirstTimeOrMigrationCheck())
        {
            return false;
        }

        // The scope is disposed when this method returns, after the sign-in dialog has completed.
        await using var scope = ModelServices.Scope();
        var signInDialog = ModelServices.Scoped<SignInDialog>(scope);
        DesktopLifetime.MainWindow = signInDialog;
        DesktopLifetime.MainWindow.Show();

        // The dialog's completion result is the outcome returned to startup, where false leads to
        // Shutdown(0).
        var result = await signInDialog.CompletedTask;

        return result;
    }

    private AppViewModel ViewModel =>
        (AppViewModel?)DataContext ??
        throw new InvalidOperationException("DataContext is not set.");

    /// <summary>
    /// Registers the About and Show interaction handlers and passes each registration to the
    /// callback, which in InitializeNormalView adds it to the disposables released on Exit.
    /// </summary>
    private void WhenActivated(Action<IDisposable> disposables)
    {
        // Handle the application scoped window About, outside DI's application scope.
        disposables(ModelServices.New<AppViewModel>().AboutWindowInteraction.RegisterHandler(AboutHandler));

        disposables(ViewModel.ShowInteraction.RegisterHandler(ShowHandler));

        // Setup the tray icons native menu.
        GetService<IAvaloniaPlatform>().NativeMenuFixup.Application(Application.Current!);

        return;

        async Task AboutHandler(IInteractionContext<RxVoid, RxVoid> context)
        {
            await using var scope = ModelServices.Scope();
            var aboutDialog = ModelServices.Scoped<AboutDialog>(scope);
            aboutDialog.Show();
            // The scope, and the dialog's view model with it, lives until the dialog closes.
            await aboutDialog.CompletedTask;
            context.SetOutput(RxVoid.Default);
        }

        void ShowHandler(IInteractionContext<RxVoid, RxVoid> context)
        {
            // Minimizing first makes the following assignment to Normal always a state change,
            // even when the window was already Normal or maximized.
            if (MainWindow.WindowState != WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Minimized;
            }

            MainWindow.WindowState = WindowState.Normal;
            MainWindow.Show();
            MainWindow.Activate();
            MainWindow.Focus();
            context.SetOutput(RxVoid.Default);
        }
    }

    private void InitializeExceptionView()
    {
        string message;

        try
        {
            // A third argument carries the message compressed and Base64 encoded; otherwise the
            // newest exception log is read.
            if (Args.Length > 2)
            {
                message = Args[2].DecompressFromBase64();
            }
            else
            {
                message = File.ReadAllText(GetService<IEzAppContext>().MostRecentLogPath("exception"));
            }
        }
        catch (Exception ex)
        {
            // A failure in either source becomes the shown message instead of ending startup.
            message = $"Failed to read exception log:\n{ex.Message}";
        }

        // The box is only assigned, not shown here; the desktop lifetime shows its main window
        // when it starts.
        DesktopLifetime.MainWindow =
            MessageBox.Create(MessageBox.MessageBoxStyle.Error, message, MessageBox.MessageBoxButtons.CopyOk);
    }

    private void TrayMenuExitClicked(object? sender, EventArgs e)
    {
        MainWindow.Close();
    }

    private async Task<bool> SharedVersionCheck()
    {
        await using var appSettings =
            (await ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync()).BeginEdit();

        var currentVersion = ModelServices.New<IEzVersion>().Version;
        var mostRecentVersion = appSettings.Value.MostRecentVersion;

        switch (true)
        {
            // Mark this version as most recent version if it is higher than recorded version.
            case var _ when currentVersion > mostRecentVersion:
                appSettings.Value.MostRecentVersion = currentVersion;
                return true;

            // Only warn for release versions.
            case var _ when currentVersion.Build == 0:
            case var _ when currentVersion >= mostRecentVersion:
                return true;

            // Warn if using a older version than the recorded version.
            default:
                var downgradeWarning = MessageBox.Create(MessageBox.MessageBoxStyle.Warning,
                    string.Empty,
                    Texts.Texts.DialogTextDowngradedVersionWarning, MessageBox.MessageBoxButtons.YesNo);

                DesktopLifetime.MainWindow = downgradeWarning;
                DesktopLifetime.MainWindow.Show();

                await downgradeWarning.CompletedTask;

                downgradeWarning.Close();

                // Any answer but Yes stops startup; Yes records the older version as most recent,
                // so the next start of that same version passes as equal.
                if (downgradeWarning.Result != MessageBox.MessageBoxResult.Yes)
                {
                    return false;
                }

                appSettings.Value.MostRecentVersion = currentVersion;

                return true;
        }
    }

    private async Task<bool> CreateUserFirstTimeOrMigrationCheck()
    {
        // FirstTimeStartup is read here only after startup has awaited the view model's
        // activation.
        if (!ViewModel.FirstTimeStartup)
        {
            return true;
        }

        var appLocation = ModelServices.New<IAppLocation>();

        // The removable-drive warning appears only when the real device is removable and its root
        // writable; declining ends startup before any user is created.
        if (appLocation is
            {
                IsRealDeviceRemovable: true,
                IsRealRootWritable: true
            })
        {
            var messageBox = MessageBox.Create(MessageBox.MessageBoxStyle.Warning,
                Texts.Texts.DialogTitleRemovableDrive,
                Texts.Texts.DialogTextRemovableDriveFirstWarning,
                MessageBox.MessageBoxButtons.YesNo);

            DesktopLifetime.MainWindow = messageBox;
            DesktopLifetime.MainWindow.Show();

            await messageBox.CompletedTask;

            messageBox.Close();

            if (messageBox.Result != MessageBox.MessageBoxResult.Yes)
            {
                return false;
            }
        }

        bool created;
        bool restarted;

        await using (var scope = ModelServices.Scope())
        {
            var createUserDialog = ModelServices.Scoped<CreateUserDialog>(scope);
            createUserDialog.ViewModel.FirstTime = true;

            DesktopLifetime.MainWindow = createUserDialog;
            DesktopLifetime.MainWindow.Show();

            created = await createUserDialog.CompletedTask;
            // Restarted is read before the dialog closes and its scope is disposed.
            restarted = createUserDialog.ViewModel.Restarted;

            createUserDialog.Close();
        }

        // Only a dialog that neither created a user nor restarted resets the store; a restart
        // without creation still returns false, so startup shuts down.
        if (!created && !restarted)
        {
            // Start over, but preserve any application settings.
            await ModelServices.New<IGardavexDataStore>().ResetStoreAsync();
        }

        return created;
    }

    private void InitializeNormalView()
    {
        // Preserve object creation order and globally disposable.
        var disposables = new MultipleDisposable();

        // Startup closes each window before it shows the next one, and the program ends by its
        // explicit Shutdown calls.
        DesktopLifetime.ShutdownMode = ShutdownMode.OnExplicitShutdown;

        // Each path through this handler ends by showing a window or calling Shutdown, since with
        // explicit shutdown mode closing windows alone never ends the app.
        DesktopLifetime.Startup += async (_, _) =>
        {
            // Setup the application theme and bundle files.
            await SetTheme();

            // The CLI tool's path and API version come from one call; a fresh API object is
            // created again for the compatibility check.
            var info = await ModelServices.New<IXfApiFactory>().Create().CliToolInformationAsync();

            // Note: Lock bundle files _before_ any calls, as some platforms use a proxy executable.
            disposables.Add(LockBundleFiles(info.CliToolFullName));

            // new Version throws if CliToolApiVersion is not parseable version text.
            if (!ModelServices.New<IXfApiFactory>().Create().IsSdkCompatibleWith(new Version(info.CliToolApiVersion)))
            {
                var message = string.Format(Texts.Texts.DialogTextCliApiVersionError,
                    info.CliToolFullName, info.CliToolApiVersion, XfSdkVersion.SdkVersion.Major,
                    XfSdkVersion.SdkVersion.Minor);
                var messageBox = MessageBox.Create(MessageBox.MessageBoxStyle.Error, message,
                    MessageBox.MessageBoxButtons.Ok);

                // Closing the error box is the only way out on this path, and it exits with code
                // 1.
                messageBox.Closed += (_, _) => DesktopLifetime.Shutdown(1);

                DesktopLifetime.MainWindow = messageBox;
                DesktopLifetime.MainWindow.Show();

                return;
            }

            // OpenFile returns true only when another running instance took the file and shutdown
            // was requested; otherwise startup continues to sign-in with the file set on the main
            // window view model.
            if (Args.HasSingleExistingEncryptedFile() && await OpenFile(Args[0], false))
            {
                return;
            }

            // Intentional crash-handling test code.
            if (Args is [var c0, ..] && c0 == Program.CrashArgument[0])
            {
                GetService<IAvaloniaPlatform>().HardCrash();
            }

            // FirstTimeStartup is set by the app view model's activation.
            disposables.Add(ViewModel.Activator.Activate());
            await ViewModel.ActivationTask;

            if (!await CreateUserAndOrSignIn())
            {
                // Before building main window.
                DesktopLifetime.Shutdown(0);
                return;
            }

            // The main window is created only after sign-in succeeds.
            DesktopLifetime.MainWindow = ModelServices.New<MainWindowDialog>();
            DesktopLifetime.MainWindow.Show();
        };

        // One Dispose releases the bundle file handles, the view model activation and the
        // interaction registrations.
        DesktopLifetime.Exit += (_, _) => disposables.Dispose();

        // Platforms without an activatable lifetime get no file-activation handling.
        if (TryGetFeature(typeof(IActivatableLifetime)) is IActivatableLifetime activatableLifetime)
        {
            activatableLifetime.Activated += async (_, e) =>
            {
                // Only the first file of a file activation is opened; activations with no files,
                // or of other kinds, are ignored.
                if (e is FileActivatedEventArgs
                    {
                        Files.Count: not 0
                    } fileActivatedEventArgs)
                {
                    var protectedFile = fileActivatedEventArgs.Files[0].Path.LocalPath;

                    // Passing true skips the hand-off to another instance, so an existing
                    // encrypted file always goes to the main window view model.
                    await OpenFile(protectedFile, true);
                }
            };
        }

        WhenActivated(d => disposables.Add(d));

        return;

        // True means the file was handed to another instance and shutdown was requested. False
        // means the path was not an existing encrypted file, or it was set as FileToOpen on the
        // main window view model.
        async Task<bool> OpenFile(string fileToOpen, bool isActivated)
        {
            if (!fileToOpen.IsExistingEncryptedFile())
            {
                return false;
            }

            // Server accepts activation, or is not running.
            if (!isActivated &&
                await ModelServices.New<IClientServer>().ClientOpenFile(fileToOpen))
            {
                DesktopLifetime.Shutdown(0);
                return true;
            }

            // The result stays false here so the startup caller carries on to sign-in and the main
            // window.
            var vm = ModelServices.New<MainWindowViewModel>();
            vm.FileToOpen = fileToOpen;

            return false;
        }
    }
}
