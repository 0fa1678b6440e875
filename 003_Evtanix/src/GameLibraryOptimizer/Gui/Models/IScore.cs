/*
 * Read-only numeric score whose changes can be observed through PropertyChanged.
 */
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    public interface IScore : INotifyPropertyChanged {
        double Value { get; }
    }
}
