using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Models;

namespace Gardavex.Sdk;

[JsonSourceGenerationOptions(
    WriteIndented = true,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    IgnoreReadOnlyFields = true,
    IgnoreReadOnlyProperties = true,
    IncludeFields = false)]
[JsonSerializable(typeof(CliIdentity))]
[JsonSerializable(typeof(XfMessage))]
[JsonSerializable(typeof(XfEncryptedKeys))]
[JsonSerializable(typeof(XfSlip39.ShareSet))]
internal partial class SourceGenerationContext : JsonSerializerContext;
