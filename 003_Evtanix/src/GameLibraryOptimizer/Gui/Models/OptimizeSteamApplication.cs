/*
 * Builds the inherited MoveSteamApplication workload from the application and its IdealLibrary,
 * and adds an Icon property fixed to "Speedometer".
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class OptimizeSteamApplication : MoveSteamApplication
    {
        private string icon = "Speedometer";
        public string Icon
        {
            get => icon;
            private set
            {
                if (string.Equals(icon, value))
                    return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }
        public OptimizeSteamApplication(SteamApplication Application) : base(Application, Application.IdealLibrary)
        {

        }
    }
}
