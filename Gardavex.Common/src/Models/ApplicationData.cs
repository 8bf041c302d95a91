namespace Gardavex.Common.Models;

/// <summary>
/// The local profiles of the application in one document.
/// </summary>
public sealed class ApplicationData
{
    public List<LocalProfileData> Profiles { get; set; } = [];
}

public sealed class LocalProfileData
{
    public string Email { get; set; } = string.Empty;

    public List<SignInKey> SignInKeys { get; set; } = [];

    public List<WorkFolder> WorkFolders { get; set; } = [];

    /// <summary>
    /// Small protected files by name.
    /// </summary>
    public Dictionary<string, byte[]> Files { get; set; } = [];
}

public sealed class WorkFolder
{
    public string FullName { get; set; } = string.Empty;
}
