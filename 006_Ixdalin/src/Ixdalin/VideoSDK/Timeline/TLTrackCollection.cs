/*
 * Wraps an untyped ArrayList as the track list of a line and passes each call straight to it.
 * Entries only go in as ITLTrack, so the indexer can cast them back. Enumeration and CopyTo use
 * the list's own enumerator and elements, in insertion order.
 */
using System;
using System.Collections;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// List of the tracks of one line.
    /// </summary>
    internal class TLTrackCollection : ITLTrackCollection
    {
        private ArrayList m_tracks = new ArrayList();

        public void Add(ITLTrack track)
        {
            this.m_tracks.Add(track);
        }

        public void Remove(ITLTrack track)
        {
            // Removes the first equal entry; a track that is not in the list leaves it unchanged.
            this.m_tracks.Remove(track);
        }

        public ITLTrack this[int index]
        {
            get { return (ITLTrack)this.m_tracks[index]; }
            set { this.m_tracks[index] = value; }
        }

        public void RemoveAt(int index)
        {
            this.m_tracks.RemoveAt(index);
        }

        public int IndexOf(ITLTrack track)
        {
            return this.m_tracks.IndexOf(track);
        }

        public int Count
        {
            get { return this.m_tracks.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// The inner list itself; IsSynchronized is false, so any locking is left to callers on
        /// this object.
        /// </summary>
        public object SyncRoot
        {
            get { return this.m_tracks; }
        }

        public void CopyTo(Array array, int index)
        {
            this.m_tracks.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_tracks.GetEnumerator();
        }
    }
}
