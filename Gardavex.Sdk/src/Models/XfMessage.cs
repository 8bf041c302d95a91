/*
 * Holds one stderr line from the tool; every member has a setter and no initializer, so fields
 * absent from the line stay null, zero or DateTime's default.
 */
using System.Text.Json.Serialization;

namespace Gardavex.Sdk.Models;

/// <summary>
/// One status, progress or result line written by the command-line tool on stderr as single-line JSON.
/// </summary>
public class XfMessage
{
	/// <summary>
	/// CliBuilder turns the non-empty Arg1 and Arg2 of a failure message into the XfException's
	/// arguments.
	/// </summary>
	[JsonPropertyName("arg1")] public string? Arg1 { get; set; }
	[JsonPropertyName("arg2")] public string? Arg2 { get; set; }
	[JsonPropertyName("cliApi")] public string? CliApiVersion { get; set; }
	[JsonPropertyName("id")] public string? Id { get; set; }
	[JsonPropertyName("display")] public string? Display { get; set; }
	[JsonPropertyName("message")] public string? Message { get; set; }
	/// <summary>
	/// CliBuilder passes messages whose OpCode equals XfOpCode.CliVersion to its version callback.
	/// </summary>
	[JsonPropertyName("opCode")] public int OpCode { get; set; }
	[JsonPropertyName("opCodeName")] public string? OpCodeName { get; set; }
	[JsonPropertyName("originalFileName")] public string? OriginalFileName { get; set; }
	[JsonPropertyName("result")] public string? Result { get; set; }
	[JsonPropertyName("percent")] public int Percent { get; set; }
	[JsonPropertyName("platform")] public string? Platform { get; set; }
	[JsonPropertyName("programVersion")] public string? ProgramVersion { get; set; }
	/// <summary>
	/// 0 is Success; CliBuilder keeps the last message whose status is neither Success nor
	/// UserCancelled as the failure that explains a non-zero exit.
	/// </summary>
	[JsonPropertyName("status")] public int Status { get; set; }
	[JsonPropertyName("subStatus")] public int SubStatus { get; set; }
	[JsonPropertyName("statusName")] public string? StatusName { get; set; }
	[JsonPropertyName("totalDone")] public long TotalDone { get; set; }
	[JsonPropertyName("totalPercent")] public int TotalPercent { get; set; }
	[JsonPropertyName("totalWork")] public long TotalWork { get; set; }
	[JsonPropertyName("utc")] public DateTime Utc { get; set; }
}
