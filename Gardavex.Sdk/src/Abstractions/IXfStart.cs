namespace Gardavex.Sdk.Abstractions;

public interface IXfStart
{
	/// <summary>
	/// The command line (program first) that starts this program ("") or the sibling program of that name beside it.
	/// </summary>
	string[] StartArgs(string fileNameWithoutExtension);
}
