/*
 * Indexed list of ITLTrack items built on ICollection, shaped like ILineCollection and
 * IMarkCollection.
 */
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    [GuidAttribute("9676B2D6-CF47-4c4b-BCB6-39E7B839B6EC")]
    public interface ITLTrackCollection : ICollection
    {
        void Add(ITLTrack track);
        void Remove(ITLTrack track);
        ITLTrack this[int index]{get; set;}
        void RemoveAt(int index);
        int IndexOf(ITLTrack track);
    }
}
