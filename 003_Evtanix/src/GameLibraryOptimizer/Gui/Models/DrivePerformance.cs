/*
 * Holds one drive's benchmark Score, the score scaled against the best drive (MaxNormalized) and a
 * State for queued or running analysis. Score and MaxNormalized have public setters; the
 * analyser's Normalize writes MaxNormalized. Update does not run anything itself; it hands the
 * drive path to the DrivePerformanceAnalyser, which queues the work.
 */
using ReactiveUI;
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Threading;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class DrivePerformance
        : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Back-reference used only by Update.
        /// </summary>
        private DrivePerformanceAnalyser _drivePerformanceAnalyser = null;

        public string DrivePath
        {
            get => _drivePath;
            private set
            {
                if (string.Equals(_drivePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                _drivePath = value;
                OnPropertyChanged(nameof(DrivePath));
            }
        }
        private string _drivePath = null;

        /// <summary>
        /// Also raises "CanUpdate", because that property is computed from State and has no setter
        /// to announce its own change.
        /// </summary>
        public DrivePerformanceState State
        {
            get => _state;
            set
            {
                if (_state == value)
                {
                    return;
                }

                _state = value;
                OnPropertyChanged("CanUpdate");
                OnPropertyChanged(nameof(State));
            }
        }
        private DrivePerformanceState _state = DrivePerformanceState.Valid;

        /// <summary>
        /// Null means the drive has not been measured yet; the analyser treats such drives as new.
        /// Equals compares the boxed nullable doubles by value.
        /// </summary>
        public double? Score
        {
            get => _score;
            set
            {
                if (Equals(_score, value))
                {
                    return;
                }

                _score = value;
                OnPropertyChanged(nameof(Score));
            }
        }
        private double? _score = null;

        /// <summary>
        /// Score divided by the highest Score among all drives, e.g. 50 / 200 = 0.25; null when
        /// either score is missing.
        /// </summary>
        public double? MaxNormalized
        {
            get => _maxNormalized;
            set
            {
                if (Equals(_maxNormalized, value))
                {
                    return;
                }

                _maxNormalized = value;
                OnPropertyChanged(nameof(MaxNormalized));
            }
        }
        private double? _maxNormalized = null;

        /// <summary>
        /// The Score set here raises PropertyChanged before the analyser subscribes, so the initial
        /// value is not written back to user data.
        /// </summary>
        public DrivePerformance(DrivePerformanceAnalyser DrivePerformanceAnalyser, string DrivePath, double? Score = null)
        {
            _drivePerformanceAnalyser = DrivePerformanceAnalyser;

            this.DrivePath = DrivePath;
            this.Score = Score;
        }

        public enum DrivePerformanceState
        {
            Valid,
            Queued,
            Updating,
        }

        /// <summary>
        /// False while the analysis is Queued or Updating; true only in Valid.
        /// </summary>
        public bool CanUpdate => State == DrivePerformanceState.Valid;

        public void Update()
        {
            _drivePerformanceAnalyser.Update(DrivePath);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
