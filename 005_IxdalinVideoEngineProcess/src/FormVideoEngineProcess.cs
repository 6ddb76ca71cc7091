/*
 * Hosts the video engine page in a browser control, sized across one or more monitors, and relays
 * the host client's commands into that page's script. The constructor reads the page address,
 * user, encrypted licenses and monitor arguments, places the window, watches a single BISClient
 * process, fills the page's window.external object and starts navigation. Other processes send XML
 * strings through WM_COPYDATA; WndProc hands each to MessageReceived, which routes on the root
 * element name to a handler whose int result goes back to the sender. A separate click-through
 * watermark form is created on load and kept on top of this window's bounds.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Ixdalin.VideoEngine.Process.Properties;
using Ixdalin.VideoEngine.VieIpc;
using Ixdalin.VideoEngine.VSDKControls;

namespace Ixdalin.VideoEngine.Process
{
  /// <summary>
  /// Main form of a %VideoEngine.Process.exe.
  /// </summary>
  public partial class FormVideoEngineProcess : Form
  {
    /// <summary>
    /// Pass phrase given with the license argument to TDES_Encryption.DecryptString in the
    /// constructor.
    /// </summary>
    private const string csPassPhrase = "<license-pass-phrase>";

    private string _videoEnginePath;
    private mshtml.HTMLWindow2 _htmlWindow;
    private LogManager _logManager;
    private External _external;
    private System.Diagnostics.Process _bisClientProcess;
    /// <summary>
    /// Created in OnLoad, so it is null during the constructor and while the constructor's Location
    /// and Size changes raise OnMove and OnResize.
    /// </summary>
    private FormWatermark _frmWatermark;
    /// <summary>
    /// UI debug form for special debugging.
    /// </summary>
    private FormDebugInformation _formDebugInformation;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormVideoEngineProcess"/> class.
    /// </summary>
    /// <param name="args">Arguments string[] with 0: VideoEngine URL, 1: user, 2: license string, 3: monitor number</param>
    public FormVideoEngineProcess(string[] args)
    {
      // Any exception below is logged and swallowed, so the form can still open with only part of
      // this setup done.
      InitializeComponent();
      string sOrigUserName;
      try
      {
        menuStrip1.Visible = false;

        _formDebugInformation = null;

        _videoEnginePath = args[0];
        _logManager = new LogManager(Resources.LogPath, Resources.LogName, _videoEnginePath);
        sOrigUserName = args[1];
        string sUserName = sOrigUserName;
        // A '#' in the user argument stands for a space, e.g. "Jo#Doe" becomes "Jo Doe".
        if (sOrigUserName.Contains("#"))
        {
          sUserName = sOrigUserName.Replace('#', ' ');
        }
        string sLicenses = args[2];
        int nTargetMonitor = Convert.ToInt32(args[3]);

        _logManager.WriteLine("Initializing VideoEngine.Process.exe with following arguments:");
        _logManager.WriteLine(string.Format("\tVideo Engine URL:\t{0}", _videoEnginePath));
        _logManager.WriteLine(string.Format("\t\tBIS user:\t{0}", sUserName));
        _logManager.WriteLine(string.Format("\t\tLicenses:\t{0}", sLicenses));
        _logManager.WriteLine(string.Format("\t\tTarget monitor:\t{0}", nTargetMonitor));

        // With one screen the window keeps an 800 x 488 client area, converted to a full window
        // size, and sits in the primary screen's bottom-right corner of the working area.
        Rectangle bounds = new Rectangle(0, 0, 800, 488);
        bounds.Location = new Point(bounds.X, bounds.Y);
        bounds.Size = SizeFromClientSize(new Size(bounds.Width, bounds.Height));
        Screen[] screens = Screen.AllScreens;
        // Sorting by left edge makes monitor numbers count from left to right, so 1 is the
        // leftmost screen.
        screens = screens.OrderBy(item => item.Bounds.X).ToArray();
        if (screens.Length == 1)
        {
            Screen sc = Screen.PrimaryScreen;
            Rectangle workingArea = sc.WorkingArea;
            bounds.X = workingArea.Right - bounds.Width;
            bounds.Y = sc.WorkingArea.Bottom - bounds.Height;
        }
        else
        {
          // The 1-based target is capped at the screen count, e.g. target 5 on 3 screens becomes
          // 3.
          if (nTargetMonitor > screens.Length)
          {
            nTargetMonitor = screens.Length;
          }
          Screen targetScreen = screens[nTargetMonitor - 1];
          int nMonitorNumber = 1;
          // The match ignores case, but the value is cut from the original path and ends at the
          // next '&' or at the end of the string.
          if (_videoEnginePath.ToLower().Contains("monitornumber"))
          {
            // "monitornumber=" is 14 characters long, so adding 14 puts the index at the first
            // character of the value.
            int nStartIndexMonitorNumberValue = _videoEnginePath.ToLower().IndexOf("monitornumber=") + 14;
            string sMonitorNumberValue = _videoEnginePath.Substring(nStartIndexMonitorNumberValue);
            if (sMonitorNumberValue.Contains("&"))
            {
              int nEndIndexMonitorNumberValue = sMonitorNumberValue.IndexOf("&");
              sMonitorNumberValue = sMonitorNumberValue.Substring(0, nEndIndexMonitorNumberValue);
            }
            nMonitorNumber = Convert.ToInt32(sMonitorNumberValue);
            // The span is capped at the screens from the target rightwards, e.g. 3 screens, target
            // 2, span 3: 2 + 2 = 4 > 3, so the span becomes 3 - 2 + 1 = 2.
            if ((nTargetMonitor + (nMonitorNumber - 1)) > screens.Length)
            {
              nMonitorNumber = screens.Length - nTargetMonitor + 1;
            }
          }
          Rectangle workingArea = targetScreen.WorkingArea;
          bounds = workingArea;
          // The width is the target's working width plus the full width of each extra screen to
          // its right. For example, 1920 + 1280 = 3200 for a span of 2 when the next screen is 1280
          // wide. The height stays at the target's working height.
          bounds.Width = workingArea.Width + screens.Skip(nTargetMonitor).Take(nMonitorNumber - 1).Sum(item => item.Bounds.Width);
        }
        Location = bounds.Location;
        Size = bounds.Size;

        // The window is tied to a BISClient process only when exactly one is running; with none or
        // several, nothing closes it automatically.
        System.Diagnostics.Process[] bisClientProcesses = System.Diagnostics.Process.GetProcessesByName("BISClient");
        if (bisClientProcesses.Length == 1)
        {
          _bisClientProcess = bisClientProcesses[0];
          // Exited is raised only while EnableRaisingEvents is true, and on this form's thread.
          _bisClientProcess.SynchronizingObject = this;
          _bisClientProcess.EnableRaisingEvents = true;
          _bisClientProcess.Exited += new EventHandler(_bisClientProcess_Exited);
        }

        // Only the first '&' token of the decrypted licenses goes on to SystemInfo, which stores
        // its values only when it splits on '_' into exactly three parts.
        string sDecryptedLicenses = TDES_Encryption.DecryptString(sLicenses, csPassPhrase);
        string[] licenseTokens = sDecryptedLicenses.Split(new char[] { '&' });
        string sDongleInfo = licenseTokens[0];

        InitializeTitleBar("Video Engine - " + args[0]);

        // The scripting object is set before navigation starts, so the page can reach
        // window.external as soon as it loads.
        InitializeExternalObject(sUserName, sDongleInfo);

        InitializeNavigation();
      }
      catch (Exception ex)
      {
        // If the failure happens before the LogManager exists, for example with a missing
        // argument, only the event log gets the entry.
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        if (_logManager != null)
        {
          _logManager.WriteLine(sEvent);
        }
      }
    }

    /// <summary>
    /// Incoming interprocess messages are received in <c>WndProc</c>.
    /// </summary>
    /// <param name="message">The message.</param>
    [SecuritySafeCritical]
    protected override void WndProc(ref Message message)
    {
      try
      {
        // For WM_COPYDATA the LParam points to a CopyDataStruct whose lpData is read as a
        // null-terminated UTF-16 string.
        switch (message.Msg)
        {
          case Win32._WM_COPYDATA:
            Win32.CopyDataStruct cds = (Win32.CopyDataStruct)Marshal.PtrToStructure(message.LParam, typeof(Win32.CopyDataStruct));
            string sData = Marshal.PtrToStringUni(cds.lpData);
            // MessageReceived's value becomes the reply to the sending process, 0 usually meaning
            // handled and 1 meaning failed or unknown.
            message.Result = (IntPtr)MessageReceived(sData);
            break;
          default:
            base.WndProc(ref message);
            break;
        }
      }
      catch (Exception ex)
      {
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        if (_logManager != null)
        {
          _logManager.WriteLine(sEvent);
        }
        // On an exception the sender still gets 1 as the reply.
        message.Result = (IntPtr)1;
      }
    }

    protected override void OnClosed(EventArgs e)
    {
      // Events are switched off and the handler removed before Close, so Exited can no longer call
      // into a form that is closing.
      if (_bisClientProcess != null)
      {
        _bisClientProcess.EnableRaisingEvents = false;
        _bisClientProcess.Exited -= new EventHandler(_bisClientProcess_Exited);
        _bisClientProcess.Close();
      }

      // The watermark is closed explicitly here rather than left to close on its own.
      if (_frmWatermark != null)
      {
        _frmWatermark.Close();
      }

      base.OnClosed(e);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // The watermark starts with this window's current bounds; OnMove and OnResize keep it
      // aligned after that.
      _frmWatermark = new FormWatermark();
      _frmWatermark.Location = Location;
      _frmWatermark.Size = Size;
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);

      if (_frmWatermark != null)
      {
        _frmWatermark.Size = Size;
        _frmWatermark.Invalidate(true);
      }
    }

    protected override void OnMove(EventArgs e)
    {
      base.OnMove(e);

      if (_frmWatermark != null)
      {
        _frmWatermark.Location = Location;
      }
    }

    private void webBrowserVideoEngine_Navigated(object sender, WebBrowserNavigatedEventArgs e)
    {
      // Taken again after every navigation, so it always refers to the window of the page that is
      // loaded now.
      _htmlWindow = (mshtml.HTMLWindow2)webBrowserVideoEngine.Document.Window.DomWindow;
    }

    private void _bisClientProcess_Exited(object sender, EventArgs e)
    {
      // Closing the form ends Application.Run in Program.Main, so the process ends when its
      // BISClient exits.
      Close();
    }

    private void debugToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
    {
      // CheckOnClick flips the mark by itself, so it is set from the debug form's real visibility
      // before the menu opens.
      if (_formDebugInformation != null)
      {
        showInformationToolStripMenuItem.Checked = _formDebugInformation.Visible;
      }
    }

    private void showInformationToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_formDebugInformation != null)
      {
        if (showInformationToolStripMenuItem.Checked)
        {
          _formDebugInformation.Show();
        }
        else
        {
          _formDebugInformation.Hide();
        }
      }
    }

    private int MessageReceived(string message)
    {
      try
      {
        _logManager.WriteLine(string.Format("Message received:\n{0}", message));

        if (_formDebugInformation != null)
        {
          _formDebugInformation.MessageReceived(message);
        }

        // Routing uses only the root element's name; a root with any other name falls through to
        // the final return 1.
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(message);
        switch (xmlDoc.DocumentElement.Name)
        {
          case "BringToFront":
            return BringVieToFront();
          case "BeforeExecuteCommand":
            return BeforeExecuteCommand(message);
          case "DeleteMessageCommand":
            return DeleteMessageCommand(message);
          case "ActiveMessageChanged":
            return ActiveMessageChanged(message);
          case "WatermarkSetEx":
            return WatermarkSetEx(message);
          default:
            break;
        }
      }
      catch (Exception ex)
      {
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        // This call has no null check, unlike the constructor and WndProc.
        _logManager.WriteLine(sEvent);
      }

      return 1;
    }

    [SecuritySafeCritical]
    private int BringVieToFront()
    {
      try
      {
        // Failures are logged here, and the sender still gets 0.
        DoBringToFront();
      }
      catch (Exception ex)
      {
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        _logManager.WriteLine(sEvent);
      }
      return 0;
    }

    [SecuritySafeCritical]
    private int BeforeExecuteCommand(string sBeforeExecuteCommandXml)
    {
      StringReader reader = null;
      int nResult = 1;
      try
      {
        // Renames every occurrence of "BeforeExecuteCommand", both tags included, so the root
        // matches the XmlRoot of Commands and each Command child deserializes into the array.
        sBeforeExecuteCommandXml = sBeforeExecuteCommandXml.Replace("BeforeExecuteCommand", "Commands");
        reader = new StringReader(sBeforeExecuteCommandXml);
        XmlSerializer deserializer = new XmlSerializer(typeof(Commands));
        Commands beforeExecuteCommand = (Commands)deserializer.Deserialize(reader);
        bool bInvokeResult = _external.mgt.InvokeBeforeExecuteCommand(webBrowserVideoEngine.Document, beforeExecuteCommand);
        // The page's handleS3T script decides the outcome: true gives 0 and brings the window
        // forward, while false, null or any exception gives 1.
        nResult = bInvokeResult ? 0 : 1;
        if (bInvokeResult)
        {
          DoBringToFront();
        }
      }
      catch (Exception ex)
      {
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        _logManager.WriteLine(sEvent);
      }
      finally
      {
        if (reader != null)
        {
          reader.Close();
        }
      }
      return nResult;
    }

    [SecuritySafeCritical]
    private int DeleteMessageCommand(string sDeleteMessageCommandXml)
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(sDeleteMessageCommandXml);
        // Takes the first AlarmID element at any depth; if there is none, InnerText throws, the
        // error is logged and the reply is still 0.
        string sAlarmID = xmlDoc.SelectSingleNode("//AlarmID").InnerText;
        _external.mgt.InvokeDeleteMessageCommand(webBrowserVideoEngine.Document, sAlarmID);
      }
      catch (Exception ex)
      {
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        _logManager.WriteLine(sEvent);
      }
      return 0;
    }

    [SecuritySafeCritical]
    private int ActiveMessageChanged(string sActiveMessageChangedXml)
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(sActiveMessageChangedXml);
        string sAlarmID = xmlDoc.SelectSingleNode("//AlarmID").InnerText;
        _external.mgt.InvokeActiveMessageChanged(webBrowserVideoEngine.Document, sAlarmID);
      }
      catch (Exception ex)
      {
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        _logManager.WriteLine(sEvent);
      }
      return 0;
    }

    [SecuritySafeCritical]
    private int WatermarkSetEx(string sWatermarkSetExXml)
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(sWatermarkSetExXml);
        string sWatermarkText = xmlDoc.SelectSingleNode("//WatermarkText").InnerText;
        // Nothing changes when the text matches what the watermark last stored.
        if (sWatermarkText != _frmWatermark.WatermarkText)
        {
          // An empty text hides the watermark and leaves its stored text unchanged.
          if (sWatermarkText.Length == 0)
          {
            _frmWatermark.Hide();
          }
          else
          {
            bool bIsVieActiveForm = (Form.ActiveForm == this);

            _frmWatermark.WatermarkText = sWatermarkText;
            // Shown as an owned window, so it stays above this form and is minimized and closed
            // along with it.
            _frmWatermark.Show(this);

            // Showing the watermark can move activation away, so this form is activated again only
            // when it was active before.
            if (bIsVieActiveForm)
            {
              Activate();
            }
          }
        }
      }
      catch (Exception ex)
      {
        XMLException xmlEx = new XMLException(ex);
        CultureInfo ci = CultureInfo.InvariantCulture;
        string sExceptionMessage = "Exception: " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + ". " + "\nException Details: {0} ";
        string sEvent = string.Format(ci, sExceptionMessage, xmlEx.ToString());
        WriteToEventLog(sEvent, EventLogEntryType.Error);
        _logManager.WriteLine(sEvent);
      }
      return 0;
    }

    //////// Form Initialization ////////

    private void InitializeTitleBar(string titleBarText)
    {
      Text = titleBarText;
    }

    private void InitializeExternalObject(string sUserName, string sLicenses)
    {
      _external = new External();
      _external.mgt.Initialize(sUserName, sLicenses);

      webBrowserVideoEngine.ObjectForScripting = _external;
    }

    private void InitializeNavigation()
    {
      Navigate();
    }

    //////// General Methods ////////

    private void Navigate()
    {
      webBrowserVideoEngine.Navigate(_videoEnginePath);
    }

    [SecuritySafeCritical]
    private void DoBringToFront()
    {
      // The foreground lock would normally keep this window from coming forward, so the input of
      // the current foreground window's thread is attached for the BringToFront call and detached
      // right after.
      IntPtr foregroundWindowHandle = Win32.GetForegroundWindow();
      IntPtr foregroundThreadId = Win32.GetWindowThreadProcessId(foregroundWindowHandle, IntPtr.Zero);

      IntPtr currentThreadId = Win32.GetCurrentThreadId();

      Win32.AttachThreadInput(foregroundThreadId, currentThreadId, true);
      BringToFront();
      Win32.AttachThreadInput(foregroundThreadId, currentThreadId, false);
    }

    private void WriteToEventLog(string sErrorMessage, EventLogEntryType entryType)
    {
      try
      {
        // Any failure to write the event entry is swallowed, so an error path that logs cannot
        // throw a second exception.
        EventLog.WriteEntry("VideoEngineProcess", sErrorMessage, entryType);
      }
      catch (Exception)
      {
        //throw out this one, it isn't important.
      }
    }
  }
}
