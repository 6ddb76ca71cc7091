/*
 * Draws a semi-transparent text overlay that lies over the main window and lets mouse input pass
 * through to it. The main form sets WatermarkText, shows and hides it, and keeps its location and
 * size matched; OnPaint then fits the text to the painted area.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Security;
using Ixdalin.VideoEngine.VieIpc;

namespace Ixdalin.VideoEngine.Process
{
  /// <summary>
  /// Watermark form class.
  /// </summary>
  public partial class FormWatermark : Form
  {
    /// <summary>
    /// Extended window styles added in OnShown: layered plus transparent makes the window ignore
    /// mouse hits, so clicks reach the window below.
    /// </summary>
    private const int WS_EX_LAYERED = 0x80000;
    private const int WS_EX_TRANSPARENT = 0x20;

    private string _sWatermarkText;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormWatermark"/> class.
    /// </summary>
    public FormWatermark()
    {
      InitializeComponent();
      // Pixels in the background color become fully transparent, so only the text shows, at the
      // designer's 33% opacity.
      TransparencyKey = BackColor;
      _sWatermarkText = "";
    }

    internal string WatermarkText
    {
      get
      {
        return _sWatermarkText;
      }

      set
      {
        _sWatermarkText = value;
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      Brush watermarkBrush = new SolidBrush(Color.FromArgb(255, 0, 255));
      float fFontSize = 9;
      Font watermarkFont = new Font(FontFamily.GenericSansSerif, fFontSize, FontStyle.Regular, GraphicsUnit.Point);
      Font watermarkFontOld = (Font)watermarkFont.Clone();
      SizeF sizeWatermarkText = e.Graphics.MeasureString(_sWatermarkText, watermarkFont);
      // Grows the font one point at a time from 9 until the text reaches 95% of the clip height or
      // width; watermarkFontOld keeps the previous size, so if 40 pt is the first size too big,
      // the text is drawn at 39 pt.
      while (sizeWatermarkText.Height < e.ClipRectangle.Height * 0.95 && sizeWatermarkText.Width < e.ClipRectangle.Width * 0.95)
      {
        watermarkFontOld.Dispose();
        watermarkFontOld = (Font)watermarkFont.Clone();

        fFontSize += 1;

        watermarkFont.Dispose();
        watermarkFont = new Font(FontFamily.GenericSansSerif, fFontSize, FontStyle.Regular, GraphicsUnit.Point);
        sizeWatermarkText = e.Graphics.MeasureString(_sWatermarkText, watermarkFont);
      }

      PointF point = new PointF(0, 0);
      // The centre of the clip rectangle, used with centre alignment on both axes to center the
      // text.
      point.X = e.ClipRectangle.Left + ((e.ClipRectangle.Width) / 2);
      point.Y = e.ClipRectangle.Top + ((e.ClipRectangle.Height) / 2);

      StringFormat drawFormat = new StringFormat();
      drawFormat.Alignment = StringAlignment.Center;
      drawFormat.LineAlignment = StringAlignment.Center;
      // Single-bit rendering draws no anti-aliased edge pixels, which would mix with the
      // background color and not be made transparent by TransparencyKey.
      e.Graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
      e.Graphics.DrawString(_sWatermarkText, watermarkFontOld, watermarkBrush, point, drawFormat);

      drawFormat.Dispose();
      watermarkFontOld.Dispose();
      watermarkFont.Dispose();
      watermarkBrush.Dispose();
    }

    [SecuritySafeCritical]
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // The flags are ORed into the existing extended style, so the styles set by the Form are
      // kept.
      int extendedStyles = Win32.GetWindowLong(Handle, Win32.GWL.ExStyle);
      extendedStyles = extendedStyles | WS_EX_LAYERED | WS_EX_TRANSPARENT;
      Win32.SetWindowLong(Handle, Win32.GWL.ExStyle, extendedStyles);
    }
  }
}
