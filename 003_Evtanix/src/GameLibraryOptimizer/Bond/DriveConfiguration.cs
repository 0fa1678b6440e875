using Bond;
using System;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Bond {
    /// <summary>
    /// A drive's quota, as ratios of its size: the libraries may fill at most MaxUsage of the
    /// drive, and at least MinFreeSpace of it stays free.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    [Schema]
    public class DriveConfiguration : INotifyPropertyChanged {
        private double maxUsage;
        private double minFreeSpace;

        [Id(0)]
        public double MaxUsage {
            get { return maxUsage; }
            set {
                if (maxUsage == value)
                    return;

                maxUsage = value;
                OnPropertyChanged(nameof(MaxUsage));
            }
        }
        [Id(1)]
        public double MinFreeSpace {
            get { return minFreeSpace; }
            set {
                if (minFreeSpace == value)
                    return;

                minFreeSpace = value;
                OnPropertyChanged(nameof(MinFreeSpace));
            }
        }

        public DriveConfiguration() : this("Evtanix.GameLibraryOptimizer.Bond.DriveConfiguration", "DriveConfiguration") {
        }

        protected DriveConfiguration(string fullName, string name) {
            MaxUsage = 1.0;
            MinFreeSpace = 0.1;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
