/*
 * One timeline line: a name, its tracks, and marks and selected slices as mark collections.
 */
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    [GuidAttribute("8FDACBB0-3035-46f2-ABC1-008F0E435CF3")]
    public interface ILine
    {
        ITLTrackCollection Tracks { get; }
        string Name{ get; set;}
        IMarkCollection Marks { get; }
        IMarkCollection SelectedSlices { get; }
    }
}
