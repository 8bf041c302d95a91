using PelneBex.Abstractions;
using PelneBex.Models.Abstractions;

namespace PelneBex;

public class EzVersion : IEzVersion
{
    public EzVersion(IAvaloniaPlatform avaloniaPlatform)
    {
        Version = GetType().Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
        // Combines platform and architecture, for example "<platform>-x64".
        Runtime = avaloniaPlatform.PlatformIdentifier + "-" + Architecture;
    }

    public string Architecture => System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

    public Version Version { get; }
    public string Runtime { get; }
}
