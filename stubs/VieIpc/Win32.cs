// Stand-in for the product's VieIpc library (not in this tree): its user32/kernel32 declarations, which do not
// exist under Mono. X11 has one WinForms UI thread and no input queues to join, so the thread calls answer with
// managed thread ids, and the window styles are kept per window in memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.VieIpc
{
  public static class Win32
  {
    public const int _WM_COPYDATA = 0x004A;

    /// <summary>
    /// Index of a window value for GetWindowLong/SetWindowLong.
    /// </summary>
    public enum GWL
    {
      ExStyle = -20
    }

    /// <summary>
    /// COPYDATASTRUCT: the data of a WM_COPYDATA message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CopyDataStruct
    {
      public IntPtr dwData;
      public int cbData;
      public IntPtr lpData;
    }

    private static readonly Dictionary<KeyValuePair<IntPtr, GWL>, int> _windowLongs = new Dictionary<KeyValuePair<IntPtr, GWL>, int>();

    public static IntPtr GetForegroundWindow()
    {
      Form form = Form.ActiveForm;
      return form != null ? form.Handle : IntPtr.Zero;
    }

    public static IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId)
    {
      return hWnd == IntPtr.Zero ? IntPtr.Zero : GetCurrentThreadId();
    }

    public static IntPtr GetCurrentThreadId()
    {
      return (IntPtr)Thread.CurrentThread.ManagedThreadId;
    }

    public static bool AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, bool fAttach)
    {
      return idAttach != IntPtr.Zero && idAttachTo != IntPtr.Zero;
    }

    public static int GetWindowLong(IntPtr hWnd, GWL nIndex)
    {
      lock (_windowLongs)
      {
        int value;
        _windowLongs.TryGetValue(new KeyValuePair<IntPtr, GWL>(hWnd, nIndex), out value);
        return value;
      }
    }

    public static int SetWindowLong(IntPtr hWnd, GWL nIndex, int dwNewLong)
    {
      lock (_windowLongs)
      {
        int previous = GetWindowLong(hWnd, nIndex);
        _windowLongs[new KeyValuePair<IntPtr, GWL>(hWnd, nIndex)] = dwNewLong;
        return previous;
      }
    }
  }
}
