using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// One painted row of the time area. It shows the lines given to it: one line, or all of them
    /// in the collapsed view. The row paints the recordings and alarms its track readers found,
    /// then the marks of its lines, each kind only when the appearance filter lets it through.
    /// </summary>
    internal class TLItem : IDisposable
    {
        public TLLineCollection lines;
        public int m_top;
        public int m_height;

        private TLArea m_area;

        public TLItem(TLLineCollection lines, TLArea area)
        {
            this.lines = lines;
            this.m_area = area;
            this.m_height = RowHeight(area.TLAppearanceProvider);
        }

        public ILine FirstLine
        {
            get { return this.lines.Count > 0 ? this.lines[0] : null; }
        }

        /// <summary>
        /// Mean progress of the event searches of the row's tracks; 100 without tracks.
        /// </summary>
        public int Progress
        {
            get
            {
                int sum = 0;
                int count = 0;
                foreach (ILine line in this.lines)
                {
                    foreach (TLTrack track in line.Tracks)
                    {
                        sum += track.DatabaseReader.Progress;
                        count++;
                    }
                }
                return count == 0 ? 100 : sum / count;
            }
        }

        /// <summary>
        /// Searches the selected range of each track for events of the given types.
        /// </summary>
        public void SearchStart(MarkTypes type)
        {
            DateTime start = this.m_area.SelectionStart;
            DateTime end = this.m_area.SelectionEnd;
            TimeInterval interval = start < end ? new TimeInterval(start, end) : new TimeInterval(end, start);
            foreach (ILine line in this.lines)
            {
                foreach (TLTrack track in line.Tracks)
                {
                    track.DatabaseReader.startEventSearch(type, interval);
                }
            }
        }

        public void SearchStop()
        {
            foreach (ILine line in this.lines)
            {
                foreach (TLTrack track in line.Tracks)
                {
                    track.DatabaseReader.stopEventSearch();
                }
            }
        }

        /// <summary>
        /// Stops the searches of the row's tracks.
        /// </summary>
        public void Dispose()
        {
            foreach (ILine line in this.lines)
            {
                foreach (TLTrack track in line.Tracks)
                {
                    track.DatabaseReader.StopTLSearch();
                    track.DatabaseReader.stopEventSearch();
                }
            }
        }

        private static int RowHeight(TLAppearanceProvider appearance)
        {
            return appearance.TimelineItemHeightValue + 2 * appearance.TimelineItemMarginValue;
        }

        /// <summary>
        /// Paints the row at m_top. A changed item height takes effect with the next layout.
        /// </summary>
        public void Paint(PaintEventArgs e)
        {
            TLAppearanceProvider ap = this.m_area.TLAppearanceProvider;
            int height = RowHeight(ap);
            if (height != this.m_height)
            {
                this.m_height = height;
                this.m_area.Invalidate();
            }
            this.m_area.TimelineScale.StartTLSearch(this.lines, false);

            Graphics g = e.Graphics;
            g.FillRectangle(ap.TimelineAreaBackGroudBrush, 0, this.m_top, this.m_area.Width, this.m_height);
            int top = this.m_top + ap.TimelineItemMarginValue;
            int barHeight = ap.TimelineItemHeightValue;
            MarkTypes filter = ap.Filter;
            foreach (ILine line in this.lines)
            {
                foreach (TLTrack track in line.Tracks)
                {
                    TLDatabaseReader reader = track.DatabaseReader;
                    this.PaintMarks(g, reader.MarksNone, MarkTypes.NoRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksOffline, MarkTypes.Offline, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksVideoRecorded, MarkTypes.NormalRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksAudioRecorded, MarkTypes.Audio, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksMotion, MarkTypes.MotionRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksContact, MarkTypes.InputAlarmRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksRelay, MarkTypes.InputAlarmRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksSystem, MarkTypes.InputAlarmRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksVideoLoss, MarkTypes.VideoLossRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksVideoSignal, MarkTypes.VideoLossRecording, filter, top, barHeight, false);
                    this.PaintMarks(g, reader.MarksProtected, MarkTypes.Protected, filter, top, barHeight, false);
                    if (reader.HopBuffer != null)
                    {
                        this.PaintMarks(g, reader.HopBuffer, MarkTypes.Bookmark, filter & ap.TimelineSearchFilter, top, barHeight, true);
                    }
                }
                foreach (IMark mark in line.Marks)
                {
                    if ((mark.Type & filter) == mark.Type)
                    {
                        this.PaintMark(g, mark, mark.Type, top, barHeight);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the marks of a collection in the colour of the given type, if the filter holds
        /// it. The readers' collections store every mark as NormalRecording, so the collection
        /// gives the type; from the hop buffer only the marks of that type are painted.
        /// </summary>
        private void PaintMarks(Graphics g, TLMarkCollection marks, MarkTypes type, MarkTypes filter, int top, int barHeight, bool onlyOfType)
        {
            if ((type & filter) != type)
            {
                return;
            }
            foreach (IMark mark in marks)
            {
                if (!onlyOfType || mark.Type == type)
                {
                    this.PaintMark(g, mark, type, top, barHeight);
                }
            }
        }

        private void PaintMark(Graphics g, IMark mark, MarkTypes type, int top, int barHeight)
        {
            TLScale scale = this.m_area.TimelineScale;
            int x1 = scale.toX(mark.TimeInterval.Start.UTC);
            int x2 = scale.toX(mark.TimeInterval.End.UTC);
            if (x2 < 0 || x1 > this.m_area.Width)
            {
                return;
            }
            x1 = Math.Max(x1, -1);
            x2 = Math.Min(x2, this.m_area.Width + 1);
            g.FillRectangle(MarkBrush(this.m_area.TLAppearanceProvider, type), x1, top, Math.Max(1, x2 - x1), barHeight);
        }

        private static Brush MarkBrush(TLAppearanceProvider ap, MarkTypes type)
        {
            switch (type)
            {
                case MarkTypes.NoRecording: return ap.MarkBrushNoRecording;
                case MarkTypes.MotionRecording: return ap.MarkBrushMotionRecording;
                case MarkTypes.InputAlarmRecording: return ap.MarkBrushInputAlarmRecording;
                case MarkTypes.VideoLossRecording: return ap.MarkBrushVideoLossRecording;
                case MarkTypes.Audio: return ap.MarkBrushAudio;
                case MarkTypes.Bookmark: return ap.MarkBrushBookmark;
                case MarkTypes.Protected: return ap.MarkBrushProtected;
                case MarkTypes.Clipmark: return ap.MarkBrushClipmark;
                case MarkTypes.Offline: return ap.MarkBrushOffline;
                case MarkTypes.Selection: return ap.MarkBrushSelection;
                case MarkTypes.Accentuation: return ap.MarkBrushAccentuation;
                default: return ap.MarkBrushNormalRecording;
            }
        }
    }
}
