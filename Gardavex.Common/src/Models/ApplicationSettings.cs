namespace Gardavex.Common.Models;

/// <summary>
/// Application-wide settings, stored as Configuration/settings.json.
/// </summary>
public sealed class ApplicationSettings
{
    public DateTime LastWriteUtc { get; set; }

    public double GlobalScaleFactor { get; set; } = 1.0;

    /// <summary>
    /// Empty means the system's UI culture.
    /// </summary>
    public string Culture { get; set; } = string.Empty;

    public int NextLocalUserId { get; set; }

    public DateTime? LastUpdateCheckUtc { get; set; }

    public Version LastReleaseNotesSeenVersion { get; set; } = new(0, 0, 0, 0);

    public string LastCliVersionMismatchSeenKey { get; set; } = string.Empty;

    public Version MostRecentVersion { get; set; } = new(0, 0, 0, 0);

    /// <summary>
    /// One of the theme names the application knows: "Light", "Dark" or "Default".
    /// </summary>
    public string Theme { get; set; } = "Default";

    public bool? HidePremium { get; set; }

    /// <summary>
    /// Minutes of inactivity before signing out; 0 means never.
    /// </summary>
    public int InactivityTimeout { get; set; }
}
