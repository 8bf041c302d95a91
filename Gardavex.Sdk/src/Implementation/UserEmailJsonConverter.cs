/*
 * Reads and writes the email wrapper as a bare JSON string instead of an object.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Gardavex.Sdk.Cli.Models;

namespace Gardavex.Sdk.Implementation;

/// <summary>
/// Writes a <see cref="CliIdentity.UserEmail"/> as a plain JSON string.
/// </summary>
internal sealed class UserEmailJsonConverter : JsonConverter<CliIdentity.UserEmail>
{
	/// <summary>
	/// A JSON null reads as an empty email; a non-string token makes GetString throw.
	/// </summary>
	public override CliIdentity.UserEmail Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		=> new(reader.GetString() ?? string.Empty);

	public override void Write(Utf8JsonWriter writer, CliIdentity.UserEmail value, JsonSerializerOptions options)
		=> writer.WriteStringValue(value.Value);
}
