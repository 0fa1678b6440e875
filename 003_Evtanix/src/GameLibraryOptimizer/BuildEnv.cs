/*
 * Holds the product's shared settings as static fields: identity strings, web addresses, version
 * numbers, executable and data file names, and scheduled-task names. Many fields are built from
 * earlier ones by string concatenation. C# runs static field initializers in textual order, so a
 * field may only build on fields declared above it; a reference to a later field would read null
 * or 0.
 */
using System.Security.Principal;
using CommandLine;
using NLog;
using ValveKeyValue;

namespace Evtanix.GameLibraryOptimizer
{
    /// <summary>
    /// The fields are static readonly rather than const, so they are set when the type initializes.
    /// They cannot be used where a compile-time constant is required, such as attribute arguments
    /// or switch case labels.
    /// </summary>
    static class BuildEnv
    {
        public static readonly string    COMPANY_NAME                = "Nurgo Software";
        public static readonly string    COMPANY_REG_KEY             = "Nurgo-Software";
        /// <summary>
        /// This is a literal and is not computed from COMPANY_NAME here, so editing the name leaves
        /// this value unchanged.
        /// </summary>
        public static readonly int       COMPANY_NAME_HASH           = 255603193;

        public static readonly string    COMPANY_SITE                = "https://www.nurgo-software.example";
        public static readonly string    COMPANY_EMAIL               = "contact@nurgo-software.example";
        public static readonly string    SUPPORT_EMAIL               = "support@nurgo-software.example";
        /// <summary>
        /// Built from COMPANY_SITE, so moving the site moves this address too.
        /// </summary>
        public static readonly string    RSS_URL                     = COMPANY_SITE + "/company/news?format=feed&type=rss";
        public static readonly string    TWITTER_URL                 = "http://twitter.com/Nurgo";

        public static readonly string    INTERNAL_NAME               = "GameLibraryOptimizer";
        public static readonly string    PRODUCT_NAME                = "GameLibBooster";
        public static readonly string    PRODUCT_NAME_LOWER_CASE     = "gamelibbooster";
        public static readonly string    GUI_WINDOW_NAME             = "Game Lib Booster";
        public static readonly string    PRODUCT_ID                  = "81DB1700-3E7E-4028-8F36-D99B907D3502";
        /// <summary>
        /// Wraps the same identifier in braces, giving "{81DB1700-...-D99B907D3502}".
        /// </summary>
        public static readonly string    PRODUCT_ID_BRACKETED        = "{" + PRODUCT_ID + "}";
        public static readonly int       PRODUCT_VERSION_MAJOR       = 1;
        public static readonly int       PRODUCT_VERSION_MINOR       = 2;
        public static readonly int       PRODUCT_VERSION_BUILD       = 1;
        /// <summary>
        /// Each integer becomes decimal text through string concatenation, and the fourth part is
        /// fixed at 0. With 1, 2 and 1 this gives "1, 2, 1, 0".
        /// </summary>
        public static readonly string    PRODUCT_VERSION_CSV         = PRODUCT_VERSION_MAJOR + ", " + PRODUCT_VERSION_MINOR + ", " + PRODUCT_VERSION_BUILD + ", " + 0;
        public static readonly string    PRODUCT_VERSION_DSV         = PRODUCT_VERSION_MAJOR + "." + PRODUCT_VERSION_MINOR + "." + PRODUCT_VERSION_BUILD + "." + 0;
        /// <summary>
        /// Drops the fixed fourth part, giving "1.2.1".
        /// </summary>
        public static readonly string    PRODUCT_VERSION_SHORT       = PRODUCT_VERSION_MAJOR + "." + PRODUCT_VERSION_MINOR + "." + PRODUCT_VERSION_BUILD;
        public static readonly string    PRODUCT_COPYRIGHT           = "Copyright ® 2018";

        /// <summary>
        /// Page addresses use the lower-case name, for example "/products/gamelibbooster".
        /// </summary>
        public static readonly string    PRODUCT_URL                 = COMPANY_SITE + "/products/" + PRODUCT_NAME_LOWER_CASE;
        public static readonly string    PRICING_URL                 = COMPANY_SITE + "/pricing/" + PRODUCT_NAME_LOWER_CASE;
        public static readonly string    VERSION_URL                 = COMPANY_SITE + "/version/" + PRODUCT_NAME_LOWER_CASE;
        /// <summary>
        /// Download file names use the mixed-case PRODUCT_NAME, giving
        /// "/download/GameLibBooster.msi".
        /// </summary>
        public static readonly string    DOWNLOAD_MSI_URL            = COMPANY_SITE + "/download/" + PRODUCT_NAME + ".msi";
        public static readonly string    DOWNLOAD_ZIP_URL            = COMPANY_SITE + "/download/" + PRODUCT_NAME + ".zip";
        public static readonly string    DOWNLOAD_INFO_URL           = COMPANY_SITE + "/company/news";
        /// <summary>
        /// This is a full address that does not use COMPANY_SITE, so changing the site leaves it
        /// unchanged.
        /// </summary>
        public static readonly string    BUY_URL                     = "https://sites.fastspring.com/nurgosoftware/instant/" + PRODUCT_NAME_LOWER_CASE;
        public static readonly string    SUPPORT_URL                 = COMPANY_SITE + "/support/contact-us";
        public static readonly string    FEEDBACK_URL                = COMPANY_SITE + "/feedback/" + PRODUCT_NAME_LOWER_CASE;
        public static readonly string    HELP_URL                    = COMPANY_SITE + "/help/" + PRODUCT_NAME_LOWER_CASE;
        public static readonly string    TRIAL_LICENSE_SERVER_URL    = "https://system.nurgo-software.example/trial/" + PRODUCT_NAME_LOWER_CASE + "/get";

        public static readonly int       PROFESSIONAL_TRIAL_PERIOD   = 7;

        /// <summary>
        /// Changing PRODUCT_NAME renames every derived name below. For example, DAEMON_FILE_NAME
        /// becomes "GameLibBooster.Daemon.exe".
        /// </summary>
        public static readonly string    DAEMON_NAME                 = PRODUCT_NAME + ".Daemon";
        public static readonly string    GUI_NAME                    = PRODUCT_NAME + ".Gui";
        public static readonly string    UPDATER_NAME                = PRODUCT_NAME + ".Updater";
        public static readonly string    DAEMON_FILE_NAME            = DAEMON_NAME + ".exe";
        public static readonly string    GUI_FILE_NAME               = GUI_NAME + ".exe";
        public static readonly string    UPDATER_FILE_NAME           = UPDATER_NAME + ".exe";
        public static readonly string    USER_DATA_FILE_NAME         = PRODUCT_NAME + ".data";
        public static readonly string    CONFIGURATION_FILE_NAME     = PRODUCT_NAME + ".conf";
        public static readonly string    LICENSE_FILE_NAME           = PRODUCT_NAME + ".cle";
        /// <summary>
        /// A fixed name, unlike the file names above it, which are derived from PRODUCT_NAME.
        /// </summary>
        public static readonly string    EULA_FILE_NAME              = "License.rtf";

        /// <summary>
        /// Gives "GameLibBooster_CheckForUpdates".
        /// </summary>
        public static readonly string    SCHEDULED_TASK_CHECK_FOR_UPDATES    = PRODUCT_NAME + "_CheckForUpdates";
        public static readonly string    SCHEDULED_TASK_OPTIMIZE_WHEN_IDLE   = PRODUCT_NAME + "_OptimizeWhenIdle";

        /// <summary>
        /// This value is already written with braces, unlike PRODUCT_ID, which gets its braces by
        /// concatenation.
        /// </summary>
        public static readonly string    MSGID_CONF_UPDATED          = "{03A968B8-28F5-4BA3-98DA-B0B8DDF20405}";
    }
}
