/*
 * Checks AppUtils' static helpers against worked values. It covers sizes rounded up to clusters
 * and shown in units, days since the Unix epoch, and paths as Steam's VDF files write them. It
 * also covers the verdict on a licence's dates and version.
 */
using System;
using Evtanix.CryptoLicense;
using Evtanix.GameLibraryOptimizer;
using Evtanix.GameLibraryOptimizer.Bond;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Xunit;

namespace Evtanix.Tests.GameLibraryOptimizer
{
    public class AppUtilsTests
    {
        [Fact]
        public void PhysicalSizeRoundsUpToWholeClusters()
        {
            // 5000 bytes over 512-byte clusters is 9.77 clusters, so 10 are taken: 10 × 512 =
            // 5120.
            Assert.Equal(5120UL, AppUtils.ToPhysicalSize(5000UL, ClusterSize._512B));
        }

        [Fact]
        public void SizesAndDaysAreShownInTheirUnits()
        {
            Assert.Equal("512 B", AppUtils.BytesToString(512));
            Assert.Equal("3 GB", AppUtils.BytesToString(3L << 30));
            // Noon of 2 January 1970 is 1.5 days after the epoch, and only the whole day counts.
            Assert.Equal(1UL, AppUtils.DaysSinceEpoch(new DateTime(1970, 1, 2, 12, 0, 0)));
        }

        [Fact]
        public void VdfPathsMatchWhateverTheirCaseDoubledBackslashesAndTrailingSeparator()
        {
            Assert.True(AppUtils.PathEquals(@"D:\\Steam\\Library", @"d:\steam\library\"));
            Assert.False(AppUtils.PathEquals(@"D:\\Steam\\Library", @"D:\Steam\Library2"));
        }

        [Fact]
        public void ValidityVerdictsFollowDatesThenVersion()
        {
            var valid = new License { ValidityStart = DateTime.UtcNow.AddDays(-1), ValidityEnd = DateTime.UtcNow.AddDays(1) };
            var early = new License { ValidityStart = DateTime.UtcNow.AddDays(1) };
            // This licence is both past its end date and carries a version start of 99, yet it
            // must come out Expired: the dates are judged before the version.
            var late = new License { ValidityEnd = DateTime.UtcNow.AddDays(-1), [License.KEY_VERSION_START] = "99" };
            var newer = new License { [License.KEY_VERSION_START] = "2" };

            Assert.Equal(LicenseValidity.Valid, AppUtils.GetValidity(valid));
            Assert.Equal(LicenseValidity.NotYetActive, AppUtils.GetValidity(early));
            Assert.Equal(LicenseValidity.Expired, AppUtils.GetValidity(late));
            Assert.Equal(LicenseValidity.VersionNotSupported, AppUtils.GetValidity(newer));
        }
    }
}
