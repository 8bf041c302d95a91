/*
 * Serializes the tool's first stdin line: the settings, then each op with its string arguments, in
 * the order the ops were added.
 */
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Gardavex.Sdk.Implementation.Json;

/// <summary>
/// The first stdin line for the tool: {"license","debug","workFolder","crashLog","ops":[{"op":n,"args":[..]}]} and "\n".
/// </summary>
internal static class CliHeader
{
	public static byte[] ToJsonLine(string license, bool debug, string workFolder, string crashLog, IEnumerable<(int Op, string[] Args)> ops)
	{
		using var buffer = new MemoryStream();
		using (var writer = new Utf8JsonWriter(buffer, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
		{
			writer.WriteStartObject();
			writer.WriteString("license", license);
			writer.WriteBoolean("debug", debug);
			writer.WriteString("workFolder", workFolder);
			writer.WriteString("crashLog", crashLog);
			writer.WriteStartArray("ops");
			foreach (var (op, args) in ops)
			{
				writer.WriteStartObject();
				writer.WriteNumber("op", op);
				writer.WriteStartArray("args");
				foreach (var arg in args)
				{
					writer.WriteStringValue(arg);
				}
				writer.WriteEndArray();
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
			writer.WriteEndObject();
		}
		// The writer has been disposed, and so flushed, by this point; appending the newline
		// earlier would put it before the JSON.
		buffer.WriteByte((byte)'\n');
		return buffer.ToArray();
	}
}
