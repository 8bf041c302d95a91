/*
 * Supplies System.Text.Json serialization metadata and direct write routines for three session
 * types, IdentityPublicTag, KnownPublicKeys and WatchedFolder, as part of a JsonSerializerContext.
 * Each Create_ method first lets a converter registered on the options take over. Otherwise it
 * builds object metadata from a parameterless constructor, a lazily run property initializer and a
 * serialize handler. The property initializers map CLR properties to camel-case or lowercase JSON
 * names and mark reference-typed members as non-nullable. The serialize handlers write the same
 * members in the same order, and they nest: WatchedFolder writes its tag through the
 * IdentityPublicTag handler, and each type writes its collections and value types through sibling
 * handlers of this context.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gardavex.Net.Core;

public partial class JsonSourceGenerationContext
: JsonSerializerContext
{
    /// <summary>
    /// Returns type metadata for IdentityPublicTag built against the given options. When the
    /// options supply no runtime converter for the type, the metadata has no fixed number handling.
    /// OriginatingResolver is set on both paths.
    /// </summary>
    private JsonTypeInfo<global::CyveZo.Core.Session.IdentityPublicTag> Create_IdentityPublicTag(JsonSerializerOptions options)
    {
        // If the options carry a custom converter that applies to IdentityPublicTag, that
        // converter's type info is used as is. The object description below is then skipped
        // entirely, and this context's property list and serialize handler are not used for the
        // type.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Session.IdentityPublicTag>(options, out JsonTypeInfo<global::CyveZo.Core.Session.IdentityPublicTag>? jsonTypeInfo))
        {
            // The initializer lambda ignores its argument and uses the options captured from this
            // call. The property list is therefore built against the same options as the object
            // info. Both attribute provider factories look up members by reflection, but only when
            // a caller asks for attributes.
            JsonObjectInfoValues<global::CyveZo.Core.Session.IdentityPublicTag> objectInfo = new()
            {
                ObjectCreator = static () => new global::CyveZo.Core.Session.IdentityPublicTag(),
                PropertyMetadataInitializer = _ => IdentityPublicTagPropInit(options),
                ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.IdentityPublicTag).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = IdentityPublicTagSerializeHandler
            };

            // Combines the constructor, property initializer and serialize handler into one
            // JsonTypeInfo tied to these options.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Core.Session.IdentityPublicTag>(options, objectInfo);
            // A null here sets no number handling on the type itself, so any number-handling rules
            // come from the options or the property settings.
            jsonTypeInfo.NumberHandling = null;
        }

        // Marks this context as the source of the type info, including when it came from a runtime
        // converter, so the serializer can tell which resolver produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds the property list for IdentityPublicTag. ThumbprintForSerialization is read and
    /// written as "thumbprint", and EmailAddressForSerialization as "email". The array order
    /// matches the order in which IdentityPublicTagSerializeHandler writes the members.
    /// </summary>
    private static JsonPropertyInfo[] IdentityPublicTagPropInit(JsonSerializerOptions options)
    {
        // The array size must equal the number of entries filled below. An unfilled slot would
        // stay null in the returned list.
        var properties = new JsonPropertyInfo[2];

        // No converter is fixed here, so the thumbprint value is handled by whatever converter or
        // type info the options resolve for SymmetricKeyThumbprint. The null-forgiving operator in
        // the setter only silences warnings and adds no runtime check.
        JsonPropertyInfoValues<global::CyveZo.Core.Crypto.SymmetricKeyThumbprint> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.IdentityPublicTag),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Core.Session.IdentityPublicTag)obj).ThumbprintForSerialization,
            Setter = static (obj, value) => ((global::CyveZo.Core.Session.IdentityPublicTag)obj).ThumbprintForSerialization = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ThumbprintForSerialization",
            JsonPropertyName = "thumbprint",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.IdentityPublicTag).GetProperty("ThumbprintForSerialization", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(CyveZo.Core.Crypto.SymmetricKeyThumbprint), global::System.Array.Empty<global::System.Type>(), null)
        };
        // Both nullability flags are false, so when the options respect nullable annotations, a
        // null thumbprint causes an exception both when written and when read. Without that option
        // the flags have no effect.
        properties[0] = JsonMetadataServices.CreatePropertyInfo<global::CyveZo.Core.Crypto.SymmetricKeyThumbprint>(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        // The email member follows the same pattern as the thumbprint, under the JSON name "email"
        // and with the same non-nullable flags.
        JsonPropertyInfoValues<global::CyveZo.Core.UI.EmailAddress> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.IdentityPublicTag),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Core.Session.IdentityPublicTag)obj).EmailAddressForSerialization,
            Setter = static (obj, value) => ((global::CyveZo.Core.Session.IdentityPublicTag)obj).EmailAddressForSerialization = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "EmailAddressForSerialization",
            JsonPropertyName = "email",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.IdentityPublicTag).GetProperty("EmailAddressForSerialization", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(CyveZo.Core.UI.EmailAddress), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo<global::CyveZo.Core.UI.EmailAddress>(options, info1);
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes an IdentityPublicTag directly to the writer without going through the property list.
    /// For a tag holding a thumbprint and an email, it produces an object with "thumbprint"
    /// followed by "email". Each value's contents come from that value type's own handler.
    /// </summary>
    private void IdentityPublicTagSerializeHandler(Utf8JsonWriter writer, global::CyveZo.Core.Session.IdentityPublicTag? value)
    {
        // A null tag becomes a JSON null rather than an empty object.
        // WatchedFolderSerializeHandler relies on this when a folder has no tag, producing
        // "publicTag": null.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        // Each property name is written separately before its value. The sibling handler then
        // writes the value at the writer's current position, so name and value must stay paired in
        // this order.
        writer.WriteStartObject();
        writer.WritePropertyName(PropName_thumbprint);
        SymmetricKeyThumbprintSerializeHandler(writer, value.ThumbprintForSerialization);
        writer.WritePropertyName(PropName_email);
        EmailAddressSerializeHandler(writer, value.EmailAddressForSerialization);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Returns metadata for KnownPublicKeys, following the same converter-first path as
    /// Create_IdentityPublicTag.
    /// </summary>
    private JsonTypeInfo<global::CyveZo.Core.Session.KnownPublicKeys> Create_KnownPublicKeys(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Session.KnownPublicKeys>(options, out JsonTypeInfo<global::CyveZo.Core.Session.KnownPublicKeys>? jsonTypeInfo))
        {
            JsonObjectInfoValues<global::CyveZo.Core.Session.KnownPublicKeys> objectInfo = new()
            {
                ObjectCreator = static () => new global::CyveZo.Core.Session.KnownPublicKeys(),
                PropertyMetadataInitializer = _ => KnownPublicKeysPropInit(options),
                ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.KnownPublicKeys).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = KnownPublicKeysSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Core.Session.KnownPublicKeys>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds the single-entry property list that maps PublicKeys to the lowercase JSON name
    /// "publickeys".
    /// </summary>
    private static JsonPropertyInfo[] KnownPublicKeysPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[1];

        // The property is declared as an IEnumerable of UserPublicKey. On read, the setter stores
        // whatever collection the serializer builds for that interface type.
        JsonPropertyInfoValues<global::System.Collections.Generic.IEnumerable<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey>> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.KnownPublicKeys),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Core.Session.KnownPublicKeys)obj).PublicKeys,
            Setter = static (obj, value) => ((global::CyveZo.Core.Session.KnownPublicKeys)obj).PublicKeys = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PublicKeys",
            JsonPropertyName = "publickeys",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.KnownPublicKeys).GetProperty("PublicKeys", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(System.Collections.Generic.IEnumerable<CyveZo.Core.Crypto.Asymmetric.UserPublicKey>), global::System.Array.Empty<global::System.Type>(), null)
        };
        // Marked non-nullable, so when the options respect nullable annotations, a missing
        // collection value written as null is rejected instead of round-tripping as JSON null.
        properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IEnumerable<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey>>(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes KnownPublicKeys as an object with one "publickeys" member. A null instance is written
    /// as JSON null.
    /// </summary>
    private void KnownPublicKeysSerializeHandler(Utf8JsonWriter writer, global::CyveZo.Core.Session.KnownPublicKeys? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(PropName_publickeys);
        // The key collection is passed as is to the collection handler, so this method does no
        // filtering or ordering of the keys.
        IEnumerableUserPublicKeySerializeHandler(writer, value.PublicKeys);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Returns metadata for WatchedFolder, again preferring a runtime converter from the options
    /// when one applies.
    /// </summary>
    private JsonTypeInfo<global::CyveZo.Core.Session.WatchedFolder> Create_WatchedFolder(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Session.WatchedFolder>(options, out JsonTypeInfo<global::CyveZo.Core.Session.WatchedFolder>? jsonTypeInfo))
        {
            JsonObjectInfoValues<global::CyveZo.Core.Session.WatchedFolder> objectInfo = new()
            {
                ObjectCreator = static () => new global::CyveZo.Core.Session.WatchedFolder(),
                PropertyMetadataInitializer = _ => WatchedFolderPropInit(options),
                ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.WatchedFolder).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = WatchedFolderSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CyveZo.Core.Session.WatchedFolder>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds five property entries for WatchedFolder. Four are serialized: Path as "path", Tag as
    /// "publicTag", KeyShares as "keyShares" and IsDeleted as "isDeleted". The fifth,
    /// IsKnownFolder, is described but always ignored.
    /// </summary>
    private static JsonPropertyInfo[] WatchedFolderPropInit(JsonSerializerOptions options)
    {
        // The length counts the ignored IsKnownFolder entry, so it is one more than the number of
        // JSON members that actually appear.
        var properties = new JsonPropertyInfo[5];

        // Path is a string marked non-nullable below, so a null path is only rejected when the
        // options respect nullable annotations.
        JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.WatchedFolder),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Core.Session.WatchedFolder)obj).Path,
            Setter = static (obj, value) => ((global::CyveZo.Core.Session.WatchedFolder)obj).Path = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Path",
            JsonPropertyName = "path",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.WatchedFolder).GetProperty("Path", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        // The JSON name "publicTag" differs from the CLR name Tag. Input must use "publicTag",
        // subject to the options' case-sensitivity setting, or the tag is left as the constructor
        // set it.
        JsonPropertyInfoValues<global::CyveZo.Core.Session.IdentityPublicTag> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.WatchedFolder),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Core.Session.WatchedFolder)obj).Tag,
            Setter = static (obj, value) => ((global::CyveZo.Core.Session.WatchedFolder)obj).Tag = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Tag",
            JsonPropertyName = "publicTag",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.WatchedFolder).GetProperty("Tag", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(CyveZo.Core.Session.IdentityPublicTag), global::System.Array.Empty<global::System.Type>(), null)
        };
        // The nested tag uses the metadata that the options resolve for IdentityPublicTag, which
        // is normally the one built by Create_IdentityPublicTag.
        properties[1] = JsonMetadataServices.CreatePropertyInfo<global::CyveZo.Core.Session.IdentityPublicTag>(options, info1);
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        // KeyShares is a collection of email addresses stored under "keyShares". Like PublicKeys,
        // it is assigned as a whole on read.
        JsonPropertyInfoValues<global::System.Collections.Generic.IEnumerable<global::CyveZo.Core.UI.EmailAddress>> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.WatchedFolder),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Core.Session.WatchedFolder)obj).KeyShares,
            Setter = static (obj, value) => ((global::CyveZo.Core.Session.WatchedFolder)obj).KeyShares = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "KeyShares",
            JsonPropertyName = "keyShares",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.WatchedFolder).GetProperty("KeyShares", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(System.Collections.Generic.IEnumerable<CyveZo.Core.UI.EmailAddress>), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IEnumerable<global::CyveZo.Core.UI.EmailAddress>>(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        // IsDeleted is a bool, a value type that can never be null. For that reason no nullability
        // flags are set after its property info is created.
        JsonPropertyInfoValues<bool> info3 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.WatchedFolder),
            Converter = null,
            Getter = static obj => ((global::CyveZo.Core.Session.WatchedFolder)obj).IsDeleted,
            Setter = static (obj, value) => ((global::CyveZo.Core.Session.WatchedFolder)obj).IsDeleted = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "IsDeleted",
            JsonPropertyName = "isDeleted",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.WatchedFolder).GetProperty("IsDeleted", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[3] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info3);

        // IsKnownFolder has no getter or setter and is always ignored. It never appears in output,
        // and a matching member in input is not assigned. The entry only records that the property
        // exists and carries its attributes.
        JsonPropertyInfoValues<bool> info4 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Core.Session.WatchedFolder),
            Converter = null,
            Getter = null,
            Setter = null,
            IgnoreCondition = JsonIgnoreCondition.Always,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "IsKnownFolder",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Session.WatchedFolder).GetProperty("IsKnownFolder", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null)
        };
        // Stored last so that the first four slots line up with the order of the members written
        // by WatchedFolderSerializeHandler.
        properties[4] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info4);

        return properties;
    }

    /// <summary>
    /// Writes a WatchedFolder as an object with members in the order "path", "publicTag",
    /// "keyShares", "isDeleted", and leaves out IsKnownFolder to match its ignore setting. A null
    /// folder is written as JSON null.
    /// </summary>
    private void WatchedFolderSerializeHandler(Utf8JsonWriter writer, global::CyveZo.Core.Session.WatchedFolder? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // The path is written as a string value under its name in one call. With a null string,
        // the writer emits a JSON null for this member.
        writer.WriteString(PropName_path, value.Path);
        writer.WritePropertyName(PropName_publicTag);
        // Delegates to the tag handler, which writes either a nested object or null for a missing
        // tag.
        IdentityPublicTagSerializeHandler(writer, value.Tag);
        writer.WritePropertyName(PropName_keyShares);
        IEnumerableEmailAddressSerializeHandler(writer, value.KeyShares);
        // The bool is written as a JSON true or false literal, not as a string or number.
        writer.WriteBoolean(PropName_isDeleted, value.IsDeleted);
        writer.WriteEndObject();
    }
}
