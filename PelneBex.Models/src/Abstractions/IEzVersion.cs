namespace PelneBex.Models.Abstractions;

/// <summary>
/// Version of the current build.
/// </summary>
public interface IEzVersion
{
    /// <summary>
    /// Application version, e.g. <c>2.3.4310.0</c>.
    /// </summary>
    Version Version { get; }

    /// <summary>
    /// Runtime description, e.g. <c>".NETCoreApp,Version=v8.0"</c>.
    /// </summary>
    string Runtime { get; }

    /// <summary>
    /// Process architecture, e.g. <c>x64</c> or <c>arm64</c>.
    /// </summary>
    string Architecture { get; }
}
