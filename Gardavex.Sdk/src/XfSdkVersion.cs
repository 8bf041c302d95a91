/*
 * A version is compatible when its major is 6 and its minor is 2 or higher: 6.5 passes, while 6.1
 * and 7.0 fail.
 */
namespace Gardavex.Sdk;

public static class XfSdkVersion
{
	public static Version SdkVersion => new(major: 6, minor: 2);

	public static bool IsSdkCompatibleWith(Version version)
	{
		return version.Major == SdkVersion.Major && version.Minor >= SdkVersion.Minor;
	}
}
