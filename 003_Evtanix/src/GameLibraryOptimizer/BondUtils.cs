using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Evtanix.GameLibraryOptimizer
{
    /// <summary>
    /// Loads and saves the [Schema] data classes: only their [Id] fields are written, as JSON.
    /// </summary>
    internal static class BondUtils
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new SchemaFieldsResolver(),
            Formatting = Formatting.Indented,
        };

        public static T Load<T>(string FilePath)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath), Settings);
        }

        /// <summary>
        /// A missing or unreadable file gives a new object with its defaults.
        /// </summary>
        public static T LoadOrCreate<T>(string FilePath) where T : new()
        {
            try
            {
                return File.Exists(FilePath) ? Load<T>(FilePath) ?? new T() : new T();
            }
            catch (Exception)
            {
                return new T();
            }
        }

        /// <summary>
        /// Writes a temporary file first, so a failed write leaves the previous file whole.
        /// </summary>
        public static void Save<T>(string FilePath, T Object)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            string tmpFilePath = FilePath + Constants.TMP_FILE_EXTENSION;
            File.WriteAllText(tmpFilePath, JsonConvert.SerializeObject(Object, Settings));
            File.Copy(tmpFilePath, FilePath, true);
            File.Delete(tmpFilePath);
        }

        /// <summary>
        /// In a [Schema] class, keeps only the properties marked [Id].
        /// </summary>
        private sealed class SchemaFieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = base.CreateProperties(type, memberSerialization);
                if (type.GetCustomAttribute<global::Bond.SchemaAttribute>(true) == null)
                    return properties;
                return properties.Where(p => p.AttributeProvider.GetAttributes(typeof(global::Bond.IdAttribute), true).Count > 0).ToList();
            }
        }
    }
}
