using System.Text.Json.Serialization;

namespace Gardavex.Common.Models;

/// <summary>
/// The open and recent files of a user, stored together as Settings/open-state.json.
/// </summary>
public sealed class OpenState
{
    public List<OpenFilePairState> OpenFiles { get; set; } = [];

    public List<string> RecentFiles { get; set; } = [];

    public DateTime LastWriteUtc { get; set; }
}

public sealed class OpenFiles
{
    public List<OpenFilePairState> Files { get; set; } = [];
}

public sealed class RecentFiles
{
    [JsonPropertyName("recentFiles")]
    public List<string> Files { get; set; } = [];
}

/// <summary>
/// An encrypted file and its decrypted working copy.
/// </summary>
public sealed class OpenFilePairState
{
    public string OriginalName { get; set; } = string.Empty;

    public FileMetadata Encrypted { get; set; } = new();

    public FileMetadata Decrypted { get; set; } = new();
}

public sealed class FileMetadata
{
    public string FullName { get; set; } = string.Empty;

    public DateTime LastWriteUtc { get; set; }

    public long Length { get; set; }
}
