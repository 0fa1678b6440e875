using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Application = System.Windows.Application;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// What the Steam client's appinfo.vdf tells of the applications: their icons (see
    /// SteamApplicationIcons) and which of them are utilities rather than games (type "Tool",
    /// "Config" or "Application"). Both are read again when the client rewrites the file.
    /// </summary>
    internal class SteamAppInfoWatcher
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(SteamAppInfoWatcher).FullName);
        private static readonly string[] UtilityTypes = { "tool", "config", "application" };

        private readonly SteamConfiguration _steamConfiguration;
        private FileSystemWatcher _fileSystemWatcher;

        public Dictionary<SteamApplicationId, string> Icons { get; private set; } = new Dictionary<SteamApplicationId, string>();
        public HashSet<SteamApplicationId> Utilities { get; private set; } = new HashSet<SteamApplicationId>();

        public SteamAppInfoWatcher(SteamConfiguration SteamConfiguration)
        {
            _steamConfiguration = SteamConfiguration;
            if (!SteamConfiguration.IsInstalled)
                return;

            Refresh();
            string directory = Path.GetDirectoryName(SteamConfiguration.AppInfoVdf);
            if (Directory.Exists(directory))
            {
                // Watcher events come in on a worker thread; the lists are replaced on the UI thread.
                _fileSystemWatcher = new FileSystemWatcher(directory, Path.GetFileName(SteamConfiguration.AppInfoVdf));
                _fileSystemWatcher.Changed += (sender, e) => { Application.Current?.Dispatcher.Invoke(Refresh); };
                _fileSystemWatcher.EnableRaisingEvents = true;
            }
        }

        private void Refresh()
        {
            try
            {
                Icons = new SteamApplicationIcons(_steamConfiguration);
                Utilities = ReadUtilities(File.ReadAllBytes(_steamConfiguration.AppInfoVdf));
            }
            catch (Exception ex)
            {
                Logger.Warn("failed to read '{0}': error='{1}'", _steamConfiguration.AppInfoVdf, ex.Message);
            }
        }

        /// <summary>
        /// Scans the binary file as SteamApplicationIcons does: an "appid" integer (0x02 "appid"
        /// 0x00, 4 bytes little-endian, 0x00) followed by its first "type" string (0x01 "type" 0x00,
        /// text, 0x00).
        /// </summary>
        private static HashSet<SteamApplicationId> ReadUtilities(byte[] Buffer)
        {
            byte[] appIdPrefix = { 0x00, 0x02, 0x61, 0x70, 0x70, 0x69, 0x64, 0x00 };
            byte[] typePrefix = { 0x01, 0x74, 0x79, 0x70, 0x65, 0x00 };
            var utilities = new HashSet<SteamApplicationId>();
            int appId = -1;
            for (int i = 0; i < Buffer.Length; i++)
            {
                if (StartsWith(Buffer, i, appIdPrefix) && i + appIdPrefix.Length + 4 < Buffer.Length && Buffer[i + appIdPrefix.Length + 4] == 0x00)
                {
                    appId = BitConverter.ToInt32(Buffer, i + appIdPrefix.Length);
                }
                else if (appId != -1 && StartsWith(Buffer, i, typePrefix))
                {
                    int start = i + typePrefix.Length;
                    int end = Array.IndexOf(Buffer, (byte)0x00, start);
                    if (end < 0)
                        break;
                    string type = Encoding.UTF8.GetString(Buffer, start, end - start);
                    if (Array.IndexOf(UtilityTypes, type.ToLowerInvariant()) >= 0)
                        utilities.Add(new SteamApplicationId(appId));
                    appId = -1;
                }
            }
            return utilities;
        }

        private static bool StartsWith(byte[] Buffer, int Start, byte[] Prefix)
        {
            if (Start + Prefix.Length > Buffer.Length)
                return false;
            for (int i = 0; i < Prefix.Length; i++)
                if (Buffer[Start + i] != Prefix[i])
                    return false;
            return true;
        }
    }
}
