/*
 * Tests the error messages that Group, WindowFilter and WindowFilterListViewModel report through
 * Error and through the per-property indexer. Error is "" when nothing is wrong; otherwise it
 * carries one message, and the cases show which check fires for each kind of bad input.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evtanix.TabbedWindowManager.Bond;
using Evtanix.TabbedWindowManager.Gui.ViewModels;
using Xunit;

namespace Evtanix.Tests.TabbedWindowManager
{
    public class ValidationTests
    {
        [Fact]
        public void GroupNeedsAFreeTrimmedNameAndAnInclusionRule()
        {
            var group = new Group { Name = "Editors" };
            // A group with a valid name still fails until it has at least one rule.
            Assert.Equal("There must be at least one inclusion rule", group.Error);

            group.WindowFilters.Add(new WindowFilter { Name = "Notepad", ProcessName = "notepad.exe" });
            Assert.Equal("", group.Error);

            group.ForbiddenNames = new List<string> { "Editors" };
            // A name in ForbiddenNames is reported on the Name property.
            Assert.Equal("Name already in use", group["Name"]);
            group.Name = "Editors ";
            // A trailing space makes the name invalid instead of checking it against
            // ForbiddenNames, because "Editors " is not an exact match.
            Assert.Equal("Invalid Name", group.Error);
            group.Name = "";
            Assert.Equal("Name must not be empty", group.Error);
            // 101 characters is rejected.
            group.Name = new string('x', 101);
            Assert.Equal("Name too long", group.Error);
        }

        [Fact]
        public void WindowFilterChecksRegexesOnlyForRegexMatches()
        {
            // An unbalanced parenthesis passes while the title is compared as plain text.
            var filter = new WindowFilter { Name = "Rule 1", Title = "Report (draft" };
            Assert.Equal("", filter.Error);

            filter.TitleMatchType = MatchType.MatchesRegex;
            // The error belongs to Title alone; other properties stay clear.
            Assert.Equal("Invalid regex", filter["Title"]);
            Assert.Equal("", filter["ClassName"]);
            filter.Title = @"Report \(draft";
            Assert.Equal("", filter.Error);

            filter.CmdLineMatchType = MatchType.DoesNotMatchRegex;
            filter.CmdLine = "--mode=[a-";
            // The negated regex match type is checked too.
            Assert.Equal("Invalid regex", filter.Error);

            filter.CmdLine = "";
            // 256 characters is rejected for the process name.
            filter.ProcessName = new string('a', 256);
            Assert.Equal("Process name too long", filter.Error);
        }

        [Fact]
        public void RuleListRefusesAnEmptyListOnlyWhenAsked()
        {
            // An empty list passes unless IsEmptyAllowed is cleared.
            var list = new WindowFilterListViewModel(null, null) { WindowFilters = new ObservableCollection<WindowFilter>() };
            Assert.Equal("", list.Error);

            list.IsEmptyAllowed = false;
            Assert.Equal("There must be at least one rule", list["WindowFilters"]);
            list.WindowFilters.Add(new WindowFilter { Name = "Rule 1" });
            Assert.Equal("", list.Error);
        }
    }
}
