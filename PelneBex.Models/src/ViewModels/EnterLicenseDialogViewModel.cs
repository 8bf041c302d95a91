/*
 * Lets the user paste or type a license, shows what it grants, and allows confirming only a usable
 * one. On activation, each change of LicenseString is reduced to a candidate by the
 * license-candidates service. The license service then resolves that candidate into either
 * LicenseInfoText or Error. Activation then pre-fills LicenseString from the clipboard, which runs
 * that same pipeline. CanEnterLicense watches LicenseString and Error, so the enter command
 * follows the pipeline's result.
 */
using ReactiveUI.SourceGenerators;
using ReactiveUI.Primitives.Extensions;

namespace PelneBex.Models.ViewModels;

public partial class EnterLicenseDialogViewModel : ViewModelBase
{
    private readonly Gardavex.Licensing.Abstractions.ILicenseCandidates licenseCandidates;
    private readonly Gardavex.Licensing.Abstractions.ILicense license;
    private readonly Gardavex.Licensing.Implementation.LicenseBlurb licenseBlurb;
    [Reactive] public partial string LicenseString { get; set; }
    [Reactive] public partial string LicenseInfoText { get; set; }
    [Reactive] public partial string Error { get; set; }
    public EnterLicenseDialogViewModel(Gardavex.Licensing.Abstractions.ILicenseCandidates licenseCandidates, Gardavex.Licensing.Abstractions.ILicense license, Gardavex.Licensing.Implementation.LicenseBlurb licenseBlurb)
    {
        LicenseString = string.Empty;
        LicenseInfoText = string.Empty;
        Error = string.Empty;
        this.licenseCandidates = licenseCandidates;
        this.license = license;
        this.licenseBlurb = licenseBlurb;
    }
    // ViewModelBase
    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> d)
    {
        // The subscription is set up before CheckClipboardAsync runs, so the value it writes
        // reaches the pipeline.
        d(this.ObserveAny(vm => vm.LicenseString)
            .Select(ParseLicenseString)
            .SelectAsync(DisplayLicenseInfoTextAsync)
            .Subscribe());
        await CheckClipboardAsync();
        return RxVoid.Default;
    }
    /// <summary>
    /// The emitted value is ignored and the current LicenseString is read instead, so the candidate
    /// always comes from the latest text.
    /// </summary>
    private string ParseLicenseString(RxVoid _) => this.licenseCandidates.ExtractCandidate(LicenseString);
    private async Task<RxVoid> DisplayLicenseInfoTextAsync(string candidate)
    {
        (string LicenseInfoText, string Error) texts = await GetLicenseInfoText(candidate);
        LicenseInfoText = texts.LicenseInfoText;
        Error = texts.Error;
        return RxVoid.Default;
    }
    [ReactiveCommand]
    private void Cancel()
    {
    }
    [ReactiveCommand(CanExecute = nameof(CanEnterLicense))]
    private bool EnterLicense() => true;
    /// <summary>
    /// Enabled only when no error is shown and the text yields a non-empty candidate. For example,
    /// an empty field gives an empty candidate and keeps the command disabled even though Error is
    /// empty.
    /// </summary>
    private IObservable<bool> CanEnterLicense() => this.ObserveAnySync(vm => vm.LicenseString, vm => vm.Error).Select(_ => Error.Length == 0 && this.licenseCandidates.ExtractCandidate(LicenseString).Length > 0);
    public async Task CheckClipboardAsync()
    {
        Gardavex.Licensing.Abstractions.ILicenseCandidates licenseCandidates = this.licenseCandidates;
        string text = await Clipboard.GetTextAsync();
        // The field receives the extracted candidate rather than the raw clipboard text.
        LicenseString = licenseCandidates.ExtractCandidate(text);
    }
    private async Task<(string LicenseInfoText, string Error)> GetLicenseInfoText(string candidate)
    {
        // An empty candidate clears both texts instead of reporting a bad license.
        if (candidate.Length == 0)
        {
            return (string.Empty, string.Empty);
        }
        string license = await this.license.GetBestValidLicenseTokenAsync([candidate]);
        Gardavex.Licensing.Implementation.LicenseSubscription subscription = this.license.Subscription(license);
        // An Empty subscription means the returned token did not map to a subscription, and this
        // is reported as a bad license string.
        if (subscription == Gardavex.Licensing.Implementation.LicenseSubscription.Empty)
        {
            return (string.Empty, Gardavex.Texts.Texts.MessageTextBadLicenseString);
        }
        Gardavex.Licensing.Abstractions.LicenseStatus status = this.license.Status(subscription);
        string subscriptionText = this.licenseBlurb.ToString(status, subscription);
        // The same blurb goes to LicenseInfoText for a Valid status and to Error for any other
        // status, which also disables EnterLicense.
        return status switch
        {
            Gardavex.Licensing.Abstractions.LicenseStatus.Valid => (subscriptionText, string.Empty),
            _ => (string.Empty, subscriptionText)
        };
    }
}
