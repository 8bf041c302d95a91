/*
 * Judges licence expiry against the injected clock's current UTC time; an expiry equal to the
 * current time already counts as expired.
 */
using Gardavex.Licensing.Abstractions;

namespace Gardavex.Licensing.Implementation;

public class LicenseExpirationByCurrentTime : ILicenseExpiration
{
    private readonly TimeProvider _timeProvider;

    public LicenseExpirationByCurrentTime(TimeProvider timeProvider)
    {
        _timeProvider = timeProvider;
    }

    public bool IsExpired(DateTime expiresUtc) => expiresUtc <= _timeProvider.GetUtcNow().UtcDateTime;
}
