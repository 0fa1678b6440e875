using System.Collections.Generic;
using System.IO;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Lists files with their sizes in one pass over each folder: the size comes with the folder
    /// entry, without opening the file.
    /// </summary>
    internal static class FastDirectoryEnumerator
    {
        internal sealed class FileData
        {
            public string Path;
            public long Size;
        }

        public static IEnumerable<FileData> EnumerateFiles(string Path, string SearchPattern, SearchOption SearchOption)
        {
            foreach (var file in new DirectoryInfo(Path).EnumerateFiles(SearchPattern, SearchOption))
                yield return new FileData { Path = file.FullName, Size = file.Length };
        }
    }
}
