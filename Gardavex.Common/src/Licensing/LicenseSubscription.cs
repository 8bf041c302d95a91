using Gardavex.Licensing.Abstractions;

namespace Gardavex.Licensing.Implementation;

public class LicenseSubscription
{
    /// <summary>
    /// The one instance meaning "no licence"; callers compare against it by reference.
    /// </summary>
    public static readonly LicenseSubscription Empty = new(DateTime.MinValue, string.Empty, string.Empty, LicenseType.None);

    public LicenseSubscription(DateTime expirationUtc, string licensee, string product, LicenseType licenseType)
    {
        ExpirationUtc = expirationUtc;
        Licensee = licensee;
        Product = product;
        LicenseType = licenseType;
    }

    public DateTime ExpirationUtc { get; }

    /// <summary>
    /// The licensee's e-mail address.
    /// </summary>
    public string Licensee { get; }

    public string Product { get; }

    public LicenseType LicenseType { get; }
}
