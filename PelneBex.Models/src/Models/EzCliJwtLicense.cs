using System.Security.Cryptography;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using PelneBex.Models.Properties;

namespace PelneBex.Models.Models;

/// <summary>
/// Supplies the <c>ezcli_license</c> JWT: the embedded resource if it is set, otherwise a token
/// minted here with the ES256 signing key (PEM, '\n' escapes allowed) taken from
/// XF_PROD_JWT_LICENSE_SECRET_KEY or XF_TEST_JWT_LICENSE_SECRET_KEY.
/// </summary>
internal class EzCliJwtLicense
{
    private readonly TimeProvider _timeProvider;

    private string? _licenseToken;

    public EzCliJwtLicense(TimeProvider timeProvider)
    {
        _timeProvider = timeProvider;
    }

    /// <summary>
    /// Built at most once per instance. An empty result is cached the same way as a real token.
    /// </summary>
    public string License => _licenseToken ??= LicenseToken();

    private string LicenseToken()
    {
        string licenseToken = InvariantResources.ezcli_license;
        if (licenseToken.Length > 0)
        {
            //This license token was already created and set to work out of the box.
            return licenseToken;
        }

        return GenerateLicenseToken();
    }

    private string GenerateLicenseToken()
    {
        // The production key takes precedence. With neither key set, the license is an empty
        // string.
        string secretKey = Environment.GetEnvironmentVariable("XF_PROD_JWT_LICENSE_SECRET_KEY")
            ?? Environment.GetEnvironmentVariable("XF_TEST_JWT_LICENSE_SECRET_KEY")
            ?? string.Empty;

        if (secretKey.Length == 0)
        {
            return string.Empty;
        }

        //Evaluate the clock once so the token is self-consistent and issuance is testable under
        //a fake timer.
        DateTime now = _timeProvider.GetUtcNow().UtcDateTime;

        JsonWebTokenHandler tokenHandler = new();
        using ECDsa? key = ECDsa.Create();
        // This turns escaped "\n" sequences back into real newlines, so a PEM key held on one line
        // in an environment variable still imports.
        key.ImportFromPem(secretKey.Replace("\\n", "\n").AsSpan());
        return tokenHandler.CreateToken(new SecurityTokenDescriptor()
        {
            Issuer = "gardavex@synovia.com",
            Audience = "PelneBex",
            NotBefore = now,
            Expires = now,
            IssuedAt = now,
            Claims = new Dictionary<string, object>(){
                {"xflic.synovia.com", "cli"}
            },
            SigningCredentials = new SigningCredentials(new ECDsaSecurityKey(key), "ES256")

        });
    }
}
