/*
 * Resolves System.Text.Json type metadata for a fixed set of application types, collections and
 * primitives, so serialization of those types runs on prebuilt JsonTypeInfo objects. Requests
 * arrive through the explicit IJsonTypeInfoResolver.GetTypeInfo, which compares the requested Type
 * against each supported type and dispatches to a matching Create_ method, or returns null. Each
 * Create_ method first calls TryGetTypeInfoForRuntimeCustomConverter to see whether a converter
 * registered on the options claims the type. If none does, the method builds metadata from a
 * built-in converter or from collection info with a direct serialize handler. Both paths end by
 * setting OriginatingResolver to this context.
 */
namespace Gardavex.Net.Core;

public partial class JsonSourceGenerationContext : System.Text.Json.Serialization.JsonSerializerContext, System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// The options passed here become the Options property that the public GetTypeInfo override
    /// queries.
    /// </summary>
    public JsonSourceGenerationContext(System.Text.Json.JsonSerializerOptions options) : base(options) { }
    /// <summary>
    /// The property is get-only with an initializer, so its value is read from the static default
    /// options once, when the instance is constructed.
    /// </summary>
    protected override System.Text.Json.JsonSerializerOptions? GeneratedSerializerOptions { get; } = s_defaultOptions;

    /// <summary>
    /// Lets a user-registered converter take precedence over the built-in metadata. When one
    /// applies, it is wrapped as value info, so that converter reads and writes the whole value and
    /// no per-member or per-element metadata is used.
    /// </summary>
    private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(System.Text.Json.JsonSerializerOptions options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
    {
        System.Text.Json.Serialization.JsonConverter? converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
        if (converter != null)
        {
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
            return true;
        }

        // The null is never read: every caller checks the false result and assigns its own
        // metadata before using jsonTypeInfo.
        jsonTypeInfo = null!;
        return false;
    }

    /// <summary>
    /// Scans options.Converters in registration order, and the first converter whose CanConvert
    /// accepts the type wins. For example, if the converters at index 0 and index 2 both accept
    /// Guid, only index 0 is used. Null entries are skipped by the null-conditional check, and an
    /// empty list yields null.
    /// </summary>
    private static System.Text.Json.Serialization.JsonConverter? GetRuntimeConverterForType(System.Type type, System.Text.Json.JsonSerializerOptions options)
    {
        for (int i = 0; i < options.Converters.Count; i++)
        {
            System.Text.Json.Serialization.JsonConverter? converter = options.Converters[i];
            if (converter?.CanConvert(type) == true)
            {
                // validateCanConvert is false because CanConvert has just returned true for this
                // type, so a second check would repeat the same call.
                return ExpandConverter(type, converter, options, validateCanConvert: false);
            }
        }

        return null;
    }

    /// <summary>
    /// Turns a converter into one that can handle the type directly. A JsonConverterFactory is
    /// asked to create the concrete converter, and any other converter is returned unchanged. With
    /// validateCanConvert true, an incompatible converter throws InvalidOperationException before
    /// anything else happens.
    /// </summary>
    private static System.Text.Json.Serialization.JsonConverter ExpandConverter(System.Type type, System.Text.Json.Serialization.JsonConverter converter, System.Text.Json.JsonSerializerOptions options, bool validateCanConvert = true)
    {
        if (validateCanConvert && !converter.CanConvert(type))
        {
            throw new System.InvalidOperationException(System.String.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
        }

        if (converter is System.Text.Json.Serialization.JsonConverterFactory factory)
        {
            converter = factory.CreateConverter(type, options)!;
            // Only one level of factory expansion is performed, so a factory that returns null or
            // another factory is rejected with InvalidOperationException rather than being
            // returned as a converter.
            if (converter is null or System.Text.Json.Serialization.JsonConverterFactory)
            {
                throw new System.InvalidOperationException(System.String.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
            }
        }

        return converter;
    }

    /// <summary>
    /// Looks the type up through Options rather than calling the Create_ methods directly, and
    /// ignores the boolean result. When no metadata is found, typeInfo is null and that null is
    /// what gets returned; the ! only silences the nullable warning.
    /// </summary>
    public override System.Text.Json.Serialization.Metadata.JsonTypeInfo GetTypeInfo(System.Type type)
    {
        Options.TryGetTypeInfo(type, out System.Text.Json.Serialization.Metadata.JsonTypeInfo? typeInfo);
        return typeInfo!;
    }

    /// <summary>
    /// Matching uses exact Type equality, so derived types and other constructed generics do not
    /// match. For example, a class deriving from one of the listed model types, or
    /// List&lt;string&gt; when only IList&lt;string&gt; is listed, falls through to null. The
    /// options argument, not this.Options, is what every Create_ method receives.
    /// </summary>
    System.Text.Json.Serialization.Metadata.JsonTypeInfo? System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver.GetTypeInfo(System.Type type, System.Text.Json.JsonSerializerOptions options)
    {
        if (type == typeof(bool))
        {
            return Create_Boolean(options);
        }

        if (type == typeof(byte[]))
        {
            return Create_ByteArray(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.AccountKey))
        {
            return Create_AccountKey(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.AccountStatus))
        {
            return Create_AccountStatus(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.CyveZoVersion))
        {
            return Create_CyveZoVersion(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.KeyPair))
        {
            return Create_KeyPair(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo))
        {
            return Create_MasterKeyPairInfo(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo))
        {
            return Create_PrivateMasterKeyInfo(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.Notification.NotificationApiModel))
        {
            return Create_NotificationApiModel(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.Offers))
        {
            return Create_Offers(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.PrivateKeyStatus))
        {
            return Create_PrivateKeyStatus(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.SubscriptionLevel))
        {
            return Create_SubscriptionLevel(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.UserAccount))
        {
            return Create_UserAccount(options);
        }

        if (type == typeof(global::CyveZo.Api.Model.UserAccounts))
        {
            return Create_UserAccounts(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair))
        {
            return Create_IAsymmetricKeyPair(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey))
        {
            return Create_IAsymmetricPrivateKey(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey))
        {
            return Create_IAsymmetricPublicKey(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint))
        {
            return Create_PublicKeyThumbprint(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey))
        {
            return Create_UserPublicKey(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.Passphrase))
        {
            return Create_Passphrase(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.Salt))
        {
            return Create_Salt(options);
        }

        if (type == typeof(global::CyveZo.Core.Crypto.SymmetricKeyThumbprint))
        {
            return Create_SymmetricKeyThumbprint(options);
        }

        if (type == typeof(global::CyveZo.Core.Header.Recipients))
        {
            return Create_Recipients(options);
        }

        if (type == typeof(global::CyveZo.Core.Ipc.CommandServiceEventArgs))
        {
            return Create_CommandServiceEventArgs(options);
        }

        if (type == typeof(global::CyveZo.Core.Ipc.CommandVerb))
        {
            return Create_CommandVerb(options);
        }

        if (type == typeof(global::CyveZo.Core.Service.UserKeyPair))
        {
            return Create_UserKeyPair(options);
        }

        if (type == typeof(global::CyveZo.Core.Session.ActiveFile))
        {
            return Create_ActiveFile(options);
        }

        if (type == typeof(global::CyveZo.Core.Session.ActiveFileProperties))
        {
            return Create_ActiveFileProperties(options);
        }

        if (type == typeof(global::CyveZo.Core.Session.ActiveFileStatus))
        {
            return Create_ActiveFileStatus(options);
        }

        if (type == typeof(global::CyveZo.Core.Session.FileSystemState))
        {
            return Create_FileSystemState(options);
        }

        if (type == typeof(global::CyveZo.Core.Session.IdentityPublicTag))
        {
            return Create_IdentityPublicTag(options);
        }

        if (type == typeof(global::CyveZo.Core.Session.KnownPublicKeys))
        {
            return Create_KnownPublicKeys(options);
        }

        if (type == typeof(global::CyveZo.Core.Session.WatchedFolder))
        {
            return Create_WatchedFolder(options);
        }

        if (type == typeof(global::CyveZo.Core.UI.EmailAddress))
        {
            return Create_EmailAddress(options);
        }

        // Only Dictionary<string, string> matches; a dictionary with any other key or value type
        // reaches the final null.
        if (type == typeof(global::System.Collections.Generic.Dictionary<string, string>))
        {
            return Create_DictionaryStringString(options);
        }

        // Each IEnumerable<T> entry is a separate Type from IList<T> or List<T> of the same
        // element, so a request for one never resolves to the metadata of the others.
        if (type == typeof(global::System.Collections.Generic.IEnumerable<global::CyveZo.Api.Model.Masterkey.MasterKeyPairInfo>))
        {
            return Create_IEnumerableMasterKeyPairInfo(options);
        }

        if (type == typeof(global::System.Collections.Generic.IEnumerable<global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey>))
        {
            return Create_IEnumerableUserPublicKey(options);
        }

        if (type == typeof(global::System.Collections.Generic.IEnumerable<global::CyveZo.Core.UI.EmailAddress>))
        {
            return Create_IEnumerableEmailAddress(options);
        }

        if (type == typeof(global::System.Collections.Generic.IList<global::CyveZo.Api.Model.AccountKey>))
        {
            return Create_IListAccountKey(options);
        }

        if (type == typeof(global::System.Collections.Generic.IList<global::CyveZo.Api.Model.Masterkey.PrivateMasterKeyInfo>))
        {
            return Create_IListPrivateMasterKeyInfo(options);
        }

        if (type == typeof(global::System.Collections.Generic.IList<global::CyveZo.Api.Model.UserAccount>))
        {
            return Create_IListUserAccount(options);
        }

        if (type == typeof(global::System.Collections.Generic.IList<global::CyveZo.Core.Crypto.Passphrase>))
        {
            return Create_IListPassphrase(options);
        }

        if (type == typeof(global::System.Collections.Generic.IList<global::CyveZo.Core.Session.ActiveFile>))
        {
            return Create_IListActiveFile(options);
        }

        if (type == typeof(global::System.Collections.Generic.IList<string>))
        {
            return Create_IListString(options);
        }

        if (type == typeof(global::System.Collections.Generic.List<global::CyveZo.Core.Session.WatchedFolder>))
        {
            return Create_ListWatchedFolder(options);
        }

        if (type == typeof(global::System.DateTime))
        {
            return Create_DateTime(options);
        }

        // typeof(DateTime?) is Nullable<DateTime>, a different Type from DateTime, which is why it
        // has its own branch and its own Create_ method.
        if (type == typeof(global::System.DateTime?))
        {
            return Create_NullableDateTime(options);
        }

        if (type == typeof(global::System.Guid))
        {
            return Create_Guid(options);
        }

        if (type == typeof(int))
        {
            return Create_Int32(options);
        }

        if (type == typeof(long))
        {
            return Create_Int64(options);
        }

        if (type == typeof(string))
        {
            return Create_String(options);
        }

        // Null tells the caller that this resolver has no metadata for the type.
        return null;
    }

    /// <summary>
    /// No ObjectCreator is supplied because IList&lt;string&gt; is an interface type, which cannot
    /// be constructed through a parameterless constructor.
    /// </summary>
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.IList<string>> Create_IListString(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<System.Collections.Generic.IList<string>>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.IList<string>> jsonTypeInfo))
        {
            System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<System.Collections.Generic.IList<string>> objectInfo = new()
            {
                ObjectCreator = null,
                SerializeHandler = IListStringSerializeHandler
            };

            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIListInfo<System.Collections.Generic.IList<string>, string>(options, objectInfo);
            // Null means no number-handling override is set for this type, leaving that behavior
            // to the options.
            jsonTypeInfo.NumberHandling = null;
        }

        // Set outside the if, so metadata built around a runtime custom converter is also marked
        // as coming from this context.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Writes the list as a JSON array by calling the writer directly. A null list becomes the JSON
    /// literal null and an empty list becomes []. Utf8JsonWriter.WriteStringValue writes JSON null
    /// for a null string, so a list holding "a" and null is written as ["a",null].
    /// </summary>
    private void IListStringSerializeHandler(System.Text.Json.Utf8JsonWriter writer, System.Collections.Generic.IList<string>? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();
        // The loop walks the list with Count and the indexer instead of an enumerator, so every
        // element from 0 to Count - 1 is visited in order.
        for (int i = 0; i < value.Count; i++)
        {
            writer.WriteStringValue(value[i]);
        }

        writer.WriteEndArray();
    }


    /// <summary>
    /// Because List&lt;T&gt; is a concrete type, the ObjectCreator below can supply a new empty
    /// list as the instance to fill during deserialization.
    /// </summary>
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.List<CyveZo.Core.Session.WatchedFolder>> Create_ListWatchedFolder(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<System.Collections.Generic.List<CyveZo.Core.Session.WatchedFolder>>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Collections.Generic.List<CyveZo.Core.Session.WatchedFolder>> jsonTypeInfo))
        {
            System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<System.Collections.Generic.List<CyveZo.Core.Session.WatchedFolder>> objectInfo = new()
            {
                ObjectCreator = () => new System.Collections.Generic.List<CyveZo.Core.Session.WatchedFolder>(),
                SerializeHandler = ListWatchedFolderSerializeHandler
            };

            // CreateListInfo pairs the collection type with its element type, WatchedFolder.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateListInfo<System.Collections.Generic.List<CyveZo.Core.Session.WatchedFolder>, CyveZo.Core.Session.WatchedFolder>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Follows the same null and array rules as IListStringSerializeHandler, except that elements
    /// are objects rather than strings.
    /// </summary>
    private void ListWatchedFolderSerializeHandler(System.Text.Json.Utf8JsonWriter writer, System.Collections.Generic.List<CyveZo.Core.Session.WatchedFolder>? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();
        for (int i = 0; i < value.Count; i++)
        {
            // Each element is written by WatchedFolderSerializeHandler, and its output is nested
            // inside this array in list order.
            WatchedFolderSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }


    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime> Create_DateTime(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.DateTime>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime> jsonTypeInfo))
        {
            // When no runtime converter claims DateTime, the library's built-in DateTimeConverter
            // handles it.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.DateTime>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.DateTimeConverter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// The first access resolves the metadata through Options.GetTypeInfo, casts it to the typed
    /// form and stores it in _NullableDateTime, and later accesses return the stored instance.
    /// Because ??= is a read followed by a write, two threads that race on the first access can
    /// each resolve the metadata before one of the results is kept.
    /// </summary>
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime?> NullableDateTime => _NullableDateTime ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime?>)Options.GetTypeInfo(typeof(global::System.DateTime?));
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime?> Create_NullableDateTime(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.DateTime?>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime?> jsonTypeInfo))
        {
            // The nullable converter is obtained from the options for the underlying DateTime
            // type, and it handles null values itself.
            System.Text.Json.Serialization.JsonConverter<global::System.DateTime?> converter = System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<global::System.DateTime>(options);
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.DateTime?>(options, converter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Guid> Create_Guid(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Guid>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Guid> jsonTypeInfo))
        {
            // Uses the library's built-in Guid converter when no converter registered on the
            // options accepts Guid.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::System.Guid>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.GuidConverter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> Create_Int32(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<int>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> jsonTypeInfo))
        {
            // Uses the built-in Int32 converter unless a converter registered on the options
            // accepts int.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<int>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int32Converter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> Create_Int64(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<long>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> jsonTypeInfo))
        {
            // Uses the built-in Int64 converter unless a converter registered on the options
            // accepts long.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<long>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.Int64Converter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> Create_String(System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> jsonTypeInfo))
        {
            // Uses the built-in string converter unless a registered converter claims string. This
            // is the same pattern as the other value types: a converter registered on the options,
            // if one applies, replaces this built-in one entirely.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<string>(options, System.Text.Json.Serialization.Metadata.JsonMetadataServices.StringConverter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
