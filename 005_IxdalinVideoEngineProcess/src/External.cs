using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.Process
{
  /// <summary>
  /// System information class for %VideoEngine.Process.exe.
  /// </summary>
  [Guid("1E8D394B-1C61-4d97-8DF4-D9B26EFD8659")]
  [ComVisible(true)]
  [ProgId("SystemInfo")]
  public class SystemInfo
  {
    private Dictionary<string, string> _dongleInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="SystemInfo"/> class.
    /// </summary>
    public SystemInfo()
    {
      _dongleInfo = new Dictionary<string, string>(8);
    }

    /// <summary>
    /// Gets the 'dongle' information (as system parameters)
    /// </summary>
    /// <remarks>
    /// The underlying dictionary has three entries, indexed by:
    /// CCTVUSBKeyboard
    /// MaxNextGenVideoChannels
    /// MaxVREVideoChannels
    /// </remarks>
    /// <param name="attribute">key value for the 'dongle' information.</param>
    /// <returns></returns>
    public string dongleInfo(string attribute)
    {
      // An unknown key throws, and the calling page script sees it as an error.
      if (_dongleInfo.ContainsKey(attribute))
      {
        return _dongleInfo[attribute];
      }
      throw new ArgumentException(string.Format("Invalid dongle attribute: {0}", attribute), "attribute");
    }

    [ComVisible(false)]
    internal void Initialize(string sLicenses)
    {
      // Null, or anything other than three '_'-separated tokens, leaves the dictionary empty, and
      // every dongleInfo call then throws. "a_b_c" maps a, b, c to the three keys in order.
      if (sLicenses == null)
      {
        return;
      }

      string[] licenseTokens = sLicenses.Split(new char[] { '_' });

      if (licenseTokens.Length != 3)
      {
        return;
      }

      // Add throws if the keys already exist, so Initialize may run only once per instance.
      _dongleInfo.Add("CCTVUSBKeyboard", licenseTokens[0]);
      _dongleInfo.Add("MaxNextGenVideoChannels", licenseTokens[1]);
      _dongleInfo.Add("MaxVREVideoChannels", licenseTokens[2]);
    }
  }

  /// <summary>
  /// Javascript accessible class for %VideoEngine.Process.exe.
  /// </summary>
  [Guid("F2A62BC7-FDA9-4376-918A-995DCDC17B2E")]
  [ComVisible(true)]
  [ProgId("Mgt")]
  public class Mgt
  {
    private string _userName;
    private SystemInfo _systemInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="Mgt"/> class.
    /// </summary>
    public Mgt()
    {
      // userName stays empty until Initialize is called.
      _userName = "";
      _systemInfo = new SystemInfo();
    }

    /// <summary>
    /// Gets the current user's name.
    /// </summary>
    public string userName
    {
      get
      {
        return _userName;
      }
    }

    /// <summary>
    /// Provides access to the <c>SystemInfo</c> class.
    /// </summary>
    public SystemInfo systemInfo
    {
      get
      {
        return _systemInfo;
      }
    }

    /// <summary>
    /// Not implemented.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="functionName"></param>
    public void AttachEvent(string eventName, object functionName)
    {
      //empty, do nothing.
    }

    /// <summary>
    /// Not implemented.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="functionName"></param>
    public void DetachEvent(string eventName, object functionName)
    {
      //empty, do nothing.
    }

    /// <summary>
    /// Not implemented.
    /// </summary>
    /// <param name="helpFile"></param>
    /// <param name="command"></param>
    public void ShowHelp(string helpFile, long command)
    {
      MessageBox.Show("Not implemented.");
    }

    [ComVisible(false)]
    internal void Initialize(string sUserName, string sLicenses)
    {
      _userName = sUserName;
      _systemInfo.Initialize(sLicenses);
    }

    [ComVisible(false)]
    internal bool InvokeBeforeExecuteCommand(HtmlDocument document, Commands commands)
    {
      return OnBeforeExecuteCommand(document, commands);
    }

    [ComVisible(false)]
    internal void InvokeDeleteMessageCommand(HtmlDocument document, string sAlarmID)
    {
       OnDeleteMessageCommand(document, sAlarmID);
    }

    [ComVisible(false)]
    internal void InvokeActiveMessageChanged(HtmlDocument document, string sAlarmID)
    {
      OnActiveMessageChanged(document, sAlarmID);
    }

    private bool OnBeforeExecuteCommand(HtmlDocument document, object commands)
    {
      bool bStatus = false;

      // handleS3T is a global function of the loaded page. A null result counts as false. A
      // non-boolean result makes the cast throw.
      object result = document.InvokeScript("handleS3T", new object[] { commands });
      if (result != null)
      {
        bStatus = (bool)result;
      }
      return bStatus;
    }

    private void OnDeleteMessageCommand(HtmlDocument document, string sAlarmID)
    {
      document.InvokeScript("onDeleteMessage", new object[] { sAlarmID });
    }

    private void OnActiveMessageChanged(HtmlDocument document, string sAlarmID)
    {
      document.InvokeScript("onActiveMessageChanged", new object[] { sAlarmID });
    }
  }

  /// <summary>
  /// The page's <c>window.external</c> object for %VideoEngine.Process.exe.
  /// </summary>
  [ComVisible(true)]
  public class External
  {
    private Mgt _mgt;

    /// <summary>
    /// Initializes a new instance of the <see cref="External"/> class.
    /// </summary>
    public External()
    {
      _mgt = new Mgt();
    }

    /// <summary>
    /// Provides access to the <c>Mgt</c> class.
    /// </summary>
    public Mgt mgt
    {
      get
      {
        return _mgt;
      }
    }
  }
}
