/*
 * Shows one drive's path and configuration, and turns the configuration's MaxUsage and
 * MinFreeSpace values into byte counts by multiplying each by the drive size. Two subscriptions
 * recompute those byte counts whenever either configuration value changes, and the view reads the
 * results from MaxUsage and MinFreeSpace.
 */
using Caliburn.Micro;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using ReactiveUI;
using System;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class DriveConfigurationViewModel : Screen
    {
        public DriveConfigurationViewModel(Drive Drive)
        {
            Path = Drive.Path;
            DriveConfiguration = Drive.Configuration;

            // WhenAnyValue also emits the current value on subscribe, so both byte counts are
            // filled during construction. The cast to long truncates: with Size 1000 and a factor
            // of 0.755 the product is 755.0, which gives 755, and 0.7559 would also give 755.
            this.WhenAnyValue(x => x.DriveConfiguration.MaxUsage)
                .Subscribe(x => MaxUsage = (long)(Drive.Size * DriveConfiguration.MaxUsage));

            this.WhenAnyValue(x => x.DriveConfiguration.MinFreeSpace)
                .Subscribe(x => MinFreeSpace = (long)(Drive.Size * DriveConfiguration.MinFreeSpace));
        }

        public string Path
        {
            get { return Path_; }
            private set
            {
                // Equal values return early, so no PropertyChanged is raised when nothing changed;
                // every setter in the file follows this pattern.
                if (String.Equals(Path_, value))
                    return;
                Path_ = value;
                NotifyOfPropertyChange(nameof(Path));
            }
        }
        private string Path_;

        public DriveConfiguration DriveConfiguration
        {
            get { return DriveConfiguration_; }
            private set
            {
                if (Object.Equals(DriveConfiguration_, value))
                    return;
                DriveConfiguration_ = value;
                NotifyOfPropertyChange(nameof(DriveConfiguration));
            }
        }
        private DriveConfiguration DriveConfiguration_;
        
        public long MaxUsage
        {
            get { return MaxUsage_; }
            private set
            {
                if (MaxUsage_ == value)
                    return;
                MaxUsage_ = value;
                NotifyOfPropertyChange(nameof(MaxUsage));
            }
        }
        private long MaxUsage_;

        public long MinFreeSpace
        {
            get { return MinFreeSpace_; }
            private set
            {
                if (MinFreeSpace_ == value)
                    return;
                MinFreeSpace_ = value;
                NotifyOfPropertyChange(nameof(MinFreeSpace));
            }
        }
        private long MinFreeSpace_;

        /// <summary>
        /// Asks the parent conductor to close this screen. The returned task is not awaited, so
        /// Close returns before the closing finishes.
        /// </summary>
        public void Close()
        {
            TryCloseAsync();
        }
    }
}
