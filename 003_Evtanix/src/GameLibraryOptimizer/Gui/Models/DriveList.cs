/*
 * Builds the list of drives at construction from DriveInfo.GetDrives, keeping only fixed, ready
 * drives whose volume label is not in BLACKLISTED_DRIVE_NAMES. Each kept drive gets a stored
 * DriveConfiguration (created if absent) and its DrivePerformance from the shared analyser. A
 * drive whose construction throws is logged and left out. Refresh forwards to every drive in the
 * list.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using ReactiveUI;
using System;
using System.IO;
using System.Linq;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class DriveList : ReactiveList<Drive>
    {
        private static NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(DriveList).FullName);

        private Configuration _configuration;
        private DrivePerformanceAnalyser _drivePerformanceAnalyser;

        public DriveList(Configuration Configuration, DrivePerformanceAnalyser DrivePerformanceAnalyser)
        {
            _configuration = Configuration;
            _drivePerformanceAnalyser = DrivePerformanceAnalyser;

            // Enabled before any drive is added, so item changes are tracked for every drive the
            // list holds.
            ChangeTrackingEnabled = true;

            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (driveInfo.DriveType != System.IO.DriveType.Fixed || !driveInfo.IsReady || Constants.BLACKLISTED_DRIVE_NAMES.Contains(driveInfo.VolumeLabel))
                {
                    continue;
                }

                CreateDrive(driveInfo);
            }
        }

        /// <summary>
        /// Keys are DriveInfo.Name, the root such as "C:\". The configuration entry is created
        /// before the Drive and stays even if construction fails. Failure returns null, and the
        /// constructor ignores the return value.
        /// </summary>
        private Drive CreateDrive(DriveInfo DriveInfo)
        {
            Drive Drive = null;

            if (!_configuration.DriveConfigurations.ContainsKey(DriveInfo.Name))
            {
                _configuration.DriveConfigurations[DriveInfo.Name] = new DriveConfiguration();
            }

            try
            {
                Drive = new Drive(DriveInfo.Name, _configuration.DriveConfigurations[DriveInfo.Name], _drivePerformanceAnalyser.GetDrivePerformance(DriveInfo.Name));

                Add(Drive);

                Logger.Debug("drive registered: path='{0}', name='{1}', size={2}, used={3}, available={4}",
                    DriveInfo.Name,
                    Drive.Name,
                    Drive.Size,
                    Drive.TotalUsed,
                    Drive.TotalAvailable);
            }
            catch (Exception ex)
            {
                Logger.Warn("failed to register drive: path='{0}', error='{1}'", DriveInfo.Name, ex.Message);
                Drive = null;
            }

            return Drive;
        }

        /// <summary>
        /// Refreshes every drive synchronously on the caller's thread, in addition to each drive's
        /// own one-second timer.
        /// </summary>
        public void Refresh()
        {
            foreach (Drive Drive in this)
            {
                Drive.Refresh();
            }
        }
    }
}
