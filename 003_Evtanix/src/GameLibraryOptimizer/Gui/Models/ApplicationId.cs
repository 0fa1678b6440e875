/*
 * An abstract base with no members; only derived classes can construct it.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    internal abstract class ApplicationId
    {
        protected ApplicationId() { }
    }
}
