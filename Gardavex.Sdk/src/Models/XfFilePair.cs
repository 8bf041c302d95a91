namespace Gardavex.Sdk.Models;

/// <summary>
/// A source file and its target; an empty target means in place, a folder target means into that folder.
/// </summary>
public class XfFilePair(string sourceFullName, string targetFullName, string originalFileName, bool compressBeforeEncrypt)
{
	public XfFilePair(string sourceFullName, string targetFullName) : this(sourceFullName, targetFullName, string.Empty, false) { }

	public string SourceFullName { get; } = sourceFullName;

	public string TargetFullName { get; } = targetFullName;

	public string OriginalFileName { get; } = originalFileName;

	public bool CompressBeforeEncrypt { get; set; } = compressBeforeEncrypt;

	public long SourceLength => new FileInfo(SourceFullName).Length;
}
