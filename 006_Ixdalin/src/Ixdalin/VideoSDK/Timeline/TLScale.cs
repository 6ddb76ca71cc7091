using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// The ruler at the top of the time area. It holds the visible range (UTC) and the playback
    /// position, maps times to pixels and back, zooms, and pans when it is dragged. While the user
    /// leaves the ruler alone, the view follows the playback position.
    /// </summary>
    internal class TLScale : Control
    {
        public delegate void ScrollEvent(int x);

        /// <summary>
        /// Raised while the ruler is dragged, with the pixels the view moved to the right.
        /// </summary>
        public event ScrollEvent Scroll;

        /// <summary>
        /// Seconds after the last action on the ruler before the view follows the position again.
        /// </summary>
        private const double FollowDelaySeconds = 5.0;

        /// <summary>
        /// Label steps in seconds; the first that keeps labels LabelDistance pixels apart is used.
        /// </summary>
        private static readonly int[] s_steps = { 1, 2, 5, 10, 15, 30, 60, 120, 300, 600, 900, 1800, 3600, 7200, 10800, 21600, 43200, 86400, 172800, 604800 };
        private const int LabelDistance = 80;

        public TimeInterval m_time;
        public bool m_positionValid = false;

        private Container components;
        private TLArea m_area;
        private TLAppearance m_tlAppearance;
        private DateTime m_position;
        private DateTime m_actionStart = DateTime.Now.AddSeconds(-10.0);
        private bool m_dragging = false;
        private int m_dragX;

        public TLScale(TLArea area, TLAppearance appearance)
        {
            this.m_area = area;
            this.m_tlAppearance = appearance;
            this.components = new Container();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            DateTime now = DateTime.UtcNow;
            this.m_time = new TimeInterval(now.AddMinutes(-30.0), now.AddMinutes(30.0));
            this.Height = appearance.ScaleTextFont.Height + 10;
            this.m_tlAppearance.AppearanceChanged += new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_tlAppearance.AppearanceChanged -= new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The visible range.
        /// </summary>
        public TimeInterval ActualRange
        {
            get { return this.m_time; }
        }

        /// <summary>
        /// Time of the last action on the ruler; the view follows the position only
        /// FollowDelaySeconds after it.
        /// </summary>
        public DateTime ActionStart
        {
            get { return this.m_actionStart; }
            set { this.m_actionStart = value; }
        }

        /// <summary>
        /// The playback position. Once the ruler is left alone, a position outside the view
        /// centres the view on it.
        /// </summary>
        public DateTime Position
        {
            get { return this.m_position; }
            set
            {
                this.m_position = value;
                this.m_positionValid = true;
                if ((DateTime.Now - this.m_actionStart).TotalSeconds > FollowDelaySeconds && (value < this.m_time.begin || value > this.m_time.end))
                {
                    TimeSpan half = new TimeSpan(this.m_time.Length.Ticks / 2);
                    this.SetRange(value - half, value + half, false);
                }
                this.m_area.Invalidate();
            }
        }

        public int toX(DateTime time)
        {
            double x = (time - this.m_time.begin).TotalSeconds * this.PixelWidth / this.m_time.Length.TotalSeconds;
            return (int)Math.Max(-1000000.0, Math.Min(1000000.0, x));
        }

        public DateTime toTime(int x)
        {
            return this.m_time.begin.AddSeconds(x * this.m_time.Length.TotalSeconds / this.PixelWidth);
        }

        private int PixelWidth
        {
            get { return Math.Max(1, this.Width); }
        }

        /// <summary>
        /// Shows the range and lets the database readers search it; with force they search again
        /// even when they hold it already.
        /// </summary>
        public void SetRange(DateTime begin, DateTime end, bool force)
        {
            this.m_time = new TimeInterval(begin, end);
            this.Invalidate();
            this.m_area.Invalidate();
            foreach (TLItem item in this.m_area.Timelines)
            {
                this.StartTLSearch(item.lines, force);
            }
        }

        /// <summary>
        /// Starts a timeline search of the visible range for each track of the lines whose reader
        /// has not searched a range of this length around it yet.
        /// </summary>
        public void StartTLSearch(TLLineCollection lines, bool force)
        {
            foreach (ILine line in lines)
            {
                foreach (TLTrack track in line.Tracks)
                {
                    TLDatabaseReader reader = track.DatabaseReader;
                    if (force || reader.Range.Length != this.m_time.Length || !reader.rangeIncluded(this.m_time))
                    {
                        reader.StartTLSearch(this.m_time, null, this.PixelWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the given span centred on the playback position, or on now without one.
        /// </summary>
        public void SetZoom(ZoomSteps range)
        {
            DateTime center = this.m_positionValid ? this.m_position : DateTime.UtcNow;
            TimeSpan half = TimeSpan.FromSeconds((int)range / 2.0);
            this.SetRange(center - half, center + half, true);
        }

        /// <summary>
        /// Halves the visible span around its centre; ZoomOut doubles it, so one undoes the other.
        /// </summary>
        public void ZoomIn()
        {
            this.Zoom(this.m_time.Length.Ticks / 2);
        }

        public void ZoomOut()
        {
            this.Zoom(this.m_time.Length.Ticks * 2);
        }

        private void Zoom(long lengthTicks)
        {
            DateTime center = this.m_time.begin.AddTicks(this.m_time.Length.Ticks / 2);
            this.SetRange(center.AddTicks(-lengthTicks / 2), center.AddTicks(lengthTicks - lengthTicks / 2), false);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.m_dragging = true;
                this.m_dragX = e.X;
                this.m_actionStart = DateTime.Now;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Dragging moves the view with the pointer: to the right shows earlier times.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.m_dragging && e.X != this.m_dragX)
            {
                int dx = e.X - this.m_dragX;
                TimeSpan shift = TimeSpan.FromSeconds(dx * this.m_time.Length.TotalSeconds / this.PixelWidth);
                this.m_time = new TimeInterval(this.m_time.begin - shift, this.m_time.end - shift);
                this.m_dragX = e.X;
                this.m_actionStart = DateTime.Now;
                this.Invalidate();
                if (this.Scroll != null)
                {
                    this.Scroll(-dx);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.m_dragging)
            {
                this.m_dragging = false;
                this.SetRange(this.m_time.begin, this.m_time.end, false);
            }
            base.OnMouseUp(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.Invalidate();
        }

        /// <summary>
        /// Ticks and labels in local time, one label per step of s_steps.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.FillRectangle(this.m_tlAppearance.RulerBackground, this.ClientRectangle);
            double secondsPerPixel = this.m_time.Length.TotalSeconds / this.PixelWidth;
            int step = s_steps[s_steps.Length - 1];
            foreach (int s in s_steps)
            {
                if (s / secondsPerPixel >= LabelDistance)
                {
                    step = s;
                    break;
                }
            }
            string format = step >= 86400 ? "dd.MM." : (step >= 60 ? "HH:mm" : "HH:mm:ss");
            long stepTicks = step * TimeSpan.TicksPerSecond;
            DateTime localBegin = this.m_time.begin.ToLocalTime();
            DateTime local = new DateTime((localBegin.Ticks + stepTicks - 1) / stepTicks * stepTicks);
            for (; local.ToUniversalTime() <= this.m_time.end; local = local.AddTicks(stepTicks))
            {
                int x = this.toX(local.ToUniversalTime());
                g.DrawLine(this.m_tlAppearance.RulerTickPen, x, this.Height - 5, x, this.Height - 1);
                g.DrawString(local.ToString(format), this.m_tlAppearance.ScaleTextFont, this.m_tlAppearance.RulerTextBrush, x + 2, 2);
            }
            g.DrawLine(this.m_tlAppearance.RulerTickPen, 0, this.Height - 1, this.Width, this.Height - 1);
            base.OnPaint(e);
        }

        private void m_tlAppearance_AppearanceChanged(TLAppearance appearance)
        {
            this.Height = appearance.ScaleTextFont.Height + 10;
            this.Invalidate();
        }
    }
}
