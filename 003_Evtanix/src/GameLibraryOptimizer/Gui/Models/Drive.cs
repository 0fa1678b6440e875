/*
 * Models one drive as a bindable object whose property setters raise PropertyChanged only when the
 * value actually changes. The constructor resolves the full path and reads the cluster size
 * through the Win32 GetDiskFreeSpaceW call. It classifies the drive from DriveInfo, the volume
 * label and SsdDetector. Then it calls Refresh once and starts a one-second DispatcherTimer that
 * calls Refresh again on every tick. Because construction throws on a failed disk query or an
 * unsupported cluster size, callers must be ready to catch.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using ReactiveUI;
using System;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    partial class Drive
        : INotifyPropertyChanged
        , IHasPath
    {
        #region PInvoke

        /// <summary>
        /// Returns zero on failure; SetLastError lets the Win32Exception thrown in GetClusterSize
        /// pick up the Win32 error code. The two free and total cluster counts are discarded by the
        /// caller.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern int GetDiskFreeSpaceW([In, MarshalAs(UnmanagedType.LPWStr)] string lpRootPathName,
           out uint lpSectorsPerCluster, out uint lpBytesPerSector, out uint lpNumberOfFreeClusters,
           out uint lpTotalNumberOfClusters);

        #endregion

        /// <summary>
        /// Created once in the constructor from the normalized path; UpdateDriveType reads its
        /// DriveType and VolumeLabel.
        /// </summary>
        private DriveInfo _driveInfo = null;
        /// <summary>
        /// Kept in a field so the timer stays referenced after the constructor returns.
        /// </summary>
        private DispatcherTimer _timer = null;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Drive

        /// <summary>
        /// Holds the GetFullPath form of the constructor argument. The ordinal comparison means a
        /// change only in letter case still counts as a change.
        /// </summary>
        public string Path
        {
            get => _path;
            private set
            {
                if (string.Equals(_path, value, StringComparison.Ordinal))
                {
                    return;
                }

                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }
        private string _path = null;

        /// <summary>
        /// Equals here is Object.Equals, so it is the same instance or whatever equality
        /// DriveConfiguration defines.
        /// </summary>
        public DriveConfiguration Configuration
        {
            get => _configuration;
            private set
            {
                if (Equals(_configuration, value))
                {
                    return;
                }

                _configuration = value;
                OnPropertyChanged(nameof(Configuration));
            }
        }
        private DriveConfiguration _configuration = null;

        public string Name
        {
            get => _name;
            private set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        private string _name = null;

        /// <summary>
        /// This is the application's own enum (Hdd, Ssd, Ramdisk, ...), not System.IO.DriveType,
        /// which is why UpdateDriveType writes the system one fully qualified.
        /// </summary>
        public DriveType Type
        {
            get => _type;
            private set
            {
                if (_type == value)
                {
                    return;
                }

                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        private DriveType _type;

        /// <summary>
        /// An enum whose integer values are cluster sizes in bytes, as the cast in GetClusterSize
        /// requires.
        /// </summary>
        public ClusterSize ClusterSize
        {
            get => _clusterSize;
            private set
            {
                if (_clusterSize == value)
                {
                    return;
                }

                _clusterSize = value;
                OnPropertyChanged(nameof(ClusterSize));
            }
        }
        private ClusterSize _clusterSize;

        public long Size
        {
            get => _size;
            private set
            {
                if (_size == value)
                {
                    return;
                }

                _size = value;
                OnPropertyChanged(nameof(Size));
            }
        }
        private long _size = 0L;

        public long TotalAvailable
        {
            get => _totalAvailable;
            private set
            {
                if (_totalAvailable == value)
                {
                    return;
                }

                _totalAvailable = value;
                OnPropertyChanged(nameof(TotalAvailable));
            }
        }
        private long _totalAvailable = 0L;

        public long TotalUsed
        {
            get => _totalUsed;
            private set
            {
                if (_totalUsed == value)
                {
                    return;
                }

                _totalUsed = value;
                OnPropertyChanged(nameof(TotalUsed));
            }
        }
        private long _totalUsed = 0L;

        public long UsedByLibraries
        {
            get => _usedByLibraries;
            private set
            {
                if (_usedByLibraries == value)
                {
                    return;
                }

                _usedByLibraries = value;
                OnPropertyChanged(nameof(UsedByLibraries));
            }
        }
        private long _usedByLibraries = 0L;

        public ReactiveList<SteamLibrary> Libraries
        {
            get => _libraries;
            private set
            {
                if (Equals(_libraries, value))
                {
                    return;
                }

                _libraries = value;
                OnPropertyChanged(nameof(Libraries));
            }
        }
        /// <summary>
        /// Starts as a non-null empty list; ChangeTrackingEnabled makes the ReactiveList also
        /// report property changes of the libraries it holds, not only additions and removals.
        /// </summary>
        private ReactiveList<SteamLibrary> _libraries = new ReactiveList<SteamLibrary>()
        {
            ChangeTrackingEnabled = true
        };

        public long UsedByOthers
        {
            get => _usedByOthers;
            private set
            {
                if (_usedByOthers == value)
                {
                    return;
                }

                _usedByOthers = value;
                OnPropertyChanged(nameof(UsedByOthers));
            }
        }
        private long _usedByOthers= 0L;

        public long ReservedForLibraries
        {
            get => _reservedForLibraries;
            private set
            {
                if (_reservedForLibraries == value)
                {
                    return;
                }

                _reservedForLibraries = value;
                OnPropertyChanged(nameof(ReservedForLibraries));
            }
        }
        private long _reservedForLibraries = 0L;

        public long AvailableForLibraries
        {
            get => _availableForLibraries;
            private set
            {
                if (_availableForLibraries == value)
                {
                    return;
                }

                _availableForLibraries = value;
                OnPropertyChanged(nameof(AvailableForLibraries));
            }
        }
        private long _availableForLibraries = 0L;

        public long AvailableForOthers
        {
            get => _availableForOthers;
            private set
            {
                if (_availableForOthers == value)
                {
                    return;
                }

                _availableForOthers = value;
                OnPropertyChanged(nameof(AvailableForOthers));
            }
        }
        private long _availableForOthers = 0L;

        #endregion

        public DrivePerformance Performance
        {
            get => _performance;
            private set
            {
                if (Equals(_performance, value))
                {
                    return;
                }

                _performance = value;
                OnPropertyChanged(nameof(Performance));
            }
        }
        private DrivePerformance _performance = null;

        /// <summary>
        /// The parameters share the property names, hence the this. qualifiers. The order matters:
        /// Path must be normalized before GetClusterSize and DriveInfo use it.
        /// </summary>
        public Drive(string Path, DriveConfiguration Configuration, DrivePerformance Performance)
        {
            this.Path = System.IO.Path.GetFullPath(Path);
            this.Configuration = Configuration;
            this.Performance = Performance;

            // Throws Win32Exception or ApplicationException; the exception leaves the constructor
            // before the timer is created, so a failed drive never starts ticking.
            ClusterSize = GetClusterSize(this.Path);

            _driveInfo = new DriveInfo(this.Path);
            UpdateDriveType();

            // Fills the values immediately instead of leaving them empty until the first tick one
            // second later.
            Refresh();

            // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so Refresh
            // and the PropertyChanged events it causes run on that thread.
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += (sender, e) =>
            {
                Refresh();
            };
            _timer.Start();
        }

        /// <summary>
        /// Maps System.IO.DriveType onto the application's enum. Fixed drives start as Hdd and may
        /// then be refined to Ramdisk or Ssd.
        /// </summary>
        private void UpdateDriveType()
        {
            switch (_driveInfo.DriveType)
            {
                case System.IO.DriveType.Removable:
                    Type = DriveType.Removable;
                    break;

                case System.IO.DriveType.Fixed:
                    Type = DriveType.Hdd;
                    break;

                case System.IO.DriveType.Network:
                    Type = DriveType.Network;
                    break;

                case System.IO.DriveType.Ram:
                    Type = DriveType.Ramdisk;
                    break;

                default:
                    Type = DriveType.Unknown;
                    break;
            }

            // The label test is case-insensitive and checks six spellings, and it takes precedence
            // over the SSD check. For example, the label "My RAM Disk" contains "ram disk" and
            // yields Ramdisk.
            if (Type == DriveType.Hdd)
            {
                if (_driveInfo.VolumeLabel.IndexOf("ramdisk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    _driveInfo.VolumeLabel.IndexOf("ram disk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    _driveInfo.VolumeLabel.IndexOf("ram_disk", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    _driveInfo.VolumeLabel.IndexOf("ramdrive", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    _driveInfo.VolumeLabel.IndexOf("ram drive", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    _driveInfo.VolumeLabel.IndexOf("ram_drive", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Type = DriveType.Ramdisk;
                }
                else if (SsdDetector.IsSsd(Path[0]))
                {
                    // SsdDetector receives only the first character of Path, the drive letter,
                    // e.g. 'C' from "C:\"; fixed drives it rejects stay Hdd.
                    Type = DriveType.Ssd;
                }
            }
        }

        /// <summary>
        /// Computes bytes per cluster as sectors per cluster times bytes per sector, e.g. 8 × 512 =
        /// 4096. The result must equal a defined ClusterSize value, otherwise an
        /// ApplicationException names the unsupported size.
        /// </summary>
        private static ClusterSize GetClusterSize(string Path)
        {
            if (GetDiskFreeSpaceW(Path, out uint lpSectorsPerCluster, out uint lpBytesPerSector, out _, out _) == 0)
            {
                throw new Win32Exception();
            }

            var bytesPerCluster = lpSectorsPerCluster * lpBytesPerSector;

            if (!Enum.IsDefined(typeof(ClusterSize), (int)bytesPerCluster))
            {
                throw new ApplicationException($"{bytesPerCluster} is not a supported cluster size");
            }

            return (ClusterSize)bytesPerCluster;
        }

        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot cause a null reference.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
