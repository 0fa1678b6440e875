/*
 * Round-trips a Configuration through BondUtils.LoadOrCreate and Save. Loading from a path that
 * does not exist yet yields defaults; the test then adds a group with a regex rule, a disabled
 * blacklist rule and a hotkey, saves, and reloads from the same file. The checks show that
 * ForbiddenNames is not stored: it is missing both from the reloaded group and from the file text.
 */
using System.Collections.Generic;
using System.IO;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui;
using MatchType = Evtanix.TabbedWindowManager.Bond.MatchType;
using Xunit;

namespace Evtanix.Tests.TabbedWindowManager
{
    public class BondUtilsTests
    {
        [Fact]
        public void ConfigurationWithGroupsAndRulesRoundTrips()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The random temp path does not exist yet, so this call returns defaults: a tab width
            // of 200 and per-application tab colours.
            var defaults = BondUtils.LoadOrCreate<Configuration>(path);
            Assert.Equal(200, defaults.MaxTabWidth);
            Assert.Equal(TabColorMode.Application, defaults.TabColorMode);

            var rule = new WindowFilter { Name = "Notepad", ProcessName = "notepad.exe", TitleMatchType = MatchType.MatchesRegex, Title = ".*\\.txt" };
            var group = new Group { Name = "Editors", WindowState = WindowState.Maximized, SortBy = SortBy.Title, X = -8, Width = 640 };
            group.WindowFilters.Add(rule);
            // Set only to show that it is not written out; after reloading it is null.
            group.ForbiddenNames = new List<string> { "Other" };
            defaults.Groups.Add(group);
            defaults.Blacklist.Add(new WindowFilter { Name = "Shell", ClassName = "Shell_TrayWnd", IsEnabled = false });
            // The final "+" is the key itself, so the string ends with a doubled plus.
            defaults.HotKeyCreateTab = "Shift+Ctrl+Win++";
            defaults.TabColorMode = TabColorMode.Custom;
            BondUtils.Save(path, defaults);

            try
            {
                var loaded = BondUtils.LoadOrCreate<Configuration>(path);
                // The test expects Bond's structural comparer to report equality even though
                // ForbiddenNames differs between the two objects.
                Assert.True(global::Bond.Comparer.Equal(defaults, loaded));
                Assert.Equal("Editors", loaded.Groups[0].Name);
                Assert.Equal(WindowState.Maximized, loaded.Groups[0].WindowState);
                Assert.Equal(".*\\.txt", loaded.Groups[0].WindowFilters[0].Title);
                Assert.Null(loaded.Groups[0].ForbiddenNames);
                Assert.False(loaded.Blacklist[0].IsEnabled);
                Assert.Equal("Shift+Ctrl+Win++", loaded.HotKeyCreateTab);
                Assert.Empty(loaded.Whitelist);
                Assert.DoesNotContain("ForbiddenNames", File.ReadAllText(path));
            }
            finally
            {
                // Runs even when an assertion fails, so the file written by Save never stays in
                // the temp folder.
                File.Delete(path);
            }
        }
    }
}
