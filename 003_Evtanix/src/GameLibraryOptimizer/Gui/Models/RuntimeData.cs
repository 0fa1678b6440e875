/*
 * Plain holder of two settable boolean flags, with no logic of its own.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class RuntimeData
    {
        public bool ConnectToSteam { get; set; }


        public bool DelayedBackgroundOptimization { get; set; }
    }
}
