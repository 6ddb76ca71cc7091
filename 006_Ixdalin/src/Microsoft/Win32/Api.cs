using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Win32
{
	/// <summary>
	/// A rectangle in the Win32 layout (left, top, right, bottom).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public RECT(Rectangle rectangle)
		{
			this.left = rectangle.Left;
			this.top = rectangle.Top;
			this.right = rectangle.Right;
			this.bottom = rectangle.Bottom;
		}
	}

	/// <summary>
	/// Windows helpers of the timeline. There is no user32 here, so they are written in managed
	/// code against the WinForms control of the window handle.
	/// </summary>
	public class Api
	{
		/// <summary>
		/// Scrolls the contents of the window. The control has already moved its view, so with
		/// SW_INVALIDATE it is redrawn whole, which shows the contents scrolled. Returns 1
		/// (SIMPLEREGION), or 0 (ERROR) for a handle that is no control.
		/// </summary>
		public static int ScrollWindowEx(IntPtr hWnd, int dx, int dy, RECT prcScroll, RECT prcClip, int hrgnUpdate, RECT prcUpdate, int flags)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
			{
				return 0;
			}
			if ((flags & (int)ScrollFlags.SW_INVALIDATE) != 0)
			{
				control.Invalidate();
			}
			return 1;
		}
	}
}
