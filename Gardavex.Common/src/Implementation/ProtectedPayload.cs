using System.Text.Json;
using Gardavex.Common.Abstractions;

namespace Gardavex.Common.Implementation;

/// <summary>
/// Protects a model as encrypted JSON. Errors of the protection itself (e.g. a wrong password) reach the caller.
/// </summary>
public sealed class ProtectedPayload : IProtectedPayload
{
    public async Task<T> Unprotect<T>(byte[]? protectedBytes, IGardavexProtection protection, Action<Exception>? onError = null) where T : new()
    {
        if (protectedBytes is null || protectedBytes.Length == 0)
        {
            return new T();
        }

        byte[] json = await protection.UnprotectAsync(protectedBytes);
        try
        {
            return JsonSerializer.Deserialize(json, JsonFile.TypeInfo<T>()) ?? new T();
        }
        catch (JsonException exception)
        {
            onError?.Invoke(exception);
            return new T();
        }
    }

    public Task<byte[]> Protect<T>(T value, IGardavexProtection protection) =>
        // The protection stores an original file name, and an empty one does not decrypt.
        protection.ProtectAsync(JsonSerializer.SerializeToUtf8Bytes(value, JsonFile.TypeInfo<T>()), typeof(T).Name + ".json");
}
