/*
 * Holds a span as settable Time64 start and end, each also readable as a ulong StartUTCMsec2000 or
 * EndUTCMsec2000 value.
 */
using Ixdalin.VideoSDK.MediaDatabase;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    [GuidAttribute("ADDE3858-29AB-4679-9E9C-94FD756DD7B3")]
    public interface ITimeInterval
    {
        Time64 Start { get; set; }
        Time64 End { get; set; }
        ulong StartUTCMsec2000 { get; }
        ulong EndUTCMsec2000 { get; }
    }
}
