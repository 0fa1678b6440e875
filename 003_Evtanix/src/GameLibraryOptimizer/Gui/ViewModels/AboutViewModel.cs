using Caliburn.Micro;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    /// <summary>
    /// The about dialog: the product's name and version above its links and licence agreement,
    /// which the view reads itself.
    /// </summary>
    class AboutViewModel : Screen
    {
        public string AppName => $"{BuildEnv.PRODUCT_NAME} {BuildEnv.PRODUCT_VERSION_SHORT}";

        public void Close()
        {
            TryCloseAsync();
        }
    }
}
