/*
 * Gives each Steam app a novelty score from the earliest time stamp at which the stats logs
 * mention it. Refresh rebuilds the first-seen map from both log files, swaps it in, and recomputes
 * every score handed out so far. GetOrCreateNoveltyScores makes one Score per app and keeps
 * returning that same object, so holders see later updates through it. A watcher on the logs
 * folder runs Refresh again on the UI thread after a log changes. Without a Steam installation
 * nothing is read and every score stays 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Application = System.Windows.Application;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Novelty of each game from the Steam client's stats logs (stats_log.previous.txt, then
    /// stats_log.txt): the date a game first appears there. A game first seen today scores 1, a
    /// week ago 0.5, one never seen 0. The scores follow the logs as the client writes them.
    /// </summary>
    internal class SteamApplicationsHistoryWatcher
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(SteamApplicationsHistoryWatcher).FullName);

        /// <summary>
        /// A line such as "[2018-05-12 21:03:29] ... AppID 440": its time stamp and the first app
        /// or game id after it.
        /// </summary>
        private static readonly Regex LogLine = new Regex(@"^\[(?<date>\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2})\].*?\b(?:app(?:id)?|game)\W{0,3}(?<id>\d+)", RegexOptions.IgnoreCase);

        private readonly SteamConfiguration _steamConfiguration;
        /// <summary>
        /// Each app has one Score object for the life of the watcher, so Refresh can update the
        /// values in place.
        /// </summary>
        private readonly Dictionary<SteamApplicationId, Score> _noveltyScores = new Dictionary<SteamApplicationId, Score>();
        /// <summary>
        /// Refresh replaces this map as a whole rather than editing it, so UpdateScore only ever
        /// sees a complete map.
        /// </summary>
        private Dictionary<SteamApplicationId, DateTime> _firstSeen = new Dictionary<SteamApplicationId, DateTime>();
        private FileSystemWatcher _fileSystemWatcher;

        public SteamApplicationsHistoryWatcher(SteamConfiguration SteamConfiguration)
        {
            _steamConfiguration = SteamConfiguration;
            if (!SteamConfiguration.IsInstalled)
                return;

            Refresh();
            string logsDirectory = Path.GetDirectoryName(SteamConfiguration.StatsLogTxt);
            if (Directory.Exists(logsDirectory))
            {
                // Watcher events come in on a worker thread; the scores are updated on the UI thread.
                _fileSystemWatcher = new FileSystemWatcher(logsDirectory, "stats_log*.txt");
                // Dispatcher.Invoke holds the watcher thread until Refresh has finished. With no
                // current Application, the event does nothing.
                _fileSystemWatcher.Changed += (sender, e) => { Application.Current?.Dispatcher.Invoke(Refresh); };
                _fileSystemWatcher.EnableRaisingEvents = true;
            }
        }

        public IScore GetOrCreateNoveltyScores(SteamApplicationId ApplicationId)
        {
            // On first request, the value is computed at once from the current map.
            if (!_noveltyScores.TryGetValue(ApplicationId, out Score score))
            {
                _noveltyScores[ApplicationId] = score = new Score();
                UpdateScore(ApplicationId, score);
            }
            return score;
        }

        private void Refresh()
        {
            var firstSeen = new Dictionary<SteamApplicationId, DateTime>();
            foreach (string logFile in new[] { _steamConfiguration.StatsLogPreviousTxt, _steamConfiguration.StatsLogTxt })
            {
                try
                {
                    // A missing file is skipped. A read error, or a matched id too large for int,
                    // abandons the rest of that file only, and its entries read so far stay.
                    if (!File.Exists(logFile))
                        continue;
                    // FileShare.ReadWrite lets the log be opened while the client still holds it
                    // open for writing.
                    using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            var match = LogLine.Match(line);
                            if (!match.Success)
                                continue;
                            var id = new SteamApplicationId(int.Parse(match.Groups["id"].Value));
                            var date = DateTime.ParseExact(match.Groups["date"].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            // If app 440 is logged several times, the earliest time stamp is kept.
                            if (!firstSeen.TryGetValue(id, out DateTime known) || date < known)
                                firstSeen[id] = date;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn("failed to read the applications history '{0}': error='{1}'", logFile, ex.Message);
                }
            }
            _firstSeen = firstSeen;

            // Only scores already requested are recomputed; ids never asked for only get a value
            // when first requested.
            foreach (var score in _noveltyScores)
                UpdateScore(score.Key, score.Value);
        }

        private void UpdateScore(SteamApplicationId ApplicationId, Score Score)
        {
            // The score is 1/(1 + days/7): 0 days gives 1, 7 days 0.5, 21 days 0.25. A future
            // stamp is clamped to 0 days, and an unseen id gets 0. Values change only on Refresh
            // or creation, not as time passes.
            Score.Value = _firstSeen.TryGetValue(ApplicationId, out DateTime date) ? 1.0 / (1.0 + Math.Max(0, (DateTime.Now - date).TotalDays) / 7.0) : 0.0;
        }
    }
}
