using System.Collections.Immutable;
using System.ComponentModel;
using Gardavex.Common.Models;

namespace PelneBex.Models.StringProtection;

/// <summary>
/// Protects short strings, such as sign-in secrets, with whatever protection mode can be connected,
/// including hardware-key protection. Connect through one of the ConnectAsync overloads before
/// calling ProtectAsync or UnprotectAsync, and wait on ReadyAsync until initialisation is done.
/// Both ConnectAsync overloads return null when no mode connects. The same purpose must be passed
/// to UnprotectAsync as was given to ProtectAsync. Property changes are raised so views can follow
/// the connection state. Dispose releases the connection.
/// </summary>
public interface IStringProtection : IDisposable, INotifyPropertyChanged
{
    /// <summary>
    /// Connects to any supported protection to be available for <see cref="ProtectAsync"/> and <see cref="UnprotectAsync"/>.
    /// </summary>
    /// <param name="protectionParameters">Prioritised list of protection modes to try for.</param>
    /// <returns>Protection mode and parameters that successfully connected, or <see langword="null"/>.</returns>
    Task<ProtectionParameters?> ConnectAsync(IEnumerable<ProtectionParameters> protectionParameters);

    /// <summary>
    /// Connects to a protection mode to be available for <see cref="ProtectAsync"/> and <see cref="UnprotectAsync"/>.
    /// </summary>
    /// <param name="mode">Protection mode: default or a specific type.</param>
    /// <returns>Protection mode and parameters used, or <see langword="null"/>.</returns>
    Task<ProtectionParameters?> ConnectAsync(ProtectionMode mode);

    /// <summary>
    /// Tells if protection is compatible with this machine.
    /// </summary>
    /// <returns><see langword="true"/> if supported, otherwise <see langword="false"/>.</returns>
    Task<bool> IsSupportedAsync();

    /// <summary>
    /// Protects text from unauthorised decryption, using a supported protection method.
    /// </summary>
    /// <param name="purpose">The <see cref="ProtectionParameters.Purpose"/> that connected, e.g. the key slot.</param>
    /// <param name="value">String to protect.</param>
    /// <returns>String of self-describing protected, URI safe strings.</returns>
    Task<string> ProtectAsync(string purpose, string value);

    /// <summary>
    /// Unprotects previously protected text.
    /// </summary>
    /// <param name="purpose">The purpose that was given to <see cref="ProtectAsync"/>.</param>
    /// <param name="protected">String of self-describing protected, URI safe strings.</param>
    /// <returns>Unprotected string.</returns>
    Task<string> UnprotectAsync(string purpose, string @protected);

    /// <summary>
    /// Gets human-readable notes about the possibilities and requirements on the current hardware and software.
    /// </summary>
    /// <param name="detailed">Include details useful for troubleshooting.</param>
    /// <param name="protectionMode">Optional protection mode, or <see langword="null"/>.</param>
    /// <returns>A human-readable string.</returns>
    Task<string> NotesAsync(bool detailed, ProtectionMode? protectionMode);

    /// <summary>
    /// Waits until the initialisation is done.
    /// </summary>
    Task ReadyAsync();

    /// <summary>
    /// Current scope that uniquely identifies the user account and persistent global setting scope.
    /// </summary>
    string CurrentScope { get; }
}

/// <summary>
/// Creates the string protection wrapper.
/// </summary>
public interface IYubiKeyPivProtectionFactory
{
    /// <summary>
    /// Constructs a new instance with a callback that reports protection status messages to the user.
    /// </summary>
    /// <param name="interactCallback">User interaction callback.</param>
    /// <returns>String protection wrapper.</returns>
    IStringProtection Create(Func<ProtectionCallbackReason,string> interactCallback);
}
