/*
 * Keeps the observable list of Steam applications together with a dictionary index keyed by
 * library and application id. GetOrCreateApplication filters out utility and blacklisted ids by
 * returning null, otherwise returns the indexed entry or builds a new one: it ensures user data
 * and configuration records exist for the id, attaches a score, then registers the application in
 * both the index and the list. DeleteApplication undoes that registration and disposes the
 * application. The index and the list must always be changed together so that each indexed value
 * is also a list item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NLog;

using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal class SteamApplicationList : ReactiveUI.ReactiveList<SteamApplication>
    {
        private static Logger Logger = LogManager.GetLogger(
            "Evtanix.GameLibraryOptimizer.Gui.Models.SteamApplicationList");

        private SteamConfiguration _steamConfiguration;
        private UserData _userData;
        private Configuration _configuration;
        private IScoreFactory _scoreFactory;
        private SteamAppInfoWatcher _steamAppInfoWatcher;


        public SteamApplicationList(
            SteamConfiguration SteamConfiguration,
            UserData UserData,
            Configuration Configuration,
            IScoreFactory ScoreFactory,
            SteamAppInfoWatcher SteamAppInfoWatcher)
        {
            _steamConfiguration = SteamConfiguration;
            _userData = UserData;
            _configuration = Configuration;
            // Change tracking lets the ReactiveList report property changes of contained
            // applications, not only additions and removals.
            ChangeTrackingEnabled = true;
            _scoreFactory = ScoreFactory;
            _steamAppInfoWatcher = SteamAppInfoWatcher;
        }


        /// <summary>
        /// Tuple has structural equality, so a new tuple with the same library string and an equal
        /// id finds the existing entry.
        /// </summary>
        private Dictionary<Tuple<string, SteamApplicationId>, SteamApplication> _indexByLibrary 
            = new Dictionary<Tuple<string, SteamApplicationId>, SteamApplication>();
        /// <summary>
        /// Callers must handle null, which is returned for utilities and blacklisted ids before the
        /// index is consulted.
        /// </summary>
        public SteamApplication GetOrCreateApplication(string Library, SteamApplicationId ApplicationId)
        {
            if (_steamAppInfoWatcher.Utilities.Contains(ApplicationId))
            {
                Logger.Debug(
                    "application ignored: type=steam, id='{0}', reason='not a game'",
                    ApplicationId);
                return null;
            }
            // The blacklist is matched against the id's string form.
            if (Constants.BLACKLISTED_APPLICATIONS.Contains(ApplicationId.ToString()))
            {
                Logger.Debug(
                    "application ignored: type=steam, id='{0}', reason='blacklisted'",
                    ApplicationId);
                return null;
            }


            var index = new Tuple<string, SteamApplicationId>(Library, ApplicationId);

            // For a new key, any entry with the same id under another library is deleted and
            // disposed first; ToArray snapshots the matches because DeleteApplication mutates the
            // dictionary during the loop. Example: with ("A", 10) indexed, a request for ("B", 10)
            // removes ("A", 10) and registers ("B", 10).
            if (!_indexByLibrary.Keys.Contains(index))
            {
                // If two applications share the same appid (eg. free-weekend games), there
                // is not enough information to allocate a different id and we only keep one
                // instance in the list but keep the two entries in the Installed Games list
                // when calling VerifyInstalled.
                foreach (var kvp in _indexByLibrary.Where(
                    x => x.Value.Id.Equals(ApplicationId)).ToArray())
                    DeleteApplication(kvp.Key.Item1, kvp.Key.Item2);


                // Icon stays null when the watcher has no icon for this id.
                _steamAppInfoWatcher.Icons.TryGetValue(ApplicationId, out string Icon);


                // Missing records are created with defaults and stored, so the application
                // receives the same object that persists in UserData; existing records are reused.
                if (!_userData.ApplicationData.Keys.Contains(ApplicationId.ToString()))
                {
                    _userData.ApplicationData[ApplicationId.ToString()]
                        = new ApplicationData();
                }

                if (!_configuration.ApplicationConfigurations.Keys.Contains(ApplicationId.ToString()))
                {
                    _configuration.ApplicationConfigurations[ApplicationId.ToString()]
                        = new ApplicationConfiguration();
                }

                SteamApplication New = new SteamApplication(
                    _steamConfiguration,
                    _userData.ApplicationData[ApplicationId.ToString()],
                    _configuration.ApplicationConfigurations[ApplicationId.ToString()],
                    Library,
                    ApplicationId,
                    Icon
                    );

                // The score must be set before the debug log below, which reads New.Score.Value.
                New.Score = _scoreFactory.CreateScore(New.Id);

                // The index is written before Add so that observers reacting to the list change
                // can already find the application through GetOrCreateApplication.
                _indexByLibrary[index] = New;
                Add(New);

                Logger.Debug(
                    "application registered: type=steam, id='{0}', name='{1}', path='{2}', priority={3}",
                    New.Id,
                    New.Name,
                    New.DirectoryPath,
                    New.Score.Value);
            }

            // Returns either the application just created or the one already indexed for this
            // library and id.
            return _indexByLibrary[index];
        }

        public void DeleteApplication(string Library, SteamApplicationId ApplicationId)
        {
            var index = new Tuple<string, SteamApplicationId>(Library, ApplicationId);


            // Unknown keys are ignored, so deleting twice is harmless.
            if (!_indexByLibrary.Keys.Contains(index))
                return;
            var item = _indexByLibrary[index];


            // The item is logged while still usable and disposed only after it has left both the
            // list and the index.
            Remove(item);
            _indexByLibrary.Remove(index);

            Logger.Debug(
                "application unregistered: type=steam, id='{0}', name='{1}', path='{2}'",
                item.Id,
                item.Name,
                item.DirectoryPath);

            item.Dispose();
        }
    }
}
