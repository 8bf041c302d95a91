namespace Gardavex.Core.Models;

/// <summary>A public key carried by encryption requests and key pairs.</summary>
public sealed record PublicKey;

/// <summary>A progress report of a request (see <see cref="IProgress{T}"/>).</summary>
public sealed record Progress;
