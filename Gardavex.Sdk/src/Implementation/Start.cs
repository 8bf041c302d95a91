/*
 * Builds the command line for this program or a sibling tool, preferring a native executable
 * beside it and otherwise running its dll through dotnet.
 */
using System.Reflection;
using Gardavex.Sdk.Abstractions;

namespace Gardavex.Sdk.Implementation;

internal sealed class Start : IXfStart
{
	public string[] StartArgs(string fileNameWithoutExtension)
	{
		var host = Environment.ProcessPath ?? "dotnet";
		var underDotnet = Path.GetFileNameWithoutExtension(host).Equals("dotnet", StringComparison.OrdinalIgnoreCase);
		if (fileNameWithoutExtension.Length == 0)
		{
			return underDotnet ? [host, Assembly.GetEntryAssembly()!.Location] : [host];
		}

		// A native apphost beside this program wins; otherwise its dll is run through dotnet.
		var sibling = Path.Combine(AppContext.BaseDirectory, fileNameWithoutExtension);
		var exe = OperatingSystem.IsWindows() ? sibling + ".exe" : sibling;
		// Example: on Windows, with no GardavexCli.exe beside an apphost, the result is ["dotnet",
		// base folder + "GardavexCli.dll"].
		return File.Exists(exe) ? [exe] : [underDotnet ? host : "dotnet", sibling + ".dll"];
	}
}
