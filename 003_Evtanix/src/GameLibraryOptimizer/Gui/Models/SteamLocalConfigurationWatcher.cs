/*
 * Scores each Steam app by when it was last played, read from every user's localconfig.vdf under
 * the user-data folder. Refresh reads each user's file, keeps the latest LastPlayed per app across
 * all users, swaps in the new map, then recomputes each Score already handed out.
 * GetOrCreateLastUsedScores returns the same Score object for an app every time, so holders see
 * those updates. A recursive watcher on the user-data folder runs Refresh on the UI thread
 * whenever a file of that name changes. Without a Steam installation the map stays empty and every
 * score is 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ValveKeyValue;
using Application = System.Windows.Application;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Last use of each game from the Steam users' local configurations
    /// (userdata\USER\config\localconfig.vdf, "LastPlayed" of each app, the latest of all users).
    /// A game played today scores 1, a week ago 0.5, never 0. The scores follow the files as the
    /// client writes them.
    /// </summary>
    internal class SteamLocalConfigurationWatcher
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(SteamLocalConfigurationWatcher).FullName);
        private const string LOCAL_CONFIGURATION_FILE_NAME = "localconfig.vdf";

        private readonly SteamConfiguration _steamConfiguration;
        /// <summary>
        /// Each app has one Score object, kept so Refresh can update its value in place.
        /// </summary>
        private readonly Dictionary<SteamApplicationId, Score> _lastUsedScores = new Dictionary<SteamApplicationId, Score>();
        /// <summary>
        /// Refresh swaps this map whole, so UpdateScore never reads a half-filled one.
        /// </summary>
        private Dictionary<SteamApplicationId, DateTime> _lastUsed = new Dictionary<SteamApplicationId, DateTime>();
        private FileSystemWatcher _fileSystemWatcher;

        public SteamLocalConfigurationWatcher(SteamConfiguration SteamConfiguration)
        {
            _steamConfiguration = SteamConfiguration;
            if (!SteamConfiguration.IsInstalled)
                return;

            Refresh();
            if (Directory.Exists(SteamConfiguration.UserDataFolder))
            {
                // Watcher events come in on a worker thread; the scores are updated on the UI thread.
                _fileSystemWatcher = new FileSystemWatcher(SteamConfiguration.UserDataFolder, LOCAL_CONFIGURATION_FILE_NAME) { IncludeSubdirectories = true };
                // Invoke holds the watcher thread until Refresh ends. Without a current
                // Application, the change is ignored.
                _fileSystemWatcher.Changed += (sender, e) => { Application.Current?.Dispatcher.Invoke(Refresh); };
                _fileSystemWatcher.EnableRaisingEvents = true;
            }
        }

        public IScore GetOrCreateLastUsedScores(SteamApplicationId ApplicationId)
        {
            if (!_lastUsedScores.TryGetValue(ApplicationId, out Score score))
            {
                _lastUsedScores[ApplicationId] = score = new Score();
                UpdateScore(ApplicationId, score);
            }
            return score;
        }

        private void Refresh()
        {
            var lastUsed = new Dictionary<SteamApplicationId, DateTime>();
            // A missing user-data folder means no users, so the map comes out empty and every
            // score drops to 0.
            string[] userDirectories = Directory.Exists(_steamConfiguration.UserDataFolder) ? Directory.GetDirectories(_steamConfiguration.UserDataFolder) : new string[0];
            foreach (string userDirectory in userDirectories)
            {
                // Every subfolder counts as a user, and one without config\localconfig.vdf is
                // skipped.
                string filePath = Path.Combine(userDirectory, "config", LOCAL_CONFIGURATION_FILE_NAME);
                try
                {
                    if (!File.Exists(filePath))
                        continue;
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // UserLocalConfigStore > Software > Valve > Steam > apps > ID > LastPlayed (Unix time)
                        var apps = new KVObjectWrapper(KVSerializer.Create(KVSerializationFormat.KeyValues1Text).Deserialize(stream))["Software"]["Valve"]["Steam"]["apps"].KVObject;
                        // When the apps section is absent, apps is null and is read as having no
                        // children, so the file adds nothing.
                        foreach (var app in apps?.Children ?? new KVObject[0])
                        {
                            var lastPlayed = new KVObjectWrapper(app)["LastPlayed"].KVObject;
                            // Entries without LastPlayed, or whose key is not an integer, are
                            // skipped.
                            if (lastPlayed == null || !int.TryParse(app.Name, out int id))
                                continue;
                            // The Unix seconds are converted to local time. A LastPlayed of 0
                            // becomes the Unix epoch, which UpdateScore treats as never played.
                            var date = DateTimeOffset.FromUnixTimeSeconds(lastPlayed.Value.ToInt64(CultureInfo.InvariantCulture)).LocalDateTime;
                            var applicationId = new SteamApplicationId(id);
                            // Across users the latest date wins. If one user played a game
                            // yesterday and another a month ago, yesterday counts.
                            if (!lastUsed.TryGetValue(applicationId, out DateTime known) || date > known)
                                lastUsed[applicationId] = date;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure, including an out-of-range LastPlayed, abandons the rest of this
                    // user's file only. Apps already read stay, and the next user is read.
                    Logger.Warn("failed to read the local configuration '{0}': error='{1}'", filePath, ex.Message);
                }
            }
            _lastUsed = lastUsed;

            foreach (var score in _lastUsedScores)
                UpdateScore(score.Key, score.Value);
        }

        private void UpdateScore(SteamApplicationId ApplicationId, Score Score)
        {
            // The score is 1/(1 + days/7), so 3.5 days ago gives 0.667 and 14 days gives 0.333. A
            // future date clamps to 1. A missing app, or a date in or before 1970, gives 0.
            Score.Value = _lastUsed.TryGetValue(ApplicationId, out DateTime date) && date.Year > 1970 ? 1.0 / (1.0 + Math.Max(0, (DateTime.Now - date).TotalDays) / 7.0) : 0.0;
        }
    }
}
