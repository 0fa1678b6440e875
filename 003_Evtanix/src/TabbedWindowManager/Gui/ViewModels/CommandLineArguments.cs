/*
 * Holds the options parsed from the command line by the CommandLine library: a required startup
 * screen plus an optional group, blacklist rule, new flag and feature mode.
 */
using CommandLine;

namespace Evtanix.TabbedWindowManager.Gui.ViewModels
{
    class CommandLineArguments
    {
        [Option('s', "screen", Required = true)]
        public StartupScreen StartupScreen { get; set; }

        [Option('g', "group", Required = false)]
        public string Group { get; set; }

        [Option('b', "blacklist-rule", Required = false)]
        public string BlacklistRule { get; set; }

        [Option('n', "new", Required = false)]
        public bool IsNew { get; set; }

        [Option('f', "feature-mode", Required = false)]
        public FeatureMode FeatureMode { get; set; }
    }
}
