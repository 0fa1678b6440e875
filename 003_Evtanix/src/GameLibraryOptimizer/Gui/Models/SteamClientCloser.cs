/*
 * Closes the Steam client in the constructor and, only if it had been running, starts it again in
 * Dispose. A using block around file changes therefore keeps the client down while they happen.
 * The constructor blocks until each client process exits or is killed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Keeps the Steam client closed while its files change: a running client is asked to shut
    /// down (killed if it has not within 30 seconds) and is started again on Dispose.
    /// </summary>
    internal class SteamClientCloser : IDisposable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(SteamClientCloser).FullName);
        private static readonly TimeSpan SHUTDOWN_TIMEOUT = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The class creates its own configuration instead of taking one.
        /// </summary>
        private readonly SteamConfiguration _steamConfiguration = new SteamConfiguration();
        private bool _wasRunning;
        private bool _disposed;

        public SteamClientCloser()
        {
            if (!_steamConfiguration.IsInstalled)
                return;

            var clients = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(_steamConfiguration.SteamExe));
            // Processes are matched by the executable's file name without extension.
            _wasRunning = clients.Length > 0;
            if (!_wasRunning)
                return;

            Logger.Info("closing the Steam client");
            // The shutdown request runs through a new client process whose handle is released at
            // once. The wait below is on the processes found before it.
            Process.Start(_steamConfiguration.SteamExe, "-shutdown")?.Dispose();
            foreach (var client in clients)
            {
                // The 30-second wait applies to each process, so several processes can take longer
                // in total.
                if (!client.WaitForExit((int)SHUTDOWN_TIMEOUT.TotalMilliseconds))
                    client.Kill();
                client.Dispose();
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            // The flag is set before restarting, so a second Dispose starts no second client.
            _disposed = true;
            if (_wasRunning)
            {
                Logger.Info("starting the Steam client again");
                Process.Start(_steamConfiguration.SteamExe)?.Dispose();
            }
        }
    }
}
