using System.Windows;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Keeps the work executor and Steam application list supplied by the caller.
    /// </summary>
    internal class ApplicationScanner
    {
        #region ApplicationScanner's implementation

        IWorkExecutor _workExecutor;
        private SteamApplicationList _applicationList;

        public ApplicationScanner(IWorkExecutor WorkExecutor, SteamApplicationList ApplicationList)
        {
            _workExecutor = WorkExecutor;
            _applicationList = ApplicationList;
        }

        #endregion /ApplicationScanner's implementation
    }
}
