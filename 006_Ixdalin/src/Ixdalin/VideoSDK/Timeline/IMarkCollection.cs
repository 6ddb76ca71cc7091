/*
 * Indexed list of IMark items; besides removal by instance, Remove takes a MarkTypes value, which
 * may combine several flags.
 */
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    [GuidAttribute("74B6025C-8C03-49c3-9857-724217DF3557")]
    public interface IMarkCollection : ICollection
    {
        void Add(IMark mark);
        void Remove(IMark mark);
        void Remove(MarkTypes types);
        IMark this[int index]{get; set;}
        void RemoveAt(int index);
        int IndexOf(IMark mark);
    }
}
