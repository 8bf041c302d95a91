using PelneBex.Models.Abstractions;

namespace PelneBex.Models.StringProtection;

/// <summary>
/// Creates string protection backed by the PIV application of a hardware key; construction failures
/// other than a missing native library are not caught here.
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
        catch(DllNotFoundException e)
        {
            if(e.Message.Contains("GLIBC_"))
            {
            }

            if(e.Message.Contains("System.DllNotFoundException: Dll was not found."))
            {
            }

            // Every DllNotFoundException is rethrown unchanged, whatever its message.
            throw;
        }
    }

    private IModelPlatform ModelPlatform;

    private IEzVersion EzVersion;
}
