using System;
using System.Collections;
using System.Collections.Generic;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// The rows of the time area, top to bottom. The area also locks on it while it changes or
    /// walks the rows.
    /// </summary>
    internal class TLItemCollection : IEnumerable
    {
        private List<TLItem> m_items = new List<TLItem>();

        public TLItem this[int index]
        {
            get { return this.m_items[index]; }
        }

        public int Count
        {
            get { return this.m_items.Count; }
        }

        public void Add(TLItem item)
        {
            this.m_items.Add(item);
        }

        public void RemoveAt(int index)
        {
            this.m_items.RemoveAt(index);
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_items.GetEnumerator();
        }
    }
}
