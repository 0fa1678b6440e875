/*
 * Keeps one DrivePerformance per drive-path string, seeded from UserData.DrivePerformancesV1, and
 * writes each new non-null Score back there. Whenever an entry is added or its Score or State
 * changes, it recomputes the normalized scores and the CanUpdateAll and CanAnalyseNewDrives flags.
 * Analysis requests become AnalyseDrivePerformance workloads, alone or wrapped in a Batch, added
 * to the IWorkExecutor queue before Start is called; any exception from Start is ignored. A static
 * helper deletes leftover temporary directories from drive roots.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Threading;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class DrivePerformanceAnalyser
        : INotifyPropertyChanged
    {
        private static NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(DrivePerformanceAnalyser).FullName);

        /// <summary>
        /// Uses the default case-sensitive string comparer, so "C:\" and "c:\" would be separate
        /// entries.
        /// </summary>
        private Dictionary<string, DrivePerformance> _drivePerformances = new Dictionary<string, DrivePerformance>();
        private UserData _userData = null;
        private IWorkExecutor _workExecutor = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public DrivePerformanceAnalyser(UserData UserData, IWorkExecutor WorkExecutor)
        {
            _userData = UserData;
            _workExecutor = WorkExecutor;
        }

        /// <summary>
        /// Returns the cached entry, or creates one with the stored score (e.g. a stored 120
        /// becomes Score 120, no stored value gives null). It then subscribes and recomputes the
        /// normalized scores and both flags.
        /// </summary>
        public DrivePerformance GetDrivePerformance(string DrivePath)
        {
            if (_drivePerformances.ContainsKey(DrivePath))
            {
                return _drivePerformances[DrivePath];
            }

            _drivePerformances[DrivePath] = new DrivePerformance(this, DrivePath, _userData.DrivePerformancesV1.ContainsKey(DrivePath) ? _userData.DrivePerformancesV1[DrivePath] : (double?)null);
            // Subscribing after construction keeps the constructor's initial Score from triggering
            // a write-back.
            _drivePerformances[DrivePath].PropertyChanged += DrivePerformance_PropertyChanged;

            // A stored score on the new entry may become the new maximum, so every MaxNormalized
            // has to be recomputed.
            Normalize();
            UpdateCanUpdateAll();
            UpdateCanAnalyseNewDrives();

            Logger.Debug("drive performance: path='{0}', score={1}", DrivePath, _drivePerformances[DrivePath].Score);

            return _drivePerformances[DrivePath];
        }

        /// <summary>
        /// Looks in the root of each ready drive for directories whose name starts with
        /// TMP_DIRECTORY_NAME. A failed delete is logged and the loop continues, but exceptions
        /// from GetDirectories itself are not caught here.
        /// </summary>
        public static void CleanTemporaryFiles()
        {
            foreach (var RootPath in DriveInfo.GetDrives().Where(x => x.IsReady).Select(x => x.Name))
            {
                foreach (var TemporaryDirectoryPath in Directory.GetDirectories(RootPath, $"{Constants.TMP_DIRECTORY_NAME}*"))
                {
                    try
                    {
                        Directory.Delete(TemporaryDirectoryPath, true);

                        Logger.Info("temporary directory '{0}' deleted", TemporaryDirectoryPath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn("failed to delete temporary directory '{0}': error='{1}'", TemporaryDirectoryPath, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The names match those raised by DrivePerformance; "CanUpdate" and "MaxNormalized" events
        /// are ignored. A null Score is not written, so the stored value stays.
        /// </summary>
        private void DrivePerformance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Score")
            {
                var DrivePerformance = sender as DrivePerformance;

                if (DrivePerformance.Score != null)
                {
                    _userData.DrivePerformancesV1[DrivePerformance.DrivePath] = DrivePerformance.Score.Value;

                    Normalize();
                }

                UpdateCanAnalyseNewDrives();
            }
            else if (e.PropertyName == "State")
            {
                UpdateCanUpdateAll();
                UpdateCanAnalyseNewDrives();
            }
        }

        /// <summary>
        /// Creates the entry if the path is unknown. The workload is added to the queue before
        /// Start is called, and an exception from Start is discarded.
        /// </summary>
        public void Update(string DrivePath)
        {
            var DrivePerformance = GetDrivePerformance(DrivePath);

            _workExecutor.QueuedWorkloads.Add(new AnalyseDrivePerformance(DrivePerformance));

            try { _workExecutor.Start(); } catch (Exception) { }
        }

        /// <summary>
        /// True when every entry is Valid, including when there are none. The field starts false,
        /// so it only becomes true after the first GetDrivePerformance.
        /// </summary>
        private void UpdateCanUpdateAll()
        {
            CanUpdateAll = _drivePerformances.Values.Where(x => x.State != (DrivePerformance.DrivePerformanceState.Valid)).Count() == 0;
        }

        public bool CanUpdateAll
        {
            get => _canUpdateAll;
            private set
            {
                if (_canUpdateAll == value)
                {
                    return;
                }

                _canUpdateAll = value;
                OnPropertyChanged(nameof(CanUpdateAll));
            }
        }
        private bool _canUpdateAll = false;

        /// <summary>
        /// Queues every drive regardless of its State; only an empty dictionary is skipped. With
        /// three drives the labels read "Analyse 3 drives" and "Analysing 3 drives"; the two trues
        /// sit where AnalyseNewDrives passes IsCancelable and IsPausable.
        /// </summary>
        public void UpdateAll()
        {
            if (_drivePerformances.Count > 0)
            {
                var AnalyseDrivePerformances = _drivePerformances.Values.Select(x => new AnalyseDrivePerformance(x)).ToArray();

                _workExecutor.QueuedWorkloads.Add(new Batch(AnalyseDrivePerformances, string.Format("Analyse {0} drives", AnalyseDrivePerformances.Count()), string.Format("Analysing {0} drives", AnalyseDrivePerformances.Count()), true, true));

                try { _workExecutor.Start(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// True when at least one drive has no score and is not queued or updating.
        /// </summary>
        private void UpdateCanAnalyseNewDrives()
        {
            CanAnalyseNewDrives = _drivePerformances.Values.Where(x => x.Score == null && x.State == DrivePerformance.DrivePerformanceState.Valid).Count() > 0;
        }

        public bool CanAnalyseNewDrives
        {
            get => _canAnalyseNewDrives;
            private set
            {
                if (_canAnalyseNewDrives == value)
                {
                    return;
                }

                _canAnalyseNewDrives = value;
                OnPropertyChanged(nameof(CanAnalyseNewDrives));
            }
        }
        private bool _canAnalyseNewDrives = false;

        /// <summary>
        /// Uses the same filter as CanAnalyseNewDrives; nothing is queued when no drive matches.
        /// </summary>
        public void AnalyseNewDrives(bool IsCancelable = true, bool IsPausable = true)
        {
            var DrivePerformances = _drivePerformances.Values.Where(x => x.Score == null && x.State == DrivePerformance.DrivePerformanceState.Valid).ToArray();

            if (DrivePerformances.Count() > 0)
            {
                var AnalyseDrivePerformances = DrivePerformances.Select(x => new AnalyseDrivePerformance(x)).ToArray();

                _workExecutor.QueuedWorkloads.Add(new Batch(AnalyseDrivePerformances, "Performance analysis", "Performance analysis", IsCancelable, IsPausable));

                try { _workExecutor.Start(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Max over nullable doubles skips nulls and is null when every Score is null. For scores
        /// 200, 50 and null the results are 1.0, 0.25 and null; a maximum of zero or less leaves
        /// every MaxNormalized null.
        /// </summary>
        private void Normalize()
        {
            var MaxPerformanceScore = _drivePerformances.Values.Select(x => x.Score).Max();

            foreach (var DrivePerformance in _drivePerformances.Values)
            {
                DrivePerformance.MaxNormalized = MaxPerformanceScore != null && MaxPerformanceScore.Value > 0 && DrivePerformance.Score != null ? DrivePerformance.Score.Value / MaxPerformanceScore : (double?)null;
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
