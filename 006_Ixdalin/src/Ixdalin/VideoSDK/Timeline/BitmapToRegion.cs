/*
 * Turns the non-transparent pixels of one bitmap area into a Region. It scans each row and adds a
 * one-pixel-high rectangle for every run of pixels that differ from the transparency color.
 */
namespace Ixdalin.VideoSDK.Timeline
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    internal class BitmapToRegion
    {
        /// <summary>
        /// Private, so the class is only used through the static Convert.
        /// </summary>
        private BitmapToRegion()
        {
        }

        public static Region Convert(Bitmap bitmap, Rectangle bounds, Color transparencyColor)
        {
            int left;
            if (bitmap == null)
            {
                throw new ArgumentNullException("Bitmap", "Bitmap cannot be null!");
            }
            int boundsLeft = bounds.Left;
            int right = bounds.Right;
            int top = bounds.Top;
            int bottom = bounds.Bottom;
            GraphicsPath path = new GraphicsPath();
            for (int i = top; i < bottom; i++)
            {
                for (left = boundsLeft; left < right; left++)
                {
                    Color color = bitmap.GetPixel(left, i);
                    // Compared with ToArgb, so alpha counts too: a pixel with the same RGB but a
                    // different alpha is kept.
                    if (color.ToArgb() != transparencyColor.ToArgb())
                    {
                        int x = left;
                        while ((left < right) && (bitmap.GetPixel(left, i).ToArgb() != transparencyColor.ToArgb()))
                        {
                            left++;
                        }
                        // Coordinates are relative to the bounds origin. After the while loop,
                        // left sits on a transparent pixel or at right, so the for step passes
                        // over it. Example: with bounds left 10 and opaque pixels 11 and 12, the
                        // rectangle is (1, row, 2, 1).
                        Rectangle rect = new Rectangle(x - boundsLeft, i - top, left - x, 1);
                        path.AddRectangle(rect);
                    }
                }
            }
            Region region = new Region(path);
            path.Dispose();
            return region;
        }
    }
}
