using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Evtanix.TabbedWindowManager.Gui
{
    /// <summary>
    /// Folders of the program and its data, the user's licence binding key and regex validation.
    /// </summary>
    internal static class AppUtils
    {
        /// <summary>
        /// The user's data folder (settings, user data, per-user licence), ending in a separator.
        /// The writers pass true: the folder is then created if it is missing.
        /// </summary>
        public static string GetAppDataPath(bool create = false)
        {
            return GetPath(Environment.SpecialFolder.ApplicationData, create);
        }

        /// <summary>
        /// The machine's data folder (licence of the computer), ending in a separator. True creates
        /// it if it is missing.
        /// </summary>
        public static string GetCommonAppDataPath(bool create = false)
        {
            return GetPath(Environment.SpecialFolder.CommonApplicationData, create);
        }

        /// <summary>
        /// The folder of the program's files (this program and the daemon), ending in a separator.
        /// </summary>
        public static string GetAppPath()
        {
            return AppContext.BaseDirectory;
        }

        /// <summary>
        /// The key that a user-bound licence carries: a digest of the user's domain and name.
        /// </summary>
        public static string GetUserId()
        {
            var user = Environment.UserDomainName + "\\" + Environment.UserName;
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(user.ToUpperInvariant())));
        }

        public static bool IsValidRegex(string Pattern)
        {
            try
            {
                new Regex(Pattern);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static string GetPath(Environment.SpecialFolder folder, bool create)
        {
            var path = Path.Combine(Environment.GetFolderPath(folder), "TidyTabs") + Path.DirectorySeparatorChar;
            if (create)
                Directory.CreateDirectory(path);
            return path;
        }
    }
}
