// Stand-in for the maker's common library (TS.Common): reads objects from JSON files.
using System;
using System.IO;
using Newtonsoft.Json;

namespace TS.Common
{
    /// <summary>
    ///     JSON file reading.
    /// </summary>
    public static class ObjSerializer
    {
        /// <summary>
        ///     Reads the JSON file (a relative path is taken from the program's folder); default
        ///     when the file does not exist.
        /// </summary>
        public static T JsonFileToObject<T>(string path)
        {
            string fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(fullPath))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(File.ReadAllText(fullPath));
        }
    }
}
