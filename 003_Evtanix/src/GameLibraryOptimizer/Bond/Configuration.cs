using Bond;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Bond {
    /// <summary>
    /// The user's settings, saved beside the user data: background optimization, automatic
    /// updates, the compact window, and the quotas of each drive and the lock of each game.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    [Schema]
    public class Configuration : INotifyPropertyChanged {
        private bool autoOptimize;
        private bool autoUpdate;
        private bool hideAutoOptimizationWindow;

        [Id(0)]
        public bool AutoOptimize {
            get { return autoOptimize; }
            set {
                if (autoOptimize == value)
                    return;

                autoOptimize = value;
                OnPropertyChanged(nameof(AutoOptimize));
            }
        }
        [Id(1)]
        public bool AutoUpdate {
            get { return autoUpdate; }
            set {
                if (autoUpdate == value)
                    return;

                autoUpdate = value;
                OnPropertyChanged(nameof(AutoUpdate));
            }
        }
        [Id(2)]
        public bool HideAutoOptimizationWindow {
            get { return hideAutoOptimizationWindow; }
            set {
                if (hideAutoOptimizationWindow == value)
                    return;

                hideAutoOptimizationWindow = value;
                OnPropertyChanged(nameof(HideAutoOptimizationWindow));
            }
        }
        /// <summary>
        /// Keyed by drive root, e.g. "D:\".
        /// </summary>
        [Id(3)]
        [global::Bond.Type(typeof(Dictionary<global::Bond.Tag.wstring, DriveConfiguration>))]
        public Dictionary<string, DriveConfiguration> DriveConfigurations { get; set; }
        /// <summary>
        /// Keyed by application id, e.g. "440".
        /// </summary>
        [Id(4)]
        [global::Bond.Type(typeof(Dictionary<global::Bond.Tag.wstring, ApplicationConfiguration>))]
        public Dictionary<string, ApplicationConfiguration> ApplicationConfigurations { get; set; }

        public Configuration() : this("Evtanix.GameLibraryOptimizer.Bond.Configuration", "Configuration") {
        }

        protected Configuration(string fullName, string name) {
            AutoOptimize = false;
            AutoUpdate = true;
            HideAutoOptimizationWindow = false;
            DriveConfigurations = new Dictionary<string, DriveConfiguration>();
            ApplicationConfigurations = new Dictionary<string, ApplicationConfiguration>();
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
