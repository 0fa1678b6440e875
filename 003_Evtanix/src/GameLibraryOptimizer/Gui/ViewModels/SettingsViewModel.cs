using System;
using System.Diagnostics;
using Evtanix.GameLibraryOptimizer.Bond;
using Caliburn.Micro;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using ReactiveUI;
using Screen = Caliburn.Micro.Screen;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class SettingsViewModel : Screen
    {
        TimeSpan Throttle = TimeSpan.FromMilliseconds(800);

        public Configuration Configuration
        {
            get { return configuration; }
            set
            {
                if (Equals(configuration, value))
                    return;
                configuration = value;
                NotifyOfPropertyChange("Configuration");
            }
        }
        Configuration configuration;

        /// <summary>
        /// AutoOptimize and AutoUpdate are saved, and the daemon started with -T, once they have
        /// been left alone for Throttle; the values loaded at start are not saved again.
        /// </summary>
        public SettingsViewModel(Configuration Configuration)
        {
            this.Configuration = Configuration;
            this.WhenAnyValue(x => x.Configuration.AutoOptimize, x => x.Configuration.AutoUpdate, (autoOptimize, autoUpdate) => Tuple.Create(autoOptimize, autoUpdate))
                .Skip(1)
                .Throttle(Throttle)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(OnConfigurationChange);
        }

        /// <summary>
        /// The paths are joined by plain concatenation, so both base paths must end with a
        /// separator. The file is written before the daemon is started, so the daemon process never
        /// starts ahead of the new settings.
        /// </summary>
        void SaveConfiguration()
        {
            BondUtils.Save(AppUtils.GetAppDataPath(true) + BuildEnv.CONFIGURATION_FILE_NAME, Configuration);
            Process.Start(AppUtils.GetAppPath() + BuildEnv.DAEMON_FILE_NAME, "-T");
        }
        void OnConfigurationChange(Tuple<bool, bool> x) { SaveConfiguration(); }   // x is unused
    }
}
