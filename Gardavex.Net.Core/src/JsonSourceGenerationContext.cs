/*
 * Supplies System.Text.Json metadata and direct write paths for two models, a key-pair record and
 * its list of private-key entries, so they can be serialized without reflecting over their members
 * at run time. Create_PrivateMasterKeyInfo builds the entry type's info. That info takes its
 * property list lazily from PrivateMasterKeyInfoPropInit and uses
 * PrivateMasterKeyInfoSerializeHandler as its fast writer. MasterKeyPairInfoPropInit and
 * MasterKeyPairInfoSerializeHandler fill the same two roles for the pair type, and the pair writer
 * passes its list property to IListPrivateMasterKeyInfoSerializeHandler. The `#nullable disable
 * annotations` directive strips nullability meaning from the `?` marks on reference-type
 * parameters, so the explicit null checks in the writers are what handle null input.
 */
#nullable disable annotations
namespace Gardavex.Net.Core;

public partial class JsonSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Builds the five property descriptors for MasterKeyPairInfo in the order Id, Timestamp,
    /// Thumbprint, PublicKey, PrivateKeys. When the serializer works from this metadata rather than
    /// the fast writer, it writes properties in array order, so reordering the entries changes the
    /// order of the JSON output. The same options instance is passed to every CreatePropertyInfo
    /// call, which ties each descriptor to those options.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] MasterKeyPairInfoPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // The length must equal the number of slots filled below. An unfilled slot would stay
        // null, and a sixth assignment would throw IndexOutOfRangeException.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];

        // Each descriptor pairs a CLR property with its JSON name and its static accessor lambdas.
        // Converter null leaves the choice of converter for long to the serializer and the
        // options.
        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).Id,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).Id = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = "id",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo).GetProperty("Id", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

        // The serializer's built-in DateTime handling reads and writes this value as ISO 8601
        // text.
        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTime>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).Timestamp,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).Timestamp = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Timestamp",
            JsonPropertyName = "timestamp",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo).GetProperty("Timestamp", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.DateTime), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

        var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).Thumbprint,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).Thumbprint = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Thumbprint",
            JsonPropertyName = "thumbprint",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo).GetProperty("Thumbprint", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

        // The JSON key "public" differs from the member name PublicKey. Under default
        // case-sensitive matching, incoming JSON must use "public" for this value to be bound.
        var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).PublicKey,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).PublicKey = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PublicKey",
            JsonPropertyName = "public",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo).GetProperty("PublicKey", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

        // PrivateKeys is typed as the interface IList<PrivateMasterKeyInfo>, so on deserialization
        // the serializer has to create a concrete list itself. Each element is read and written
        // with the PrivateMasterKeyInfo metadata.
        var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IList<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).PrivateKeys,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo)obj).PrivateKeys = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PrivateKeys",
            JsonPropertyName = "private",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo).GetProperty("PrivateKeys", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IList<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo>), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);
        // Both directions are marked non-nullable. When the options enable
        // RespectNullableAnnotations, writing a null PrivateKeys or reading a JSON null under
        // "private" then throws JsonException. Index 4 must remain the list's slot, or these flags
        // land on the wrong property.
        properties[4].IsGetNullable = false;
        properties[4].IsSetNullable = false;

        // The serializer keeps this array as the type's property list, so its length and order are
        // exactly what metadata-based serialization works from.
        return properties;
    }

    /// <summary>
    /// Fast writer that emits the object straight through the Utf8JsonWriter without consulting the
    /// descriptor array. It has to be kept in step with MasterKeyPairInfoPropInit by hand, because
    /// a property added there is not written here.
    /// </summary>
    private void MasterKeyPairInfoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo? value)
    {
        // A null instance is written as the JSON literal null rather than an empty object, and
        // nothing else is written for it.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // Id is written as a JSON number. The PropName_ values supply the keys and must agree with
        // the JsonPropertyName strings above, so that output from this path can be read back
        // through the metadata.
        writer.WriteNumber(PropName_id, value.Id);

        // Utf8JsonWriter writes a DateTime passed to WriteString as ISO 8601 text.
        writer.WriteString(PropName_timestamp, value.Timestamp);

        // When Thumbprint is null, WriteString still writes the property, with a JSON null value
        // rather than omitting it.
        writer.WriteString(PropName_thumbprint, value.Thumbprint);

        writer.WriteString(PropName_public, value.PublicKey);

        // The name is written on its own because the value is a whole array produced by another
        // handler. That handler must write exactly one JSON value at this point, or the enclosing
        // object becomes malformed.
        writer.WritePropertyName(PropName_private);
        this.IListPrivateMasterKeyInfoSerializeHandler(writer, value.PrivateKeys);

        // Every non-null path reaches this line, so each WriteStartObject above is matched by
        // exactly one end.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Returns the JsonTypeInfo for PrivateMasterKeyInfo. If
    /// TryGetTypeInfoForRuntimeCustomConverter yields one, it is used as is and the object
    /// description below is never built. Either way the result is stamped with this context before
    /// it is returned.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo> Create_PrivateMasterKeyInfo(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo> jsonTypeInfo))
        {
            // ObjectCreator uses the parameterless constructor, so deserialization makes an empty
            // instance and then assigns properties through the setters; no constructor parameters
            // are bound. PropertyMetadataInitializer is a lambda, so the seven descriptors are
            // built only when the serializer first asks for them, using the options captured here.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo> objectInfo = new()
            {
                ObjectCreator = static () => new global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => PrivateMasterKeyInfoPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = this.PrivateMasterKeyInfoSerializeHandler
            };

            // CreateObjectInfo combines the options with this description. SerializeHandler, set
            // above, is the writer the serializer can use in place of per-property metadata.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo>(options, objectInfo);
            // Leaving NumberHandling null gives the type no setting of its own, so the
            // NumberHandling on the options governs the numeric Id and MasterPublicKeyId fields.
            jsonTypeInfo.NumberHandling = null;
        }

        // This is set on both branches, so the returned info names this context as its resolver
        // however it was obtained.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Builds seven descriptors in the order Id, Timestamp, PrivateKey, UserEmail, Status,
    /// DisableAccess, MasterPublicKeyId. This is the same order
    /// PrivateMasterKeyInfoSerializeHandler writes them in.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PrivateMasterKeyInfoPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // There are seven slots, indices 0 to 6, one for each descriptor assigned below.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[7];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).Id,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).Id = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = "id",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetProperty("Id", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTime>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).Timestamp,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).Timestamp = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Timestamp",
            JsonPropertyName = "timestamp",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetProperty("Timestamp", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.DateTime), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

        // PrivateKey is carried under the short JSON key "key", and UserEmail below under "user".
        // Under default matching, JSON that uses the member names would not bind to these
        // properties.
        var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).PrivateKey,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).PrivateKey = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PrivateKey",
            JsonPropertyName = "key",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetProperty("PrivateKey", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

        var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).UserEmail,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).UserEmail = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "UserEmail",
            JsonPropertyName = "user",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetProperty("UserEmail", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

        var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).Status,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).Status = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Status",
            JsonPropertyName = "status",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetProperty("Status", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);

        // DisableAccess is a bool, so by default only the JSON literals true and false deserialize
        // into it. A quoted string such as "true" fails with JsonException.
        var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).DisableAccess,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).DisableAccess = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "DisableAccess",
            JsonPropertyName = "disableAccess",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetProperty("DisableAccess", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);

        // MasterPublicKeyId is a long with no per-property number handling. A quoted number such
        // as "42" is therefore rejected by default, but would be accepted if the options allow
        // reading numbers from strings.
        var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).MasterPublicKeyId,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo)obj).MasterPublicKeyId = value,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "MasterPublicKeyId",
            JsonPropertyName = "masterPublicKeyId",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo).GetProperty("MasterPublicKeyId", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);

        return properties;
    }

    /// <summary>
    /// Writes one private-key entry with the seven fields in descriptor order. As with the pair
    /// writer, it has to be kept in line with PrivateMasterKeyInfoPropInit by hand.
    /// </summary>
    private void PrivateMasterKeyInfoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo? value)
    {
        // A null entry becomes the JSON literal null, for example when a list element is null.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WriteNumber(PropName_id, value.Id);

        writer.WriteString(PropName_timestamp, value.Timestamp);

        // Null values for PrivateKey, UserEmail or Status are written as JSON null rather than
        // skipped, so a non-null entry always carries all seven properties.
        writer.WriteString(PropName_key, value.PrivateKey);

        writer.WriteString(PropName_user, value.UserEmail);

        writer.WriteString(PropName_status, value.Status);

        // DisableAccess is written as the literal true or false, never as a string.
        writer.WriteBoolean(PropName_disableAccess, value.DisableAccess);

        // MasterPublicKeyId is written as a plain JSON number, even where the options would
        // otherwise allow numbers to be written as strings.
        writer.WriteNumber(PropName_masterPublicKeyId, value.MasterPublicKeyId);

        // This closes the object opened above. The null branch never opens an object, so it never
        // closes one.
        writer.WriteEndObject();
    }
}
