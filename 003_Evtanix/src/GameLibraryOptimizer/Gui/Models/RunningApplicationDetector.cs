/*
 * Works out which known Steam applications have a process running from inside their install
 * directory. Every five seconds a DispatcherTimer calls Refresh. Refresh reads executable paths
 * through WMI and joins them with Process.GetProcesses by process id to obtain main window
 * handles. It then marks each application as running or not and records a window handle for it.
 * RunningApplications is cleared and refilled in place on every refresh.
 */
using Evtanix.GameLibraryOptimizer.Bond;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Windows.Threading;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class RunningApplicationDetector
    {
        private static Logger Logger = LogManager.GetLogger(typeof(RunningApplicationDetector).FullName);


        SteamApplicationList _applicationList;
        System.Windows.Threading.DispatcherTimer _timer;

        /// <summary>
        /// The same list instance is reused, so a reference a caller keeps changes on each refresh.
        /// </summary>
        public List<SteamApplication> RunningApplications { get; private set; } = new List<SteamApplication>();

        public RunningApplicationDetector(SteamApplicationList ApplicationList)
        {
            _applicationList = ApplicationList;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            _timer.Tick += (sender, e) =>
            {
                Refresh();
            };
            _timer.Start();
        }

        public List<SteamApplication> Refresh()
        {
            RunningApplications.Clear();

            List<(string Path, IntPtr MainWindow)> procInfo = new List<(string Path, IntPtr MainWindow)>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process"))
                {
                    using (var moc = searcher.Get())
                    {
                        // WMI returns ProcessId as a boxed uint, so it is unboxed to uint before
                        // converting to int. Processes without an executable path are dropped, and
                        // the remaining paths are normalized with GetFullPath.
                        procInfo = Process.GetProcesses().Join(moc.Cast<ManagementObject>(), p => p.Id, mo => (int)(uint)mo["ProcessId"], (p, mo) => new { Process = p, Path = (string)mo["ExecutablePath"], CommandLine = (string)mo["CommandLine"] })
                                                         .Where(x => !string.IsNullOrEmpty(x.Path))
                                                         .Select(x => (Path: System.IO.Path.GetFullPath(x.Path), MainWindow: x.Process.MainWindowHandle))
                                                         .ToList();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn("failed to get running processes: error='{0}'", e.Message);
                // After a failure the timer stops, so no further automatic refreshes happen;
                // procInfo stays empty, and every application is marked not running below.
                _timer.Stop();
            }

            foreach (var application in _applicationList)
            {
                // Matches a path prefix against the install directory, ignoring case; the first
                // match supplies MainWindow, which can be zero if that process has no main window.
                var applicationFound = procInfo.Where(x => x.Path.StartsWith(application.DirectoryPath, StringComparison.OrdinalIgnoreCase));
                if (applicationFound.Count() > 0)
                {
                    RunningApplications.Add(application);
                    application.IsRunning = true;
                    application.MainWindow = applicationFound.First().MainWindow;
                }
                else
                {
                    application.IsRunning = false;
                    application.MainWindow = IntPtr.Zero;
                }
            }

            return RunningApplications;
        }
    }
}
