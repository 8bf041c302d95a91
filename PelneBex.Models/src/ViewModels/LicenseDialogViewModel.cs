/*
 * Collects the last four digits to send, with the current user's email, to a web page for getting
 * a license, and can also open the license help page. The Last4 format error stays hidden until a
 * License attempt fails. That failure turns ValidationEnabled on, so the validation rule starts
 * checking Last4.
 */
using System.Text.RegularExpressions;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Models;

namespace PelneBex.Models.ViewModels;

public partial class LicenseDialogViewModel : ViewModelBase
{
    private readonly PelneBex.Models.Abstractions.IUsers users;
    private readonly PelneBex.Models.Abstractions.IFileShellOpen fileShellOpen;
    [Reactive] public partial string Email { get; set; }
    [Reactive] public partial string Last4 { get; set; }
    [Reactive] public partial bool? ValidationEnabled { get; set; }
    public LicenseDialogViewModel(PelneBex.Models.Abstractions.IUsers users, PelneBex.Models.Abstractions.IFileShellOpen fileShellOpen)
    {
        Email = string.Empty;
        Last4 = string.Empty;
        this.users = users;
        this.fileShellOpen = fileShellOpen;
    }
    protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> d)
    {
        // First throws if the current user has no encrypted key pairs, so activation needs at
        // least one. Only the first pair's email is used.
        Email = this.users.Current.Data.EncryptedKeyPairs.First().Email;
        d(Last4Validation());
        return Task.FromResult(RxVoid.Default);
    }
    [ReactiveCommand]
    private void Help()
    {
        this.fileShellOpen.Open(new Uri(Gardavex.Texts.Texts.GardavexHelpUrl(Gardavex.Texts.Texts.LicenseHelpId)));
    }
    [ReactiveCommand]
    private void Cancel()
    {
    }
    [ReactiveCommand]
    private bool License()
    {
        if (!IsLast4Valid(Last4))
        {
            // Turning validation on makes the rule report the bad value from this point, and the
            // page is not opened.
            ValidationEnabled = true;
            return false;
        }
        // Email and Last4 are escaped as query values, so the page receives them as typed.
        this.fileShellOpen.Open(new Uri(string.Format(Gardavex.Texts.Texts.GetLicenseUrlFormat, Uri.EscapeDataString(Email), Uri.EscapeDataString(Last4))));
        return true;
    }
    private IDisposable Last4Validation()
    {
        static bool validate(LicenseDialogViewModel vm)
        {
            // When ValidationEnabled is null or false, any value passes.
            return (vm.ValidationEnabled.GetValueOrDefault() == false) || IsLast4Valid(vm.Last4);
        }
        return ValidationHelperExtensions.ValidationRule(this, nameof(Last4), this.ObserveAnySync(vm => vm.Last4, vm => vm.ValidationEnabled).Select(_ => validate(this)), "not-shown");
    }
    /// <summary>
    /// An empty string or exactly four digits passes. For example, "" and "1234" pass, while "123"
    /// and "12a4" fail, so an empty Last4 also lets License open the page.
    /// </summary>
    private static bool IsLast4Valid(string s) => s.Length == 0 || Last4ValidationRegex().IsMatch(s);
    [GeneratedRegex(@"^\d{4}$")]
    private static partial Regex Last4ValidationRegex();
}
