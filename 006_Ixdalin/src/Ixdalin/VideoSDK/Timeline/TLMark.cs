using System;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// One mark of a line or of a search buffer. The millisecond offsets of its bounds are kept
    /// beside the interval, so the many comparisons of the hop and seek code need no conversion.
    /// </summary>
    public class TLMark : IMark
    {
        private ITimeInterval m_timeInterval;
        private MarkTypes m_type;
        private string m_text;
        private ulong m_startUTCMsec2000Offset;
        private ulong m_endUTCMsec2000Offset;

        public TLMark(MarkTypes type, ITimeInterval timeInterval) : this(type, timeInterval, "")
        {
        }

        public TLMark(MarkTypes type, ITimeInterval timeInterval, string text)
        {
            this.m_type = type;
            this.m_text = text;
            this.TimeInterval = timeInterval;
        }

        public ITimeInterval TimeInterval
        {
            get { return this.m_timeInterval; }
            set
            {
                this.m_timeInterval = value;
                this.m_startUTCMsec2000Offset = value.StartUTCMsec2000;
                this.m_endUTCMsec2000Offset = value.EndUTCMsec2000;
            }
        }

        public MarkTypes Type
        {
            get { return this.m_type; }
            set { this.m_type = value; }
        }

        public string Text
        {
            get { return this.m_text; }
            set { this.m_text = value; }
        }

        public ulong StartUTCMsec2000Offset
        {
            get { return this.m_startUTCMsec2000Offset; }
        }

        public ulong EndUTCMsec2000Offset
        {
            get { return this.m_endUTCMsec2000Offset; }
        }
    }
}
