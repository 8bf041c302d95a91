/*
 * Provides compile-time System.Text.Json serialization metadata for the Trigrams and Slip39 types.
 * The attribute sets indented output, skips default values and read-only members, and excludes
 * fields. Relaxed is built once by its static initializer as a second instance with the same
 * settings plus relaxed escaping.
 */
namespace PelneBex.Models;

[global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(WriteIndented = true, DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault, IgnoreReadOnlyFields = true, IgnoreReadOnlyProperties = true, IncludeFields = false)]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Words.Model.Trigrams))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::PelneBex.Models.Models.Slip39))]
internal partial class SourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
{
    /// <summary>
    /// A context like the default one, but with relaxed JSON escaping.
    /// </summary>
    public static SourceGenerationContext Relaxed { get; } = CreateRelaxedContext();

    private static SourceGenerationContext CreateRelaxedContext()
    {
        // Passing explicit options replaces the attribute's settings for this instance. Any change
        // to the attribute must be copied here, or the two contexts will serialize differently in
        // more than escaping.
        return new SourceGenerationContext(new global::System.Text.Json.JsonSerializerOptions()
        {
             WriteIndented = true,
             DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault,
             IgnoreReadOnlyFields = true,
             IgnoreReadOnlyProperties = true,
             IncludeFields = false,
             Encoder = global::System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        });
    }
}
