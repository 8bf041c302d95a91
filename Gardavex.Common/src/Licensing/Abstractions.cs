using Gardavex.Licensing.Implementation;

namespace Gardavex.Licensing.Abstractions;

public enum LicenseStatus
{
    Unlicensed = 0,
    ProceedWithFreeLicense,
    Expired,
    Valid,
    Invalid,

    /// <summary>
    /// A licence near its expiry is still valid; the caller applies its own warning window per licence type.
    /// </summary>
    ExpiresSoon = Valid,
}

public enum LicenseType
{
    None = 0,
    Trial,
    Demo,
    Personal,
    Subscription,
}

public interface ILicense
{
    Task LoadFromAsync(IEnumerable<string> candidates);

    /// <summary>
    /// The candidate with a verified signature, preferring a valid product and then the latest expiry; "" if none verifies.
    /// </summary>
    Task<string> GetBestValidLicenseTokenAsync(IEnumerable<string> candidates);

    LicenseSubscription Subscription();

    /// <summary>
    /// The subscription of a token whose signature verifies, otherwise <see cref="LicenseSubscription.Empty"/>.
    /// </summary>
    LicenseSubscription Subscription(string token);

    LicenseStatus Status();

    LicenseStatus Status(LicenseSubscription subscription);
}

public interface ILicenseCandidates
{
    IEnumerable<string> CandidatesFromFiles(IEnumerable<string> paths);

    string ExtractCandidate(string? text);
}

public interface ILicenseExpiration
{
    bool IsExpired(DateTime expiresUtc);
}

public interface INewLocator
{
    T New<T>() where T : class;
}

public interface IBuildUtc
{
    bool IsDebugBuild { get; }

    bool IsBetaBuild { get; }

    bool IsGplBuild { get; }

    string BuildUtcText { get; }
}
