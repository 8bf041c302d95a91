namespace Gardavex.Sdk;

using System.Text.Json.Serialization;
using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Models;

[JsonSourceGenerationOptions(WriteIndented = true,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
    IgnoreReadOnlyProperties = true, IgnoreReadOnlyFields = true)]
[JsonSerializable(typeof(CliIdentity))]
[JsonSerializable(typeof(XfMessage))]
[JsonSerializable(typeof(XfEncryptedKeys))]
[JsonSerializable(typeof(XfSlip39.ShareSet))]
internal partial class SourceGenerationContext : JsonSerializerContext;
