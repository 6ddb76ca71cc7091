using System;
using System.Security;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.Process
{
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      // This must run before any window is created, or it throws.
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new FormVideoEngineProcess(args));
    }
  }
}
