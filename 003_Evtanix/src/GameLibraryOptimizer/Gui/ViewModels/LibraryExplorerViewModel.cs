/*
 * Connects the library tree, a details panel and the application list. When the tree selection
 * changes, it disposes the previous panel and builds a new one that matches the selected node's
 * type: computer, drive or Steam library. It also narrows the application list to that node's
 * path. The work executor, Steam configuration and window manager are held only so they can be
 * passed to those panels. A typed filter can also be pushed into the same list FilterPath through
 * ApplyFilter, so the tree selection and the typed filter overwrite each other, and the one set
 * last wins.
 */
using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using System;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class LibraryExplorerViewModel : Screen
    {
        /// <summary>
        /// These three dependencies are kept only to be passed into the detail panels created when
        /// the selection changes.
        /// </summary>
        private IWorkExecutor _workExecutor;
        private SteamConfiguration _steamConfiguration;
        private IWindowManager _windowManager;

        public LibraryExplorerViewModel(LibraryTreeViewModel LibraryTreeViewModel, ApplicationListViewModel ApplicationListViewModel, IWorkExecutor WorkExecutor, 
            SteamConfiguration SteamConfiguration, IWindowManager WindowManager)
        {
            this.LibraryTreeViewModel = LibraryTreeViewModel;
            this.ApplicationListViewModel = ApplicationListViewModel;
            _workExecutor = WorkExecutor;
            _steamConfiguration = SteamConfiguration;
            _windowManager = WindowManager;

            // WhenAnyValue first emits the initial selection, which is null, so the panel starts
            // as null. The old panel is disposed before it is replaced so that its own
            // subscriptions stop calling Update on a panel that is no longer shown.
            this.WhenAnyValue(x => x.LibraryTreeViewModel.Selected)
                .Subscribe(x =>
                {
                    (LibraryTreeItemInfoViewModel as IDisposable)?.Dispose();

                    // Type tests run in order, and a node that matches none of the three types
                    // leaves the panel null. Computer and drive panels get the whole application
                    // list; the library panel instead gets the executor and configuration needed
                    // to delete the library.
                    if (this.LibraryTreeViewModel.Selected is Computer)
                        LibraryTreeItemInfoViewModel = new ComputerInfoViewModel(this.LibraryTreeViewModel.Selected as Computer, ApplicationListViewModel.ApplicationList);
                    else if (this.LibraryTreeViewModel.Selected is Drive)
                        LibraryTreeItemInfoViewModel = new DriveInfoViewModel(this.LibraryTreeViewModel.Selected as Drive, ApplicationListViewModel.ApplicationList, _workExecutor, _steamConfiguration, _windowManager);
                    else if (this.LibraryTreeViewModel.Selected is SteamLibrary)
                        LibraryTreeItemInfoViewModel = new LibraryInfoViewModel(this.LibraryTreeViewModel.Selected as SteamLibrary, _workExecutor, _steamConfiguration);
                    else
                        LibraryTreeItemInfoViewModel = null;

                    // A null selection leaves the previous FilterPath in place instead of clearing
                    // it.
                    if (this.LibraryTreeViewModel.Selected != null)
                        this.ApplicationListViewModel.FilterPath = this.LibraryTreeViewModel.Selected.Path;
                });
        }

        public LibraryTreeViewModel LibraryTreeViewModel
        {
            get { return LibraryTreeViewModel_; }
            private set
            {
                if (Object.Equals(LibraryTreeViewModel_, value))
                    return;
                LibraryTreeViewModel_ = value;
                NotifyOfPropertyChange(nameof(LibraryTreeViewModel));
            }
        }
        private LibraryTreeViewModel LibraryTreeViewModel_;

        public Screen LibraryTreeItemInfoViewModel
        {
            get { return LibraryTreeItemInfoViewModel_; }
            private set
            {
                if (Object.Equals(LibraryTreeItemInfoViewModel_, value))
                    return;
                LibraryTreeItemInfoViewModel_ = value;
                NotifyOfPropertyChange(nameof(LibraryTreeItemInfoViewModel));
            }
        }
        private Screen LibraryTreeItemInfoViewModel_;

        public ApplicationListViewModel ApplicationListViewModel
        {
            get { return ApplicationListViewModel_; }
            private set
            {
                if (Object.Equals(ApplicationListViewModel_, value))
                    return;
                ApplicationListViewModel_ = value;
                NotifyOfPropertyChange(nameof(ApplicationListViewModel));
            }
        }
        private ApplicationListViewModel ApplicationListViewModel_;

        /// <summary>
        /// Copies the typed text into the list's FilterPath and replaces any path that the tree
        /// selection set earlier.
        /// </summary>
        public void ApplyFilter()
        {
            ApplicationListViewModel.FilterPath = Filter;
        }

        public string Filter
        {
            get { return Filter_; }
            set
            {
                if (String.Equals(Filter_, value))
                    return;
                Filter_ = value;
                NotifyOfPropertyChange(nameof(Filter));
            }
        }
        /// <summary>
        /// Starts with the literal text "Filter", so calling ApplyFilter before any edit sets
        /// FilterPath to that word.
        /// </summary>
        private string Filter_ = "Filter";                        
    }
}
