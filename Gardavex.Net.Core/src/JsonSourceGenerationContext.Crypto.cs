/*
 * Supplies System.Text.Json metadata for four crypto types: PublicKeyThumbprint, UserPublicKey,
 * Passphrase and Salt. Each Create_ method first lets a converter found in the runtime options
 * take over. Otherwise it builds object metadata from a creator, a property initializer and a
 * serialize handler. The property initializers describe getters, setters, JSON names and
 * nullability for reading. The serialize handlers write a fixed set of properties in a fixed
 * order, calling other handlers of this context for nested members, and a Passphrase's text is
 * never written.
 */
using System.Reflection;
using CyveZo.Core.Crypto.Asymmetric;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

#nullable disable

namespace Gardavex.Net.Core
{
    public partial class JsonSourceGenerationContext : JsonSerializerContext
    {
        /// <summary>
        /// Builds the metadata for PublicKeyThumbprint. No object creator or parameterized
        /// constructor creator is given, so this metadata offers no way to construct an instance
        /// while reading JSON.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint> Create_PublicKeyThumbprint(JsonSerializerOptions options)
        {
            // When the helper finds a converter for this type in the runtime options, the info it
            // returns is used as is and the object metadata below is skipped; only the resolver
            // link is set afterwards.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint>(options, out JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint> jsonTypeInfo)) {
                JsonObjectInfoValues<global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint> objectInfo = new JsonObjectInfoValues<global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => PublicKeyThumbprintPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = null,
                    SerializeHandler = PublicKeyThumbprintSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint>(options, objectInfo);
                // Null leaves number handling to the options rather than overriding it for this
                // type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Records this context as the resolver that produced the info. It runs on both
            // branches, so converter-backed info is tagged too.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns an empty array: the type exposes no serialized properties, so reading a
        /// PublicKeyThumbprint object binds no members.
        /// </summary>
        private static JsonPropertyInfo[] PublicKeyThumbprintPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[0];
            return properties;
        }

        /// <summary>
        /// Writes either JSON null or an empty object. Since no properties are described, a
        /// non-null thumbprint serializes as {} whatever it contains.
        /// </summary>
        private void PublicKeyThumbprintSerializeHandler(Utf8JsonWriter writer, global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteEndObject();
        }

        /// <summary>
        /// Builds UserPublicKey metadata. Instances are created through the parameterless
        /// constructor and then filled through the property setters.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey> Create_UserPublicKey(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey>(options, out JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey> jsonTypeInfo)) {
                JsonObjectInfoValues<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey> objectInfo = new JsonObjectInfoValues<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey>
                {
                    ObjectCreator = () => new global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => UserPublicKeyPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = () => typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = UserPublicKeySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes the four UserPublicKey properties in the order email, groupName, publickey,
        /// user_imported. The JSON names use mixed casing: "publickey" is all lower case and
        /// "user_imported" has an underscore. Payloads must use these exact spellings unless the
        /// options match property names case-insensitively.
        /// </summary>
        private static JsonPropertyInfo[] UserPublicKeyPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];

            // Email maps to "email". Converter is null, so the EmailAddress value is handled by
            // whatever converter or metadata the options resolve for that type.
            var info0 = new JsonPropertyInfoValues<global::CyveZo.Core.UI.EmailAddress>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).Email,
                Setter = static (obj, value) => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).Email = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Email",
                JsonPropertyName = "email",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey).GetProperty("Email", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(global::CyveZo.Core.UI.EmailAddress), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // CreatePropertyInfo turns the description into live metadata bound to the same
            // options, so converters for the property type come from those options.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::CyveZo.Core.UI.EmailAddress>(options, info0);
            // Marks Email as non-nullable for both reading and writing. The serializer enforces
            // this only when the options respect nullable annotations; in that case a null email
            // raises an error instead of being written or assigned.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).GroupName,
                Setter = static (obj, value) => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).GroupName = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "GroupName",
                JsonPropertyName = "groupName",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey).GetProperty("GroupName", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            // GroupName gets the same non-null marking in both directions as Email.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // PublicKey is declared as the interface IAsymmetricPublicKey, so reading it relies on
            // whatever metadata or converter the options provide for that interface.
            var info2 = new JsonPropertyInfoValues<IAsymmetricPublicKey>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).PublicKey,
                Setter = static (obj, value) => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).PublicKey = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PublicKey",
                JsonPropertyName = "publickey",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey).GetProperty("PublicKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(IAsymmetricPublicKey), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo<IAsymmetricPublicKey>(options, info2);
            // Only the getter is marked non-nullable here. The setter keeps its default
            // nullability, so the two directions may be checked differently for PublicKey.
            properties[2].IsGetNullable = false;

            // IsUserImported is a bool under the JSON name "user_imported". As a value type it
            // needs no nullability flags.
            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).IsUserImported,
                Setter = static (obj, value) => ((global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey)obj).IsUserImported = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IsUserImported",
                JsonPropertyName = "user_imported",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey).GetProperty("IsUserImported", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(bool), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info3);

            return properties;
        }

        /// <summary>
        /// Writes a UserPublicKey directly, without the property metadata, so the names and order
        /// here must stay in step with UserPublicKeyPropInit when either changes. An imported key,
        /// for example, yields {"email":…,"groupName":…,"publickey":…,"user_imported":true}.
        /// </summary>
        private void UserPublicKeySerializeHandler(Utf8JsonWriter writer, global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // Email is a nested value, so the name is written first and the EmailAddress handler
            // of this context writes the value after it.
            writer.WritePropertyName(PropName_email);
            EmailAddressSerializeHandler(writer, value.Email);
            // Utf8JsonWriter writes a null GroupName as JSON null rather than skipping the
            // property.
            writer.WriteString(PropName_groupName, value.GroupName);
            writer.WritePropertyName(PropName_publickey);
            // This follows the same pattern as Email: the name comes first, then the public key
            // handler writes the nested value.
            IAsymmetricPublicKeySerializeHandler(writer, value.PublicKey);
            // The bool is written as a JSON true or false literal under "user_imported".
            writer.WriteBoolean(PropName_user_imported, value.IsUserImported);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Builds Passphrase metadata. There is no parameterless creator, so reading goes through
        /// the constructor that takes a single string.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Core.Crypto.Passphrase> Create_Passphrase(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Crypto.Passphrase>(options, out JsonTypeInfo<global::CyveZo.Core.Crypto.Passphrase> jsonTypeInfo)) {
                JsonObjectInfoValues<global::CyveZo.Core.Crypto.Passphrase> objectInfo = new JsonObjectInfoValues<global::CyveZo.Core.Crypto.Passphrase>
                {
                    // args[0] holds the value bound to the constructor parameter described in
                    // PassphraseCtorParamInit, cast back to string.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CyveZo.Core.Crypto.Passphrase((string)args[0]),
                    PropertyMetadataInitializer = _ => PassphrasePropInit(options),
                    ConstructorParameterMetadataInitializer = () => PassphraseCtorParamInit(),
                    ConstructorAttributeProviderFactory = () => typeof(global::CyveZo.Core.Crypto.Passphrase).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: new global::System.Type[] { typeof(string) }, modifiers: null),
                    SerializeHandler = PassphraseSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Core.Crypto.Passphrase>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes two properties: Text, which is always ignored, and Thumbprint under
        /// "thumbprint".
        /// </summary>
        private static JsonPropertyInfo[] PassphrasePropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];

            // Text has IgnoreCondition.Always and no getter or setter, so the passphrase text is
            // never written to JSON through this property and never assigned from it.
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Passphrase),
                Converter = null,
                Getter = null,
                Setter = null,
                IgnoreCondition = JsonIgnoreCondition.Always,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Text",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Passphrase).GetProperty("Text", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsGetNullable = false;

            // Thumbprint has both a getter and a setter, so a thumbprint read from JSON is
            // assigned after the constructor has run.
            var info1 = new JsonPropertyInfoValues<global::CyveZo.Core.Crypto.SymmetricKeyThumbprint>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Passphrase),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Core.Crypto.Passphrase)obj).Thumbprint,
                Setter = static (obj, value) => ((global::CyveZo.Core.Crypto.Passphrase)obj).Thumbprint = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Thumbprint",
                JsonPropertyName = "thumbprint",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Passphrase).GetProperty("Thumbprint", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(global::CyveZo.Core.Crypto.SymmetricKeyThumbprint), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::CyveZo.Core.Crypto.SymmetricKeyThumbprint>(options, info1);

            return properties;
        }

        /// <summary>
        /// Writes only the thumbprint, so a serialized Passphrase looks like {"thumbprint":…} and
        /// carries no passphrase text. Reading that output back therefore cannot restore the text.
        /// </summary>
        private void PassphraseSerializeHandler(Utf8JsonWriter writer, global::CyveZo.Core.Crypto.Passphrase value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // The thumbprint is nested, so the name is written first and the
            // SymmetricKeyThumbprint handler writes its value.
            writer.WritePropertyName(PropName_thumbprint);
            SymmetricKeyThumbprintSerializeHandler(writer, value.Thumbprint);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the single constructor parameter: position 0, type string, no default value
        /// and declared non-nullable.
        /// </summary>
        private static JsonParameterInfoValues[] PassphraseCtorParamInit()
        {
            return new JsonParameterInfoValues[]
            {
                new JsonParameterInfoValues
                {
                    // The serializer uses the name "text" to match a JSON property to this
                    // parameter.
                    Name = "text",
                    ParameterType = typeof(string),
                    Position = 0,
                    HasDefaultValue = false,
                    DefaultValue = null,
                    IsNullable = false,
                }
            };
        }

        /// <summary>
        /// Builds Salt metadata. Instances come from the parameterless constructor and are filled
        /// through the salt setter.
        /// </summary>
        private JsonTypeInfo<global::CyveZo.Core.Crypto.Salt> Create_Salt(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Crypto.Salt>(options, out JsonTypeInfo<global::CyveZo.Core.Crypto.Salt> jsonTypeInfo)) {
                JsonObjectInfoValues<global::CyveZo.Core.Crypto.Salt> objectInfo = new JsonObjectInfoValues<global::CyveZo.Core.Crypto.Salt>
                {
                    ObjectCreator = () => new global::CyveZo.Core.Crypto.Salt(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => SaltPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = () => typeof(global::CyveZo.Core.Crypto.Salt).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = SaltSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Core.Crypto.Salt>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes two properties: the raw bytes under "salt" and a read-only Length.
        /// </summary>
        private static JsonPropertyInfo[] SaltPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];

            // SaltForJson is a byte array, which System.Text.Json reads and writes as a Base64
            // string.
            var info0 = new JsonPropertyInfoValues<byte[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Salt),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Core.Crypto.Salt)obj).SaltForJson,
                Setter = static (obj, value) => ((global::CyveZo.Core.Crypto.Salt)obj).SaltForJson = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "SaltForJson",
                JsonPropertyName = "salt",
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Salt).GetProperty("SaltForJson", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(byte[]), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<byte[]>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Length has a getter but no setter, so it is written out but a "Length" value in
            // incoming JSON is not assigned back. Its JsonPropertyName is null, so its metadata
            // name comes from "Length" through the options' naming policy.
            var info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CyveZo.Core.Crypto.Salt),
                Converter = null,
                Getter = static obj => ((global::CyveZo.Core.Crypto.Salt)obj).Length,
                Setter = null,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Length",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Salt).GetProperty("Length", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(int), types: global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            return properties;
        }

        /// <summary>
        /// Writes {"salt":&lt;Base64&gt;,"Length":n}. A 16-byte salt, for example, becomes a
        /// 24-character Base64 string: every 3 bytes map to 4 characters, and 16 bytes round up to
        /// 6 groups.
        /// </summary>
        private void SaltSerializeHandler(Utf8JsonWriter writer, global::CyveZo.Core.Crypto.Salt value)
        {
            // Unlike the other handlers, this check uses == rather than is null, so any equality
            // operator that Salt overloads takes part in the null test.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // WriteBase64String encodes the bytes here, matching the Base64 form the byte-array
            // metadata expects when reading.
            writer.WriteBase64String(PropName_salt, value.SaltForJson);
            // The number comes from the Length getter, so it is whatever Salt reports rather than
            // a count taken from the bytes just written.
            writer.WriteNumber(PropName_Length, value.Length);

            writer.WriteEndObject();
        }
    }
}
