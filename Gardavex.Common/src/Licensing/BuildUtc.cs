using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using Gardavex.Licensing.Abstractions;

namespace Gardavex.Licensing.Implementation;

/// <summary>
/// Build information read from the program's assembly: debug from its DebuggableAttribute, beta from a pre-release
/// informational version (containing '-'), GPL from the assembly metadata "Gpl" = "true", and the build time from the metadata
/// "BuildUtc" or else the assembly file's time. Nothing here throws when the assembly carries none of these.
/// </summary>
public class BuildUtc : IBuildUtc
{
    public BuildUtc(Type programType)
    {
        Assembly assembly = programType.Assembly;
        IsDebugBuild = assembly.GetCustomAttribute<DebuggableAttribute>()?.IsJITOptimizerDisabled ?? false;
        string version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;
        IsBetaBuild = version.Split('+')[0].Contains('-');
        IsGplBuild = Metadata(assembly, "Gpl") is string gpl && bool.TryParse(gpl, out bool isGpl) && isGpl;
        BuildUtcText = Metadata(assembly, "BuildUtc") ?? FileTimeUtc(assembly).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
    }

    public bool IsDebugBuild { get; }

    public bool IsBetaBuild { get; }

    public bool IsGplBuild { get; }

    public string BuildUtcText { get; }

    private static string? Metadata(Assembly assembly, string key) =>
        assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;

    private static DateTime FileTimeUtc(Assembly assembly)
    {
        try
        {
            return assembly.Location.Length > 0 ? File.GetLastWriteTimeUtc(assembly.Location) : DateTime.UnixEpoch;
        }
        catch (Exception x) when (x is IOException or UnauthorizedAccessException)
        {
            return DateTime.UnixEpoch;
        }
    }
}
