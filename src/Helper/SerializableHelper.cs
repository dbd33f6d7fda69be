using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using TS.Json;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// JSON and protobuf conversion. JSON follows the process-wide TS.Json.JsConfig settings: null
    /// members are written only with IncludeNullValues, and enums go as integers only with
    /// TreatEnumAsInteger (as names otherwise). A [DataMember(Name)] gives a member its JSON name,
    /// and another member that would carry the same name is left out.
    /// </summary>
    public static class SerializableHelper
    {
        #region JSON

        /// <summary>
        /// Member names as declared (or their DataMember name).
        /// </summary>
        private static readonly DataMemberContractResolver _resolver = new DataMemberContractResolver(null);

        /// <summary>
        /// Member names in lower case with underscores, e.g. Disk_id gives "disk_id" and
        /// GuidFileName gives "guid_file_name", the names the service processes use.
        /// </summary>
        private static readonly DataMemberContractResolver _caseNameResolver = new DataMemberContractResolver(new SnakeCaseNamingStrategy());

        private static JsonSerializerSettings GetSettings(IContractResolver resolver)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = resolver,
                NullValueHandling = JsConfig.IncludeNullValues ? NullValueHandling.Include : NullValueHandling.Ignore
            };
            if (!JsConfig.TreatEnumAsInteger)
            {
                settings.Converters.Add(new StringEnumConverter());
            }
            return settings;
        }

        /// <summary>
        /// JSON with the member names as declared.
        /// </summary>
        public static string SerializeJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, GetSettings(_resolver));
        }

        /// <summary>
        /// JSON with lower-case, underscored member names, as the pipe requests are sent.
        /// </summary>
        public static string SerializeJsonCaseName(object obj)
        {
            return JsonConvert.SerializeObject(obj, GetSettings(_caseNameResolver));
        }

        /// <summary>
        /// Writes SerializeJsonCaseName(obj) to path as UTF-8 without a byte order mark, replacing
        /// the file.
        /// </summary>
        public static void JsonSerializeCaseNameToFile(object obj, string path)
        {
            File.WriteAllText(path, SerializeJsonCaseName(obj), new UTF8Encoding(false));
        }

        /// <summary>
        /// Writes SerializeJson(obj) as fileName + ".json" into directory (UTF-8 without a byte
        /// order mark), replacing the file. A bare drive needs its backslash ("E:\"), since "E:"
        /// would name that drive's current folder.
        /// </summary>
        public static void ObjToJsonAndWriteJsonFile(object obj, string fileName, string directory)
        {
            File.WriteAllText(Path.Combine(directory, fileName + ".json"), SerializeJson(obj), new UTF8Encoding(false));
        }

        /// <summary>
        /// Reads JSON into T. Names match regardless of case, so "total_size" fills Total_size.
        /// </summary>
        public static T DerializeJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, GetSettings(_resolver));
        }

        /// <summary>
        /// Gives members their DataMember name, leaves out members with IgnoreDataMember and any
        /// member whose name a DataMember name already takes, and names the rest by the naming
        /// strategy.
        /// </summary>
        private class DataMemberContractResolver : DefaultContractResolver
        {
            public DataMemberContractResolver(NamingStrategy namingStrategy)
            {
                NamingStrategy = namingStrategy;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                string dataMemberName = member.GetCustomAttribute<DataMemberAttribute>()?.Name;
                if (dataMemberName != null)
                {
                    property.PropertyName = dataMemberName;
                }
                else if (member.ReflectedType.GetProperties().Any(p =>
                    string.Equals(p.GetCustomAttribute<DataMemberAttribute>()?.Name, property.PropertyName, StringComparison.OrdinalIgnoreCase)))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }

        #endregion

        #region Protobuf

        /// <summary>
        /// Reads a protobuf message into T, a [ProtoContract] type.
        /// </summary>
        public static T Derialize<T>(byte[] protobuf)
        {
            using (var stream = new MemoryStream(protobuf))
            {
                return ProtoBuf.Serializer.Deserialize<T>(stream);
            }
        }

        #endregion
    }
}
