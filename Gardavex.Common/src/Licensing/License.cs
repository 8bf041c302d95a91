/*
 * Chooses and holds the licence from a set of candidate tokens. LoadFromAsync runs every candidate
 * through GetBestValidLicenseTokenAsync, which verifies each one with VerifyAsync and ranks the
 * verified ones with IsBetter; the winner is verified once more and kept as the current
 * subscription. Status then classifies a subscription by product list and expiry, the expiry
 * judged by an ILicenseExpiration taken from the locator on each call. The verification parameters
 * and key set are fixed in the constructor and shared by every call.
 */
using System.Security.Cryptography;
using Gardavex.Licensing.Abstractions;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Gardavex.Licensing.Implementation;

/// <summary>
/// Licence tokens are ES256 JWTs from <c>issuer</c>, verified against the given PEM public keys. The product is read from the
/// claim <c>productClaimType</c>, the licensee from "email" and the type from "type"; expiry is the "exp" claim, judged by
/// <see cref="ILicenseExpiration"/> rather than by the token handler, so an expired licence still reads as Expired.
/// Anything that does not verify, including every token when no key is given, yields <see cref="LicenseSubscription.Empty"/>.
/// </summary>
public class License : ILicense
{
    private readonly INewLocator _locator;
    private readonly string _productClaimType;
    private readonly string[] _validProducts;
    private readonly TokenValidationParameters _parameters;
    private readonly JsonWebTokenHandler _handler = new();
    /// <summary>
    /// Starts as Empty, so before LoadFromAsync runs, Status() returns ProceedWithFreeLicense and
    /// Subscription() returns Empty.
    /// </summary>
    private LicenseSubscription _current = LicenseSubscription.Empty;

    public License(INewLocator locator, string issuer, string productClaimType, IEnumerable<string> publicKeyPems, IEnumerable<string> validProducts)
    {
        _locator = locator;
        _productClaimType = productClaimType;
        _validProducts = validProducts.ToArray();
        // Lifetime checking is off so that an expired token still verifies and can be reported as
        // Expired; PEMs that fail to import become null and are dropped by OfType.
        _parameters = new TokenValidationParameters
        {
            ValidIssuer = issuer,
            ValidateAudience = false,
            ValidateLifetime = false,
            RequireSignedTokens = true,
            ValidAlgorithms = [SecurityAlgorithms.EcdsaSha256],
            IssuerSigningKeys = publicKeyPems.Select(ImportKey).OfType<SecurityKey>().ToArray(),
            TryAllIssuerSigningKeys = true,
        };
    }

    public async Task LoadFromAsync(IEnumerable<string> candidates)
    {
        // When no candidate verifies, the best token is "", which VerifyAsync maps to Empty, so
        // the current subscription is reset rather than kept.
        _current = await VerifyAsync(await GetBestValidLicenseTokenAsync(candidates));
    }

    public async Task<string> GetBestValidLicenseTokenAsync(IEnumerable<string> candidates)
    {
        string best = string.Empty;
        LicenseSubscription bestSubscription = LicenseSubscription.Empty;
        foreach (string candidate in candidates)
        {
            LicenseSubscription subscription = await VerifyAsync(candidate);
            // Empty is compared by reference; VerifyAsync builds a new instance for every verified
            // token, so this test only rejects tokens that failed verification.
            if (subscription != LicenseSubscription.Empty && IsBetter(subscription, bestSubscription))
            {
                (best, bestSubscription) = (candidate, subscription);
            }
        }

        return best;
    }

    public LicenseSubscription Subscription() => _current;

    /// <summary>
    /// Blocks the calling thread until the asynchronous validation completes.
    /// </summary>
    public LicenseSubscription Subscription(string token) => VerifyAsync(token).GetAwaiter().GetResult();

    public LicenseStatus Status() => Status(_current);

    public LicenseStatus Status(LicenseSubscription subscription)
    {
        // No verified licence counts as the free licence; this method never returns Unlicensed.
        if (subscription == LicenseSubscription.Empty)
        {
            return LicenseStatus.ProceedWithFreeLicense;
        }

        if (!_validProducts.Contains(subscription.Product))
        {
            return LicenseStatus.Invalid;
        }

        // A product outside the list is Invalid whatever its expiry; otherwise an expiry not after
        // the current time is Expired.
        return _locator.New<ILicenseExpiration>().IsExpired(subscription.ExpirationUtc) ? LicenseStatus.Expired : LicenseStatus.Valid;
    }

    private bool IsBetter(LicenseSubscription subscription, LicenseSubscription than)
    {
        bool valid = _validProducts.Contains(subscription.Product), thanValid = _validProducts.Contains(than.Product);
        // A valid product beats an invalid one even when the invalid one expires later; between
        // two of equal validity the later expiry wins, and because the comparison is strict, a tie
        // keeps the earlier candidate.
        return than == LicenseSubscription.Empty || (valid && !thanValid) || (valid == thanValid && subscription.ExpirationUtc > than.ExpirationUtc);
    }

    private async Task<LicenseSubscription> VerifyAsync(string token)
    {
        try
        {
            // With no usable key, every token is rejected here without calling the handler.
            if (string.IsNullOrWhiteSpace(token) || _parameters.IssuerSigningKeys.Count() == 0)
            {
                return LicenseSubscription.Empty;
            }

            TokenValidationResult result = await _handler.ValidateTokenAsync(token, _parameters).ConfigureAwait(false);
            // A token without an exp claim has ValidTo of MinValue and is rejected.
            if (!result.IsValid || result.SecurityToken is not JsonWebToken jwt || jwt.ValidTo == DateTime.MinValue)
            {
                return LicenseSubscription.Empty;
            }

            // Missing claims become empty strings; the type is matched case-insensitively against
            // LicenseType names, and anything unknown becomes None.
            jwt.TryGetPayloadValue(_productClaimType, out string? product);
            jwt.TryGetPayloadValue("email", out string? licensee);
            jwt.TryGetPayloadValue("type", out string? type);
            return new LicenseSubscription(
                jwt.ValidTo,
                licensee ?? string.Empty,
                product ?? string.Empty,
                Enum.TryParse(type, true, out LicenseType licenseType) ? licenseType : LicenseType.None);
        }
        catch (Exception)
        {
            // Fail closed: whatever goes wrong, the token is not a licence.
            return LicenseSubscription.Empty;
        }
    }

    /// <summary>
    /// A blank or unparseable PEM yields null, which the constructor filters out.
    /// </summary>
    private static ECDsaSecurityKey? ImportKey(string? pem)
    {
        if (string.IsNullOrWhiteSpace(pem))
        {
            return null;
        }

        try
        {
            ECDsa key = ECDsa.Create();
            key.ImportFromPem(pem);
            return new ECDsaSecurityKey(key);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
