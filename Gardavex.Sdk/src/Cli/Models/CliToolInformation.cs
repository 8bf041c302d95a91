/*
 * The tool's API version, splash text and resolved full path.
 */
namespace Gardavex.Sdk.Cli.Models;

public sealed record CliToolInformation(string CliToolApiVersion, string CliToolSplash, string CliToolFullName);
