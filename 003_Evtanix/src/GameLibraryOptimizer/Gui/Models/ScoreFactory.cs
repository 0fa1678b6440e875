/*
 * Builds each Steam application's score as a composite of two parts, one from the applications
 * history watcher and one from the local configuration watcher, both given once to the
 * constructor.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal class ScoreFactory : IScoreFactory
    {
        private SteamApplicationsHistoryWatcher _steamApplicationsHistoryWatcher;
        private SteamLocalConfigurationWatcher _steamLocalConfigurationWatcher;

        public ScoreFactory(SteamApplicationsHistoryWatcher SteamApplicationsHistoryWatcher, SteamLocalConfigurationWatcher SteamLocalConfigurationWatcher)
        {
            _steamApplicationsHistoryWatcher = SteamApplicationsHistoryWatcher;
            _steamLocalConfigurationWatcher = SteamLocalConfigurationWatcher;
        }

        /// <summary>
        /// A new CompositeScore is made on every call; the collection initializer calls Add on its
        /// Components for each watcher result, in this order.
        /// </summary>
        public IScore CreateScore(SteamApplicationId AppId)
        {
            return new CompositeScore
            {
                Components =
                {
                    _steamApplicationsHistoryWatcher.GetOrCreateNoveltyScores(AppId),
                    _steamLocalConfigurationWatcher.GetOrCreateLastUsedScores(AppId),
                },
            };
        }
    }
}
