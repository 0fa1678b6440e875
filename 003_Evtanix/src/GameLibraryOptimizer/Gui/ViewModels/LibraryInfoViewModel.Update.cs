using LiveCharts;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    partial class LibraryInfoViewModel
    {
        /// <summary>
        /// The library's size on its drive, the space its drive's quota leaves to libraries, and
        /// the share of its unlocked games that are optimized (NaN, shown "N/A", when there is
        /// none). A library that has just been emptied may now be deleted.
        /// </summary>
        private void Update()
        {
            UsedByLibrary = new ChartValues<long> { Library.PhysicalSize };
            AvailableForLibrary = new ChartValues<long> { Library.AvailableForLibraries };
            Optimization = (double)Library.Applications.Count(x => x.State == SteamApplicationState.Optimized) / Library.Applications.Count(x => x.State != SteamApplicationState.Locked);
            NotifyOfPropertyChange(nameof(CanDeleteLibrary));
        }
    }
}
