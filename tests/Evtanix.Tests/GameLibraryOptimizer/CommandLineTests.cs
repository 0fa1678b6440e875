/*
 * Checks that the command-line options parse with CommandLineParser's default parser when the
 * program's path comes first, as the bootstrapper passes it.
 */
using CommandLine;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    public class CommandLineTests
    {
        // The bootstrapper's call: the first argument is the program's own path.
        private static CommandLineArguments Parse(params string[] args)
        {
            // A failed parse gives NotParsed, so the cast yields null and the test sees null
            // instead of an exception.
            return (Parser.Default.ParseArguments<CommandLineArguments>(args) as Parsed<CommandLineArguments>)?.Value;
        }

        [Fact]
        public void ModesAndLogLevelAreReadAfterTheProgramPath()
        {
            var arguments = Parse("/opt/GameLibBooster.Gui.dll", "-a", "-i", "-s", "-l", "4");
            Assert.NotNull(arguments);
            Assert.True(arguments.Automatic);
            Assert.True(arguments.Idle);
            Assert.True(arguments.SyncWithDaemon);
            Assert.Equal(4, arguments.LogLevel);
            // Without -l the log level is 2.
            Assert.Equal(2, Parse("/opt/GameLibBooster.Gui.dll").LogLevel);
        }
    }
}
