/*
 * Holds the tree's root list, which wraps the single computer passed in, and the currently
 * selected node, which can be any IHasPath item. LibraryExplorerViewModel watches Selected to swap
 * its detail panel and filter the application list.
 */
using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using System;
using System.Collections.Generic;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class LibraryTreeViewModel : Screen
    {
        public LibraryTreeViewModel(Computer Computer)
        {
            // The single computer is wrapped in a list so that the root can be bound as a
            // collection of one item.
            Computers = new List<Computer>() { Computer };
        }

        public List<Computer> Computers
        {
            get { return Computers_; }
            private set
            {
                if (Object.Equals(Computers_, value))
                    return;
                Computers_ = value;
                NotifyOfPropertyChange(nameof(Computers));
            }
        }
        private List<Computer> Computers_;

        public IHasPath Selected
        {
            get { return Selected_; }
            // The setter is public so the view can write the selection back. Selecting the same
            // node again raises no notification.
            set
            {
                if (Object.Equals(Selected_, value))
                    return;
                Selected_ = value;
                NotifyOfPropertyChange(nameof(Selected));
            }
        }
        private IHasPath Selected_;
    }
}
