using System;
using System.IO;
using Newtonsoft.Json;

namespace Evtanix.GameLibraryOptimizer
{
    /// <summary>
    /// Loads and saves the [Schema] data classes, as JSON.
    /// </summary>
    internal static class BondUtils
    {
        public static T Load<T>(string FilePath)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath));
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
            File.WriteAllText(tmpFilePath, JsonConvert.SerializeObject(Object, Formatting.Indented));
            File.Copy(tmpFilePath, FilePath, true);
            File.Delete(tmpFilePath);
        }
    }
}
