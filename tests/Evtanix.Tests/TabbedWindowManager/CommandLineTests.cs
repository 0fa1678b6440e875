/*
 * Checks the command-line options that the GUI reads at startup. The parser fills a
 * CommandLineArguments instance that the caller has already set up, so any option not given keeps
 * its preset value. The screen option is required, and enum values are matched in any case.
 */
using CommandLine;
using Evtanix.TabbedWindowManager.Gui;
using Evtanix.TabbedWindowManager.Gui.ViewModels;
using Xunit;

namespace Evtanix.Tests.TabbedWindowManager
{
    public class CommandLineTests
    {
        // The bootstrapper's call: enum values in any case, and the mode set before parsing stays
        // unless -f gives one.
        private static bool Parse(CommandLineArguments args, params string[] argv)
        {
            // The factory returns the caller's own instance, so the parsed values land in it.
            // Parsing errors go to standard error, and only a Parsed result counts as success.
            return new Parser(s => { s.CaseInsensitiveEnumValues = true; s.HelpWriter = System.Console.Error; }).ParseArguments(() => args, argv).Tag == ParserResultType.Parsed;
        }

        [Fact]
        public void ScreenIsRequiredAndPresetModeIsKept()
        {
            var args = new CommandLineArguments { FeatureMode = FeatureMode.BASIC };
            Assert.True(Parse(args, "-s", "Configuration", "-g", "Editors", "-n"));
            Assert.Equal(StartupScreen.Configuration, args.StartupScreen);
            Assert.Equal("Editors", args.Group);
            // -n takes no value and sets IsNew by being present.
            Assert.True(args.IsNew);
            Assert.Equal(FeatureMode.BASIC, args.FeatureMode);

            args = new CommandLineArguments { FeatureMode = FeatureMode.BASIC };
            Assert.True(Parse(args, "--screen", "About", "-f", "TRIAL"));
            Assert.Equal(StartupScreen.About, args.StartupScreen);
            Assert.Equal(FeatureMode.TRIAL, args.FeatureMode);

            args = new CommandLineArguments { FeatureMode = FeatureMode.TRIAL };
            // "configuration" and "basic" in lower case parse only because
            // CaseInsensitiveEnumValues is turned on.
            Assert.True(Parse(args, "-s", "configuration", "-f", "basic"));
            Assert.Equal(StartupScreen.Configuration, args.StartupScreen);
            Assert.Equal(FeatureMode.BASIC, args.FeatureMode);

            // Without -s parsing fails, and "Settings" is not a StartupScreen value.
            Assert.False(Parse(new CommandLineArguments(), "-g", "Editors"));
            Assert.False(Parse(new CommandLineArguments(), "-s", "Settings"));
        }
    }
}
