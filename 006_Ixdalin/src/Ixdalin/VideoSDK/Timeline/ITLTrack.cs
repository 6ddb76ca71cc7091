/*
 * Pairs a GCALib media database with a track index for one timeline track.
 */
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    [GuidAttribute("F5B467A5-3AEC-4712-A3E7-FE7654D11D2E")]
    public interface ITLTrack
    {
        GCALib.IMediaDatabase Database { get; set; }
        int TrackIndex { get; set; }
    }
}
