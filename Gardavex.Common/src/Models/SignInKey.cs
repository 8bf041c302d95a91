namespace Gardavex.Common.Models;

/// <summary>
/// A user's protected key pair, as stored in a Keys-&lt;email&gt;.axx file.
/// </summary>
public sealed record SignInKey(string Email, DateTimeOffset CreatedUtc, byte[] ProtectedBytes);

public readonly record struct UserId(string Value);
