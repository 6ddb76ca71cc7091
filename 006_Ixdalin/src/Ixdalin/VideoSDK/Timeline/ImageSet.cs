namespace Ixdalin.VideoSDK.Timeline
{
    using System;
    using System.Drawing;

    /// <summary>
    /// An image strip: one image from the resources (TLAppearance.GetImage, by the name without
    /// its prefix) cut into ImageCount frames of equal width, side by side.
    /// </summary>
    public class ImageSet
    {
        private string resourceName;
        private Image image;
        private int imageCount = 1;

        public bool IsEmpty
        {
            get { return this.image == null; }
        }

        public string ResourceName
        {
            get { return this.resourceName; }
            set
            {
                this.resourceName = value;
                this.image = string.IsNullOrEmpty(value) ? null : TLAppearance.GetImage(value);
            }
        }

        /// <summary>
        /// Number of frames in the strip, at least 1.
        /// </summary>
        public int ImageCount
        {
            get { return this.imageCount; }
            set { this.imageCount = Math.Max(1, value); }
        }

        public Image RawImageSet
        {
            get { return this.image; }
        }

        public Size ImageSize
        {
            get { return new Size(this.image.Width / this.imageCount, this.image.Height); }
        }

        public Rectangle ImageRectangle(int index)
        {
            Size size = this.ImageSize;
            return new Rectangle(index * size.Width, 0, size.Width, size.Height);
        }

        /// <summary>
        /// Draws the frame at the top left; an index past the last frame draws the last one.
        /// </summary>
        public void Draw(Graphics g, int index)
        {
            Rectangle source = this.ImageRectangle(Math.Min(index, this.imageCount - 1));
            g.DrawImage(this.image, new Rectangle(Point.Empty, source.Size), source, GraphicsUnit.Pixel);
        }
    }
}
