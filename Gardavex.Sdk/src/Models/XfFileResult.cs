namespace Gardavex.Sdk.Models;

/// <summary>
/// The outcome for one file; a null name from the tool becomes "".
/// </summary>
public class XfFileResult(string? fileName, string? originalFileName, bool success)
{
	public string FileName { get; } = fileName ?? string.Empty;

	public string OriginalFileName { get; } = originalFileName ?? string.Empty;

	public bool Success { get; } = success;

	public byte[] Value { get; init; } = [];
}
