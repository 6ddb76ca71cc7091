using System;
using Ixdalin.VideoSDK.GCALib;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// A track of a media database shown on a line. Its database reader searches the recordings
    /// and events of that track; it is made on first use and again after the database or the
    /// track index changed.
    /// </summary>
    public class TLTrack : ITLTrack
    {
        private IMediaDatabase m_database;
        private int m_trackIndex;
        private TLDatabaseReader m_databaseReader;

        public TLTrack()
        {
        }

        public TLTrack(IMediaDatabase database, int trackIndex)
        {
            this.m_database = database;
            this.m_trackIndex = trackIndex;
        }

        public IMediaDatabase Database
        {
            get { return this.m_database; }
            set
            {
                this.m_database = value;
                this.DropDatabaseReader();
            }
        }

        public int TrackIndex
        {
            get { return this.m_trackIndex; }
            set
            {
                this.m_trackIndex = value;
                this.DropDatabaseReader();
            }
        }

        internal TLDatabaseReader DatabaseReader
        {
            get
            {
                if (this.m_databaseReader == null)
                {
                    this.m_databaseReader = new TLDatabaseReader(this.m_database, this.m_trackIndex);
                }
                return this.m_databaseReader;
            }
        }

        private void DropDatabaseReader()
        {
            if (this.m_databaseReader != null)
            {
                this.m_databaseReader.Dispose();
                this.m_databaseReader = null;
            }
        }
    }
}
