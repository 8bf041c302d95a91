namespace PelneBex.Models.Models;

/// <summary>
/// Dialog you don't want see again. Values are hard coded in persistent user settings: do not change.
/// </summary>
[Flags]
public enum DontShowAgain
{
    /// <summary>
    /// Values combine as bits, so one stored integer holds every choice; each new member needs the
    /// next unused power of two.
    /// </summary>
    None = 0,
    /// <summary>
    /// A box that always shows: no checkbox, nothing stored.
    /// </summary>
    Never = None,
    ManyFilesWarning = 1 << 0,
    PasteDirectoryWarning = 1 << 1,
    WipeFilesWarning = 1 << 2,
    ClearRecentListWarning = 1 << 3,
    MixedFilesWarning = 1 << 4,
    RemovableDriveWarning = 1 << 5,
    ZeroLengthWarning = 1 << 6,
    ExpiresSoonInformation = 1 << 7,
    ReleaseNotesInformation = 1 << 8,
    ReviewRequest = 1 << 9,
    /// <summary>
    /// Bit 10 has the value 1024; removing or renumbering members changes what stored settings
    /// mean.
    /// </summary>
    CliVersionMismatchWarning = 1 << 10,
    ManyFiles = ManyFilesWarning,
    PasteDirectory = PasteDirectoryWarning,
    Wipe = WipeFilesWarning,
    ClearRecent = ClearRecentListWarning,
    MixedFiles = MixedFilesWarning,
    RemovableDrive = RemovableDriveWarning,
    ZeroLength = ZeroLengthWarning,
    ExpiresSoon = ExpiresSoonInformation,
    ReleaseNotes = ReleaseNotesInformation,
    RequestReview = ReviewRequest,
    CliVersionMismatch = CliVersionMismatchWarning,
}
