/*
 * Supplies every user-facing text of the program as a static string property or method, looked up
 * by name through one shared localizer each time it is read. Plain texts go through Get, texts
 * with arguments go through Format, and a few fixed values such as links and help ids come from
 * InvariantResources through Invariant instead of the localizer. Because nothing is cached, a
 * change of UI culture shows up on the next read of any member. The last methods build composite
 * strings (window title, help link, About splash) out of these texts, so they depend on the same
 * lookups.
 */
using System.Globalization;
using Gardavex.Texts.Properties;
using Gardavex.Texts.Translations;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;

namespace Gardavex.Texts;

/// <summary>
/// The program's texts. Each one is read by key on every access, so the current UI culture applies: a missing
/// translation falls back to the English default, and a missing key shows the key itself. Instances exist only so
/// views can bind to the static members through a view model property.
/// </summary>
public class Texts
{
    /// <summary>
    /// Built once, when the type is first used, and shared by every member; the inner
    /// ResourceManagerStringLocalizer reads the embedded Resources table under the base name
    /// "Gardavex.Texts.Properties.Resources", with a fresh names cache and a NullLogger so lookups
    /// log nothing. Culture is not fixed here: ResourceManagerStringLocalizer picks it at each
    /// lookup, which is what lets the properties below follow the current UI culture.
    /// </summary>
    private static readonly ResourceFallbackLocalizer Localizer = new(new ResourceManagerStringLocalizer(
        Resources.ResourceManager, typeof(Texts).Assembly, "Gardavex.Texts.Properties.Resources", new ResourceNamesCache(), NullLogger.Instance));

    /// <summary>
    /// Only the Value of the LocalizedString is kept, so any not-found flag on it is dropped and
    /// callers cannot tell a real text from a fallback. No arguments are passed, so placeholders in
    /// the text come back unfilled.
    /// </summary>
    private static string Get(string name) => Localizer[name].Value;

    /// <summary>
    /// The arguments go to the localizer's formatting indexer in the order given; ints such as a
    /// count are boxed into the params array, and the resource text must have matching placeholders
    /// for them.
    /// </summary>
    private static string Format(string name, params object[] arguments) => Localizer[name, arguments].Value;

    /// <summary>
    /// A null resource value turns into the property's own name, so a caller still gets a non-null
    /// string; for example, if InvariantResources.SiteUrl were null, SiteUrl would return
    /// "SiteUrl".
    /// </summary>
    private static string Invariant(string? value, string name) => value ?? name;

    /// <summary>
    /// Each property runs a fresh lookup on every read, keyed by its own name through nameof, so
    /// renaming a property also changes the resource key it looks for and needs a matching entry in
    /// the resources.
    /// </summary>
    public static string AboutTitle => Get(nameof(AboutTitle));
    public static string ButtonCancel => Get(nameof(ButtonCancel));
    public static string ButtonCopy => Get(nameof(ButtonCopy));
    public static string ButtonCopyAll => Get(nameof(ButtonCopyAll));
    public static string ButtonCreate => Get(nameof(ButtonCreate));
    public static string ButtonDecrypt => Get(nameof(ButtonDecrypt));
    public static string ButtonEncrypt => Get(nameof(ButtonEncrypt));
    public static string ButtonExit => Get(nameof(ButtonExit));
    public static string ButtonGo => Get(nameof(ButtonGo));
    public static string ButtonNo => Get(nameof(ButtonNo));
    public static string ButtonOk => Get(nameof(ButtonOk));
    public static string ButtonReset => Get(nameof(ButtonReset));
    public static string ButtonRetry => Get(nameof(ButtonRetry));
    public static string ButtonSaveAs => Get(nameof(ButtonSaveAs));
    public static string ButtonWipe => Get(nameof(ButtonWipe));
    public static string ButtonYes => Get(nameof(ButtonYes));
    public static string CliToolApiVersionLabel => Get(nameof(CliToolApiVersionLabel));
    public static string CliToolInformationLabel => Get(nameof(CliToolInformationLabel));
    public static string CliToolPathLabel => Get(nameof(CliToolPathLabel));
    public static string CliVersionMismatchWarning => Get(nameof(CliVersionMismatchWarning));
    public static string Continue => Get(nameof(Continue));
    public static string DialogInputValidationError => Get(nameof(DialogInputValidationError));
    public static string DialogInstructionEnterLicense => Get(nameof(DialogInstructionEnterLicense));
    public static string DialogLabelAppSettingsDirectory => Get(nameof(DialogLabelAppSettingsDirectory));
    public static string DialogLabelCurrentDirectory => Get(nameof(DialogLabelCurrentDirectory));
    public static string DialogLabelRealStartFolder => Get(nameof(DialogLabelRealStartFolder));
    public static string DialogLabelStartCommand => Get(nameof(DialogLabelStartCommand));
    public static string DialogSavePasswordPermanently => Get(nameof(DialogSavePasswordPermanently));
    public static string DialogTextAddPassword => Get(nameof(DialogTextAddPassword));
    public static string DialogTextAllFiles => Get(nameof(DialogTextAllFiles));
    public static string DialogTextClearRecent => Get(nameof(DialogTextClearRecent));
    public static string DialogTextCliApiVersionError => Get(nameof(DialogTextCliApiVersionError));
    public static string DialogTextCliToolNotFound => Get(nameof(DialogTextCliToolNotFound));
    public static string DialogTextDowngradedVersionWarning => Get(nameof(DialogTextDowngradedVersionWarning));
    public static string DialogTextEncryptedFiles => Get(nameof(DialogTextEncryptedFiles));
    public static string DialogTextEnterLicense => Get(nameof(DialogTextEnterLicense));
    public static string DialogTextFileDoesNotExist => Get(nameof(DialogTextFileDoesNotExist));
    public static string DialogTextInsufficientRights => Get(nameof(DialogTextInsufficientRights));
    public static string DialogTextOrphanedDocumentsFiles => Get(nameof(DialogTextOrphanedDocumentsFiles));
    public static string DialogTextPrivateKeysImported => Get(nameof(DialogTextPrivateKeysImported));
    public static string DialogTextRelatedAccess => Get(nameof(DialogTextRelatedAccess));
    public static string DialogTextRemovableDriveFirstWarning => Get(nameof(DialogTextRemovableDriveFirstWarning));
    public static string DialogTextRemovableDriveUnplugWarning => Get(nameof(DialogTextRemovableDriveUnplugWarning));
    public static string DialogTextSystemProtected => Get(nameof(DialogTextSystemProtected));
    public static string DialogTextUnknownPassword => Get(nameof(DialogTextUnknownPassword));
    public static string DialogTextWrongPasswordOpen => Get(nameof(DialogTextWrongPasswordOpen));
    public static string DialogTitleChangeEmail => Get(nameof(DialogTitleChangeEmail));
    public static string DialogTitleCombineShares => Get(nameof(DialogTitleCombineShares));
    public static string DialogTitleCreateShares => Get(nameof(DialogTitleCreateShares));
    public static string DialogTitleEncryptDecryptText => Get(nameof(DialogTitleEncryptDecryptText));
    public static string DialogTitleFetchLicense => Get(nameof(DialogTitleFetchLicense));
    public static string DialogTitleLoadShares => Get(nameof(DialogTitleLoadShares));
    public static string DialogTitleRandomRename => Get(nameof(DialogTitleRandomRename));
    public static string DialogTitleRemovableDrive => Get(nameof(DialogTitleRemovableDrive));
    public static string DialogTitleSelectDestinationFolder => Get(nameof(DialogTitleSelectDestinationFolder));
    public static string DialogTitleSelectFileToOpen => Get(nameof(DialogTitleSelectFileToOpen));
    public static string DialogTitleSelectFilesToDecrypt => Get(nameof(DialogTitleSelectFilesToDecrypt));
    public static string DialogTitleSelectFilesToEncrypt => Get(nameof(DialogTitleSelectFilesToEncrypt));
    public static string DialogTitleSelectFilesToReEncrypt => Get(nameof(DialogTitleSelectFilesToReEncrypt));
    public static string DialogTitleSelectFilesToWipe => Get(nameof(DialogTitleSelectFilesToWipe));
    public static string DialogTitleSelectFolder => Get(nameof(DialogTitleSelectFolder));
    public static string DialogTitleSuggestPassword => Get(nameof(DialogTitleSuggestPassword));
    public static string DialogValidationAlreadySignedIn => Get(nameof(DialogValidationAlreadySignedIn));
    public static string DialogValidationConfirmPassword => Get(nameof(DialogValidationConfirmPassword));
    public static string DialogValidationInvalidEmail => Get(nameof(DialogValidationInvalidEmail));
    public static string DialogValidationPasswordRequired => Get(nameof(DialogValidationPasswordRequired));
    public static string DialogValidationWrongPassword => Get(nameof(DialogValidationWrongPassword));
    public static string DialogYubiKeyChangeConfiguration => Get(nameof(DialogYubiKeyChangeConfiguration));
    public static string DialogYubiKeyDefaultChangeInfo => Get(nameof(DialogYubiKeyDefaultChangeInfo));
    public static string DialogYubiKeyDisable => Get(nameof(DialogYubiKeyDisable));
    public static string DialogYubiKeyEnable => Get(nameof(DialogYubiKeyEnable));
    public static string DialogYubiKeyEnterKeyTitle => Get(nameof(DialogYubiKeyEnterKeyTitle));
    public static string DialogYubiKeyEnterPinTitle => Get(nameof(DialogYubiKeyEnterPinTitle));
    public static string DialogYubiKeyLooking => Get(nameof(DialogYubiKeyLooking));
    public static string DialogYubiKeyManagementKeyDefault => Get(nameof(DialogYubiKeyManagementKeyDefault));
    public static string DialogYubiKeyMissingFeatures => Get(nameof(DialogYubiKeyMissingFeatures));
    public static string DialogYubiKeyNotConnected => Get(nameof(DialogYubiKeyNotConnected));
    public static string DialogYubiKeyNotInitialized => Get(nameof(DialogYubiKeyNotInitialized));
    public static string DialogYubiKeyNotSupported => Get(nameof(DialogYubiKeyNotSupported));
    public static string DialogYubiKeyOnlyTouch => Get(nameof(DialogYubiKeyOnlyTouch));
    public static string DialogYubiKeyOpenSecurity => Get(nameof(DialogYubiKeyOpenSecurity));
    public static string DialogYubiKeyPcscMissing => Get(nameof(DialogYubiKeyPcscMissing));
    public static string DialogYubiKeyPinDefault => Get(nameof(DialogYubiKeyPinDefault));
    public static string DialogYubiKeyPinRequired => Get(nameof(DialogYubiKeyPinRequired));
    /// <summary>
    /// Read through Get with no arguments, so any placeholders in this text come back as they are
    /// and the caller must fill them.
    /// </summary>
    public static string DialogYubiKeyPivSlotUsedFormat => Get(nameof(DialogYubiKeyPivSlotUsedFormat));
    public static string DialogYubiKeyPukDefault => Get(nameof(DialogYubiKeyPukDefault));
    public static string DialogYubiKeySelectMode => Get(nameof(DialogYubiKeySelectMode));
    public static string DialogYubiKeyTouchPrompt => Get(nameof(DialogYubiKeyTouchPrompt));
    public static string DontShowAgain => Get(nameof(DontShowAgain));
    public static string DownloadFreeTrialQuestion => Get(nameof(DownloadFreeTrialQuestion));
    public static string DropOrPasteTitle => Get(nameof(DropOrPasteTitle));
    public static string ExpiredCheckPurchaseWarning => Get(nameof(ExpiredCheckPurchaseWarning));
    public static string ExpiredCheckWarning => Get(nameof(ExpiredCheckWarning));
    public static string FeatureNotFreeInformation => Get(nameof(FeatureNotFreeInformation));
    public static string FeatureNotFreeShortInformation => Get(nameof(FeatureNotFreeShortInformation));
    public static string FeatureNotFreeTitle => Get(nameof(FeatureNotFreeTitle));
    public static string FilesCanceledMessage => Get(nameof(FilesCanceledMessage));
    public static string GetLicenseTooltip => Get(nameof(GetLicenseTooltip));
    public static string HeadingCreateNewUser => Get(nameof(HeadingCreateNewUser));
    public static string HeadingCreateUserFirstTimeSetup => Get(nameof(HeadingCreateUserFirstTimeSetup));
    public static string HeadingEmergencyReset => Get(nameof(HeadingEmergencyReset));
    public static string LabelLast4 => Get(nameof(LabelLast4));
    public static string LabelTheSecret => Get(nameof(LabelTheSecret));
    public static string LicenseNotValidForProductBlurb => Get(nameof(LicenseNotValidForProductBlurb));
    public static string LicensedBlurb => Get(nameof(LicensedBlurb));
    public static string LicensedExpiredBlurb => Get(nameof(LicensedExpiredBlurb));
    public static string MenuEncryptFiles => Get(nameof(MenuEncryptFiles));
    public static string MenuDecryptFiles => Get(nameof(MenuDecryptFiles));
    public static string MenuEncryptFolder => Get(nameof(MenuEncryptFolder));
    public static string MenuDecryptFolder => Get(nameof(MenuDecryptFolder));
    public static string MenuReEncryptFiles => Get(nameof(MenuReEncryptFiles));
    public static string MenuReEncryptFolder => Get(nameof(MenuReEncryptFolder));
    public static string MenuEncryptCopy => Get(nameof(MenuEncryptCopy));
    public static string MenuEncryptCopyFor => Get(nameof(MenuEncryptCopyFor));
    public static string MenuRandomRename => Get(nameof(MenuRandomRename));
    public static string MenuWipeFiles => Get(nameof(MenuWipeFiles));
    public static string MenuClearRecent => Get(nameof(MenuClearRecent));
    public static string MenuSharing => Get(nameof(MenuSharing));
    public static string MenuChangePassword => Get(nameof(MenuChangePassword));
    public static string MenuClearPasswords => Get(nameof(MenuClearPasswords));
    public static string MenuYubiKey => Get(nameof(MenuYubiKey));
    public static string MenuLicense => Get(nameof(MenuLicense));
    public static string MenuFeatures => Get(nameof(MenuFeatures));
    public static string MenuPreferences => Get(nameof(MenuPreferences));
    public static string MenuTheme => Get(nameof(MenuTheme));
    public static string MenuInactivityTimeout => Get(nameof(MenuInactivityTimeout));
    public static string LabelTriesLeft => Get(nameof(LabelTriesLeft));
    public static string WatermarkCurrentPassword => Get(nameof(WatermarkCurrentPassword));
    public static string LabelTotalShares => Get(nameof(LabelTotalShares));
    public static string LabelRequiredShares => Get(nameof(LabelRequiredShares));
    public static string MenuAbout => Get(nameof(MenuAbout));
    public static string MenuClipboardLicense => Get(nameof(MenuClipboardLicense));
    public static string MenuClose => Get(nameof(MenuClose));
    public static string MenuEdit => Get(nameof(MenuEdit));
    public static string MenuEnterLicense => Get(nameof(MenuEnterLicense));
    public static string MenuError => Get(nameof(MenuError));
    public static string MenuExit => Get(nameof(MenuExit));
    public static string MenuFile => Get(nameof(MenuFile));
    public static string MenuHelp => Get(nameof(MenuHelp));
    public static string MenuInactivityNever => Get(nameof(MenuInactivityNever));
    /// <summary>
    /// Returned unformatted for the same reason; the caller supplies the values for any
    /// placeholders.
    /// </summary>
    public static string MenuInactivityTimeoutValueFormat => Get(nameof(MenuInactivityTimeoutValueFormat));
    public static string MenuInfo => Get(nameof(MenuInfo));
    public static string MenuOpen => Get(nameof(MenuOpen));
    public static string MenuOpenRecent => Get(nameof(MenuOpenRecent));
    public static string MenuPaste => Get(nameof(MenuPaste));
    public static string MenuShow => Get(nameof(MenuShow));
    public static string MenuSuggestPassword => Get(nameof(MenuSuggestPassword));
    public static string MenuUser => Get(nameof(MenuUser));
    public static string MessageFileFormatError => Get(nameof(MessageFileFormatError));
    public static string MessageNoCombination => Get(nameof(MessageNoCombination));
    public static string MessageNotEncrypted => Get(nameof(MessageNotEncrypted));
    public static string MessageTextBadLicenseString => Get(nameof(MessageTextBadLicenseString));
    public static string MessageTextConfirmPasteDirectory => Get(nameof(MessageTextConfirmPasteDirectory));
    public static string MessageTextConfirmWipe => Get(nameof(MessageTextConfirmWipe));
    public static string MessageTextForgotPassword => Get(nameof(MessageTextForgotPassword));
    public static string MessageTextLaunchLicensePage => Get(nameof(MessageTextLaunchLicensePage));
    public static string MessageZeroLength => Get(nameof(MessageZeroLength));
    public static string MixedFilesWarning => Get(nameof(MixedFilesWarning));
    public static string NeedInitialsForOpenCountFiles => Get(nameof(NeedInitialsForOpenCountFiles));
    public static string OpenFilesRemain => Get(nameof(OpenFilesRemain));
    public static string OpenFilesRemainMessage => Get(nameof(OpenFilesRemainMessage));
    /// <summary>
    /// Also returned raw through Get, so filling its placeholders is left to the caller.
    /// </summary>
    public static string OperationCanceledFormat => Get(nameof(OperationCanceledFormat));
    public static string PlaceholderLoading => Get(nameof(PlaceholderLoading));
    public static string ReEncryptionDestinationWarning => Get(nameof(ReEncryptionDestinationWarning));
    public static string ReleaseNotesInformation => Get(nameof(ReleaseNotesInformation));
    public static string RequestReviewQuestion => Get(nameof(RequestReviewQuestion));
    public static string SdkApiVersionLabel => Get(nameof(SdkApiVersionLabel));
    public static string SelectShareSignIn => Get(nameof(SelectShareSignIn));
    public static string SignInHeading => Get(nameof(SignInHeading));
    public static string ThemeDark => Get(nameof(ThemeDark));
    public static string ThemeLight => Get(nameof(ThemeLight));
    public static string ThemeSystem => Get(nameof(ThemeSystem));
    public static string ToolTipAddPasswordMore => Get(nameof(ToolTipAddPasswordMore));
    public static string ToolTipCombineSharesMore => Get(nameof(ToolTipCombineSharesMore));
    public static string ToolTipCopySuggested => Get(nameof(ToolTipCopySuggested));
    public static string ToolTipCreateSharesMore => Get(nameof(ToolTipCreateSharesMore));
    public static string ToolTipDecreaseScaleFactor => Get(nameof(ToolTipDecreaseScaleFactor));
    public static string ToolTipEmail => Get(nameof(ToolTipEmail));
    public static string ToolTipEmergencyReset => Get(nameof(ToolTipEmergencyReset));
    public static string ToolTipEncryptDecryptText => Get(nameof(ToolTipEncryptDecryptText));
    public static string ToolTipEncryptDecryptTextMore => Get(nameof(ToolTipEncryptDecryptTextMore));
    public static string ToolTipGetLicenseMore => Get(nameof(ToolTipGetLicenseMore));
    public static string ToolTipHidePassword => Get(nameof(ToolTipHidePassword));
    public static string ToolTipIncreaseScaleFactor => Get(nameof(ToolTipIncreaseScaleFactor));
    public static string ToolTipMasterPassword => Get(nameof(ToolTipMasterPassword));
    public static string ToolTipShowPassword => Get(nameof(ToolTipShowPassword));
    public static string ToolTipSignInMore => Get(nameof(ToolTipSignInMore));
    public static string ToolTipSuggestMasterPassword => Get(nameof(ToolTipSuggestMasterPassword));
    public static string ToolTipViewSharesMore => Get(nameof(ToolTipViewSharesMore));
    public static string ToolTipYubiKeySetupMore => Get(nameof(ToolTipYubiKeySetupMore));
    public static string UnknownAppVersion => Get(nameof(UnknownAppVersion));
    public static string UnlicensedBlurb => Get(nameof(UnlicensedBlurb));
    public static string UpdateCheckInformation => Get(nameof(UpdateCheckInformation));
    public static string UpdateCheckTitle => Get(nameof(UpdateCheckTitle));
    public static string WatermarkConfirmPassword => Get(nameof(WatermarkConfirmPassword));
    public static string WatermarkEmail => Get(nameof(WatermarkEmail));
    public static string WatermarkLast4 => Get(nameof(WatermarkLast4));
    public static string WatermarkPassword => Get(nameof(WatermarkPassword));
    public static string WatermarkPasswordShare => Get(nameof(WatermarkPasswordShare));
    public static string WatermarkPasteLicenseHere => Get(nameof(WatermarkPasteLicenseHere));
    public static string ZeroLengthWarning => Get(nameof(ZeroLengthWarning));

    /// <summary>
    /// These three return exactly what the named property returns, and they perform the same lookup
    /// again on every read, so they follow culture changes just like the original.
    /// </summary>
    public static string DontShowAgainText => DontShowAgain;
    public static string DialogTitleCombineSharesText => DialogTitleCombineShares;
    public static string ToolTipCombineSharesMoreText => ToolTipCombineSharesMore;

    /// <summary>
    /// These values are read from InvariantResources rather than through Localizer, so they do not
    /// go through the culture-aware lookup; each falls back to its property name when the resource
    /// is null.
    /// </summary>
    public static string CliVersionMismatchHelpId => Invariant(InvariantResources.CliVersionMismatchHelpId, nameof(CliVersionMismatchHelpId));
    public static string DisplayNameProgram => Invariant(InvariantResources.DisplayNameProgram, nameof(DisplayNameProgram));
    public static string EzFeaturesUrl => Invariant(InvariantResources.EzFeaturesUrl, nameof(EzFeaturesUrl));
    /// <summary>
    /// Returned as stored, placeholders included; the caller must format it before use as a link.
    /// </summary>
    public static string GetLicenseUrlFormat => Invariant(InvariantResources.GetLicenseUrlFormat, nameof(GetLicenseUrlFormat));
    public static string LicenseHelpId => Invariant(InvariantResources.LicenseHelpId, nameof(LicenseHelpId));
    public static string PasswordResetId => Invariant(InvariantResources.PasswordResetId, nameof(PasswordResetId));
    public static string ReleaseNotesUrl => Invariant(InvariantResources.ReleaseNotesUrl, nameof(ReleaseNotesUrl));
    public static string RequestReviewUrl => Invariant(InvariantResources.RequestReviewUrl, nameof(RequestReviewUrl));
    public static string SiteUrl => Invariant(InvariantResources.SiteUrl, nameof(SiteUrl));
    public static string TurnDebugOff => Invariant(InvariantResources.TurnDebugOff, nameof(TurnDebugOff));
    public static string TurnDebugOn => Invariant(InvariantResources.TurnDebugOn, nameof(TurnDebugOn));
    /// <summary>
    /// Like GetLicenseUrlFormat, returned as stored for the caller to fill in.
    /// </summary>
    public static string UrlDownloadGardavexFormat => Invariant(InvariantResources.UrlDownloadGardavexFormat, nameof(UrlDownloadGardavexFormat));

    /// <summary>
    /// The given message becomes the only argument, so the resource text may place it with one
    /// placeholder.
    /// </summary>
    public static string Confirmation(string message) => Format(nameof(Confirmation), message);

    /// <summary>
    /// The count is the only argument; for example, a count of 3 is passed as the single value 3
    /// into the text named DecryptionPasswordsAbout.
    /// </summary>
    public static string DecryptionPasswordsAbout(int count) => Format(nameof(DecryptionPasswordsAbout), count);

    /// <summary>
    /// Same pattern: one int argument, passed as is with no pluralisation logic here, so any
    /// singular or plural handling must live in the resource text.
    /// </summary>
    public static string LabelClearPasswords(int count) => Format(nameof(LabelClearPasswords), count);

    /// <summary>
    /// One int argument; the method makes no decision about how large the count is, that is left to
    /// the caller.
    /// </summary>
    public static string MessageTextConfirmManyFiles(int count) => Format(nameof(MessageTextConfirmManyFiles), count);

    /// <summary>
    /// One int argument filled into the text named ViewSharesDescriptionFormat.
    /// </summary>
    public static string ViewSharesDescriptionFormat(int count) => Format(nameof(ViewSharesDescriptionFormat), count);

    /// <summary>
    /// One int argument filled into the text named FilesOpen.
    /// </summary>
    public static string FilesOpen(int count) => Format(nameof(FilesOpen), count);

    /// <summary>Used as a progress bar's text format, so the text must hold no unescaped braces.</summary>
    public static string FilesProcessedMessage(int count) => Format(nameof(FilesProcessedMessage), count);

    /// <summary>
    /// expiresLocal is already a string, so no date or time formatting happens here; the caller
    /// decides how the expiry moment is written.
    /// </summary>
    public static string DialogTextExpiresSoonInfo(string expiresLocal) => Format(nameof(DialogTextExpiresSoonInfo), expiresLocal);

    /// <summary>
    /// The link is passed through as the single argument; this method does not check or change it.
    /// </summary>
    public static string DialogYubiKeyRedistributableMissing(string link) => Format(nameof(DialogYubiKeyRedistributableMissing), link);

    /// <summary>
    /// Argument order matters: unlocked comes first and total second, so PrivateKeysAbout(2, 5)
    /// passes 2 then 5 to the resource text.
    /// </summary>
    public static string PrivateKeysAbout(int unlocked, int total) => Format(nameof(PrivateKeysAbout), unlocked, total);

    /// <summary>The window title: program name and version, and the email when signed in.</summary>
    public static string EzTitle(Version version, bool isSignedIn, string email) => isSignedIn
        ? Format(nameof(EzTitle), DisplayNameProgram, version, email)
        : $"{DisplayNameProgram} {version}";

    /// <summary>
    /// The help page, optionally at a fragment: one starting with '#' is appended as is, any other (a help id) as
    /// the fragment.
    /// </summary>
    public static string GardavexHelpUrl(string fragment = "")
    {
        // The base link comes through Invariant, so a null resource would leave the literal name
        // "GardavexHelpUrl" as the base.
        var url = Invariant(InvariantResources.GardavexHelpUrl, nameof(GardavexHelpUrl));
        // Traces: "" gives url unchanged, "#intro" gives url + "#intro", and "licence" gives url +
        // "#licence". An empty string is checked first so fragment[0] is never read on it;
        // fragment itself must not be null, or reading Length throws.
        return fragment.Length == 0 || fragment[0] == '#' ? url + fragment : url + "#" + fragment;
    }

    /// <summary>
    /// Fills the About splash template's placeholders {program}, {version}, {runtime}, {buildutc} and {blurb}. In a
    /// designer there is no licence state, so the blurb is left out.
    /// </summary>
    public static string Splash(string template, Version version, string runtime, string buildUtcLocal, bool isInDesignMode, string blurb) =>
        template
            .Replace("{program}", DisplayNameProgram, StringComparison.OrdinalIgnoreCase)
            .Replace("{version}", version.ToString(), StringComparison.OrdinalIgnoreCase)
            .Replace("{runtime}", runtime, StringComparison.OrdinalIgnoreCase)
            .Replace("{buildutc}", buildUtcLocal, StringComparison.OrdinalIgnoreCase)
            .Replace("{blurb}", isInDesignMode ? string.Empty : blurb, StringComparison.OrdinalIgnoreCase);
}
