using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI.Avalonia;
using ReactiveUI.Builder;
using ReactiveUI.Primitives.Signals;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Abstractions;
using PelneBex.Implementation;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Operations;
using PelneBex.Platform;
using PelneBex.Views;
using Gardavex.Sdk;
using Gardavex.Texts;
using Texts = Gardavex.Texts;
using Gardavex.Words;

namespace PelneBex;

/// <summary>
/// Initialization code. Don't use any Avalonia, third-party APIs or any
/// SynchronizationContext-reliant code before AppMain is called: things aren't initialized
/// yet and stuff might break.
/// 
/// see also https://docs.avaloniaui.net/docs/2.0/next/concepts/services/dependency-injection
/// </summary>
class Program
{
	private static ServiceProvider? _serviceProvider;

#pragma warning disable RS0030 // Do not use banned APIs
	[STAThread]
	public static void Main(string[] args) => AsyncMain(args).GetAwaiter().GetResult();
#pragma warning restore RS0030

	private static async Task AsyncMain(string[] args)
	{
		Exception? exception = null;

		try
		{
			_serviceProvider = BuildServiceProvider();
			var appBuilder = BuildAvaloniaAppWithServices(_serviceProvider);
			// The error-report instance takes its culture from the command line rather than the
			// settings store, so a faulty store cannot crash it again.
			if (args.Length != 0 && args[0] == ExceptionArgument[0])
			{
				ModelServices.New<Cultures>().SetBestCurrent(args.Length > 1
					? args[1]
					: string.Empty);
				appBuilder.StartWithClassicDesktopLifetime(args);
			}
			else
			{
				MainInternal(args, appBuilder);
			}
		}
		catch (Exception e)
		{
			exception = e;
		}
		finally
		{
			if (_serviceProvider is not null)
			{
				// Clearing the context before awaiting disposal keeps the continuation off the
				// Avalonia dispatcher, which no longer pumps once the desktop lifetime has
				// returned.
				SynchronizationContext.SetSynchronizationContext(null);
				await _serviceProvider.DisposeAsync();
				_serviceProvider = null;
			}
		}

		// The exception is rethrown only after the provider has been disposed, and
		// ExceptionDispatchInfo keeps the original stack trace.
		if (exception is not null)
		{
			ExceptionDispatchInfo.Capture(exception).Throw();
		}
	}

	private static void MainInternal(string[] args, AppBuilder builder)
	{
		try
		{
			// The handlers are attached before any settings access, so a failure during startup is
			// still reported.
			TaskScheduler.UnobservedTaskException += UnobservedTaskUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
			OsDependentSetup.Startup();

			// When relaunched with the exception argument, settings are not opened, because they
			// may be what failed the first time.
			if (args.Length == 0 || args[0] != ExceptionArgument[0])
			{
				var applicationSettings = ModelServices.New<IGardavexDataStore>().OpenApplicationSettingsAsync().GetAwaiter().GetResult();

				ModelServices.New<Cultures>().SetBestCurrent(applicationSettings.Value.Culture);
			}

			builder.StartWithClassicDesktopLifetime(args);
		}
		catch (Exception e)
		{
			// A failure inside StartWithClassicDesktopLifetime is caught here and is not seen by
			// AsyncMain.
			MainUnhandledException(e);
		}
	}

	/// <summary>
	/// Kept as a one-element array, and only element 0 is ever compared or passed on.
	/// </summary>
	internal static readonly string[] ExceptionArgument = ["--exception"];
	internal static readonly string[] CrashArgument = ["--crash"];

	private static void MainUnhandledException(Exception e)
		=> UnhandledException(e, "main unhandled exception");

	private static void RxAppDefaultUnhandledExceptionHandler(Exception ex)
		=> UnhandledException(ex, "RxApp default unhandled exception");

	private static void CurrentDomainUnhandledException(object? sender, UnhandledExceptionEventArgs e)
		=> UnhandledException((Exception)e.ExceptionObject, "current domain unhandled exception");

	/// <summary>
	/// Known issues:
	/// - org.freedesktop.DBus.Error.ServiceUnknown
	/// - Method Destroy is not implemented on interface org.freedesktop.IBus.Service
	/// </summary>
	private static void UnobservedTaskUnhandledException(object? sender, UnobservedTaskExceptionEventArgs e)
	{
		var exceptionString = e.Exception.ToString();
		// Both strings must appear in the text, so a ServiceUnknown error from any other service
		// still reaches the crash path.
		if (exceptionString.Contains("org.freedesktop.DBus.Error.ServiceUnknown")
			&& exceptionString.Contains("com.canonical.AppMenu.Registrar"))
		{
			// Avalonia.Controls.NativeMenu.SetExported
			e.SetObserved(); // assuming no further ACTUAL problems with menus
			return;
		}
		if (exceptionString.Contains("org.freedesktop.DBus.Error.UnknownMethod")
			&& exceptionString.Contains("Method Destroy is not implemented on interface org.freedesktop.IBus.Service"))
		{
			e.SetObserved(); //https://github.com/AvaloniaUI/Avalonia/issues/11854
			return;
		}

		UnhandledException(e.Exception, "unobserved task exception");
	}

	private static int _exceptionHandled;

	private static void UnhandledException(Exception exception, string reason)
	{
		// Known menu-export faults are dropped before the one-shot flag is set, so they do not use
		// up the single report.
		if (exception is NullReferenceException nullReferenceException
			&& nullReferenceException.StackTrace?.Contains("DBusMenuExporterImpl.DoLayoutReset") == true)
		{
			return;
		}
		if (exception is AggregateException aggregateException
			&& aggregateException.ToString().Contains("org.freedesktop.DBus.Error.ServiceUnknown"))
		{
			return;
		}

		// Only the first exception that gets past the filters above is logged and reported; later
		// ones return here, since the process is expected to shut down after the first.
		if (Interlocked.CompareExchange(ref _exceptionHandled, 1, 0) != 0)
		{
			// We only want a single exception to be handled in that the assumption
			// is that we crash after unhandled exceptions. If crashing takes a while
			// we don't want other informasjon on logging. The logging will happen
			// in any case.
			return;
		}

		try
		{
			UnhandledExceptionUnsafe(exception, reason);
		}
		catch (Exception ex)
		{
			// This handler may run before the provider exists or after it has been disposed, so
			// the fallback context supports only ExceptionHeader; its other members throw.
			var appContext = _serviceProvider?.GetService<IEzAppContext>()
							 ?? new ExceptionAppContext();

			var messageBuilder = new StringBuilder();
			messageBuilder.AppendLine(appContext.ExceptionHeader("Ez double exception", DateTime.UtcNow))
				.AppendLine();
			messageBuilder.Append(ex.ToString().Trim()).AppendLine().AppendLine();
			// The first exception is really more important so it is placed at the end. 
			// Relevant for both a crash dialog box and a message dialog box.
			messageBuilder.AppendLine($"---------- First {reason} ----------").AppendLine();
			messageBuilder.Append(exception.ToString().Trim());

			ShowExceptionWithoutLogToFile(messageBuilder);
		}
		finally
		{
			// Make sure we are running on the Avalonia UI thread.
			if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
			{
				// Shutdown is posted to the UI thread because these handlers can run on any
				// thread. Without a classic desktop lifetime nothing is shut down here.
				Dispatcher.UIThread.Post(() =>
				{
					lifetime.Shutdown(0);
				});
			}
		}
	}

	private sealed class ExceptionAppContext : IEzAppContext
	{
		public DirectoryInfo TopDirectory => throw new NotSupportedException();
		public DirectoryInfo ConfigDirectory => throw new NotSupportedException();
		public string InstanceScope => string.Empty;
		public string CurrentLogName(string prefix) => throw new NotSupportedException();
		public string MostRecentLogPath(string prefix) => throw new NotSupportedException();
		public bool TryLogException(Exception exception, string reason, [NotNullWhen(true)] out string message) => throw new NotSupportedException();
		public string ExceptionHeader(string prefix, DateTime time)
		{
			// A missing assembly version appears in the header as 0.0.0.0.
			var version = typeof(Program).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
			var architecture = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
			var os = $"macos-{architecture}";
			return $"---------- {prefix} at {time} version {version} on {os} ----------";
		}
	}

	private static void ShowExceptionWithoutLogToFile(StringBuilder messageBuilder)
	{
		StartExceptionView(messageBuilder.ToString());
	}

	private static void UnhandledExceptionUnsafe(Exception exception, string reason)
	{
		// messy but the main logic
		var appContext = _serviceProvider!.GetService<IEzAppContext>();
		if (exception.IsCliToolNotFoundException(out var cliToolNotFoundException))
		{
			appContext.TryLogException(exception, reason, out _);
			StartExceptionView($"{string.Format(Texts.Texts.DialogTextCliToolNotFound, appContext.ConfigDirectory.FullName)}\n\n" +
							   $"{cliToolNotFoundException.Message}");
		}
		else if (appContext.TryLogException(exception, reason, out var message))
		{
			// A null message means the report comes from the log file just written rather than
			// from the command line.
			StartExceptionView(null);
		}
		else
		{
			// When logging fails, message may be null, and the empty string still opens the error
			// view.
			ShowExceptionWithoutLogToFile(new StringBuilder(message ?? string.Empty));
		}
	}

	private static void StartExceptionView(string? message)
	{
		// The relaunch arguments are the exception flag, then the UI culture name, then the
		// compressed message only when there is one; the error-report instance reads them by
		// position.
		List<string> cliArgs = [
			ExceptionArgument[0],
			// avoid significant chance of calling something causing ez to crash again
			// when cultureId is missing or unknown (no effect when empty).
			System.Globalization.CultureInfo.CurrentUICulture.Name
		];

		if (message is not null)
		{
			cliArgs.Add(Extensions.CompressToBase64(message));
		}

		var gardavexArguments = XfApiFactory.Start().StartArgs(string.Empty);
		// The arguments from StartArgs come first and this program's arguments follow, so args[0]
		// is the exception flag only when StartArgs returns nothing.
		string[] args = [.. gardavexArguments, .. cliArgs];

		// just assuming the base64 encoded compressed message won't exceed 64k
		// on some platform in case API was used instead of this program
		// Apparently the limit on macOS is 1M.
		args.StartNewInstance();
	}

	internal static ServiceProvider BuildServiceProvider()
	{
		var services = new ServiceCollection()
			.AddModelServices(typeof(Program))
			.AddSingleton<IDesign, MyDesign>()
			.AddSingleton<IEzVersion, EzVersion>()
			.AddSingleton<IUIThread, MyUIThread>()
			.AddSingleton<IVisualTheme, VisualTheme>()
			.AddSingleton<AvaloniaPlatform>()
			.AddSingleton<MainWindowDialog>()
			.AddSingleton<RandomNameGenerator>()
			.AddScoped<AboutDialog>()
			.AddScoped<AddPasswordDialog>()
			.AddScoped<ChangeEmailDialog>()
			.AddScoped<ChangePasswordDialog>()
			.AddScoped<ClearPasswordsDialog>()
			.AddScoped<CreateUserDialog>()
			.AddScoped<EncryptCopyForDialog>()
			.AddScoped<EncryptDecryptTextDialog>()
			.AddScoped<EnterLicenseDialog>()
			.AddScoped<InputDialog>()
			.AddScoped<LicenseDialog>()
			.AddKeyedTransient<ProgressSplashDialog>("wait")
			.AddKeyedScoped<ProgressSplashDialog>("touch")
			.AddScoped<SignInDialog>()
			.AddScoped<SuggestPasswordDialog>()
			.AddScoped<Slip39CreateSharesDialog>()
			.AddScoped<Slip39ShowSharesDialog>()
			.AddScoped<Slip39CombineSharesDialog>()
			.AddScoped<YubiKeyDialog>()
			.AddScoped<MessageBox>()
			// platform operations, add before explicit calling BuildModelServiceProvider
			.AddSingleton<IAvaloniaPlatform, AvaloniaMacOS>()
			;

		services.ConfigureWords();

		// Culture lookups in AsyncMain go through ModelServices, which relies on this provider
		// having been built.
		return services.BuildModelServiceProvider();
	}

	private static AppBuilder BuildAvaloniaAppWithServices(ServiceProvider container)
	{
		// AppMain is entry -> make this LINQ-less to fail in a special manner if it fails
		return AppBuilder.Configure(() => new App(container))
				   .UsePlatformDetect()
				   .WithInterFont()
				   .LogToTrace()
				   .UseReactiveUI(rx => rx.WithExceptionHandler(new DelegateWitness<Exception>(RxAppDefaultUnhandledExceptionHandler, null, null)))
			;
	}
}
