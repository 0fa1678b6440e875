namespace Evtanix.GameLibraryOptimizer
{
    internal static class Constants
    {
        /// <summary>
        /// Prefix of the folders that the drive analysis writes at a drive's root.
        /// </summary>
        public static readonly string TMP_DIRECTORY_NAME = BuildEnv.PRODUCT_NAME + ".tmp";
        /// <summary>
        /// Suffix of the files and folders written during a move, cleaned at the next start.
        /// </summary>
        public static readonly string TMP_FILE_EXTENSION = "." + BuildEnv.PRODUCT_NAME_LOWER_CASE + "tmp";
        /// <summary>
        /// Volume labels of the system partitions that hold no games.
        /// </summary>
        public static readonly string[] BLACKLISTED_DRIVE_NAMES = { "System Reserved", "Recovery" };
        /// <summary>
        /// Ids of Steam applications that are not games, e.g. 228980, the common redistributables.
        /// </summary>
        public static readonly string[] BLACKLISTED_APPLICATIONS = { "228980" };
    }
}
