namespace Gardavex.Common;
using global::System;
using global::System.Buffers;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Collections.Immutable;
using global::System.ComponentModel;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Globalization;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;
using global::System.Text.Encodings.Web;
using global::System.Text.Json;
using global::System.Text.Json.Serialization;
using global::System.Text.Json.Serialization.Metadata;
using global::Gardavex.Common.Models;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.42308")]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.ApplicationSettings))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.ApplicationData))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.ExtraCredentials))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.LicenseData))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.OpenFiles))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.OpenState))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.PrivateKeyData))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.UserSettings))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.LocalProfileData))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Gardavex.Common.Models.RecentFiles))]
    internal partial class CommonJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private JsonTypeInfo<bool?>? _NullableBoolean;

        private JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<bool?> NullableBoolean
        {
            get => _NullableBoolean ??= (JsonTypeInfo<bool?>)Options.GetTypeInfo(typeof(bool?));
        }

        private JsonTypeInfo<bool?> Create_NullableBoolean(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool?>(options, out JsonTypeInfo<bool?> jsonTypeInfo))
            {
                JsonConverter<bool?> converter = JsonMetadataServices.GetNullableConverter<bool>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<byte[]> Create_ByteArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<byte[]>(options, out JsonTypeInfo<byte[]> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<byte[]>(options, JsonMetadataServices.ByteArrayConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<double> Create_Double(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double>(options, out JsonTypeInfo<double> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<double>(options, JsonMetadataServices.DoubleConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<Dictionary<string, byte[]>> Create_DictionaryStringByteArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<Dictionary<string, byte[]>>(options, out JsonTypeInfo<Dictionary<string, byte[]>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<Dictionary<string, byte[]>>
                {
                    ObjectCreator = static () => new Dictionary<string, byte[]>(),
                    SerializeHandler = DictionaryStringByteArraySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateDictionaryInfo<Dictionary<string, byte[]>, string, byte[]>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void DictionaryStringByteArraySerializeHandler(Utf8JsonWriter writer, Dictionary<string, byte[]>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            foreach(KeyValuePair<string, byte[]> entry in value)
            {
                writer.WriteBase64String(entry.Key, entry.Value);
            }

            writer.WriteEndObject();
        }

        private JsonTypeInfo<List<EncryptedPrivateKey>> Create_ListEncryptedPrivateKey(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<EncryptedPrivateKey>>(options, out JsonTypeInfo<List<EncryptedPrivateKey>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<EncryptedPrivateKey>>
                {
                    ObjectCreator = static () => new List<EncryptedPrivateKey>(),
                    SerializeHandler = ListEncryptedPrivateKeySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<EncryptedPrivateKey>, EncryptedPrivateKey>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListEncryptedPrivateKeySerializeHandler(Utf8JsonWriter writer, List<EncryptedPrivateKey>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                EncryptedPrivateKeySerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<List<LocalProfileData>> Create_ListLocalProfileData(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<LocalProfileData>>(options, out JsonTypeInfo<List<LocalProfileData>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<LocalProfileData>>
                {
                    ObjectCreator = static () => new List<LocalProfileData>(),
                    SerializeHandler = ListLocalProfileDataSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<LocalProfileData>, LocalProfileData>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListLocalProfileDataSerializeHandler(Utf8JsonWriter writer, List<LocalProfileData>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                LocalProfileDataSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<List<OpenFilePairState>> Create_ListOpenFilePairState(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<OpenFilePairState>>(options, out JsonTypeInfo<List<OpenFilePairState>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<OpenFilePairState>>
                {
                    ObjectCreator = static () => new List<OpenFilePairState>(),
                    SerializeHandler = ListOpenFilePairStateSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<OpenFilePairState>, OpenFilePairState>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListOpenFilePairStateSerializeHandler(Utf8JsonWriter writer, List<OpenFilePairState>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                OpenFilePairStateSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<List<PasswordUsage>> Create_ListPasswordUsage(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<PasswordUsage>>(options, out JsonTypeInfo<List<PasswordUsage>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<PasswordUsage>>
                {
                    ObjectCreator = static () => new List<PasswordUsage>(),
                    SerializeHandler = ListPasswordUsageSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<PasswordUsage>, PasswordUsage>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListPasswordUsageSerializeHandler(Utf8JsonWriter writer, List<PasswordUsage>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                JsonSerializer.Serialize<PasswordUsage>(writer, value[i], PasswordUsage);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<List<PrivateKeyAccount>> Create_ListPrivateKeyAccount(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<PrivateKeyAccount>>(options, out JsonTypeInfo<List<PrivateKeyAccount>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<PrivateKeyAccount>>
                {
                    ObjectCreator = static () => new List<PrivateKeyAccount>(),
                    SerializeHandler = ListPrivateKeyAccountSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<PrivateKeyAccount>, PrivateKeyAccount>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListPrivateKeyAccountSerializeHandler(Utf8JsonWriter writer, List<PrivateKeyAccount>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                PrivateKeyAccountSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<List<SignInKey>> Create_ListSignInKey(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<SignInKey>>(options, out JsonTypeInfo<List<SignInKey>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<SignInKey>>
                {
                    ObjectCreator = static () => new List<SignInKey>(),
                    SerializeHandler = ListSignInKeySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<SignInKey>, SignInKey>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListSignInKeySerializeHandler(Utf8JsonWriter writer, List<SignInKey>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                SignInKeySerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<List<WorkFolder>> Create_ListWorkFolder(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<WorkFolder>>(options, out JsonTypeInfo<List<WorkFolder>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<WorkFolder>>
                {
                    ObjectCreator = static () => new List<WorkFolder>(),
                    SerializeHandler = ListWorkFolderSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<WorkFolder>, WorkFolder>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListWorkFolderSerializeHandler(Utf8JsonWriter writer, List<WorkFolder>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                WorkFolderSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<List<string>> Create_ListString(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<List<string>>(options, out JsonTypeInfo<List<string>> jsonTypeInfo))
            {
                var objectInfo = new JsonCollectionInfoValues<List<string>>
                {
                    ObjectCreator = static () => new List<string>(),
                    SerializeHandler = ListStringSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateListInfo<List<string>, string>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ListStringSerializeHandler(Utf8JsonWriter writer, List<string>? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Count; i++)
            {
                writer.WriteStringValue(value[i]);
            }

            writer.WriteEndArray();
        }

        private JsonTypeInfo<DateTime> Create_DateTime(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTime>(options, out JsonTypeInfo<DateTime> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTime>(options, JsonMetadataServices.DateTimeConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<DateTime?>? _NullableDateTime;
        public JsonTypeInfo<DateTime?> NullableDateTime
        {
            get => _NullableDateTime ??= (JsonTypeInfo<DateTime?>)Options.GetTypeInfo(typeof(DateTime?));
        }

        private JsonTypeInfo<DateTime?> Create_NullableDateTime(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTime?>(options, out JsonTypeInfo<DateTime?> jsonTypeInfo))
            {
                JsonConverter<DateTime?> converter = JsonMetadataServices.GetNullableConverter<DateTime>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTime?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<DateTimeOffset> Create_DateTimeOffset(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DateTimeOffset>(options, out JsonTypeInfo<DateTimeOffset> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTimeOffset>(options, JsonMetadataServices.DateTimeOffsetConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<PasswordUsage>? _PasswordUsage;

        private JsonTypeInfo<PrivateKeyPasswordStatus>? _PrivateKeyPasswordStatus;

        private JsonTypeInfo<YubiKeyConfiguration>? _YubiKeyConfiguration;

        private JsonTypeInfo<int?>? _NullableInt32;


        private JsonTypeInfo<Version>? _Version;
        public JsonTypeInfo<Version> Version
        {
            get => _Version ??= (JsonTypeInfo<Version>)Options.GetTypeInfo(typeof(Version));
        }
    }
