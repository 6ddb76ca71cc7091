/*
 * Stores the two Time64 references it is handed, or creates fresh objects through Time and sets
 * their UTC. Start and End can later be swapped for other objects.
 */
using System;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// An ITimeInterval held as two SDK Time64 objects, as the marks, the selected range and the
    /// zoom hand them out.
    /// </summary>
    public class TimeInterval64 : ITimeInterval
    {
        private Time64 m_start;
        private Time64 m_end;

        public TimeInterval64(Time64 start, Time64 end)
        {
            this.m_start = start;
            this.m_end = end;
        }

        public TimeInterval64(DateTime startUTC, DateTime endUTC)
        {
            this.m_start = Time.CreateInstance();
            this.m_start.UTC = startUTC;
            this.m_end = Time.CreateInstance();
            this.m_end.UTC = endUTC;
        }

        public Time64 Start
        {
            get { return this.m_start; }
            set { this.m_start = value; }
        }

        public Time64 End
        {
            get { return this.m_end; }
            set { this.m_end = value; }
        }

        public ulong StartUTCMsec2000
        {
            // Computed on each read from the object's current UTC, so a change to that Time64
            // shows here; times before 2000 give 0.
            get { return Time.getms2000(this.m_start.UTC); }
        }

        public ulong EndUTCMsec2000
        {
            get { return Time.getms2000(this.m_end.UTC); }
        }
    }
}
