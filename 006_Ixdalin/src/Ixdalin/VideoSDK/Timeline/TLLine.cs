using System;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// One display row of the timeline: a name, the tracks whose recordings it shows, its own
    /// marks (bookmarks, event search results) and the recording slices inside the selection.
    /// </summary>
    public class TLLine : ILine
    {
        /// <summary>
        /// Raised when the marks of any line change.
        /// </summary>
        public static event MarkDataChangedEvent MarkDataChanged;

        public delegate void MarkDataChangedEvent();

        private TLTrackCollection m_tracks = new TLTrackCollection();
        private string m_name;
        private TLMarkCollection m_marks = new TLMarkCollection();
        private IMarkCollection m_selectedSlices = new TLMarkCollection();

        public TLLine() : this("")
        {
        }

        public TLLine(string name)
        {
            this.m_name = name;
            this.m_marks.Changed += new TLMarkCollection.MethodInvoker(this.m_marks_Changed);
        }

        public ITLTrackCollection Tracks
        {
            get { return this.m_tracks; }
        }

        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }

        public IMarkCollection Marks
        {
            get { return this.m_marks; }
        }

        public IMarkCollection SelectedSlices
        {
            get { return this.m_selectedSlices; }
            set { this.m_selectedSlices = value; }
        }

        private void m_marks_Changed()
        {
            if (MarkDataChanged != null)
            {
                MarkDataChanged();
            }
        }
    }
}
