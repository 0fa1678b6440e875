using System;
using System.Linq;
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

        /// <summary>
        /// A game's sizes are scanned again once this old.
        /// </summary>
        private static readonly TimeSpan SCAN_VALIDITY = TimeSpan.FromDays(7);

        /// <summary>
        /// Queues one batch that scans every game never scanned or last scanned more than
        /// SCAN_VALIDITY ago, and tries to start the executor.
        /// </summary>
        public void ScanExpiredApplications(bool IsCancelable = true, bool IsPausable = true)
        {
            var ScanApplications = _applicationList.Where(x => x.PersistedData.LastScan == null || DateTime.Now - x.PersistedData.LastScan.Value > SCAN_VALIDITY)
                                                   .Select(x => new ScanApplication(x)).ToArray();

            if (ScanApplications.Count() > 0)
            {
                _workExecutor.QueuedWorkloads.Add(new Batch(ScanApplications, "Scan game sizes", "Scanning game sizes", IsCancelable, IsPausable));

                // Any exception from Start is ignored; the workload has already been added to the
                // queue.
                try { _workExecutor.Start(); } catch (Exception) { }
            }
        }

        #endregion /ApplicationScanner's implementation
    }
}
