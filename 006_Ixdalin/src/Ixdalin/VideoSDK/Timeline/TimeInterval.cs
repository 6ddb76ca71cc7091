using System;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// A plain UTC time range of the timeline: the visible range of the scale and the ranges the
    /// database reader has searched. A new instance is empty and includes no range.
    /// </summary>
    internal class TimeInterval
    {
        public DateTime begin;
        public DateTime end;

        public TimeInterval()
        {
        }

        public TimeInterval(DateTime begin, DateTime end)
        {
            this.begin = begin;
            this.end = end;
        }

        public TimeSpan Length
        {
            get { return this.end - this.begin; }
        }

        /// <summary>
        /// True when the whole of range lies inside this one, edges included.
        /// </summary>
        public bool Includes(TimeInterval range)
        {
            return this.begin <= range.begin && range.end <= this.end;
        }
    }
}
