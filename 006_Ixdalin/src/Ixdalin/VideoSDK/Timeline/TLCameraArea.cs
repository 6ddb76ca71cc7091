/*
 * Draws one text cell per entry of the area's Timelines collection and turns a mouse press into a
 * selected line. Rows start below the TimelineScale, at the index given by the area's
 * TimelineScrollbar. Each row is as tall as its m_height. ItemAt and OnPaint walk the rows the
 * same way, so a click hits the row drawn at that height. The control follows the appearance for
 * its width and fonts and the scrollbar for repaints, and unhooks from both on Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// The column left of the time area with the names of the rows, level with them and scrolled
    /// with them. A click on a name selects that row's line, which is then written in bold.
    /// </summary>
    internal class TLCameraArea : Control
    {
        private Container components;
        private TLArea m_area;
        private TLAppearance m_tlAppearance;
        private ILine m_selectedLine;

        public TLCameraArea(TLArea area, TLAppearance appearance)
        {
            this.m_area = area;
            this.m_tlAppearance = appearance;
            this.components = new Container();
            // All drawing happens in OnPaint into a back buffer, which keeps repaints on scrolling
            // and selection from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.Width = appearance.DeviceAreaWidth;
            this.m_tlAppearance.AppearanceChanged += new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
            this.m_area.TimelineScrollbar.ValueChanged += new EventHandler(this.scrollbar_ValueChanged);
        }

        /// <summary>
        /// The appearance and the scrollbar can outlive this control. Without removing the handlers
        /// they would keep it referenced and keep invalidating it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_tlAppearance.AppearanceChanged -= new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
                this.m_area.TimelineScrollbar.ValueChanged -= new EventHandler(this.scrollbar_ValueChanged);
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public ILine SelectedLine
        {
            get { return this.m_selectedLine; }
            set
            {
                this.m_selectedLine = value;
                // The repaint moves the bold font to the rows that hold the new line.
                this.Invalidate();
            }
        }

        /// <summary>
        /// The row at y, counted as the area lays the rows out; -1 when there is none.
        /// </summary>
        private int ItemAt(int y)
        {
            TLItemCollection items = this.m_area.Timelines;
            int top = this.m_area.TimelineScale.Height;
            // Example: scale height 20, scrollbar value 2, rows 2 and 3 each 30 high. y = 45 lies
            // in 20..50 and gives 2; y = 60 lies in 50..80 and gives 3; y = 10 is above the first
            // row and gives -1.
            for (int i = this.m_area.TimelineScrollbar.Value; i < items.Count; i++)
            {
                if (top <= y && y < top + items[i].m_height)
                {
                    return i;
                }
                top += items[i].m_height;
            }
            return -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            int i = this.ItemAt(e.Y);
            if (i >= 0)
            {
                // A row may hold several lines, and a click selects only the first. Painting still
                // makes the row bold if any of its lines is the selected one.
                this.SelectedLine = this.m_area.Timelines[i].FirstLine;
            }
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Brush back = new SolidBrush(this.m_tlAppearance.CameraAreaBackColor))
            {
                g.FillRectangle(back, this.ClientRectangle);
            }
            TLItemCollection items = this.m_area.Timelines;
            // The collection's monitor is held for the whole walk, so code that changes the rows
            // under the same lock cannot do so mid-paint.
            lock (items)
            {
                int top = this.m_area.TimelineScale.Height;
                // The name is centred vertically in its row on a single line. When it is wider
                // than the column less 2 px on each side, it is cut with an ellipsis.
                StringFormat format = new StringFormat();
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap;
                // The loop stops at the first row whose top is at or past the control's bottom
                // edge, so hidden rows cost nothing.
                for (int i = this.m_area.TimelineScrollbar.Value; i < items.Count && top < this.Height; i++)
                {
                    string name = "";
                    bool selected = false;
                    foreach (ILine line in items[i].lines)
                    {
                        // The row's line names are joined with commas; lines A and B give "A, B".
                        name += (name.Length > 0 ? ", " : "") + line.Name;
                        selected |= line == this.m_selectedLine;
                    }
                    Font font = selected ? this.m_tlAppearance.CameraAreaTextFontBold : this.m_tlAppearance.CameraAreaTextFont;
                    g.DrawString(name, font, this.m_tlAppearance.CameraAreaTextBrush, new RectangleF(2, top, this.Width - 4, items[i].m_height), format);
                    top += items[i].m_height;
                }
            }
            base.OnPaint(e);
        }

        private void m_tlAppearance_AppearanceChanged(TLAppearance appearance)
        {
            // A new DeviceAreaWidth resizes the column. The repaint picks up changed fonts, brush
            // or back colour.
            this.Width = appearance.DeviceAreaWidth;
            this.Invalidate();
        }

        private void scrollbar_ValueChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }
    }
}
