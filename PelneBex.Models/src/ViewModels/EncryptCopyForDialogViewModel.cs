/*
 * Backs a dialog that takes a sharing password, rates its strength and hands it to the current
 * user to produce credentials. On activation it reads the license status, the main window's
 * HidePremium flag, the user's settings and the last share password. It also wires observers that
 * keep the mask character, the strength and the main window flag in step with edits. Commands
 * suggest a password, toggle masking and store the save-permanently choice in settings, raising an
 * interaction instead when unlicensed.
 */
using PelneBex.Models.Operations;
using PelneBex.Models.Abstractions;
using ReactiveUI;
using ReactiveUI.Primitives;
using Gardavex.Common.Models;
using Gardavex.Licensing.Abstractions;
using Gardavex.Common.Abstractions;
using Gardavex.Sdk.Models;
using ReactiveUI.SourceGenerators;
using System.Collections;
namespace PelneBex.Models.ViewModels;

public partial class EncryptCopyForDialogViewModel(
    ILicense license, IUsers users, IStrengthMeter strengthMeter, RandomNameGenerator randomNameGenerator
    , IDesign design, MainWindowViewModel mainWindowViewModel) : ViewModelBase
{
    [Reactive] string password = string.Empty;
    [Reactive] IList? publicKeys = new ArrayList { "user1@mail.example", "user2@mail.example" };
    
    [Reactive(SetModifier = AccessModifier.Private)] bool? showPublicKeys;
    [Reactive] string? passwordChar = "●";
    [Reactive] bool? showingPassword;
    [Reactive(SetModifier = AccessModifier.Private)] bool? isLicensed;
    [Reactive] bool? hidePremium;
    [Reactive] bool? savePermanently;
    /// <summary>
    /// In design mode the meter starts at 50; otherwise it stays at 0 until the password observer
    /// runs.
    /// </summary>
    [Reactive] int passwordStrength = design.IsInDesignMode? 50 : 0;

    public Interaction<RxVoid, RxVoid> FeatureNotFreeInteraction { get; } = new(null);
    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        ShowPublicKeys = design.IsInDesignMode;
        IsLicensed = license.Status() == LicenseStatus.Valid;

        c(this.ObserveAny(nameof(ShowingPassword)).Subscribe(_ =>
        {
            // An empty mask character shows the password as plain text.
            PasswordChar = ShowingPassword == true ? string.Empty : "●";
        }));
        
        c(this.ObserveAny(nameof(Password)).Subscribe(_ =>
        {
            PasswordStrength = strengthMeter.StrengthPercent(Password);
        }));
        // Notifications after the first are copied back to the main window, as true only when the
        // dialog value is exactly true.
        c(this.ObserveAny(nameof(HidePremium)).Skip(1).Subscribe(_ =>
        {
            mainWindowViewModel.HidePremium = HidePremium == true;
        }));
        HidePremium = mainWindowViewModel.HidePremium;
        
        var user = users.Current.Data;
        var settings = (await user.SettingsAsync()).Value;
        // Saving defaults to on when the setting is null, but only for licensed users: licensed
        // with null gives true, unlicensed always gives false.
        SavePermanently = IsLicensed == true && (settings.SaveAddedPasswords ?? true);
        Password = (await users.Current.ExtraCredentialsAsync()).Value.LastSharePassword;

        return RxVoid.Default;
    }
    
    [ReactiveCommand]
    void Cancel()
    {
    }
    
    [ReactiveCommand(CanExecute = nameof(CanEncryptFor))]
    async Task<XfCredentials> EncryptFor() => await users.Current.UseExtraSharingPasswordAsync(Password, SavePermanently ==true);
    /// <summary>
    /// The command is enabled only while the password is non-empty.
    /// </summary>
    IObservable<bool> CanEncryptFor =>
        this.ObserveAnySync(nameof(Password)).Select(_ => Password).Select(pw => pw.Length > 0);
    
    [ReactiveCommand]
    void SuggestPassword()
    {
        Password = randomNameGenerator.StrongPassword();
        ShowingPassword = true;
    }
    
    [ReactiveCommand]
    void ShowHidePassword()
    {
        // Null counts as hidden, so the first toggle reveals the password.
        ShowingPassword = ShowingPassword != true;
    }
    
    [ReactiveCommand]
    async Task SaveInSettings()
    {
        // Turning saving on without a license clears the choice and asks the view to show the
        // not-free notice, leaving settings untouched.
        if (SavePermanently == true && IsLicensed != true)
        {
            SavePermanently = false;
            await FeatureNotFreeInteraction.Handle(RxVoid.Default).ToTask();
            return;
        }

        // The edit is disposed asynchronously when the method ends, after the flag is written.
        await using var user = (await users.Current.Data.SettingsAsync()).BeginEdit();
        user.Value.SaveAddedPasswords = SavePermanently;
    }
}
