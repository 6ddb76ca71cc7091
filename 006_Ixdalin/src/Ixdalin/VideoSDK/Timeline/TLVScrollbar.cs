/*
 * Keeps a value clamped between a minimum and a maximum, paints it from the appearance's image
 * table, and turns mouse input back into values. Value, Minimum and Maximum all route through the
 * Value setter, so the clamp and ValueChanged happen in one place. SliderBounds maps the value to
 * pixels and OnMouseMove maps pixels back with the inverse formula, so painting and dragging
 * agree. The width follows the up-button image, both at construction and whenever the static
 * scrollbar images change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// The vertical scrollbar of the time area, drawn from the appearance's scrollbar images. Its
    /// value is the first row shown. The buttons and a click beside the slider move one row; the
    /// slider can be dragged.
    /// </summary>
    internal class TLVScrollbar : Control
    {
        public event EventHandler ValueChanged;

        private Container components;
        private TLArea m_area;
        private TLAppearance m_tlAppearance;
        private int m_value;
        private int m_minimum;
        private int m_maximum;
        private bool m_mouseOver = false;
        private bool m_sliderPressed = false;
        private int m_dragOffset;

        public TLVScrollbar(TLArea area, TLAppearance appearance)
        {
            this.m_area = area;
            this.m_tlAppearance = appearance;
            this.components = new Container();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // Both buttons take their height from this image too (ButtonHeight), so one image sets
            // the bar's width and button size.
            this.Width = this.Element(ScrollbarElements.ButtonUp).Width;
            this.m_tlAppearance.AppearanceChanged += new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
            // This event is static and would keep the control referenced after it is gone, which
            // is why Dispose removes the handler as well as the instance one.
            TLAppearance.ScrollbarImagesChanged += new TLAppearance.ScrollbarImagesChangedEvent(this.TLAppearance_ScrollbarImagesChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_tlAppearance.AppearanceChanged -= new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
                TLAppearance.ScrollbarImagesChanged -= new TLAppearance.ScrollbarImagesChangedEvent(this.TLAppearance_ScrollbarImagesChanged);
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Kept between Minimum and Maximum; a change raises ValueChanged.
        /// </summary>
        public int Value
        {
            get { return this.m_value; }
            set
            {
                // Example: with minimum 0 and maximum 5, setting 7 stores 5 and setting -1 stores
                // 0; a value that clamps to the current one raises no event.
                int value2 = Math.Max(this.m_minimum, Math.Min(this.m_maximum, value));
                if (value2 != this.m_value)
                {
                    this.m_value = value2;
                    this.Invalidate();
                    if (this.ValueChanged != null)
                    {
                        this.ValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public int Minimum
        {
            get { return this.m_minimum; }
            set
            {
                this.m_minimum = value;
                // Reassigning the current value clamps it against the new bounds; ValueChanged
                // fires only if that moved it.
                this.Value = this.m_value;
                this.Invalidate();
            }
        }

        public int Maximum
        {
            get { return this.m_maximum; }
            set
            {
                // Maximum is never stored below Minimum, which keeps rows and range in
                // SliderBounds at least 1.
                this.m_maximum = Math.Max(this.m_minimum, value);
                this.Value = this.m_value;
                this.Invalidate();
            }
        }

        private Image Element(ScrollbarElements element)
        {
            return (Image)this.m_tlAppearance.ScrollbarElements[element];
        }

        private int ButtonHeight
        {
            get { return this.Element(ScrollbarElements.ButtonUp).Height; }
        }

        /// <summary>
        /// The slider's top and height in the track between the buttons: one row's share of it,
        /// at least 8 px.
        /// </summary>
        private Rectangle SliderBounds
        {
            get
            {
                int track = Math.Max(0, this.Height - 2 * this.ButtonHeight);
                int rows = this.m_maximum - this.m_minimum + 1;
                // Example: Height 200 and 16 px buttons give a 168 px track; minimum 0 and maximum
                // 9 give 10 rows, so the slider is 16 px high.
                int height = Math.Min(track, Math.Max(8, track / rows));
                int range = Math.Max(1, this.m_maximum - this.m_minimum);
                // Continuing the example with value 3: top = 16 + 152 * 3 / 9 = 16 + 50 = 66,
                // using integer division. With minimum equal to maximum, range is 1 and the offset
                // is 0, so the slider sits at the top of the track.
                int top = this.ButtonHeight + (track - height) * (this.m_value - this.m_minimum) / range;
                return new Rectangle(0, top, this.Width, height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Brush back = new SolidBrush(this.m_tlAppearance.ScrollbarBackColor))
            {
                g.FillRectangle(back, this.ClientRectangle);
            }
            int buttonHeight = this.ButtonHeight;
            g.DrawImage(this.Element(ScrollbarElements.ButtonUp), 0, 0, this.Width, buttonHeight);
            g.DrawImage(this.Element(ScrollbarElements.ButtonDown), 0, this.Height - buttonHeight, this.Width, buttonHeight);
            Rectangle slider = this.SliderBounds;
            // Pressed wins over mouse-over, and mouse-over wins over the default look; the same
            // choice is repeated for the middle and bottom images.
            Image top = this.Element(this.m_sliderPressed ? ScrollbarElements.SliderPressedTop : (this.m_mouseOver ? ScrollbarElements.SliderMouseOverTop : ScrollbarElements.SliderDefaultTop));
            Image middle = this.Element(this.m_sliderPressed ? ScrollbarElements.SliderPressedMiddle : (this.m_mouseOver ? ScrollbarElements.SliderMouseOverMiddle : ScrollbarElements.SliderDefaultMiddle));
            Image bottom = this.Element(this.m_sliderPressed ? ScrollbarElements.SliderPressedBottom : (this.m_mouseOver ? ScrollbarElements.SliderMouseOverBottom : ScrollbarElements.SliderDefaultBottom));
            // The middle image is stretched over the whole slider first, then the top and bottom
            // caps are drawn over its ends. Each cap is cut to the slider's height so it stays
            // inside it.
            g.DrawImage(middle, 0, slider.Top, this.Width, slider.Height);
            g.DrawImage(top, 0, slider.Top, this.Width, Math.Min(top.Height, slider.Height));
            g.DrawImage(bottom, 0, slider.Bottom - Math.Min(bottom.Height, slider.Height), this.Width, Math.Min(bottom.Height, slider.Height));
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Rectangle slider = this.SliderBounds;
                // The area above the slider counts as the up direction only when it is not also
                // inside the down button. The next branch catches the down button and the area
                // below the slider. Each click moves one row, and the Value setter clamps it.
                if (e.Y < this.ButtonHeight || (e.Y < slider.Top && e.Y < this.Height - this.ButtonHeight))
                {
                    this.Value--;
                }
                else if (e.Y >= this.Height - this.ButtonHeight || e.Y >= slider.Bottom)
                {
                    this.Value++;
                }
                else
                {
                    this.m_sliderPressed = true;
                    // The drag remembers where on the slider it was gripped, so that point stays
                    // under the pointer.
                    this.m_dragOffset = e.Y - slider.Top;
                    this.Invalidate();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.m_sliderPressed)
            {
                Rectangle slider = this.SliderBounds;
                // This is the track length left free beside the slider, kept at least 1 so a
                // slider that fills the track does not divide by zero.
                int free = Math.Max(1, this.Height - 2 * this.ButtonHeight - slider.Height);
                // This inverts SliderBounds. In the example above, free is 200 - 32 - 16 = 152,
                // and a slider top at 66 gives round(50 * 9 / 152) = round(2.96) = 3.
                this.Value = this.m_minimum + (int)Math.Round((double)(e.Y - this.m_dragOffset - this.ButtonHeight) * (this.m_maximum - this.m_minimum) / free);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any button release ends the drag.
            this.m_sliderPressed = false;
            this.Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            this.m_mouseOver = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.m_mouseOver = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        private void m_tlAppearance_AppearanceChanged(TLAppearance appearance)
        {
            this.Invalidate();
        }

        private void TLAppearance_ScrollbarImagesChanged()
        {
            this.Width = this.Element(ScrollbarElements.ButtonUp).Width;
            this.Invalidate();
        }
    }
}
