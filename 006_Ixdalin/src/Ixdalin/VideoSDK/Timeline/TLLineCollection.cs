/*
 * Keeps lines in an ArrayList in insertion order and raises CollectionChanged after each change
 * made through Add, Remove, RemoveAt or the indexer setter. The list is changed before the event
 * fires, so a handler already sees the new contents. The collection takes no lock itself; SyncRoot
 * exposes the inner list for callers that want one.
 */
using System;
using System.Collections;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// List of lines. The panel's collection tells the area of each line added or removed, so
    /// that it makes or drops the painted row.
    /// </summary>
    internal class TLLineCollection : ILineCollection
    {
        public enum Action
        {
            Add,
            Remove
        }

        public delegate void CollectionChangedEvent(Action action, ILine line);

        public event CollectionChangedEvent CollectionChanged;

        private ArrayList m_lines = new ArrayList();

        public TLLineCollection()
        {
        }

        /// <summary>
        /// Seeds the list with one line without raising CollectionChanged, since no handler can be
        /// attached yet.
        /// </summary>
        public TLLineCollection(ILine line)
        {
            this.m_lines.Add(line);
        }

        public void Add(ILine line)
        {
            // Duplicates are accepted, and each Add raises its own event.
            this.m_lines.Add(line);
            this.OnCollectionChanged(Action.Add, line);
        }

        public void Remove(ILine line)
        {
            // A line that is absent is ignored and raises nothing; if a line was added twice, only
            // its first occurrence goes.
            if (this.m_lines.Contains(line))
            {
                this.m_lines.Remove(line);
                this.OnCollectionChanged(Action.Remove, line);
            }
        }

        public ILine this[int index]
        {
            get { return (ILine)this.m_lines[index]; }
            set
            {
                // A replacement is reported as a Remove of the old line and then an Add of the new
                // one, even when the same line is stored again.
                ILine old = (ILine)this.m_lines[index];
                this.m_lines[index] = value;
                this.OnCollectionChanged(Action.Remove, old);
                this.OnCollectionChanged(Action.Add, value);
            }
        }

        public void RemoveAt(int index)
        {
            // The line is read first so the event can name it; an index out of range throws before
            // anything changes.
            ILine line = (ILine)this.m_lines[index];
            this.m_lines.RemoveAt(index);
            this.OnCollectionChanged(Action.Remove, line);
        }

        public int IndexOf(ILine line)
        {
            return this.m_lines.IndexOf(line);
        }

        public int Count
        {
            get { return this.m_lines.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this.m_lines; }
        }

        public void CopyTo(Array array, int index)
        {
            this.m_lines.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_lines.GetEnumerator();
        }

        private void OnCollectionChanged(Action action, ILine line)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(action, line);
            }
        }
    }
}
