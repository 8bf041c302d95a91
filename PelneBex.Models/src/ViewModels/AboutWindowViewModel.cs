/*
 * Supplies the about window's content. The splash text, start command, folder paths and SDK
 * version are computed once in the constructor. Extra-password details and CLI tool details are
 * loaded when the view model is activated. Loading starts true outside design mode and becomes
 * false once the CLI information command yields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Properties;
using Gardavex.Licensing;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using static Gardavex.Sdk.Models.XfEncryptedKeys;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class AboutWindowViewModel : ViewModelBase
{
    public AboutWindowViewModel(
        IXfApiFactory apiFactory,
        IEzAppContext ezAppContext,
        IBuildUtc buildUtc,
        IDesign design,
        IEzVersion ezVersion,
        IUsers users,
        IAppLocation appLocation,
        LicenseBlurb licenseBlurb)
    {
        _apiFactory = apiFactory;
        _users = users;

        var isInDesignMode = design.IsInDesignMode;
        // Combines the resource template with the version, runtime, build time converted to local
        // time, the design flag, and the license blurb.
        Splash = Texts.Splash(
            InvariantResources.splash,
            ezVersion.Version,
            ezVersion.Runtime,
            buildUtc.BuildUtcText.ToLocal(),
            isInDesignMode,
            licenseBlurb.ToString());

        // The start arguments are joined with single spaces into one display string, and no
        // argument is quoted.
        EzStartCommand = string.Join(
            ' ',
            XfApiFactory.Start().StartArgs(""));

        RealStartFolderPath = appLocation.RealStartFolderPath;
        // The real start folder is shown only when it differs from the start folder by ordinal
        // string comparison.
        ShouldShowRealStartFolderPath = RealStartFolderPath != appLocation.StartFolderPath;
        CurrentDirectory = Environment.CurrentDirectory;
        AppSettingsDirectory = ezAppContext.TopDirectory.FullName;

        Loading = !isInDesignMode;
    }


    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> subscribe)
    {
        // This call is awaited before the command runs, so CLI loading starts only after password
        // info is gathered; if it throws, the activation task faults and the command never
        // executes.
        await SetExtraPasswordsInfo();

        // The subscription is disposed on deactivation, and Loading turns false only when the
        // command produces a result.
        subscribe(CliToolInformationCommand
            .Execute()
            .Subscribe(_ =>
            {
                Loading = false;
            }));

        return RxVoid.Default;
    }


    [ReactiveCommand]
    private async Task CliToolInformation()
    {
        // Each run creates a new API instance from the factory.
        var cliToolInformation = await _apiFactory.Create().CliToolInformationAsync();

        CliToolSplash = cliToolInformation.CliToolSplash;
        CliToolApiVersion = cliToolInformation.CliToolApiVersion;
        CliToolPath = cliToolInformation.CliToolFullName;
    }


    [Reactive]
    public partial bool? Loading { get; private set; }


    [Reactive]
    [AllowNull]
    public partial string CliToolSplash { get; set; }


    [Reactive]
    [AllowNull]
    public partial string CliToolApiVersion { get; set; }


    [Reactive]
    [AllowNull]
    public partial string CliToolPath { get; set; }


    [Reactive]
    [AllowNull]
    public partial string ExtraPasswordsInfo { get; set; }


    [Reactive]
    [AllowNull]
    public partial string FontInfo { get; set; }


    public string Splash { get; }


    public string EzStartCommand { get; }


    public bool ShouldShowRealStartFolderPath { get; }


    public string RealStartFolderPath { get; }


    public string CurrentDirectory { get; }


    public string AppSettingsDirectory { get; }


    public string SdkApiVersion { get; } = XfSdkVersion.SdkVersion.ToString();


    /// <summary>
    /// ExtraPasswordsInfo stays unset when no user is signed in or when there is nothing to report.
    /// </summary>
    private async Task SetExtraPasswordsInfo()
    {
        if (!_users.IsSignedIn)
        {
            return;
        }

        var extraPasswordsInfo = await GetExtraPasswordsInfo();
        if (extraPasswordsInfo.Length == 0)
        {
            return;
        }

        ExtraPasswordsInfo = extraPasswordsInfo;
    }


    private async Task<string> GetExtraPasswordsInfo()
    {
        var extraCredentials = (await _users.Current.ExtraCredentialsAsync()).Value;
        var extraInfo = new StringBuilder();

        // The passwords sentence is added only when at least one extra password exists.
        if (extraCredentials.Passwords.Count > 0)
        {
            extraInfo.Append(Texts.DecryptionPasswordsAbout(extraCredentials.Passwords.Count));
        }

        // Encrypted keys are flattened across all user keys into one array.
        var userKeys = (await _users.Current.Data.PrivateKeys.LoadAsync()).UserKeys
            .SelectMany(k => k.EncryptedKeys)
            .ToArray();

        if (userKeys.Length == 0)
        {
            return extraInfo.ToString();
        }

        // A separating space is added only when the passwords sentence was already written.
        if (extraInfo.Length > 0)
        {
            extraInfo.Append(' ');
        }

        // For example, three encrypted keys with two unlocked produce PrivateKeysAbout(2, 3).
        var unlocked = userKeys.Count(uk => uk.PrivateKeyStatus == PrivateKeyPassword.Unlocked);

        extraInfo.Append(Texts.PrivateKeysAbout(
            unlocked,
            userKeys.Length));

        return extraInfo.ToString();
    }


    private readonly IXfApiFactory _apiFactory;
    private readonly IUsers _users;
}
