using System;
using System.IO;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Контейнер с основными конфигурационными файлами Steam.
    /// </summary>
    class SteamConfiguration
    {
        /// <summary>
        /// Установлен ли Steam.
        /// </summary>
        public readonly bool IsInstalled;

        /// <summary>
        /// Путь к Steam.
        /// </summary>
        public readonly string SteamPath;

        /// <summary>
        /// Путь к steam.exe.
        /// </summary>
        public readonly string SteamExe;

        /// <summary>
        /// Путь к appinfo.vdf.
        /// </summary>
        public readonly string AppInfoVdf;

        /// <summary>
        /// Путь к libraryfolders.vdf.
        /// </summary>
        public readonly string LibraryFoldersVdf;

        /// <summary>
        /// Путь к иконкам приложений.
        /// </summary>
        public readonly string ApplicationIconsFolder;

        /// <summary>
        /// Путь к stats_log.txt.
        /// </summary>
        public readonly string StatsLogTxt;

        /// <summary>
        /// Путь к stats_log.previous.txt.
        /// </summary>
        public readonly string StatsLogPreviousTxt;

        /// <summary>
        /// Путь к каталогу служебной информации.
        /// </summary>
        public readonly string UserDataFolder;

        /// <summary>
        /// Создать контейнер с основными конфигурационными файлами Steam.
        /// </summary>
        public SteamConfiguration()
        {
            // Any failure leaves IsInstalled false, and the remaining paths stay null. A missing
            // registry value makes GetValue return null, and Replace then throws. SteamPath may
            // already be set when SteamExe fails.
            try
            {
                // The registry value uses forward slashes. They are converted so each component
                // can be looked up and given its on-disk letter case.
                SteamPath = GetExactPathName(((string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Valve\\Steam", "SteamPath", null)).Replace("/", "\\"));
                SteamExe = GetExactPathName(((string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Valve\\Steam", "SteamExe", null)).Replace("/", "\\"));

                // These paths are only composed from SteamPath and are not checked for existence.
                AppInfoVdf = SteamPath + "\\appcache\\appinfo.vdf";
                LibraryFoldersVdf = SteamPath + "\\SteamApps\\libraryfolders.vdf";
                ApplicationIconsFolder = SteamPath + "\\steam\\games";
                StatsLogTxt = SteamPath + "\\logs\\stats_log.txt";
                StatsLogPreviousTxt = SteamPath + "\\logs\\stats_log.previous.txt";
                UserDataFolder = SteamPath + "\\userdata\\";

                IsInstalled = true;
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the path with the letter case stored on disk, one component at a time, e.g.
        /// "c:\program files\steam" becomes "C:\Program Files\Steam". The root is upper-cased. A
        /// path that does not exist is returned unchanged.
        /// </summary>
        private string GetExactPathName(string Path)
        {
            if (!File.Exists(Path) && !Directory.Exists(Path))
                return Path;

            var Info = new DirectoryInfo(Path);
            if (Info.Parent != null)
                return System.IO.Path.Combine(GetExactPathName(Info.Parent.FullName), Info.Parent.GetFileSystemInfos(Info.Name)[0].Name);
            else return Info.Name.ToUpper();
        }
    }
}
