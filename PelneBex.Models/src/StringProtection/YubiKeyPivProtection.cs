/*
 * Encrypts and decrypts short strings with RSA-2048 key pairs held in PIV slots of the first USB
 * smart-card YubiKey found. Encryption happens on the host with the slot's public key, while
 * decryption runs on the key. Device, session, slot scan and capability check are lazies that
 * build on each other in that order, so the first call that touches them opens the session and
 * reads slot metadata. A protection mode (open, touch, PIN plus touch) is matched against each RSA
 * slot's PIN and touch policies. If no slot matches, a fresh key pair is generated in a free slot.
 * A process-wide counter keeps the shared device listener running while any instance is alive.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using Yubico.Core.Logging;
using Yubico.PlatformInterop;
using Yubico.YubiKey;
using Yubico.YubiKey.Cryptography;
using Yubico.YubiKey.Piv;
using Yubico.YubiKey.Piv.Commands;
#pragma warning disable CA1510 // Use ArgumentNullException throw helper

namespace PelneBex.Models.StringProtection;

using Texts = Gardavex.Texts.Texts;

/// <summary>
/// YubiKey Personal Identity Verification (PIV) smart card string protection using OAEP-SHA256 for encryption/decryption.
/// </summary>
public partial class YubiKeyPivProtection : ReactiveObject, IStringProtection
{
    // ReSharper disable once InconsistentNaming
    private readonly IModelPlatform _platform;
    /// <summary>
    /// Nullable so Dispose can drop the session; once set to null, other members that read it with
    /// the null-forgiving operator throw.
    /// </summary>
    private Lazy<PivSession>? _pivSession;
    /// <summary>
    /// Not readonly because the arrival handler swaps in a fresh lazy, so the next read searches
    /// for the device again.
    /// </summary>
    private Lazy<IYubiKeyDevice?> _lazyDevice;
    /// <summary>
    /// Comma-separated names of required device features that are absent; empty when everything is
    /// present or no device is connected.
    /// </summary>
    private readonly Lazy<string> _missingCapabilities;
    private readonly Lazy<DeviceSlots> _deviceSlots;
    [Reactive]
    public partial string? CurrentScope { get; set; }

    /// <summary>
    /// Sorts the candidate slots into empty ones that can take a new key and ones already holding a
    /// usable RSA-2048 key.
    /// </summary>
    private class DeviceSlots
    {
        public List<PivMetadata> Free { get; } = [];

        public List<PivMetadata> Existing { get; } = [];

        /// <summary>
        /// Fixed set of slot numbers scanned, in this order. A slot's position here decides which
        /// free slot is used first and which existing slot matches first.
        /// </summary>
        private readonly byte[] _pivSlots =
        [
            0x9D,
            0x82,
            0x83,
            0x84,
            0x85,
            0x86,
            0x87,
            0x88,
            0x89,
            0x8A,
            0x8B,
            0x8C,
            0x8D,
            0x8E,
            0x8F,
            0x90,
            0x91,
            0x92,
            0x93,
            0x94,
            0x95
        ];

        public DeviceSlots(PivSession session)
        {
            ScanSlots(session);
        }

        /// <summary>
        /// Looks in Existing before Free, so a slot that was just allocated is found with its new
        /// metadata. Returns null for any slot that was not scanned or was skipped.
        /// </summary>
        public PivMetadata? this[byte slot]
        {
            get
            {
                return Existing.FirstOrDefault(pm => pm.Slot == slot)
                    ?? Free.FirstOrDefault(pm => pm.Slot == slot);
            }
        }

        /// <summary>
        /// Moves a slot from Free to the front of Existing. Existing.FirstOrDefault callers then
        /// see the newest key first.
        /// </summary>
        public void Allocate(PivMetadata metadata)
        {
            var metadataIndex = Free.FindIndex(pm => pm.Slot == metadata.Slot);
            Free.RemoveAt(metadataIndex);
            Existing.Insert(0, metadata);
        }

        private void ScanSlots(PivSession pivSession)
        {
            foreach (var slot in _pivSlots)
            {
                // Null means the slot could not be queried, and such slots are left out of both
                // lists.
                var metadata = GetMetadataSafe(pivSession, slot);

                if (metadata == null)
                {
                    continue;
                }

                // A slot whose key status is unknown is treated as empty. Only RSA-2048 keys with
                // an RSA public key count as existing, so slots holding other key types end up in
                // neither list and are never reused.
                if (metadata.KeyStatus == PivKeyStatus.Unknown)
                {
                    Free.Add(metadata);
                }
                else if (metadata is { Algorithm: PivAlgorithm.Rsa2048, PublicKeyParameters: RSAPublicKey })
                {
                    Existing.Add(metadata);
                }
            }
        }
    }

    private IYubiKeyDevice? NewDevice()
    {
        // Takes the first USB smart-card YubiKey listed. With several attached, the others are
        // ignored.
        var device = YubiKeyDevice.FindByTransport(Transport.UsbSmartCard).FirstOrDefault();
        // Records the device serial as the scope that stored parameters are matched against. An
        // empty string marks that there is no device or no serial.
        CurrentScope = device?.SerialNumber?.ToString() ?? string.Empty;

        return device;
    }

    private EventHandler<YubiKeyDeviceEventArgs> ArrivedHandler
    {
        get
        {
            // The arrival event only resets the device lazy. The session and slot lazies keep
            // whatever they already created.
            void OnArrived(object? _, YubiKeyDeviceEventArgs __)
            {
                _lazyDevice = new Lazy<IYubiKeyDevice?>(NewDevice);
            }

            return OnArrived;
        }
    }

    private EventHandler<YubiKeyDeviceEventArgs> RemovedHandler
    {
        get
        {
            void OnRemoved(object? _, YubiKeyDeviceEventArgs __)
            {
                CurrentScope = string.Empty;
            }

            return OnRemoved;
        }
    }

    /// <summary>
    /// Static because every instance shares the single listener. The counter tracks how many live
    /// instances subscribed.
    /// </summary>
    private static readonly Lock _listenerLock = new();
    private static int _listenerUsers;

    /// <summary>
    /// Runs on the thread pool after a Dispose and rechecks the count under the lock, so an
    /// instance constructed in the meantime keeps the listener running.
    /// </summary>
    private static void StopListenerIfUnused()
    {
        using (_listenerLock.EnterScope())
        {
            if (_listenerUsers == 0)
            {
                YubiKeyDeviceListener.StopListening();
            }
        }
    }

    private PivMetadata? _managementKeyMetadata;
    /// <summary>
    /// Cached on first use for the life of the instance; nothing here clears it, including when the
    /// device changes. The PIN and PUK caches below behave the same way.
    /// </summary>
    private PivMetadata ManagementKeyMetadata(PivSession session)
    {
        return _managementKeyMetadata ??= session.GetMetadata((byte)PivSlot.Management);
    }

    private PivMetadata? _pinMetadata;
    private PivMetadata PinMetadata(PivSession session)
    {
        return _pinMetadata ??= session.GetMetadata((byte)PivSlot.Pin);
    }

    private PivMetadata? _pukMetadata;
    private PivMetadata PukMetadata(PivSession session)
    {
        return _pukMetadata ??= session.GetMetadata((byte)PivSlot.Puk);
    }

    ///<inheritdoc />
    public Task ReadyAsync()
    {
        // ReSharper disable once InvertIf
        if (_lazyDevice.Value is not null)
        {
            // Forces session creation, slot scan and capability check now, so later calls do not
            // pay for them. A smart-card failure only clears the scope, so the UI shows no device.
            try
            {
                _ = _pivSession!.Value;
                _ = _deviceSlots!.Value;
                _ = _missingCapabilities!.Value;
            }
            catch (SCardException)
            {
                CurrentScope = string.Empty;
            }
        }

        return Task.CompletedTask;
    }

    ///<inheritdoc />
    public Task<ProtectionParameters?> ConnectAsync(IEnumerable<ProtectionParameters> parametersList)
    {
        // Returns the first stored parameter set whose scope equals the connected device's serial.
        // ConnectOne throws on a set with no mode, purpose or scope, which stops the search.
        if (_lazyDevice.Value is not null)
        {
            foreach (var parameters in parametersList)
            {
                if (ConnectOne(parameters) is not null)
                {
                    return Task.FromResult<ProtectionParameters?>(parameters);
                }
            }
        }

        return Task.FromResult<ProtectionParameters?>(null);
    }

    ///<inheritdoc />
    public async Task<ProtectionParameters?> ConnectAsync(ProtectionMode mode)
    {
        // May generate a new key pair when no existing slot matches the mode.
        var found = await FindSlotForMode(mode);
        // The slot number is written as two uppercase hex digits, e.g. slot 0x82 becomes "82".
        // ProtectAsync and UnprotectAsync parse their id back from that form.
        return found is null
            ? null
            : new ProtectionParameters((_lazyDevice.Value?.SerialNumber?.ToString() ?? string.Empty),
                found.Slot.ToString("X2"), mode);
    }

    /// <summary>
    /// Empty unless the platform reports the PC/SC layer missing, in which case a space-prefixed
    /// hint is appended to the not-connected message.
    /// </summary>
    private string PcscMissingMessage => !_platform.PcscMissing ? string.Empty : " " + Texts.DialogYubiKeyPcscMissing;

    ///<inheritdoc />
    public async Task<string?> NotesAsync(bool isConfigured, ProtectionMode? mode)
    {
        var info = _platform.InfoSymbol + " ";
        var warning = _platform.WarningSymbol + " ";

        if (_lazyDevice.Value is null)
        {
            return info + Texts.DialogYubiKeyNotConnected + PcscMissingMessage;
        }

        PivMetadata? found;
        try
        {
            // With a mode, this can create a key pair on the device just by asking for notes.
            // Without one, it reports the most recently allocated or first scanned existing slot.
            found = mode.HasValue
                ? await FindSlotForMode(mode.Value)
                : _deviceSlots!.Value.Existing.FirstOrDefault();
        }
        catch (SCardException exception) when (exception.HResult == unchecked((int)0x80100009))
        {
            // Suppressed and reported as if smart card not connected.
            return info + Texts.DialogYubiKeyNotConnected;
        }

        var notes = new List<string>();

        // A missing feature replaces all other notes with a single warning, and the slot found
        // above is then ignored.
        if (_missingCapabilities!.Value.Length > 0)
        {
            return warning + Texts.DialogYubiKeyMissingFeatures + " (" + _missingCapabilities.Value + ")";
        }

        if (found is null)
        {
            notes.Add(info + Texts.DialogYubiKeyNotInitialized + "\n");
        }
        else
        {
            notes.Add(info + string.Format(Texts.DialogYubiKeyPivSlotUsedFormat,
                $"{found.Slot:X2} ({found.Slot})") + "\n");
        }

        if (found?.TouchPolicy is PivTouchPolicy.Always or PivTouchPolicy.Cached)
        {
            notes.Add(info + Texts.DialogYubiKeyOnlyTouch + "\n");
        }

        // PIN policies that require a PIN are the same set GetMode maps to PinTouch.
        var pin = found?.PinPolicy is PivPinPolicy.Always or PivPinPolicy.Once or PivPinPolicy.Default;
        if (pin)
        {
            notes.Add(info + Texts.DialogYubiKeyPinRequired + "\n");
        }

        if (found is { PinPolicy: PivPinPolicy.Never, TouchPolicy: PivTouchPolicy.Never or PivTouchPolicy.Default })
        {
            notes.Add(info + Texts.DialogYubiKeyOpenSecurity + "\n");
        }

        // Starts as a newline so that only the first default-credential warning is preceded by a
        // blank line. Each warning clears it, and an empty value afterwards means at least one
        // warning was added, which triggers the change-defaults hint.
        var defaultKeys = "\n";

        if (ManagementKeyMetadata(_pivSession!.Value).KeyStatus == PivKeyStatus.Default)
        {
            notes.Add(defaultKeys + warning + Texts.DialogYubiKeyManagementKeyDefault + "\n");
            defaultKeys = string.Empty;
        }

        if (PinMetadata(_pivSession!.Value).KeyStatus == PivKeyStatus.Default)
        {
            notes.Add(defaultKeys + warning + Texts.DialogYubiKeyPinDefault + "\n");
            defaultKeys = string.Empty;
        }

        if (PukMetadata(_pivSession!.Value).KeyStatus == PivKeyStatus.Default)
        {
            notes.Add(defaultKeys + warning + Texts.DialogYubiKeyPukDefault + "\n");
            defaultKeys = string.Empty;
        }

        if (defaultKeys.Length == 0)
        {
            notes.Add("\n");
            notes.Add(Texts.DialogYubiKeyDefaultChangeInfo + "\n");
        }

        if (!isConfigured)
        {
            // Trim removes the leading and trailing newlines that the individual notes carry.
            return string.Join(string.Empty, notes).Trim();
        }

        notes.Add("\n");
        notes.Add(Texts.DialogYubiKeyChangeConfiguration + "\n");

        return string.Join(string.Empty, notes).Trim();
    }

    ///<inheritdoc />
    public Task<bool> IsSupportedAsync()
    {
        // Also true when no device is connected, because the capability check then yields an empty
        // string.
        return Task.FromResult(string.IsNullOrEmpty(_missingCapabilities.Value));
    }

    ///<inheritdoc />
    [SuppressMessage("Design", "MA0048:File name must match type name",
        Justification = "YubicKeyFormat is part of PIV protection")]
    [SuppressMessage("Minor Code Smell", "S3267:Loops should be simplified with \"LINQ\" expressions",
        Justification = "Simpler with for loop")]
    [SuppressMessage("Critical Code Smell", "S2997:\"IDisposables\" should be disposed", Justification = "Disposed")]
    [LocalizableAttribute(false)]
    public Task<string> ProtectAsync(string id, string value)
    {
        // Largest OAEP plaintext: key bytes minus twice the hash bytes minus 2. For a 2048-bit key
        // with SHA-256 this is 256 - 64 - 2 = 190 bytes.
        static int MaxRsaPayLoad(int keySizeInBits, int hashLengthInBits)
        {
            return keySizeInBits / 8 - 2 * hashLengthInBits / 8 - 2;
        }

        if (value.Length == 0)
        {
            throw new ArgumentException(@"Value cannot be empty.", nameof(value));
        }

        // Id is the slot as hex text; a non-hex id throws FormatException. An unscanned slot
        // throws InvalidOperationException, while a non-RSA-2048 key or an over-long value yields
        // an empty string instead.
        var slot = byte.Parse(id, System.Globalization.NumberStyles.HexNumber);
        var slotMetadata = _deviceSlots!.Value[slot] ?? throw new InvalidOperationException("No PIV slot configured.");
        if (!TryGetRsaPublicKey(slotMetadata, out var rsaPubKey))
        {
            return Task.FromResult(string.Empty);
        }

        var maxRsaPayLoad = MaxRsaPayLoad(rsaPubKey!.KeySize, 256);
        byte[] valueBytes = Encoding.UTF8.GetBytes(value);
        // The limit applies to UTF-8 bytes, so 190 ASCII characters fit but fewer multi-byte
        // characters do.
        if (valueBytes.Length > maxRsaPayLoad)
        {
            return Task.FromResult(string.Empty);
        }

        return Task.FromResult(
            Convert.ToBase64String(rsaPubKey.Encrypt(valueBytes, RSAEncryptionPadding.OaepSHA256)));
    }

    ///<inheritdoc />
    public Task<string> UnprotectAsync(string id, string protectedData)
    {
        var slot = byte.Parse(id, System.Globalization.NumberStyles.HexNumber);
        var slotMetadata = _deviceSlots!.Value[slot];
        // An empty string signals failure here and in every other early return below. Invalid
        // Base64 in protectedData is not caught and throws FormatException.
        if (slotMetadata is null || !TryGetRsaPublicKey(slotMetadata, out _))
        {
            return Task.FromResult(string.Empty);
        }

        var encrypted = Convert.FromBase64String(protectedData);

        // For touch-protected keys the collector is told to prompt for touch before decrypting.
        // The finally block sends the release even if Decrypt throws, so the prompt does not stay
        // open.
        if (slotMetadata!.TouchPolicy is PivTouchPolicy.Always or PivTouchPolicy.Cached)
        {
            _pivSession!.Value.KeyCollector(new KeyEntryData { Request = KeyEntryRequest.TouchRequest });
        }

        byte[] unprotected;

        try
        {
            // The device performs a raw RSA operation, and the OAEP padding is removed on the host
            // afterwards.
            unprotected = _pivSession!.Value.Decrypt((byte)slotMetadata.Slot, encrypted);
        }
        catch (OperationCanceledException)
        {
            // Cancellation through the key collector, e.g. an aborted PIN or touch prompt, is
            // reported as an empty result rather than an exception.
            return Task.FromResult(string.Empty);
        }
        catch (SCardException exception) when (exception.HResult == 31)
        {
            return Task.FromResult(string.Empty);
        }
        finally
        {
            if (slotMetadata.TouchPolicy is PivTouchPolicy.Always or PivTouchPolicy.Cached)
            {
                _pivSession!.Value.KeyCollector(new KeyEntryData { Request = KeyEntryRequest.Release });
            }
        }

        // A failed padding check, e.g. wrong key or corrupted ciphertext, also yields an empty
        // string.
        if (!RsaFormat.TryParsePkcs1Oaep(unprotected, 3, out var unpadded))
        {
            return Task.FromResult(string.Empty);
        }

        return Task.FromResult(Encoding.UTF8.GetString(unpadded));
    }

    [LocalizableAttribute(false)]
    private ProtectionParameters? ConnectOne(ProtectionParameters parameters)
    {
        if (parameters.Mode == ProtectionMode.None)
        {
            throw new ArgumentException("Mode must be defined.", nameof(parameters));
        }

        if (parameters.Purpose.Length == 0)
        {
            throw new ArgumentException("Purpose must be known", nameof(parameters));
        }

        if (parameters.Scope.Length == 0)
        {
            throw new ArgumentException("Scope must be known", nameof(parameters));
        }

        if (_lazyDevice.Value is null)
        {
            return null;
        }

        // Parameters only apply to the device they were created on, matched by serial number.
        var scope = _lazyDevice.Value.SerialNumber?.ToString() ?? string.Empty;
        return scope != parameters.Scope ? null : parameters;
    }

    /// <summary>
    /// Derives the protection mode from a slot's policies. Any PIN requirement gives PinTouch
    /// whatever the touch policy; otherwise touch Always or Cached gives Touch, touch Never or
    /// Default gives Open, and anything else gives None. A null slot gives Ask.
    /// </summary>
    private static ProtectionMode GetMode(PivMetadata? pm)
    {
        if (pm is null)
        {
            return ProtectionMode.Ask;
        }

        if (pm.PinPolicy is PivPinPolicy.Always or PivPinPolicy.Once or PivPinPolicy.Default)
        {
            return ProtectionMode.PinTouch;
        }

        return pm.TouchPolicy switch
        {
            PivTouchPolicy.Never => ProtectionMode.Open,
            PivTouchPolicy.Always => ProtectionMode.Touch,
            PivTouchPolicy.Cached => ProtectionMode.Touch,
            PivTouchPolicy.Default => ProtectionMode.Open,
            _ => ProtectionMode.None
        };
    }

    private async Task<PivMetadata?> FindSlotForMode(ProtectionMode mode)
    {
        if (_lazyDevice.Value is null)
        {
            return null;
        }

        // Reuses the first existing slot with the same mode. Only if none matches is a new slot
        // generated, which returns null when no free slot remains.
        var found = _deviceSlots!.Value.Existing.FirstOrDefault(pm => GetMode(pm) == mode);
        found ??= await CreateNewPivSlotAsync(_pivSession!.Value, mode);

        return found;
    }

    private async Task<PivMetadata?> CreateNewPivSlotAsync(PivSession pivSession, ProtectionMode mode)
    {
        var slot = _deviceSlots!.Value.Free.FirstOrDefault();
        if (slot is null)
        {
            return null;
        }

        // Maps each mode to the policies that GetMode maps back to the same mode, so a generated
        // slot is found again by later lookups. Ask and None throw, and the await below surfaces
        // that exception.
        void CreatePivSlot()
        {
            switch (mode)
            {
                case ProtectionMode.PinTouch:
                    pivSession.GenerateKeyPair(
                        (byte)slot.Slot,
                        KeyType.RSA2048,
                        PivPinPolicy.Once,
                        PivTouchPolicy.Always);
                    break;
                case ProtectionMode.Touch:
                    pivSession.GenerateKeyPair(
                        (byte)slot.Slot,
                        KeyType.RSA2048,
                        PivPinPolicy.Never,
                        PivTouchPolicy.Always);
                    break;
                case ProtectionMode.Open:
                    pivSession.GenerateKeyPair(
                        (byte)slot.Slot,
                        KeyType.RSA2048,
                        PivPinPolicy.Never,
                        PivTouchPolicy.Never);
                    break;
                default:
                    throw new InvalidOperationException("Invalid string protection mode.");
            }
        }

        var managementKeyTouch = ManagementKeyMetadata(pivSession).TouchPolicy;

        // When the management key needs touch, the prompt is raised before generation, since
        // generating a key requires management-key authentication.
        if (managementKeyTouch is PivTouchPolicy.Always or PivTouchPolicy.Cached)
        {
            pivSession.KeyCollector(new KeyEntryData { Request = KeyEntryRequest.TouchRequest });
        }

        var slotNumber = (byte)slot.Slot;
        // Key generation runs on the thread pool because it can take a while on the device.
        await Task.Run(CreatePivSlot).ConfigureAwait(false);

        // The metadata is reread so the allocated entry holds the new key's algorithm, policies
        // and public key.
        var metadata = pivSession.GetMetadata(slotNumber);
        _deviceSlots!.Value.Allocate(metadata);

        return metadata;
    }

    /// <summary>
    /// Builds a host-side RSA object from the slot's public modulus and exponent. Returns false for
    /// non-RSA keys and for any RSA key size other than 2048 bits, though the out value is still
    /// set in that case.
    /// </summary>
    private static bool TryGetRsaPublicKey(PivMetadata pivMetadata, out RSA? rsaPubKey)
    {
        if (pivMetadata.PublicKeyParameters is not RSAPublicKey rsaPublicKey)
        {
            rsaPubKey = null;
            return false;
        }

        rsaPubKey = RSA.Create(new RSAParameters
        {
            Modulus = rsaPublicKey.Parameters.Modulus,
            Exponent = rsaPublicKey.Parameters.Exponent
        });
        return rsaPubKey.KeySize == 2048;
    }

    private static PivMetadata? GetMetadataSafe(PivSession pivSession, byte slot)
    {
        GetMetadataCommand command;
        try
        {
            // The command constructor rejects some slot numbers, so such slots are skipped rather
            // than aborting the scan.
            command = new GetMetadataCommand(slot); // Throws ArgumentException
        }
        catch (ArgumentException)
        {
            return null;
        }

        var response = pivSession.Connection.SendCommand(command);
        switch (response.Status)
        {
            case ResponseStatus.Success:
                return response.GetData();
            case ResponseStatus.NoData:
                // No data means an empty slot. It gets metadata built from no bytes for that slot
                // number, and ScanSlots files it by key status.
                return new PivMetadata(ReadOnlyMemory<byte>.Empty, slot);
        }

        return null;
    }

    /// <summary>
    /// Disposes the session only if it was actually created, so disposing never opens a connection
    /// just to close it.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing && _pivSession is not null)
        {
            try
            {
                // ReSharper disable once UseNullPropagation
                if (_pivSession is { IsValueCreated: true })
                {
                    _pivSession.Value.Dispose();
                }
            }
            catch (SCardException exception) when (exception.HResult == unchecked((int)0x80100017))
            {
                // Suppressed.
            }

            // Cleared so a second Dispose skips the block and does not decrement the shared
            // counter twice.
            _pivSession = null;

            using (_listenerLock.EnterScope())
            {
                YubiKeyDeviceListener.Instance.Arrived -= ArrivedHandler;
                YubiKeyDeviceListener.Instance.Removed -= RemovedHandler;

                // The last instance out schedules the listener stop; the others return after
                // unsubscribing.
                if (--_listenerUsers > 0)
                {
                    return;
                }
            }

            Task.Run(StopListenerIfUnused);
        }
    }

    ///<inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Creates the YubiKey PIV string protection.
    /// </summary>
    /// <param name="platform">Model platform.</param>
    /// <param name="callback">Callback to get PIN when PIV reset.</param>
    public YubiKeyPivProtection(IModelPlatform platform, Func<ProtectionCallbackReason, string> callback)
    {
        // Removes all log providers from the YubiKey SDK's logger factory, so SDK logging produces
        // no output.
        Log.ConfigureLoggerFactory(builder => builder.ClearProviders());

        // Subscribing and counting happen under the same lock that StopListenerIfUnused uses, so a
        // stop cannot slip in between them.
        using (_listenerLock.EnterScope())
        {
            YubiKeyDeviceListener.Instance.Arrived += ArrivedHandler;
            YubiKeyDeviceListener.Instance.Removed += RemovedHandler;
            _listenerUsers++;
        }

        _platform = platform;
        _lazyDevice = new Lazy<IYubiKeyDevice?>(NewDevice);
        _pivSession = new Lazy<PivSession>(() =>
        {
            var session = new PivSession(_lazyDevice.Value ?? throw new InvalidOperationException("No connection to YubiKey!"));
            // The key collector gets the management-key and PIN metadata so it can prompt for the
            // right credentials. The callback is used to obtain a PIN.
            session.KeyCollector = new YubiKeyPivKeyCollector(ManagementKeyMetadata(session), PinMetadata(session), callback).KeyCollector;
            return session;
        });
        // Scanning needs an open session, so reading the slot lazy also opens the session.
        _deviceSlots = new Lazy<DeviceSlots>(() => new DeviceSlots(_pivSession!.Value));
        _missingCapabilities = new Lazy<string>(() =>
        {
            if (_lazyDevice.Value == null)
            {
                return string.Empty;
            }

            var unsupported = new List<string>();
            if (!_lazyDevice.Value.HasFeature(YubiKeyFeature.PivApplication))
            {
                unsupported.Add("PIV Application");
            }

            if (!_lazyDevice.Value.HasFeature(YubiKeyFeature.PivMetadata))
            {
                unsupported.Add("PIV Metadata");
            }

            if (!_lazyDevice.Value.HasFeature(YubiKeyFeature.PivRsa2048))
            {
                unsupported.Add("PIV RSA 2048");
            }

            // E.g. a device lacking metadata and RSA-2048 support yields "PIV Metadata, PIV RSA
            // 2048".
            return new StringBuilder().AppendJoin(", ", unsupported).ToString();
        });
    }
}
