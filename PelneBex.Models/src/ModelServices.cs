/*
 * Registers the application's services in a dependency injection container, builds them once into
 * a static provider, and offers static helpers that resolve from that provider. Dialog view models
 * are scoped, most infrastructure services are singletons, and a few workers are transient.
 * Several factory registrations call New<T> themselves, so they work only after
 * BuildModelServiceProvider has stored the provider. The required order is AddModelServices, then
 * the build, then any resolution. NewLocator puts the same static lookup behind INewLocator for
 * code that takes a locator instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Splat;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Data;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using PelneBex.Models.Properties;
using PelneBex.Models.StringProtection;
using PelneBex.Models.ViewModels;
using Gardavex.Licensing;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Texts;
using Gardavex.Words;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Implementation;

namespace PelneBex.Models;

public static class ModelServices
{
    /// <summary>
    /// The product identifiers passed to the License registration below, so a license is checked
    /// against this list.
    /// </summary>
    private static readonly string[] ValidProducts = ["ez"];

    private static string[] LicensePublicKeys(IBuildUtc buildUtc)
    {
        // Beta, GPL and debug builds accept licenses signed with the test key as well as the
        // production key; any other build accepts only the production key.
        if (buildUtc.IsBetaBuild || buildUtc.IsGplBuild || buildUtc.IsDebugBuild)
        {
            return [InvariantResources.LicensePublicKeyProduction, InvariantResources.LicensePublicKeyTest];
        }

        return [InvariantResources.LicensePublicKeyProduction];
    }

    public static IServiceCollection AddModelServices(this IServiceCollection serviceCollection, Type programType)
    {
        serviceCollection.AddSingleton<LicenseBlurb>(_ => new LicenseBlurb(new NewLocator(), Texts.UnlicensedBlurb, Texts.UnlicensedBlurb, Texts.LicensedExpiredBlurb, Texts.LicensedBlurb, Texts.LicenseNotValidForProductBlurb));
        serviceCollection.AddScoped<AboutWindowViewModel>();
        serviceCollection.AddScoped<AddPasswordDialogViewModel>();
        serviceCollection.AddScoped<ChangeEmailDialogViewModel>();
        serviceCollection.AddScoped<ChangePasswordDialogViewModel>();
        serviceCollection.AddScoped<ClearPasswordsDialogViewModel>();
        serviceCollection.AddScoped<CreateUserDialogViewModel>();
        serviceCollection.AddScoped<EncryptCopyForDialogViewModel>();
        serviceCollection.AddScoped<EncryptDecryptTextViewModel>();
        serviceCollection.AddScoped<EnterLicenseDialogViewModel>();
        serviceCollection.AddScoped<InputDialogViewModel>();
        serviceCollection.AddScoped<LicenseDialogViewModel>();
        serviceCollection.AddScoped<MessageBoxViewModel>();
        serviceCollection.AddScoped<ProgressSplashDialogViewModel>();
        serviceCollection.AddScoped<SignInDialogViewModel>();
        serviceCollection.AddScoped<SuggestPasswordDialogViewModel>();
        serviceCollection.AddScoped<YubiKeyDialogViewModel>();
        serviceCollection.AddScoped<Slip39CreateSharesDialogViewModel>();
        serviceCollection.AddScoped<Slip39ShowSharesDialogViewModel>();
        serviceCollection.AddScoped<Slip39CombineSharesDialogViewModel>();

        serviceCollection.AddTransient<SignIn>();
        serviceCollection.AddTransient<TextEncryptionDecryption>();

        // This registration is transient, so each resolution reads the current CLI license, config
        // directory and crash log name. The DebugCli check is passed as a lambda and is only
        // evaluated when the factory invokes it.
        serviceCollection.AddTransient<IXfApiFactory>(_ => new XfApiFactory(New<EzCliJwtLicense>().License, () => New<DebugCli>().Enabled, New<IEzAppContext>().ConfigDirectory.FullName, New<IEzAppContext>().CurrentLogName("cli-crash"), RxSchedulers.TaskpoolScheduler, RxSchedulers.MainThreadScheduler));
        serviceCollection.AddTransient<IOpenFilesCache, OpenFilesCache>();
        serviceCollection.AddSingleton<IAppLocation, AppLocation>();

        serviceCollection.AddSingleton<TransformFactory>();

        serviceCollection.AddSingleton<AppViewModel>();
        serviceCollection.AddSingleton<MainWindowViewModel>();
        serviceCollection.AddSingleton<IYubiKeyPivProtectionFactory, YubiKeyPivProtectionFactory>();
        serviceCollection.AddSingleton<IUsers, Users>();
        serviceCollection.AddSingleton<IUserFactory, UserFactory>();
        serviceCollection.AddSingleton<IStrengthMeter, StrengthMeter>();
        // The strength meter's entropy estimate, and the password and name generator on the trigrams below.
        serviceCollection.ConfigureWords();
        serviceCollection.AddSingleton<RandomNameGenerator>();
        // The trigram table is deserialized from the embedded JSON only when the singleton is
        // first requested, using the source-generated context. The result is assumed to be
        // non-null.
        serviceCollection.AddSingleton(_ => JsonSerializer.Deserialize(InvariantResources.trigrams_en_json, SourceGenerationContext.Default.Trigrams)!);
        serviceCollection.AddSingleton<IPrivateKeysFactory, PrivateKeysFactory>();
        serviceCollection.AddSingleton<IOpenProcessMonitor, OpenProcessMonitor>();
        serviceCollection.AddSingleton<INewLocator, NewLocator>();
        serviceCollection.AddSingleton<ILicenseExpiration, LicenseExpirationByCurrentTime>();
        serviceCollection.AddSingleton<ILicenseCandidates, LicenseCandidates>();
        // The public key set depends on the build kind, so the build information is resolved when
        // this singleton is first created.
        serviceCollection.AddSingleton<ILicense>(_ => new Gardavex.Licensing.Implementation.License(new NewLocator(), "support@vendor.example", "lic.vendor.example", LicensePublicKeys(New<IBuildUtc>()), ValidProducts));
        serviceCollection.AddSingleton<IFileShellOpen, FileShellOpen>();
        serviceCollection.AddSingleton<IGardavexDataStore, EzDataStore>();
        serviceCollection.AddSingleton<EzUserDataStoreFactory>();
        serviceCollection.AddSingleton<IModelPlatform, PlatformMacOS>();
        serviceCollection.AddSingleton<ISystemGlobal, SystemGlobalMacOS>();
        serviceCollection.AddSingleton<IEzAppContext, EzAppContext>();
        serviceCollection.AddSingleton<IClientServer, NamedPipeClientServer>();
        serviceCollection.AddSingleton<Inactivity>();
        // programType is captured here and passed to BuildUtc, which is then wrapped in
        // EzBuildUtc.
        serviceCollection.AddSingleton<IBuildUtc>(_ => new EzBuildUtc(new BuildUtc(programType)));
        serviceCollection.AddSingleton<EzCliJwtLicense>();
        serviceCollection.AddSingleton<DebugCli>();
        serviceCollection.AddSingleton<Cultures>(services =>
        {
            // The culture name is not fixed at registration. Each time Cultures invokes the
            // lambda, it resolves the platform service and reads its current culture name.
            return new Cultures(() => New<IModelPlatform>().CultureName);
        });
        serviceCollection.AddSingleton<IProtectedPayload, ProtectedPayload>();
        // Registering the system clock lets consumers get the current time through injection
        // instead of reading it directly.
        serviceCollection.AddSingleton<TimeProvider>(_ => TimeProvider.System);

        return serviceCollection;
    }

    /// <summary>
    /// This provider is shared by every static helper below and stays null until
    /// BuildModelServiceProvider runs. Calling the helpers before that fails on the null provider.
    /// </summary>
    private static ServiceProvider? _serviceProvider = null;

    public static ServiceProvider BuildModelServiceProvider(this IServiceCollection serviceCollection)
    {
        // Passing true turns on scope validation. Scoped view models then cannot be resolved from
        // the root through New<T>; they must come through Scope() and Scoped<T>. Building again
        // replaces the stored provider.
        _serviceProvider = serviceCollection.BuildServiceProvider(true);

        return _serviceProvider;
    }

    /// <summary>
    /// Get a scope that can then resolve any scoped services
    /// </summary>
    public static AsyncServiceScope Scope()
    {
        return _serviceProvider!.CreateAsyncScope();
    }

    public static T New<T>()
    {
        // GetService returns null for an unregistered type, so the null-coalescing throw turns a
        // missing registration into an InvalidOperationException that names the type.
        return _serviceProvider!.GetService<T>()!
               ?? throw new InvalidOperationException($"Please register {typeof(T)} in the service provider.");
    }
    /// <summary>
    /// Resolves from the given scope's provider, which is where the scoped dialog view models must
    /// come from.
    /// </summary>
    public static T Scoped<T>(IServiceScope serviceScope)
    {
        return serviceScope.ServiceProvider.GetService<T>()
               ?? throw new InvalidOperationException($"Please register {typeof(T)} as scoped in the service provider.");
    }
    public static T Scoped<T>(IServiceScope serviceScope, string key)
    {
        // Same as the overload above, but it looks the service up by key.
        return serviceScope.ServiceProvider.GetKeyedService<T>(key)
               ?? throw new InvalidOperationException($"Please register {typeof(T)} with key {key} in the service provider.");
    }
}

/// <summary>
/// Routes INewLocator requests to ModelServices.New, so it depends on the same static provider
/// having been built.
/// </summary>
internal class NewLocator : INewLocator
{
    public T New<T>() where T : class
    {
        return ModelServices.New<T>();
    }
}
