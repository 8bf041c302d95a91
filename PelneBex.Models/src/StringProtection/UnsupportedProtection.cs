/*
 * Fallback string protection that reports the hardware-key feature as unavailable. Both
 * ConnectAsync overloads return null, IsSupportedAsync returns false, and ProtectAsync and
 * UnprotectAsync throw NotSupportedException for every input. The only content it produces is the
 * notes text: the platform warning symbol followed by a localized redistributable-missing message,
 * which carries a download link chosen by the process architecture.
 */
using System.ComponentModel;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using Gardavex.Texts;

namespace PelneBex.Models.StringProtection;

public sealed class UnsupportedProtection(IModelPlatform platform, IEzVersion version) : IStringProtection
{
    /// <summary>
    /// Never raised here.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    public Task<ProtectionParameters?> ConnectAsync(IEnumerable<ProtectionParameters>? parametersCandidates)
    {
        return Task.FromResult<ProtectionParameters?>(null);
    }

    public Task<ProtectionParameters?> ConnectAsync(ProtectionMode mode)
    {
        return Task.FromResult<ProtectionParameters?>(null);
    }

    public Task<string> NotesAsync(bool approved, ProtectionMode? mode)
    {
        // The text is the same whatever values approved and mode have.
        return Task.FromResult($"{platform.WarningSymbol} {Message}");
    }

    private string Message => Texts.DialogYubiKeyRedistributableMissing(RedistributableLink);

    /// <summary>
    /// "x64" and "arm64" get a direct installer link; any other architecture string falls through
    /// to the general download page.
    /// </summary>
    private string RedistributableLink =>
        version.Architecture switch
        {
            "x64" => "https://aka.ms/vc14/vc_redist.x64.exe",
            "arm64" => "https://aka.ms/vc14/vc_redist.arm64.exe",
            _ => "https://learn.microsoft.com/en-us/cpp/windows/latest-supported-vc-redist"
        };

    public Task ReadyAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Never assigned, so always null.
    /// </summary>
    public string? CurrentScope { get; }

    public Task<bool> IsSupportedAsync()
    {
        return Task.FromResult(false);
    }

    public Task<string> ProtectAsync(string scope, string secretOrPinCode)
    {
        throw new NotSupportedException($"YubiKey is not supported on this platform.");
    }

    public Task<string> UnprotectAsync(string scope, string encryptedSecretOrPin)
    {
        throw new NotSupportedException($"YubiKey is not supported on this platform.");
    }

    public void Dispose()
    {
    }
}
