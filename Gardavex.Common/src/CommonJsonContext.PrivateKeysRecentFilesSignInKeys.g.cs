#nullable enable annotations
#nullable disable warnings
#pragma warning disable CS0618 // Suppress warnings about obsolete properties (JsonSerializerOptions.Default)

namespace Gardavex.Common
{
    using global::System;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    internal partial class CommonJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PrivateKeyDataPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Int32>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Common.Models.PrivateKeyData),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Common.Models.PrivateKeyData)obj).Version,
                Setter = static (obj, value) => ((global::Gardavex.Common.Models.PrivateKeyData)obj).Version = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Version",
                JsonPropertyName = "version",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.PrivateKeyData).GetProperty("Version", global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, typeof(global::System.Int32), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Int32>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Gardavex.Common.Models.PrivateKeyAccount>?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Common.Models.PrivateKeyData),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Common.Models.PrivateKeyData)obj).Accounts,
                Setter = static (obj, value) => ((global::Gardavex.Common.Models.PrivateKeyData)obj).Accounts = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Accounts",
                JsonPropertyName = "accounts",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.PrivateKeyData).GetProperty("Accounts", global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, typeof(global::System.Collections.Generic.List<global::Gardavex.Common.Models.PrivateKeyAccount>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::Gardavex.Common.Models.PrivateKeyAccount>?>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            return properties;
        }

        private void PrivateKeyDataSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Common.Models.PrivateKeyData? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.Int32 __value_Version = value.Version;

            if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(default, __value_Version))
            {
                writer.WriteNumber(PropName_version, __value_Version);
            }

            global::System.Collections.Generic.List<global::Gardavex.Common.Models.PrivateKeyAccount>? __value_Accounts = value.Accounts;

            if (__value_Accounts is not null)
            {
                writer.WritePropertyName(PropName_accounts);
                ListPrivateKeyAccountSerializeHandler(writer, __value_Accounts);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable CA1585 // Member names should not have type prefix as they correspond to types and not properties
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Common.Models.PrivateKeyPasswordStatus> PrivateKeyPasswordStatus
        {
            get => _PrivateKeyPasswordStatus ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Common.Models.PrivateKeyPasswordStatus>)Options.GetTypeInfo(typeof(global::Gardavex.Common.Models.PrivateKeyPasswordStatus));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Common.Models.PrivateKeyPasswordStatus> Create_PrivateKeyPasswordStatus(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Common.Models.PrivateKeyPasswordStatus>(options, out var jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Gardavex.Common.Models.PrivateKeyPasswordStatus>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::Gardavex.Common.Models.PrivateKeyPasswordStatus>(options));
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Common.Models.RecentFiles> Create_RecentFiles(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Common.Models.RecentFiles>(options, out var jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Common.Models.RecentFiles>
                {
                    ObjectCreator = static () => new global::Gardavex.Common.Models.RecentFiles(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => RecentFilesPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.RecentFiles).GetConstructor(global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = RecentFilesSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Common.Models.RecentFiles>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RecentFilesPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::System.String>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Common.Models.RecentFiles),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Common.Models.RecentFiles)obj).Files,
                Setter = static (obj, value) => ((global::Gardavex.Common.Models.RecentFiles)obj).Files = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Files",
                JsonPropertyName = "recentFiles",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.RecentFiles).GetProperty("Files", global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, typeof(global::System.Collections.Generic.List<global::System.String>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<global::System.String>>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            return properties;
        }

        private void RecentFilesSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Common.Models.RecentFiles? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.Collections.Generic.List<global::System.String>? __value_Files = value.Files;

            if (__value_Files is not null)
            {
                writer.WritePropertyName(PropName_recentFiles);
                ListStringSerializeHandler(writer, __value_Files);
            }

            writer.WriteEndObject();
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Common.Models.SignInKey> Create_SignInKey(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Common.Models.SignInKey>(options, out var jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Common.Models.SignInKey>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gardavex.Common.Models.SignInKey((global::System.String)args[0], (global::System.DateTimeOffset)args[1], (global::System.Byte[])args[2]),
                    PropertyMetadataInitializer = _ => SignInKeyPropInit(options),
                    ConstructorParameterMetadataInitializer = SignInKeyCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.SignInKey).GetConstructor(global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, new global::System.Type[]{typeof(global::System.String), typeof(global::System.DateTimeOffset), typeof(global::System.Byte[])}, null),
                    SerializeHandler = SignInKeySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Common.Models.SignInKey>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SignInKeyPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Common.Models.SignInKey),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Common.Models.SignInKey)obj).Email,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Email",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.SignInKey).GetProperty("Email", global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.String>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTimeOffset>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Common.Models.SignInKey),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Common.Models.SignInKey)obj).CreatedUtc,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "CreatedUtc",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.SignInKey).GetProperty("CreatedUtc", global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, typeof(global::System.DateTimeOffset), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Byte[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Common.Models.SignInKey),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Common.Models.SignInKey)obj).ProtectedBytes,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ProtectedBytes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.SignInKey).GetProperty("ProtectedBytes", global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, typeof(global::System.Byte[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Byte[]>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            return properties;
        }

        private void SignInKeySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Common.Models.SignInKey? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.String __value_Email = value.Email;

            if (__value_Email is not null)
            {
                writer.WriteString(PropName_Email, __value_Email);
            }

            global::System.DateTimeOffset __value_CreatedUtc = value.CreatedUtc;

            if (!global::System.Collections.Generic.EqualityComparer<global::System.DateTimeOffset>.Default.Equals(default, __value_CreatedUtc))
            {
                writer.WriteString(PropName_CreatedUtc, __value_CreatedUtc);
            }

            global::System.Byte[]? __value_ProtectedBytes = value.ProtectedBytes;

            if (__value_ProtectedBytes is not null)
            {
                writer.WriteBase64String(PropName_ProtectedBytes, __value_ProtectedBytes);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] SignInKeyCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Email",
                ParameterType = typeof(global::System.String),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "CreatedUtc",
                ParameterType = typeof(global::System.DateTimeOffset),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "ProtectedBytes",
                ParameterType = typeof(global::System.Byte[]),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        };

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Common.Models.UserSettings> Create_UserSettings(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Common.Models.UserSettings>(options, out var jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Common.Models.UserSettings>
                {
                    ObjectCreator = static () => new global::Gardavex.Common.Models.UserSettings(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => UserSettingsPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Common.Models.UserSettings).GetConstructor(global::System.Reflection.BindingFlags.DeclaredOnly | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = UserSettingsSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Common.Models.UserSettings>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
