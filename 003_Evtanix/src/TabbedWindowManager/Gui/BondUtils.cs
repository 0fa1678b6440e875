using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Evtanix.TabbedWindowManager.Gui
{
    /// <summary>
    /// Reads and writes the schema classes (Bond namespace) as files: the fields of a [Schema] class
    /// are its properties marked with [Id], written as JSON.
    /// </summary>
    internal static class BondUtils
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented,
        };

        public static T Load<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Settings);
        }

        /// <summary>
        /// Loads the file, or gives a new object with the schema's defaults when it is absent.
        /// </summary>
        public static T LoadOrCreate<T>(string path) where T : new()
        {
            return File.Exists(path) ? Load<T>(path) : new T();
        }

        public static void Save<T>(string path, T obj)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, Settings));
        }

        private sealed class FieldResolver : DefaultContractResolver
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
