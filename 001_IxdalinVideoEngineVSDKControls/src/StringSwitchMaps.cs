/*
 * Holds a static string-to-integer dictionary, Lookup, which stays null until assigned.
 */
using System.Collections.Generic;


namespace Ixdalin.VideoEngine.VSDKControls
{
    internal class StringSwitchMaps
    {
        internal static Dictionary<string, int> Lookup;
    }
}
