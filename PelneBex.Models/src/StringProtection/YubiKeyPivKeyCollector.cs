using Yubico.YubiKey;
using Yubico.YubiKey.Piv;

namespace PelneBex.Models.StringProtection;

/// <summary>
/// Answers SDK key-entry requests. A default PIN or management key is sent once without asking the
/// user.
/// </summary>
internal class YubiKeyPivKeyCollector
{
	private static readonly byte[] _defaultManagementKey = Convert.FromHexString("010203040506070801020304050607080102030405060708");
	private static readonly byte[] _defaultPin = [.. "123456"u8];

	private readonly bool _managementKeyIsDefault;
	private readonly bool _pinIsDefault;
	private readonly Func<ProtectionCallbackReason, string> _protectionCallback;

	public YubiKeyPivKeyCollector(PivMetadata managementKeyMetadata, PivMetadata pinMetadata, Func<ProtectionCallbackReason, string> protectionCallback)
	{
		_protectionCallback = protectionCallback;

		this._managementKeyIsDefault = managementKeyMetadata.KeyStatus == PivKeyStatus.Default;
		this._pinIsDefault = pinMetadata.KeyStatus == PivKeyStatus.Default;
	}

	public bool KeyCollector(KeyEntryData keyEntryData)
	{
		switch (keyEntryData.Request)
		{
			case KeyEntryRequest.Release:
				_protectionCallback(ProtectionCallbackReason.Complete);
				break;

			case KeyEntryRequest.VerifyPivPin:
				// The default is tried only on the first attempt. A retry means the default was
				// rejected.
				if(!keyEntryData.IsRetry && this._pinIsDefault)
				{
					// Default pin: don't bother the user,
					// just submit the value.
					keyEntryData.SubmitValue(_defaultPin);
					break;
				}

				// No default pin, or failed once: delegate to user.
				else
				{
					// A retry while the status is default is never passed to the user. Returning
					// false ends the collection.
					if (this._pinIsDefault)
					{
						return false;
					}

					var pin = _protectionCallback(ProtectionCallbackReason.Pin);
					if (pin.Length == 0)
					{
						return false;  // collect aborted
					}

					keyEntryData.SubmitValue(System.Text.Encoding.ASCII.GetBytes(pin));
				}
				break;

			case KeyEntryRequest.AuthenticatePivManagementKey:
				if (!keyEntryData.IsRetry && this._managementKeyIsDefault)
				{
					// Default key: don't bother the user,
					// just submit the value.
					keyEntryData.SubmitValue(_defaultManagementKey);
					break;
				}

				// No default key, or failed once: delegate to user.
				else
				{
					if (this._managementKeyIsDefault)
					{
						return false;
					}

					var key = _protectionCallback(ProtectionCallbackReason.Key);
					if (key.Length == 0)
					{
						return false;  // collect aborted
					}

					// The user enters the key as hex; a string that is not hex aborts the collect
					// like an empty one.
					try
					{
						keyEntryData.SubmitValue(Convert.FromHexString(key));
					}
					catch (FormatException)
					{
						return false;
					}
				}
				break;

			case KeyEntryRequest.TouchRequest:
				_protectionCallback(ProtectionCallbackReason.Touch);
				break;
		}
		// Release, touch and unhandled requests all return true.
		return true;
	}
}
