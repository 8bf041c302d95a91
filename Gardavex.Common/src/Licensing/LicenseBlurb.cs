/*
 * Turns a licence status and subscription into display text. The parameterless ToString asks a new
 * ILicense from the locator for both, and the other overload picks one of the five configured
 * texts and fills in its placeholders.
 */
using System.Globalization;
using Gardavex.Licensing.Abstractions;

namespace Gardavex.Licensing.Implementation;

/// <summary>
/// The licence text for a status. The texts may hold {licensee}, {expiration} (local time) and {product}.
/// </summary>
public class LicenseBlurb
{
    private readonly INewLocator _locator;
    private readonly string _unlicensed;
    private readonly string _proceedWithFreeLicense;
    private readonly string _expired;
    private readonly string _licensed;
    private readonly string _notValidForProduct;

    public LicenseBlurb(INewLocator locator, string unlicensed, string proceedWithFreeLicense, string expired, string licensed, string notValidForProduct)
    {
        _locator = locator;
        _unlicensed = unlicensed;
        _proceedWithFreeLicense = proceedWithFreeLicense;
        _expired = expired;
        _licensed = licensed;
        _notValidForProduct = notValidForProduct;
    }

    public override string ToString()
    {
        // Status and subscription are read from the same instance, so the text describes a single
        // licence.
        ILicense license = _locator.New<ILicense>();
        return ToString(license.Status(), license.Subscription());
    }

    public virtual string ToString(LicenseStatus status, LicenseSubscription subscription)
    {
        // Unlicensed and any unlisted value use the unlicensed text; ExpiresSoon has the same
        // value as Valid and shows the licensed text.
        string text = status switch
        {
            LicenseStatus.ProceedWithFreeLicense => _proceedWithFreeLicense,
            LicenseStatus.Expired => _expired,
            LicenseStatus.Valid => _licensed,
            LicenseStatus.Invalid => _notValidForProduct,
            _ => _unlicensed,
        };

        // A null text gives an empty result, and the expiry is shown as a short date in the
        // current culture.
        return (text ?? string.Empty)
            .Replace("{licensee}", subscription.Licensee)
            .Replace("{expiration}", subscription.ExpirationUtc.ToLocalTime().ToString("d", CultureInfo.CurrentCulture))
            .Replace("{product}", subscription.Product);
    }
}
