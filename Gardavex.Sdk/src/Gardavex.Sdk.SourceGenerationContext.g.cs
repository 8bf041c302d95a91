namespace Gardavex.Sdk
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    using global::Gardavex.Sdk.Cli.Models;
    using global::Gardavex.Sdk.Models;
    using global::Gardavex.Sdk.Models.XfSlip39;

    internal partial class SourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] EncryptedKeyCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Email",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Timestamp",
                ParameterType = typeof(global::System.DateTime),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Thumbprint",
                ParameterType = typeof(string),
                Position = 2,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "EncryptedKeyPair",
                ParameterType = typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair),
                Position = 3,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "PrivateKeyStatus",
                ParameterType = typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword),
                Position = 4,
                IsNullable = false,
                IsMemberInitializer = true,
            }
        };

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair> Create_EncryptedKeyPair(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair()
                    {
                        PublicKey = (string)args[0],
                        EncryptedPrivateKey = (string)args[1]
                    },
                    PropertyMetadataInitializer = _ => EncryptedKeyPairPropInit(options),
                    ConstructorParameterMetadataInitializer = EncryptedKeyPairCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair).GetConstructor(
                        global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance, null,
                        global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = EncryptedKeyPairSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] EncryptedKeyPairPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair)obj).PublicKey,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PublicKey",
                JsonPropertyName = "public",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair).GetProperty("PublicKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair)obj).EncryptedPrivateKey,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "EncryptedPrivateKey",
                JsonPropertyName = "private",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair).GetProperty("EncryptedPrivateKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            return properties;
        }

        private void EncryptedKeyPairSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKeyPair? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            string? propValue0 = value.PublicKey;
            if (propValue0 != null)
            {
                writer.WriteString(PropName_public, propValue0);
            }

            string? propValue1 = value.EncryptedPrivateKey;
            if (propValue1 != null)
            {
                writer.WriteString(PropName_private, propValue1);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] EncryptedKeyPairCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "PublicKey",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "EncryptedPrivateKey",
                ParameterType = typeof(string),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true,
            }
        };

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys> Create_EncryptedUserKeys(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys()
                    {
                        EncryptedKeys = (global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>)args[0],
                        Email = (string)args[1]
                    },
                    PropertyMetadataInitializer = _ => EncryptedUserKeysPropInit(options),
                    ConstructorParameterMetadataInitializer = EncryptedUserKeysCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys).GetConstructor(
                        global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance, null,
                        global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = EncryptedUserKeysSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] EncryptedUserKeysPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>> info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys)obj).EncryptedKeys,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "EncryptedKeys",
                JsonPropertyName = "keys",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys).GetProperty("EncryptedKeys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys)obj).Email,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Email",
                JsonPropertyName = "user",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys).GetProperty("Email", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            return properties;
        }

        private void EncryptedUserKeysSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey> propValue0 = value.EncryptedKeys;
            if (propValue0 != null)
            {
                writer.WritePropertyName(PropName_keys);
                IListEncryptedKeySerializeHandler(writer, propValue0);
            }

            string? propValue1 = value.Email;
            if (propValue1 != null)
            {
                writer.WriteString(PropName_user, propValue1);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] EncryptedUserKeysCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "EncryptedKeys",
                ParameterType = typeof(global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Email",
                ParameterType = typeof(string),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true,
            }
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword> PrivateKeyPassword => _PrivateKeyPassword ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword>)Options.GetTypeInfo(typeof(global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword> Create_PrivateKeyPassword(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::Gardavex.Sdk.Models.XfEncryptedKeys.PrivateKeyPassword>(options));
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfMessage> Create_XfMessage(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfMessage>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfMessage> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfMessage> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfMessage>
                {
                    ObjectCreator = static () => new global::Gardavex.Sdk.Models.XfMessage(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => XfMessagePropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfMessage).GetConstructor(
                        global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance, null,
                        global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = XfMessageSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Models.XfMessage>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
