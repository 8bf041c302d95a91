/*
 * Checks that the licence services, registered as the program registers them, reject tokens signed
 * by a key made in the test. SignedByThrowawayKey signs a well-formed ES256 token with a fresh
 * P-256 key, so any rejection comes from the signature check and not from parsing. Each token goes
 * through the best-token pick, the subscription lookup and loading followed by a status read.
 * Other tests pull a token out of pasted text and read the unlicensed blurb.
 */
using System.Security.Cryptography;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using PelneBex.Models;
using Xunit;

namespace PelneBex.Tests;

/// <summary>
/// The licence check as the program builds it: its public-key resources are empty, so no token is a licence.
/// </summary>
public class LicensingTests
{
    private static readonly ServiceProvider Services = new ServiceCollection().AddModelServices(typeof(PelneBex.Program)).BuildModelServiceProvider();

    // Signed with a key made here and thrown away: it is none of the program's public keys.
    private static string SignedByThrowawayKey(string product)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = "support@vendor.example",
            Expires = DateTime.UtcNow.AddDays(30),
            Claims = new Dictionary<string, object> { ["lic.vendor.example"] = product, ["email"] = "user@example.com" },
            SigningCredentials = new SigningCredentials(new ECDsaSecurityKey(key), SecurityAlgorithms.EcdsaSha256),
        });
    }

    [Theory]
    [InlineData(null)]
    [InlineData("ez")]
    [InlineData("another-product")]
    public async Task TokenIsNotAValidLicence(string? product)
    {
        var license = Services.GetRequiredService<ILicense>();
        // The null case uses a fixed three-part string instead of a freshly signed token. The
        // other two cases use properly signed tokens with two different product claim values.
        string token = product is null ? "eyJhbGciOiJub25lIn0.eyJ4IjoxfQ.garbage" : SignedByThrowawayKey(product);

        Assert.Equal("", await license.GetBestValidLicenseTokenAsync([token]));
        Assert.Same(LicenseSubscription.Empty, license.Subscription(token));
        await license.LoadFromAsync([token]);
        Assert.NotEqual(LicenseStatus.Valid, license.Status());
    }

    [Fact]
    public void CandidateIsFoundInPastedText()
    {
        var candidates = Services.GetRequiredService<ILicenseCandidates>();
        string token = SignedByThrowawayKey("ez");

        // The token is split after 50 characters across two lines, with leading spaces before the
        // second part, so extraction must join the pieces again and drop the surrounding words and
        // whitespace.
        Assert.Equal(token, candidates.ExtractCandidate($"Your licence:\n{token[..50]}\n  {token[50..]}\nThank you"));
        Assert.Equal("", candidates.ExtractCandidate("no licence here"));
    }

    [Fact]
    public void UnlicensedProgramShowsTheUnlicensedBlurb() =>
        Assert.Equal(Gardavex.Texts.Texts.UnlicensedBlurb, Services.GetRequiredService<LicenseBlurb>().ToString());
}
