namespace Gardavex.Common.Abstractions;

/// <summary>
/// Encrypts and decrypts whole payloads in memory.
/// </summary>
public interface IGardavexProtection
{
    Task<byte[]> ProtectAsync(byte[] cleartext, string? originalFilename);

    Task<byte[]> UnprotectAsync(byte[] protectedBytes);
}
