/*
 * Guards an ArrayList of marks with a lock on the list itself, which SyncRoot also hands out so
 * outside code can join the same lock. Each change raises Changed only after the lock is released,
 * so a handler that reads the collection again does not run inside it. Enumeration returns a copy
 * made under the lock, so marks added meanwhile do not disturb a walk in progress. SortByStart and
 * Dispose change the list without raising Changed.
 */
using System;
using System.Collections;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// List of marks. Search results are added from the SDK's event threads while the control
    /// paints, so every access takes the list's lock and enumeration walks a copy.
    /// </summary>
    internal class TLMarkCollection : IMarkCollection, IDisposable
    {
        private ArrayList m_marks = new ArrayList();

        /// <summary>
        /// Raised after any change; the line whose marks these are passes it on.
        /// </summary>
        internal event MethodInvoker Changed;

        internal delegate void MethodInvoker();

        public void Add(IMark mark)
        {
            lock (this.m_marks)
            {
                this.m_marks.Add(mark);
            }
            this.OnChanged();
        }

        public void Remove(IMark mark)
        {
            lock (this.m_marks)
            {
                this.m_marks.Remove(mark);
            }
            // Changed is raised even when the mark was not in the list.
            this.OnChanged();
        }

        /// <summary>
        /// Removes every mark that has any of the given type flags.
        /// </summary>
        public void Remove(MarkTypes types)
        {
            lock (this.m_marks)
            {
                // Walks from the end so RemoveAt never shifts marks not yet checked: with marks at
                // 0, 1 and 2 where 1 and 2 match, index 2 goes first, then 1, leaving only 0.
                for (int i = this.m_marks.Count - 1; i >= 0; i--)
                {
                    // Sharing any one flag with types is enough; the mark need not carry all of
                    // them.
                    if ((((IMark)this.m_marks[i]).Type & types) != MarkTypes.No)
                    {
                        this.m_marks.RemoveAt(i);
                    }
                }
            }
            this.OnChanged();
        }

        public IMark this[int index]
        {
            get
            {
                lock (this.m_marks)
                {
                    return (IMark)this.m_marks[index];
                }
            }
            set
            {
                lock (this.m_marks)
                {
                    this.m_marks[index] = value;
                }
                this.OnChanged();
            }
        }

        public void RemoveAt(int index)
        {
            lock (this.m_marks)
            {
                this.m_marks.RemoveAt(index);
            }
            this.OnChanged();
        }

        public int IndexOf(IMark mark)
        {
            lock (this.m_marks)
            {
                return this.m_marks.IndexOf(mark);
            }
        }

        /// <summary>
        /// Orders the marks by their start, earliest first.
        /// </summary>
        public void SortByStart()
        {
            lock (this.m_marks)
            {
                // ArrayList.Sort is not stable, so marks with equal starts may change their order.
                this.m_marks.Sort(new StartComparer());
            }
        }

        public int Count
        {
            get
            {
                lock (this.m_marks)
                {
                    return this.m_marks.Count;
                }
            }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return this.m_marks; }
        }

        public void CopyTo(Array array, int index)
        {
            lock (this.m_marks)
            {
                this.m_marks.CopyTo(array, index);
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (this.m_marks)
            {
                // ToArray copies under the lock; the returned enumerator then walks the copy
                // without holding it.
                return this.m_marks.ToArray().GetEnumerator();
            }
        }

        public void Dispose()
        {
            lock (this.m_marks)
            {
                this.m_marks.Clear();
            }
        }

        private void OnChanged()
        {
            if (this.Changed != null)
            {
                this.Changed();
            }
        }

        private class StartComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Compares the interval's own millisecond start, not TLMark's stored offset, so
                // any IMark can be sorted.
                return ((IMark)x).TimeInterval.StartUTCMsec2000.CompareTo(((IMark)y).TimeInterval.StartUTCMsec2000);
            }
        }
    }
}
