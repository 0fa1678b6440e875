using Bond;
using System;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Bond {
    /// <summary>
    /// A game's settings. A locked game stays in its library whatever the plan.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    [Schema]
    public class ApplicationConfiguration : INotifyPropertyChanged {
        private bool isLocked;

        [Id(0)]
        public bool IsLocked {
            get { return isLocked; }
            set {
                if (isLocked == value)
                    return;

                isLocked = value;
                OnPropertyChanged(nameof(IsLocked));
            }
        }

        public ApplicationConfiguration() : this("Evtanix.GameLibraryOptimizer.Bond.ApplicationConfiguration", "ApplicationConfiguration") {
        }

        protected ApplicationConfiguration(string fullName, string name) {
            IsLocked = false;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
