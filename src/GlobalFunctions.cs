/*
 * Asks Windows whether any network connection is usable, without contacting a host.
 */
using System.Net.NetworkInformation;

namespace TerminalManager
{
    public static class GlobalFunctions
    {
        public static bool IsConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
