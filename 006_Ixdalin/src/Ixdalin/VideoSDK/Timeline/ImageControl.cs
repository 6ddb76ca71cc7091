/*
 * A control that paints one frame of an image strip, or a filled, outlined box when no images are
 * set, and that can clip its shape to the strip's non-magenta pixels. Changing the images or the
 * count recomputes the region or size and then repaints; changing the index only repaints.
 */
namespace Ixdalin.VideoSDK.Timeline
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxBitmap(typeof(PictureBox))]
    public class ImageControl : Control
    {
        protected ImageSet images = new ImageSet();
        private bool hasRegion;
        private int imageIndex;

        public ImageControl()
        {
            // Opaque and AllPaintingInWmPaint skip the separate background erase, so whatever
            // OnPaint draws is all that appears.
            this.SetStyle(ControlStyles.Opaque | ControlStyles.FixedWidth | ControlStyles.FixedHeight | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.images.IsEmpty)
            {
                using (SolidBrush brush = new SolidBrush(this.BackColor))
                using (Pen pen = new Pen(this.ForeColor))
                {
                    pe.Graphics.FillRectangle(brush, this.ClientRectangle);
                    pe.Graphics.DrawRectangle(pen, this.ClientRectangle);
                }
            }
            else
            {
                // The index is passed as stored; only negative values are clamped, in the
                // ImageIndex setter.
                this.images.Draw(pe.Graphics, this.ImageIndex);
            }
        }

        protected void OnImagesChanged()
        {
            this.UpdateRegion();
            this.Invalidate();
        }

        /// <summary>
        /// Does nothing while the set is empty, so a control without images keeps its current
        /// Region and Size.
        /// </summary>
        protected void UpdateRegion()
        {
            if (!this.images.IsEmpty)
            {
                if (this.HasRegion)
                {
                    // The region is built from the rectangle of the last image, with magenta as
                    // the see-through color. BitmapToRegion makes the region relative to that
                    // rectangle, so it lines up with the control's origin. RawImageSet must be a
                    // Bitmap, or the cast throws.
                    this.Region = BitmapToRegion.Convert((Bitmap) this.images.RawImageSet, this.images.ImageRectangle(this.images.ImageCount - 1), Color.Magenta);
                }
                else
                {
                    this.Region = null;
                    // Without a region, the control is resized to the size of one image.
                    this.Size = this.images.ImageSize;
                }
            }
        }

        [DefaultValue(false)]
        public bool HasRegion
        {
            get
            {
                return this.hasRegion;
            }
            set
            {
                // Stored before UpdateRegion runs, so the new choice takes effect at once.
                this.hasRegion = value;
                this.UpdateRegion();
            }
        }

        [Editor(typeof(ImageEditor), typeof(System.Drawing.Design.UITypeEditor)), Description("Resourcename of a imagestrip")]
        public string Images
        {
            get
            {
                return this.images.ResourceName;
            }
            set
            {
                this.images.ResourceName = value;
                this.OnImagesChanged();
            }
        }

        public int ImageCount
        {
            get
            {
                return this.images.ImageCount;
            }
            set
            {
                this.images.ImageCount = value;
                this.OnImagesChanged();
            }
        }

        [DefaultValue(false)]
        public int ImageIndex
        {
            get
            {
                return this.imageIndex;
            }
            set
            {
                // The comparison happens before clamping: setting -1 while the index is 0 still
                // passes, stores 0 and repaints.
                if (value != this.imageIndex)
                {
                    this.imageIndex = value;
                    if (this.imageIndex < 0)
                    {
                        this.imageIndex = 0;
                    }
                    this.Invalidate();
                }
            }
        }
    }
}
