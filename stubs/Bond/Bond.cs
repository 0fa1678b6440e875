// Stand-in for Microsoft Bond (not served by any registry here). It holds only what the programs'
// generated schema classes and view models use: the schema attributes and tags, Clone<T>.From and
// Comparer.Equal. A schema's fields are its properties marked with [Id]; cloning and comparing
// hand the work to Newtonsoft.Json over those fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Bond
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class SchemaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class IdAttribute : Attribute
    {
        public IdAttribute(ushort id)
        {
            Value = id;
        }

        public ushort Value { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class TypeAttribute : Attribute
    {
        public TypeAttribute(Type type)
        {
            Value = type;
        }

        public Type Value { get; }
    }

    namespace Tag
    {
        /// <summary>Marks a string field as UTF-16 in the schema.</summary>
        public abstract class wstring
        {
        }

        /// <summary>Marks a field that may be absent.</summary>
        public abstract class nullable<T>
        {
        }
    }

    /// <summary>Deep copy of the schema fields of an object.</summary>
    public static class Clone<T>
    {
        public static T From(object source)
        {
            if (source == null)
                return default(T);
            return Fields.ToObject<T>(Fields.ToToken(source));
        }
    }

    /// <summary>Field by field comparison of two schema objects.</summary>
    public static class Comparer
    {
        public static bool Equal<T>(T left, T right)
        {
            if (left == null || right == null)
                return left == null && right == null;
            return JToken.DeepEquals(Fields.ToToken(left), Fields.ToToken(right));
        }
    }

    internal static class Fields
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        });

        public static JToken ToToken(object value)
        {
            return JToken.FromObject(value, Serializer);
        }

        public static T ToObject<T>(JToken token)
        {
            return token.ToObject<T>(Serializer);
        }

        /// <summary>Keeps, in a [Schema] class, only the properties that carry an [Id].</summary>
        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = base.CreateProperties(type, memberSerialization);
                if (type.GetCustomAttribute<SchemaAttribute>(true) == null)
                    return properties;
                return properties.Where(p => p.AttributeProvider.GetAttributes(typeof(IdAttribute), true).Count > 0).ToList();
            }
        }
    }
}
