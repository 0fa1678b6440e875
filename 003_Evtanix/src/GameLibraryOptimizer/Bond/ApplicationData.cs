using Bond;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Evtanix.GameLibraryOptimizer.Bond {
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    [Schema]
    public class ApplicationData : INotifyPropertyChanged {
        private string originalLibrary;
        private DateTime? lastScan;
        private uint nbFiles;
        private ulong logicalSize;
        private System.Collections.Generic.Dictionary<ClusterSize, ulong> physicalSize;

        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        [Id(0)]
        public string OriginalLibrary {
            get { return originalLibrary; }
            set {
                if (string.Equals(originalLibrary, value, StringComparison.Ordinal))
                    return;

                originalLibrary = value;
                OnPropertyChanged(nameof(OriginalLibrary));
            }
        }
        public ApplicationData() : this("Evtanix.GameLibraryOptimizer.Bond.ApplicationData", "ApplicationData") {
        }
        protected ApplicationData(string fullName, string name) {
            OriginalLibrary = "";
            PhysicalSize = new Dictionary<ClusterSize, ulong>();
        }
        [global::Bond.Type(typeof(global::Bond.Tag.nullable<long>))]
        [Id(1)]
        public DateTime? LastScan {
            get { return lastScan; }
            set {
                if (lastScan == value)
                    return;

                lastScan = value;
                OnPropertyChanged(nameof(LastScan));
            }
        }
        [Id(2)]
        public uint NbFiles {
            get { return nbFiles; }
            set {
                if (nbFiles == value)
                    return;

                nbFiles = value;
                OnPropertyChanged(nameof(NbFiles));
            }
        }
        [Id(3)]
        public ulong LogicalSize {
            get { return logicalSize; }
            set {
                if (logicalSize == value)
                    return;

                logicalSize = value;
                OnPropertyChanged(nameof(LogicalSize));
            }
        }
        [Id(4)]
        public System.Collections.Generic.Dictionary<ClusterSize, ulong> PhysicalSize {
            get { return physicalSize; }
            set {
                if (Object.Equals(physicalSize, value))
                    return;

                physicalSize = value;
                OnPropertyChanged(nameof(PhysicalSize));
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
