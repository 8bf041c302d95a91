namespace Gardavex.Common.Models;

/// <summary>
/// One user's settings, stored as Settings/settings.json in the user's folder.
/// </summary>
public sealed class UserSettings
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");

    public DateTime LastWriteUtc { get; set; }

    public string UserDisplayName { get; set; } = string.Empty;

    public int LocalUserId { get; set; }

    public bool? SaveAddedPasswords { get; set; }

    /// <summary>
    /// The dismissed messages, comma separated; null when none.
    /// </summary>
    public string? DontShowAgain { get; set; }

    public int? NextReviewFromFirstStart { get; set; }

    public bool? TrialDeclined { get; set; }

    public DateTime? ExpiredInformedUtc { get; set; }

    public DateTime? FirstStartUtc { get; set; }

    public YubiKeyConfiguration YubiKeyConfiguration { get; set; } = new();
}
