global using XfSlip39 = Gardavex.Sdk.Models.XfSlip39;
using System.Text.Json.Serialization;

namespace Gardavex.Sdk;

// The STJ generator is off here, so the four committed option attributes are inert: this repeatable twin binds them all.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
internal sealed class JsonSourceGenerationOptionsAttribute : Attribute { public Type[]? Converters; public bool WriteIndented, IgnoreReadOnlyFields, IgnoreReadOnlyProperties, IncludeFields; public JsonIgnoreCondition DefaultIgnoreCondition; }
