namespace PelneBex.Models.StringProtection;

/// <summary>
/// Tells the interaction callback why the user is needed, so it can show a suitable prompt;
/// Complete marks the end of an interaction.
/// </summary>
public enum ProtectionCallbackReason
{
    /// <summary>
    /// Nothing special. Prompt for PIN for PIV.
    /// </summary>
    None,

    /// <summary>
    /// PIN is required for PIV.
    /// </summary>
    Pin,

    /// <summary>
    /// Unblocking key is required to unblock PIN for PIV.
    /// </summary>
    Key,

    /// <summary>
    /// Secure hardware device requires user action.
    /// </summary>
    Touch,

    /// <summary>
    /// Done!
    /// </summary>
    Complete,

    /// <summary>
    /// The names the views switch on, one for each reason above.
    /// </summary>
    CollectPin = Pin,

    CollectKey = Key,

    CancelTouchCollection = Touch,

    DismissTouchCollection = Complete
}
