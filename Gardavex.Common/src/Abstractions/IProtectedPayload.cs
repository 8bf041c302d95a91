namespace Gardavex.Common.Abstractions;

/// <summary>
/// Serializes a model and protects the result, and the reverse.
/// </summary>
public interface IProtectedPayload
{
    Task<T> Unprotect<T>(byte[]? protectedBytes, IGardavexProtection protection, Action<Exception>? onError = null) where T : new();

    Task<byte[]> Protect<T>(T value, IGardavexProtection protection);
}
