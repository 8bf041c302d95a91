namespace Gardavex.Common.Models;

/// <summary>
/// The raw licence token, stored as Settings/license.txt.
/// </summary>
public sealed class LicenseData
{
    public LicenseData()
    {
    }

    public LicenseData(string text)
    {
        Text = text;
    }

    public string Text { get; set; } = string.Empty;
}
