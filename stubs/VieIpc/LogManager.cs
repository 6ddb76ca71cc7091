// Stand-in for the product's VieIpc library (not in this tree): the log file writer that 005 uses.
using System;
using System.Globalization;
using System.IO;

namespace Ixdalin.VideoEngine.VieIpc
{
  /// <summary>
  /// Appends time-stamped lines to the log file &lt;logPath&gt;/&lt;logName&gt;_yyyyMMdd.log. A relative or
  /// environment-variable path is taken under the temporary folder.
  /// </summary>
  public class LogManager
  {
    private readonly string _sLogFile;
    private readonly object _lock = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="LogManager"/> class and writes a header with the page URL.
    /// </summary>
    public LogManager(string logPath, string logName, string url)
    {
      string sFolder = Path.Combine(Path.GetTempPath(), Environment.ExpandEnvironmentVariables(logPath));
      Directory.CreateDirectory(sFolder);
      _sLogFile = Path.Combine(sFolder, logName + "_" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");
      WriteLine("==== Log of " + url);
    }

    /// <summary>
    /// Appends one time-stamped line.
    /// </summary>
    public void WriteLine(string text)
    {
      lock (_lock)
      {
        File.AppendAllText(_sLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + text + Environment.NewLine);
      }
    }
  }
}
