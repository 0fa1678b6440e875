using System;
using System.Linq;
using System.Management;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Asks Windows' storage management for the media type of the disk that holds a drive letter.
    /// </summary>
    internal static class SsdDetector
    {
        private const string STORAGE_SCOPE = @"\\.\root\Microsoft\Windows\Storage";
        private const ushort MEDIA_TYPE_SSD = 4;

        /// <summary>
        /// True when the partition of the letter, e.g. 'C', lies on a solid-state disk; false when
        /// it does not or when Windows cannot tell.
        /// </summary>
        public static bool IsSsd(char DriveLetter)
        {
            try
            {
                using (var partitions = new ManagementObjectSearcher(STORAGE_SCOPE, $"SELECT DiskNumber FROM MSFT_Partition WHERE DriveLetter = '{char.ToUpperInvariant(DriveLetter)}'"))
                {
                    foreach (var partition in partitions.Get().Cast<ManagementObject>())
                    {
                        using (var disks = new ManagementObjectSearcher(STORAGE_SCOPE, $"SELECT MediaType FROM MSFT_PhysicalDisk WHERE DeviceId = '{partition["DiskNumber"]}'"))
                        {
                            if (disks.Get().Cast<ManagementObject>().Any(disk => Convert.ToUInt16(disk["MediaType"]) == MEDIA_TYPE_SSD))
                                return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
