using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using System;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    /// <summary>
    /// The games of the explorer: the whole list, and the games that lie under FilterPath, which the
    /// explorer sets to the selected computer, drive or library, or to the typed filter.
    /// </summary>
    class ApplicationListViewModel : Screen
    {
        public ApplicationListViewModel(SteamApplicationList ApplicationList)
        {
            this.ApplicationList = ApplicationList;
            Applications = ApplicationList.CreateDerivedCollection(x => x, IsUnderFilterPath);
        }

        public SteamApplicationList ApplicationList
        {
            get { return ApplicationList_; }
            private set
            {
                if (Object.Equals(ApplicationList_, value))
                    return;
                ApplicationList_ = value;
                NotifyOfPropertyChange(nameof(ApplicationList));
            }
        }
        private SteamApplicationList ApplicationList_;

        /// <summary>
        /// Follows the whole list; a new filter path makes a new list.
        /// </summary>
        public IReactiveDerivedList<SteamApplication> Applications
        {
            get { return Applications_; }
            private set
            {
                if (Object.Equals(Applications_, value))
                    return;
                Applications_ = value;
                NotifyOfPropertyChange(nameof(Applications));
            }
        }
        private IReactiveDerivedList<SteamApplication> Applications_;

        public string FilterPath
        {
            get { return FilterPath_; }
            set
            {
                if (String.Equals(FilterPath_, value))
                    return;
                FilterPath_ = value;
                NotifyOfPropertyChange(nameof(FilterPath));

                Applications.Dispose();
                Applications = ApplicationList.CreateDerivedCollection(x => x, IsUnderFilterPath);
            }
        }
        private string FilterPath_;

        /// <summary>
        /// An empty path keeps every game (the computer's path is empty). Otherwise a game is kept
        /// when its folder starts with the path, in any letter case: "D:\" keeps the games of drive
        /// D, "D:\SteamLibrary" those of that library.
        /// </summary>
        private bool IsUnderFilterPath(SteamApplication x)
        {
            return String.IsNullOrEmpty(FilterPath) || x.DirectoryPath.StartsWith(FilterPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
