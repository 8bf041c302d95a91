namespace Gardavex.Common.Models;

/// <summary>
/// Passwords the user added for decryption, stored encrypted as Settings/extra-credentials.axx.
/// </summary>
public sealed class ExtraCredentials
{
    public List<PasswordUsage> Passwords { get; set; } = [];

    public string LastSharePassword { get; set; } = string.Empty;

    public DateTime LastWriteUtc { get; set; }
}

public sealed class PasswordUsage
{
    public string Password { get; set; } = string.Empty;
}
