/*
 * Checks that a composite score sums its components and follows their changes, and that a licence
 * manager without a signed licence stays unlicensed.
 */
using System.Collections.Generic;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    public class ScoreAndLicenseTests
    {
        [Fact]
        public void CompositeScoreFollowsItsComponents()
        {
            var novelty = new Score { Value = 0.5 };
            var lastUsed = new Score { Value = 0.25 };
            var composite = new CompositeScore { Components = { novelty, lastUsed } };
            var changes = new List<string>();
            composite.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            lastUsed.Value = 1;

            // 0.5 + 1 = 1.5, announced by a single Value change.
            Assert.Equal(1.5, composite.Value);
            Assert.Equal(new[] { "Value" }, changes);
        }

        [Fact]
        public void WithoutLicenceTheProgramStaysUnlicensed()
        {
            var manager = SteamFixture.MakeLicenseManager();
            // The manager from SteamFixture holds no signed licence, so validation fails.
            Assert.False(manager.ValidateSignedLicense());
            Assert.False(manager.IsLicensed);
        }
    }
}
