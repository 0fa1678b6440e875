// Stand-in for the Steam launcher API of the Steam edition, which talks to the Steam client (a host
// program that is not rebuilt here). No launcher is ever found: Authenticate answers
// STEAM_LAUNCHER_NOT_FOUND, so the licence files decide, and it never answers success.
namespace Evtanix.SteamLauncher
{
    public static class SteamLauncherApi
    {
        public const int STEAM_AUTHENTICATION_SUCCESS = 0;
        public const int STEAM_LAUNCHER_NOT_FOUND = 1;

        public static int Authenticate()
        {
            return STEAM_LAUNCHER_NOT_FOUND;
        }

        /// <summary>Without a launcher there is no session to keep.</summary>
        public static void StayLoggedUntilProcessEnd()
        {
        }
    }
}
