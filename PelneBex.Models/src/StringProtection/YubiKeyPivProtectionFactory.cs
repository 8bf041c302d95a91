using PelneBex.Models.Abstractions;

namespace PelneBex.Models.StringProtection;

/// <summary>
/// Creates string protection backed by the PIV application of a hardware key; a native library that
/// cannot load gives UnsupportedProtection, other construction failures are not caught here.
/// </summary>
public class YubiKeyPivProtectionFactory : IYubiKeyPivProtectionFactory
{
    public YubiKeyPivProtectionFactory(IModelPlatform platform, IEzVersion ezVersion)
    {
        ModelPlatform = platform;
        EzVersion = ezVersion;
    }

    public IStringProtection Create(Func<ProtectionCallbackReason, string>? callback)
    {
        try
        {
            return new YubiKeyPivProtection(ModelPlatform, callback);
        }
        catch(DllNotFoundException)
        {
            // Whatever library is missing (an old GLIBC, no PC/SC), the protection is unsupported here.
            return new UnsupportedProtection(ModelPlatform, EzVersion);
        }
    }

    private IModelPlatform ModelPlatform;

    private IEzVersion EzVersion;
}
