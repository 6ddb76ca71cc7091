/*
 * Indexed list of ILine items built on ICollection, so it also offers Count, CopyTo and
 * enumeration.
 */
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    [GuidAttribute("BF66D1DB-765A-408b-8DAA-BDC57949C8E3")]
    public interface ILineCollection : ICollection
    {
        void Add(ILine line);
        void Remove(ILine line);
        ILine this[int index]{get; set;}
        void RemoveAt(int index);
        int IndexOf(ILine line);
    }
}
