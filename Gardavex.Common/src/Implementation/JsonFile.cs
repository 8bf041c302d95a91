using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Gardavex.Common.Implementation;

/// <summary>
/// Reads and writes the models of <see cref="CommonJsonContext"/> as JSON files. A missing file reads as a new
/// value; an unreadable or invalid one too, after its exception is handed to the caller.
/// </summary>
public static class JsonFile
{
    public static T Load<T>(string path, Action<Exception> caught) where T : class, new()
    {
        if (!File.Exists(path))
        {
            return new T();
        }

        try
        {
            return Deserialize<T>(File.ReadAllText(path), caught);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            caught(exception);
            return new T();
        }
    }

    public static async Task<T> LoadAsync<T>(string path, Action<Exception> caught) where T : class, new()
    {
        if (!File.Exists(path))
        {
            return new T();
        }

        try
        {
            return Deserialize<T>(await File.ReadAllTextAsync(path), caught);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            caught(exception);
            return new T();
        }
    }

    public static T Deserialize<T>(string json, Action<Exception> caught) where T : class, new()
    {
        try
        {
            // The JSON literal null reads as a new value too.
            return JsonSerializer.Deserialize(json, TypeInfo<T>()) ?? new T();
        }
        catch (JsonException exception)
        {
            caught(exception);
            return new T();
        }
    }

    public static string Serialize<T>(T value) => JsonSerializer.Serialize(value, TypeInfo<T>());

    /// <summary>
    /// Writes the value, creating the folder if needed, and returns the JSON written.
    /// </summary>
    public static async Task<string> WriteAsync<T>(string path, T value)
    {
        string json = Serialize(value);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        await File.WriteAllTextAsync(path, json);
        return json;
    }

    internal static JsonTypeInfo<T> TypeInfo<T>() =>
        (JsonTypeInfo<T>?)CommonJsonContext.Default.GetTypeInfo(typeof(T))
            ?? throw new NotSupportedException($"{typeof(T)} is not a model of {nameof(CommonJsonContext)}.");
}
