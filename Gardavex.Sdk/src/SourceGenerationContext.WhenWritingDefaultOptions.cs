using System.Text.Json.Serialization;

using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Models;
using Gardavex.Sdk.Models.XfSlip39;

namespace Gardavex.Sdk
{
    // We use source generation to avoid reflection-based serialization, which is slow and not AOT-compatible.
    [JsonSerializable(typeof(XfMessage))]
    [JsonSerializable(typeof(XfEncryptedKeys))]
    [JsonSerializable(typeof(ShareSet))]
    [JsonSerializable(typeof(CliIdentity))]
    [JsonSourceGenerationOptions(
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
        IgnoreReadOnlyFields = true,
        IgnoreReadOnlyProperties = true,
        IncludeFields = false)]
    internal partial class SourceGenerationContext : JsonSerializerContext;
}
