namespace Gardavex.Common.Models;

/// <summary>
/// The YubiKeys that can unlock a user's password.
/// </summary>
public sealed class YubiKeyConfiguration
{
    public List<YubiKeyData> Keys { get; set; } = [];
}

public sealed class YubiKeyData
{
    public string SerialNumber { get; set; } = string.Empty;

    /// <summary>
    /// The PIV slot, two hex digits.
    /// </summary>
    public string Slot { get; set; } = string.Empty;

    public string EncryptedPassword { get; set; } = string.Empty;

    public ProtectionMode Mode { get; set; }
}

/// <summary>
/// How a YubiKey guards its slot. The default, Undefined, means not configured.
/// </summary>
public enum ProtectionMode
{
    Undefined = 0,
    None,
    Open,
    Touch,
    PinTouch,
    Ask,
}
