using System.Text.Json.Serialization;

namespace Gardavex.Common;

[JsonSourceGenerationOptions(WriteIndented = true, IncludeFields = false, IgnoreReadOnlyFields = true, IgnoreReadOnlyProperties = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault)]
[JsonSerializable(typeof(Models.ApplicationSettings))]
[JsonSerializable(typeof(Models.UserSettings))]
[JsonSerializable(typeof(Models.ExtraCredentials))]
[JsonSerializable(typeof(Models.OpenState))]
[JsonSerializable(typeof(Models.OpenFiles))]
[JsonSerializable(typeof(Models.RecentFiles))]
[JsonSerializable(typeof(Models.PrivateKeyData))]
[JsonSerializable(typeof(Models.LicenseData))]
[JsonSerializable(typeof(Models.ApplicationData))]
[JsonSerializable(typeof(Models.LocalProfileData))]
internal partial class CommonJsonContext : JsonSerializerContext
{
}
