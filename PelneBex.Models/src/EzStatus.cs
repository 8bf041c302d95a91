namespace PelneBex.Models;

/// <summary>
/// Values that represent Gardavex Ez statuses.
/// </summary>
internal enum EzStatus
{
    /// <summary>
    /// None is the default value and means no status has been set.
    /// </summary>
    None,
    InsufficientRights,
    NonExisting,
    SystemProtected,
    WrongPassword,
    NotEncrypted,
    ZeroLength,
    RelatedAccess
}
