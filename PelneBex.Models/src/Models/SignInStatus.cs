namespace PelneBex.Models.Models;

/// <summary>
/// Sign in status.
/// </summary>
public enum SignInStatus
{
    /// <summary>
    /// Undetermined state.
    /// </summary>
    None,

    /// <summary>
    /// Sign in successful.
    /// </summary>
    Success,

    /// <summary>
    /// Already signed in.
    /// </summary>
    AlreadySignedIn,

    /// <summary>
    /// Wrong password, try again.
    /// </summary>
    WrongPassword
}
