/*
 * Holds the options parsed by the CommandLine library: three switches that are off by default, and
 * a log level that defaults to 2.
 */
using CommandLine;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class CommandLineArguments
    {
        [Option('a', "automatic", Default = false)]
        public bool Automatic { get; set; }
        [Option('i', "idle", Default = false)]
        public bool Idle { get; set; }
        [Option('s', "sync", Default = false)]
        public bool SyncWithDaemon { get; set; }
        [Option('l', "log-level", Default = 2)]
        public int LogLevel { get; set; }
    }
}
