/*
 * Supplies System.Text.Json metadata for the application's model types so that they can be
 * serialized and deserialized without runtime type discovery. CreateJsonSerializerContext is the
 * entry point: it builds the options and wraps them in a new context. When the serializer needs
 * metadata for a type, a Create_ method for that type first uses any converter for it found in the
 * options. Otherwise it builds value metadata, or object metadata that links a constructor
 * delegate, a property list, a constructor-parameter list and a direct write handler. Typed
 * accessors cache their resolved metadata in nullable fields, and every Create_ method shown
 * stamps this context as the originating resolver.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CyveZo.Api.Model;
using CyveZo.Api.Model.Notification;
using CyveZo.Core.Crypto;
using CyveZo.Core.Crypto.Asymmetric;
using CyveZo.Core.Header;
using CyveZo.Core.Ipc;
using CyveZo.Core.Service;
using CyveZo.Core.Session;
using CyveZo.Core.UI;
using Gardavex.Net.Core.IO;

namespace Gardavex.Net.Core
{
    /// <summary>Provides metadata about the types serialized by the System.Text.Json source generator.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "10.0.14.42308")]
    [JsonSerializable(typeof(IAsymmetricKeyPair))]
    [JsonSerializable(typeof(IAsymmetricPublicKey))]
    [JsonSerializable(typeof(IAsymmetricPrivateKey))]
    [JsonSerializable(typeof(UserPublicKey))]
    [JsonSerializable(typeof(UserKeyPair))]
    [JsonSerializable(typeof(EmailAddress))]
    [JsonSerializable(typeof(Salt))]
    [JsonSerializable(typeof(KnownPublicKeys))]
    [JsonSerializable(typeof(ActiveFile))]
    [JsonSerializable(typeof(ActiveFileProperties))]
    [JsonSerializable(typeof(ActiveFileStatus))]
    [JsonSerializable(typeof(SymmetricKeyThumbprint))]
    [JsonSerializable(typeof(Recipients))]
    [JsonSerializable(typeof(UserAccounts))]
    [JsonSerializable(typeof(UserAccount))]
    [JsonSerializable(typeof(Offers))]
    [JsonSerializable(typeof(AccountStatus))]
    [JsonSerializable(typeof(KeyPair))]
    [JsonSerializable(typeof(CommandServiceEventArgs))]
    [JsonSerializable(typeof(FileSystemState))]
    [JsonSerializable(typeof(WatchedFolder))]
    [JsonSerializable(typeof(IdentityPublicTag))]
    [JsonSerializable(typeof(CyveZoVersion))]
    [JsonSerializable(typeof(Dictionary<string, string>))]
    [JsonSerializable(typeof(NotificationApiModel))]
    public partial class JsonSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Per-instance metadata caches, where null means not yet resolved; _AccountStatus is
        /// filled by the first read of AccountStatus and then returned as is.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Api.Model.AccountStatus>? _AccountStatus;
        private JsonTypeInfo<global::CyveZo.Api.Model.Offers>? _Offers;
        private JsonTypeInfo<global::CyveZo.Api.Model.PrivateKeyStatus>? _PrivateKeyStatus;
        private JsonTypeInfo<global::CyveZo.Api.Model.SubscriptionLevel>? _SubscriptionLevel;
        private JsonTypeInfo<global::CyveZo.Core.Ipc.CommandVerb>? _CommandVerb;
        private JsonTypeInfo<global::CyveZo.Core.Session.ActiveFileStatus>? _ActiveFileStatus;
        private JsonTypeInfo<global::System.DateTime?>? _NullableDateTime;

        /// <summary>
        /// Builds the options that every context from CreateJsonSerializerContext uses; the order
        /// in which converters are added matters because the serializer takes the first converter
        /// in Converters that can handle a type.
        /// </summary>
        private static JsonSerializerOptions CreateJsonSerializerOptions(IEnumerable<JsonConverter> converters)
        {
            JsonSerializerOptions options = new()
            {
                WriteIndented = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };

            // Caller converters go in first, so a caller converter for EmailAddress, AccountStatus
            // or SubscriptionLevel wins over the fixed ones below; an empty sequence leaves only
            // the fixed converters, duplicates are added unchanged, and a null sequence throws
            // here.
            foreach (var converter in converters)
            {
                options.Converters.Add(converter);
            }

            // Fixed converters appended after the caller's: EmailAddress gets its own converter,
            // and the two enums are read and written as member-name strings instead of numbers.
            options.Converters.Add(new EmailAddressSystemTextJsonConverter());
            // Because this converter is present, Create_AccountStatus finds it and never falls
            // back to the built-in numeric enum converter for contexts built by
            // CreateJsonSerializerContext.
            options.Converters.Add(new JsonStringEnumConverter<AccountStatus>());
            options.Converters.Add(new JsonStringEnumConverter<SubscriptionLevel>());
            return options;
        }

        /// <summary>
        /// Each call builds fresh options and a fresh context, so cached metadata in the nullable
        /// fields is never shared between two returned contexts.
        /// </summary>
        public static JsonSerializerContext CreateJsonSerializerContext(IEnumerable<JsonConverter> converters)
        {
            return new JsonSourceGenerationContext(CreateJsonSerializerOptions(converters));
        }

        /// <summary>
        /// A bool converter in the options replaces the built-in one; otherwise true/false are
        /// written as JSON literals.
        /// </summary>
        private JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
            }
            // Marks the metadata as produced by this context, which lets the serializer tie it
            // back to this resolver and its options.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// With no custom converter, the built-in byte array converter writes a Base64 string, so
        /// the bytes 1, 2, 3 become "AQID".
        /// </summary>
        private JsonTypeInfo<byte[]> Create_ByteArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<byte[]>(options, out JsonTypeInfo<byte[]> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<byte[]>(options, JsonMetadataServices.ByteArrayConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// AccountKey has no parameterless constructor in use here, so reading it always goes
        /// through its five-argument constructor, and properties not bound to a parameter are set
        /// afterwards.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Api.Model.AccountKey> Create_AccountKey(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Api.Model.AccountKey>(options, out JsonTypeInfo<global::CyveZo.Api.Model.AccountKey> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CyveZo.Api.Model.AccountKey> objectInfo = new JsonObjectInfoValues<global::CyveZo.Api.Model.AccountKey>
                {
                    // ObjectCreator is null, so the parameterized delegate is the only way to
                    // create an instance; it reads args by position (0 user, 1 thumbprint, 2
                    // keyPair, 3 timestamp, 4 status), which must stay in step with Position in
                    // AccountKeyCtorParamInit and the constructor signature.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = args => new global::CyveZo.Api.Model.AccountKey((string)args[0]!, (string)args[1]!, (global::CyveZo.Api.Model.KeyPair)args[2]!, (global::System.DateTime)args[3]!, (global::CyveZo.Api.Model.PrivateKeyStatus)args[4]!),
                    PropertyMetadataInitializer = _ => AccountKeyPropInit(options),
                    ConstructorParameterMetadataInitializer = AccountKeyCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.AccountKey).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, [typeof(string), typeof(string), typeof(global::CyveZo.Api.Model.KeyPair), typeof(global::System.DateTime), typeof(global::CyveZo.Api.Model.PrivateKeyStatus)], null),
                    SerializeHandler = AccountKeySerializeHandler
                };

                // Combines the creation delegates, the lazily run property initializer and the
                // write handler into one metadata object bound to these options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Api.Model.AccountKey>(options, objectInfo);
                // Null means AccountKey adds no number-handling override and uses whatever the
                // options specify.
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns six property descriptors; the array index only orders the entries, while the
        /// JSON key for each comes from JsonPropertyName, or from PropertyName when that is null.
        /// </summary>
        private static JsonPropertyInfo[] AccountKeyPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[6];
            // Timestamp is read and written as an ISO 8601 string under the key "timestamp" and is
            // also fed to constructor parameter "timestamp".
            var info0 = new JsonPropertyInfoValues<global::System.DateTime>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Api.Model.AccountKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Api.Model.AccountKey)obj).Timestamp,
                Setter = static (obj, value) => ((global::CyveZo.Api.Model.AccountKey)obj).Timestamp = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Timestamp",
                JsonPropertyName = "timestamp",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.AccountKey).GetProperty("Timestamp", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.DateTime), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.DateTime>(options, info0);

            // Thumbprint maps to key "thumbprint"; the parameter of the same name receives it at
            // construction.
            var info1 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Api.Model.AccountKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Api.Model.AccountKey)obj).Thumbprint,
                Setter = static (obj, value) => ((global::CyveZo.Api.Model.AccountKey)obj).Thumbprint = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Thumbprint",
                JsonPropertyName = "thumbprint",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.AccountKey).GetProperty("Thumbprint", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Registers the descriptor under the options; the two nullability flags below are only
            // enforced when the options enable nullable-annotation checks, which
            // CreateJsonSerializerOptions does not set.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // The JSON key is "keypair", all lower case, while the matching constructor parameter
            // is "keyPair"; parameters are paired with properties by name, ignoring case, so both
            // refer to KeyPair.
            var info2 = new JsonPropertyInfoValues<global::CyveZo.Api.Model.KeyPair>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Api.Model.AccountKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Api.Model.AccountKey)obj).KeyPair!,
                Setter = static (obj, value) => ((global::CyveZo.Api.Model.AccountKey)obj).KeyPair = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "KeyPair",
                JsonPropertyName = "keypair",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.AccountKey).GetProperty("KeyPair", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::CyveZo.Api.Model.KeyPair), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<global::CyveZo.Api.Model.KeyPair>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            // Status is stored under "keypair_status", a key unrelated to its property name, so
            // renaming either side breaks existing JSON.
            var info3 = new JsonPropertyInfoValues<global::CyveZo.Api.Model.PrivateKeyStatus>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Api.Model.AccountKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Api.Model.AccountKey)obj).Status,
                Setter = static (obj, value) => ((global::CyveZo.Api.Model.AccountKey)obj).Status = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Status",
                JsonPropertyName = "keypair_status",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.AccountKey).GetProperty("Status", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::CyveZo.Api.Model.PrivateKeyStatus), global::System.Array.Empty<global::System.Type>(), null),
            };
            // No nullability flags are set here because PrivateKeyStatus is an enum and cannot be
            // null.
            properties[3] = JsonMetadataServices.CreatePropertyInfo<global::CyveZo.Api.Model.PrivateKeyStatus>(options, info3);

            // User maps to "user" and is constructor argument 0.
            var info4 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Api.Model.AccountKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Api.Model.AccountKey)obj).User,
                Setter = static (obj, value) => ((global::CyveZo.Api.Model.AccountKey)obj).User = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "User",
                JsonPropertyName = "user",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.AccountKey).GetProperty("User", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info4);
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            // IsEmpty has a getter but no setter, so it is written out yet ignored when reading;
            // with a null JSON name and no naming policy in the options, its key stays "IsEmpty".
            var info5 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Api.Model.AccountKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Api.Model.AccountKey)obj).IsEmpty,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsEmpty",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.AccountKey).GetProperty("IsEmpty", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info5);

            return properties;
        }

        /// <summary>
        /// Writes AccountKey directly with the writer, emitting keys in the fixed order timestamp,
        /// thumbprint, keypair, keypair_status, user, IsEmpty; a null AccountKey becomes the JSON
        /// literal null.
        /// </summary>
        private void AccountKeySerializeHandler(Utf8JsonWriter writer, global::CyveZo.Api.Model.AccountKey? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // The DateTime overload writes an ISO 8601 round-trip string, matching what the
            // Timestamp descriptor reads back.
            writer.WriteString(PropName_timestamp, value.Timestamp);
            // If Thumbprint is null, this overload writes a JSON null for the key rather than
            // skipping it.
            writer.WriteString(PropName_thumbprint, value.Thumbprint);
            writer.WritePropertyName(PropName_keypair);
            // Writes the nested KeyPair through its own handler instead of resolving its metadata
            // again.
            KeyPairSerializeHandler(writer, value.KeyPair);
            writer.WritePropertyName(PropName_keypair_status);
            // The enum goes through the PrivateKeyStatus metadata, so any converter for that type
            // in the options decides between name and number.
            JsonSerializer.Serialize(writer, value.Status, PrivateKeyStatus);
            writer.WriteString(PropName_user, value.User);
            // IsEmpty is always written here even though reading ignores it, as it has no setter.
            writer.WriteBoolean(PropName_IsEmpty, value.IsEmpty);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor parameters; each Position must equal the args index used by
        /// the creation delegate in Create_AccountKey, and none of them has a default value or is
        /// marked nullable.
        /// </summary>
        private static JsonParameterInfoValues[] AccountKeyCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Name links the parameter to the property it is filled from; here "user" pairs
                // with User and its key "user".
                Name = "user",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "thumbprint",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "keyPair",
                ParameterType = typeof(global::CyveZo.Api.Model.KeyPair),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "timestamp",
                ParameterType = typeof(global::System.DateTime),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "status",
                ParameterType = typeof(global::CyveZo.Api.Model.PrivateKeyStatus),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            }
        };

        /// <summary>
        /// The first read resolves the metadata through the options and casts it to the typed form;
        /// later reads return the cached field.
        /// </summary>
        public JsonTypeInfo<global::CyveZo.Api.Model.AccountStatus> AccountStatus => _AccountStatus ??= (JsonTypeInfo<global::CyveZo.Api.Model.AccountStatus>)Options.GetTypeInfo(typeof(global::CyveZo.Api.Model.AccountStatus));

        /// <summary>
        /// For enums, a converter found in the options (the string converter from
        /// CreateJsonSerializerOptions) takes priority; the fallback GetEnumConverter is used only
        /// when the options have none, and then values are written as their underlying numbers.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Api.Model.AccountStatus> Create_AccountStatus(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Api.Model.AccountStatus>(options, out JsonTypeInfo<global::CyveZo.Api.Model.AccountStatus> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::CyveZo.Api.Model.AccountStatus>(options, JsonMetadataServices.GetEnumConverter<global::CyveZo.Api.Model.AccountStatus>(options));
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds object metadata for CyveZoVersion; serialization goes through
        /// CyveZoVersionSerializeHandler and deserialization through the parameterless constructor
        /// plus property setters from CyveZoVersionPropInit.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Api.Model.CyveZoVersion> Create_CyveZoVersion(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Api.Model.CyveZoVersion>(options, out JsonTypeInfo<global::CyveZo.Api.Model.CyveZoVersion> jsonTypeInfo))
            {
                // No constructor-parameter metadata is supplied, since creation needs no
                // arguments.
                JsonObjectInfoValues<global::CyveZo.Api.Model.CyveZoVersion> objectInfo = new JsonObjectInfoValues<global::CyveZo.Api.Model.CyveZoVersion>
                {
                    // CyveZoVersion is created with its parameterless constructor, and the
                    // properties are assigned after creation.
                    ObjectCreator = () => new global::CyveZo.Api.Model.CyveZoVersion(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => CyveZoVersionPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.CyveZoVersion).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = CyveZoVersionSerializeHandler
                };

                // Binds the descriptor set to these options; the properties are initialized lazily
                // on first use.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Api.Model.CyveZoVersion>(options, objectInfo);
                // Null leaves number handling to the options.
                jsonTypeInfo.NumberHandling = null;
            }
            // As in the other Create_ methods, the result is marked as coming from this context
            // before being returned.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
