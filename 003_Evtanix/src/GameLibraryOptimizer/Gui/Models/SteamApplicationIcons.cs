using NLog;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ValveKeyValue;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// Maps an app id to the full path of an existing .ico file. Only the first icon found for each
    /// app is kept. The map stays empty when the client is not installed.
    /// </summary>
    class SteamApplicationIcons : Dictionary<SteamApplicationId, string>
    {
        private string _iconsDirectoryPath;

        public SteamApplicationIcons(SteamConfiguration SteamConfiguration)
        {
            if (!SteamConfiguration.IsInstalled)
            {
                // Returns with the map empty and _iconsDirectoryPath left null.
                return;
            }

            _iconsDirectoryPath = SteamConfiguration.ApplicationIconsFolder;
            ReadFromAppInfoVdf(SteamConfiguration.AppInfoVdf);
        }

        private bool IsSubArrayEqual(Byte[] A, int Start, Byte[] B)
        {
            // Returns false instead of throwing, so callers can probe near the end of the buffer
            // without their own bounds checks.
            if (Start + B.Length > A.Length) return false;

            int i = 0;

            foreach (byte x in B)
            {
                if (x != A[i++ + Start]) return false;
            }

            return true;
        }

        /// <summary>
        /// Little-endian: bytes 0x0A,0x01,0x00,0x00 give 266. A set high bit in data[3] makes the
        /// result negative.
        /// </summary>
        private int LE2INT(Byte[] data)
        {
            return ((data[3] << 24) | (data[2] << 16) | (data[1] << 8) | data[0]);
        }

        private void ReadFromAppInfoVdf(string FileName)
        {
            /*
             * DESCRIPTION
             * Two pieces of information are needed: appid and icon Steam identifier, which comes after the appid
             * The buffer is scanned for the "appid" and "clienticon" key sequences, and subarray tests validate each match and get the associated data
             *
             * "appid" is represented in binary as: 0x00,0x02,0x61,0x70,0x70,0x69,0x64,0x00 followed by an integer (4 bytes) and 0x00
             *
             * "clienticon" is represented in binary as:
             * => 0x01,0x63,0x6C,0x69,0x65,0x6E,0x74,0x69,0x63,0x6F,0x6E,0x00 followed by a 40-characters string (40 bytes)
             * => after these 40 character string a 0x00 signals the end of the string
             */

            Byte[] AppInfoVdfBuffer = File.ReadAllBytes(FileName);

            const int ICONSUFFIXOFFSET = 40;

            Byte[] AppIdPrefixSequence = new Byte[] { 0x00, 0x02, 0x61, 0x70, 0x70, 0x69, 0x64, 0x00 };
            Byte[] AppIdSuffixSequence = new Byte[] { 0x00 };
            Byte[] IconPrefixSequence = new Byte[] { 0x01, 0x63, 0x6C, 0x69, 0x65, 0x6E, 0x74, 0x69, 0x63, 0x6F, 0x6E, 0x00 };
            Byte[] IconSuffixSequence = new Byte[] { 0x00 };

            Byte[] AppIdFoundValue = new Byte[4];
            Byte[] IconFoundValue = new Byte[ICONSUFFIXOFFSET];
            Int32 AppIdValue = -1;
            string IconNameValue = null;

            for (int i = 0; i < AppInfoVdfBuffer.Length; i++)
            {
                // The 0x00 required after the 4-byte value filters out stray prefix matches. A
                // later appid overwrites an earlier one, so each icon pairs with the nearest
                // preceding appid.
                if (IsSubArrayEqual(AppInfoVdfBuffer, i, AppIdPrefixSequence) && IsSubArrayEqual(AppInfoVdfBuffer, i + AppIdPrefixSequence.Length + 4, AppIdSuffixSequence))
                {
                    Array.Copy(AppInfoVdfBuffer, i + AppIdPrefixSequence.Length, AppIdFoundValue, 0, AppIdFoundValue.Length);
                    AppIdValue = LE2INT(AppIdFoundValue);
                }

                if (IsSubArrayEqual(AppInfoVdfBuffer, i, IconPrefixSequence) && IsSubArrayEqual(AppInfoVdfBuffer, i + IconPrefixSequence.Length + ICONSUFFIXOFFSET, IconSuffixSequence))
                {
                    Array.Copy(AppInfoVdfBuffer, i + IconPrefixSequence.Length, IconFoundValue, 0, IconFoundValue.Length);
                    // ASCII decoding turns any byte above 0x7F into '?'.
                    IconNameValue = Encoding.ASCII.GetString(IconFoundValue, 0, IconFoundValue.Length);

                    if (AppIdValue != -1 && IconNameValue != null && !ContainsKey(new SteamApplicationId(AppIdValue)))
                    {
                        string iconPath = _iconsDirectoryPath + "\\" + IconNameValue + ".ico";
                        // The state is reset even when the file is missing. Later icons are then
                        // skipped until the next appid.
                        if (File.Exists(iconPath)) this[new SteamApplicationId(AppIdValue)] = iconPath;

                        AppIdValue = -1;
                        IconNameValue = null;
                    }
                }
            }
        }
    }
}
