#pragma warning disable CS8981
#pragma warning disable CA1507 // Use nameof to express symbol names

namespace Gardavex.Sdk
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using global::System;
    using global::System.CodeDom.Compiler;
    using global::System.ComponentModel;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization.Metadata;
    using global::Gardavex.Sdk;
    using global::Gardavex.Sdk.Cli.Models;
    using global::Gardavex.Sdk.Implementation;
    using global::Gardavex.Sdk.Implementation.Json;
    using global::Gardavex.Sdk.Models;
    using global::Gardavex.Sdk.Models.XfSlip39;
    [JsonSourceGenerationOptions(Converters = new[] { typeof(UserEmailJsonConverter) }, WriteIndented = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, IgnoreReadOnlyFields = true, IgnoreReadOnlyProperties = true, IncludeFields = false)]

    [JsonSerializable(typeof(CliIdentity))]
    [JsonSerializable(typeof(XfMessage))]
    [JsonSerializable(typeof(XfEncryptedKeys))]
    [JsonSerializable(typeof(ShareSet))]
    [GeneratedCode("System.Text.Json.SourceGeneration", "10.0.14.42308")]
    internal partial class SourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private JsonTypeInfo<XfEncryptedKeys.PrivateKeyPassword> _PrivateKeyPassword;

        private static SourceGenerationContext CreateCustomContext()
        {
            var options = new global::System.Text.Json.JsonSerializerOptions
            {
                WriteIndented = true,
                DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                IgnoreReadOnlyFields = true,
                IgnoreReadOnlyProperties = true,
                IncludeFields = false,
                Encoder = global::System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                Converters =
                {
                    new global::Gardavex.Sdk.Implementation.UserEmailJsonConverter(),
                }
            };

            return new SourceGenerationContext(options);
        }

        private JsonTypeInfo<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>> Create_IListEncryptedKey(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>>(options, out JsonTypeInfo<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>> jsonTypeInfo))
            {
                JsonCollectionInfoValues<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>> objectInfo = new JsonCollectionInfoValues<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IListEncryptedKeySerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateIListInfo<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>, global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private void IListEncryptedKeySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedKey>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            for (int i = 0; i < value.Count; i++)
            {
                EncryptedKeySerializeHandler(writer, value[i]);
            }
            writer.WriteEndArray();
        }
        private JsonTypeInfo<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>> Create_IListEncryptedUserKeys(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>>(options, out JsonTypeInfo<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>> jsonTypeInfo))
            {
                JsonCollectionInfoValues<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>> objectInfo = new JsonCollectionInfoValues<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>>
                {
                    ObjectCreator = null,
                    SerializeHandler = IListEncryptedUserKeysSerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateIListInfo<global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>, global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private void IListEncryptedUserKeysSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IList<global::Gardavex.Sdk.Models.XfEncryptedKeys.EncryptedUserKeys>? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            for (int i = 0; i < value.Count; i++)
            {
                EncryptedUserKeysSerializeHandler(writer, value[i]);
            }
            writer.WriteEndArray();
        }
        private JsonTypeInfo<global::System.DateTime> Create_DateTime(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.DateTime>(options, out JsonTypeInfo<global::System.DateTime> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::System.DateTime>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.DateTimeConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private JsonTypeInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity> Create_CliIdentity(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Cli.Models.CliIdentity>(options, out JsonTypeInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity> objectInfo = new JsonObjectInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity>
                {
                    ObjectCreator = () => new global::Gardavex.Sdk.Cli.Models.CliIdentity(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => CliIdentityPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity).GetConstructor( global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = CliIdentitySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] CliIdentityPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<global::System.DateTime>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Cli.Models.CliIdentity)obj).Created,
                Setter = static (obj, value) => ((global::Gardavex.Sdk.Cli.Models.CliIdentity)obj).Created = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Created",
                JsonPropertyName = "timestamp",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity).GetProperty("Created", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.DateTime), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.DateTime>(options, info0);

            var info1 = new JsonPropertyInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.UserEmail>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Cli.Models.CliIdentity)obj).Email!,
                Setter = static (obj, value) => ((global::Gardavex.Sdk.Cli.Models.CliIdentity)obj).Email = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Email",
                JsonPropertyName = "useremail",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity).GetProperty("Email", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.UserEmail), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.UserEmail>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            var info2 = new JsonPropertyInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Cli.Models.CliIdentity)obj).Keys!,
                Setter = static (obj, value) => ((global::Gardavex.Sdk.Cli.Models.CliIdentity)obj).Keys = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Keys",
                JsonPropertyName = "keypair",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity).GetProperty("Keys", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            return properties;
        }
        private void CliIdentitySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Cli.Models.CliIdentity? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.DateTime valueCreated = value.Created;
            if (!global::System.Collections.Generic.EqualityComparer<global::System.DateTime>.Default.Equals(default, valueCreated))
            {
                writer.WriteString(PropName_timestamp, valueCreated);
            }

            global::Gardavex.Sdk.Cli.Models.CliIdentity.UserEmail? valueEmail = value.Email;
            if (valueEmail != null)
            {
                writer.WritePropertyName(PropName_useremail);
                UserEmailSerializeHandler(writer, valueEmail);
            }

            global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair? valueKeys = value.Keys;
            if (valueKeys != null)
            {
                writer.WritePropertyName(PropName_keypair);
                KeyPairSerializeHandler(writer, valueKeys);
            }

            writer.WriteEndObject();
        }

        private JsonTypeInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair> Create_KeyPair(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair>(options, out JsonTypeInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair> objectInfo = new JsonObjectInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair>
                {
                    ObjectCreator = () => new global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => KeyPairPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair).GetConstructor( global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = KeyPairSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] KeyPairPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[2];

            var info0 = new JsonPropertyInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair)obj).PublicKey!,
                Setter = static (obj, value) => ((global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair)obj).PublicKey = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PublicKey",
                JsonPropertyName = "publickey",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair).GetProperty("PublicKey", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new JsonPropertyInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair),
                Converter = null,
                Getter = static obj => ((global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair)obj).PrivateKey!,
                Setter = static (obj, value) => ((global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair)obj).PrivateKey = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PrivateKey",
                JsonPropertyName = "privatekey",
                AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair).GetProperty("PrivateKey", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            return properties;
        }
        private void KeyPairSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key? valuePublicKey = value.PublicKey;
            if (valuePublicKey != null)
            {
                writer.WritePropertyName(PropName_publickey);
                KeySerializeHandler(writer, valuePublicKey);
            }

            global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key? valuePrivateKey = value.PrivateKey;
            if (valuePrivateKey != null)
            {
                writer.WritePropertyName(PropName_privatekey);
                KeySerializeHandler(writer, valuePrivateKey);
            }

            writer.WriteEndObject();
        }

        private JsonTypeInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key> Create_Key(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key>(options, out JsonTypeInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key> objectInfo = new JsonObjectInfoValues<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key>
                {
                    ObjectCreator = () => new global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => KeyPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key).GetConstructor( global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = KeySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Cli.Models.CliIdentity.KeyPair.Key>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
