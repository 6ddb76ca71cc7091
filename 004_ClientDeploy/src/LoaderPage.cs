/*
 * Detects the client browser from the user agent and the browser capabilities, prints it, and
 * writes the loader OBJECT tag only for a supported IE version. The tag's codebase version comes
 * from the registry product version, and its parameters come from registry feature flags. Any
 * other browser, or an older IE, gets localized error text instead. Page_Load runs the base
 * OnPageLoad first, so LocRM and the client scripts exist when Output runs. A separate small page
 * returns the caller's address as plain text between "#" markers.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using System.Text.RegularExpressions;
using System.Resources;


using Microsoft.Win32;
using System.Management;


namespace ClientDeploy
{
    public class LoaderPage : BasePage
    {
        protected HtmlForm Form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            OnPageLoad(sender, e); // Call basepage onload first
        }

        protected string LoaderTitle()
        {
            return LocRM.GetString("LoaderTitle");
        }

        protected string GetLoaderCodebase()
        {
            string sCodebase = "Packages/loader.cab";
            string sclassVersion = GetProductVersionFromRegistry();
            string fileVersion = "";
            if (sclassVersion.Length != 0)
            {
                sclassVersion = sclassVersion.Replace('.', ',');
                fileVersion = "#version=" + sclassVersion;
            }
            sCodebase = sCodebase + fileVersion;

            return sCodebase;
        }


        /// <summary>
        /// Returns the token right after the pattern, cut at the first space, comma or semicolon.
        /// For example, "OPR/45.0.2552 ..." gives "45.0.2552". No match or any exception yields an
        /// empty string.
        /// </summary>
        private string BrowserVersionInfo(string sUserAgent, string sPattern)
        {
            string szInfo = string.Empty;
            try
            {
                Match m = Regex.Match(sUserAgent, sPattern, RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    string[] szOprInfo = Regex.Split(sUserAgent, sPattern);
                    if (szOprInfo.Length > 1)
                    {
                        char[] halt = { ' ', ',', ';' };
                        string[] pos = szOprInfo[1].Split(halt);
                        if (pos.Length > 0)
                        {
                            szInfo = pos[0];
                        }
                    }
                }
            }
            catch { }

            return szInfo;
        }


        protected void Output()
        {

            bool bValid = true;
            int nIEMajorVersion = 0;

            CenterText(LocRM.GetString("LoaderHeader1"), 4);
            CenterText(LocRM.GetString("LoaderHeader2"), 4);
            CenterText(LocRM.GetString("LoaderHeader3"), 4, "textLoaderHeader3");
            CenterText("-", 4);

            // check if IE6
            System.Web.HttpBrowserCapabilities browser = Request.Browser;
            String sBrowserName = LocRM.GetString("Browser") + " ";
            // The pattern matches one or two digits, a dot and one digit after "Trident/", and the
            // version extraction below depends on that shape.
            Match m = Regex.Match(Request.UserAgent ?? "", @"Trident\/\d{1,2}\.\d", RegexOptions.IgnoreCase); // FROM IE11 ON USER AGENT
            if (m.Success || browser.Browser == "IE")
            {
                // IE detected 
                int nDisplayVersion = browser.MajorVersion;
                if (m.Success)
                {
                    string szTrident = m.Groups[0].Value;
                    int nDotIndex = szTrident.IndexOf('.');
                    // Skips the eight characters of "Trident/" and reads up to the dot. For
                    // example, "Trident/7.0" gives 7, which is shown as version 11 after adding 4.
                    nIEMajorVersion = Convert.ToInt32(szTrident.Substring(8, nDotIndex - 8));
                    nDisplayVersion = nIEMajorVersion + 4;
                }

                sBrowserName = sBrowserName + "IE , " + LocRM.GetString("Version") + " " + Convert.ToString(nDisplayVersion);
            }
            else
            {
                string szBrowserInfo = string.Empty;
                string browserName = string.Empty;

                // Two browser names are taken from the capabilities as is. The others are found by
                // their "OPR/" and "Edge/" user-agent tokens, which also supply the version.
                if (browser.Browser.Equals("Firefox") || browser.Browser.Equals("Safari"))
                {
                    browserName = browser.Browser;
                }
                else
                {
                    string OPERA = "OPR/";
                    string EDGE = "Edge/";
                    Match opr = Regex.Match(Request.UserAgent ?? "", OPERA, RegexOptions.IgnoreCase);
                    Match edge = Regex.Match(Request.UserAgent ?? "", EDGE, RegexOptions.IgnoreCase);
                    if (opr.Success)
                    {
                        browserName = "Opera";
                        szBrowserInfo = BrowserVersionInfo(Request.UserAgent, OPERA);
                    }
                    else if (edge.Success)
                    {
                        browserName = "Edge";
                        szBrowserInfo = BrowserVersionInfo(Request.UserAgent, EDGE);
                    }
                    else
                    {
                        //not browser that we support, but we need to continue , since this web client is multi-platform
                        browserName = "Either " + browser.Browser + " Or other unidentified browser";
                    }
                }

                // Every non-IE branch is marked invalid, so these browsers are named but always
                // get the ErrorNoIE message and never the loader.
                bValid = false;

                string browserVersion = string.Empty;
                if (!string.IsNullOrEmpty(szBrowserInfo))
                {
                    browserVersion = szBrowserInfo;
                }
                else
                {
                    browserVersion = Request.Browser.Version;
                }

                // Name and version come from the request, so both are HTML encoded before
                // CenterText writes them unchanged.
                sBrowserName = sBrowserName + HttpUtility.HtmlEncode(browserName) + " , " + LocRM.GetString("Version") + " " + HttpUtility.HtmlEncode(browserVersion);
            }

            CenterText(sBrowserName, 4);

            // write warning for not supported IE versions
            bool writeLoader = false;
            string sIEVersionError = "";
            if (bValid)
            {
                // nIEMajorVersion is the Trident major number and is set only for Trident agents.
                // Either it or a capability major version above 5 enables the loader.
                if (browser.MajorVersion > 5 || nIEMajorVersion > 5)
                {
                    writeLoader = true;
                }
                else if (browser.MajorVersion == 5)
                {

                    // For example, version 5.0 is rejected with ErrorIE5, while 5.5 is accepted.
                    if (browser.MinorVersion < 0.5)
                    {
                        // Not supported IE5
                        sIEVersionError = LocRM.GetString("ErrorIE5");
                    }
                    else
                    {
                        writeLoader = true;
                    }
                }
                else if (browser.MajorVersion == 4)
                {
                    // Not supported IE4
                    sIEVersionError = LocRM.GetString("ErrorIE4");
                }
                else if (browser.MajorVersion == 3)
                {
                    // Not supported IE3
                    sIEVersionError = LocRM.GetString("ErrorIE3");
                }
                else
                {
                    // Major versions below 3 share the IE3 message.
                    sIEVersionError = LocRM.GetString("ErrorIE3");
                }
            }
            else
            {
                sIEVersionError = LocRM.GetString("ErrorNoIE");
            }

            // write object tag with loader attribute
            if (writeLoader)
            {
                bool bCanLog = true;
                // A missing or unreadable value falls back to false, so logging stays on by
                // default.
                bCanLog = !GetFeatureStatusFromRegistry(@"SOFTWARE\Security Systems\Platform\ITSec\", @"LogDisabled", false);
                bool bIsLayerOnStates = false;
                bIsLayerOnStates = GetFeatureStatusFromRegistry(@"SOFTWARE\Security Systems\Platform\", @"LayerOnStates", false);

                bool bIsSSL = false;
                // Checks the scheme of the current request, so the loader parameter tells whether
                // the page came over HTTPS.
                if (System.Web.HttpContext.Current.Request.Url.Scheme == "https"){
                    bIsSSL = true;
                }
                
                // The boolean parameters are written with bool.ToString, so their values are
                // "True" or "False".
                string sObjectHTML = "<object classid=\"clsid:DBF8FB2C-6470-4831-9E3C-30F6EE8770E2\" width=\"1\" height=\"1\" codebase=\"" + GetLoaderCodebase() + "\">"
                    + "<param name=\"CanLog\" value=\"" + bCanLog.ToString() + "\">"
                    + "<param name=\"IsSSL\" value=\"" + bIsSSL.ToString() + "\">"
                    + "<param name=\"IsLayerOnStates\" value=\"" + bIsLayerOnStates.ToString() + "\">"
                    + "</object>";

                // The blink script runs before the OBJECT tag is written, and it targets the
                // header paragraph given that id above.
                WriteScriptToClient("blinkText('textLoaderHeader3')");
                Response.Write(sObjectHTML);

            }
            else
            {
                // write error informations to the client
                if (bValid) CenterText(LocRM.GetString("ErrorBrowser1"), 4);
                // ErrorBrowser1 appears only for IE versions that are too old. Every rejected
                // browser gets ErrorBrowser2 and its specific message.
                CenterText(LocRM.GetString("ErrorBrowser2"), 4);

                CenterText(sIEVersionError, 4);
            }
        }

        /// <summary>
        /// Reads a registry value as a string and parses it as a boolean. A missing key leaves rk
        /// null, so GetValue throws, and a non-string value fails the cast; both cases return the
        /// default.
        /// </summary>
        private static bool GetFeatureStatusFromRegistry(string pRegPath, string pRegKey, bool pDefaultRegStatus)
        {
            bool featureStatus = pDefaultRegStatus;
            RegistryKey rk;
            try
            {
                using (rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pRegPath, false))
                {
                    // A missing value yields the default's text, "True" or "False", which then
                    // parses back to the default.
                    string sValue = (string)rk.GetValue(pRegKey, pDefaultRegStatus.ToString());
                    // When the text does not parse, TryParse sets featureStatus to false, whatever
                    // the default was.
                    Boolean.TryParse(sValue, out featureStatus);
                }
            }
            catch
            {
                return pDefaultRegStatus;
            }

            return featureStatus;
        }

        /// <summary>
        /// Writes only the three header lines, without the id that Output gives the third one.
        /// </summary>
        protected void Output_CheckComponents()
        {

            CenterText(LocRM.GetString("LoaderHeader1"), 4);
            CenterText(LocRM.GetString("LoaderHeader2"), 4);
            CenterText(LocRM.GetString("LoaderHeader3"), 4);

        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }

    public class wsGetIpAddress : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Response.ContentType = "text/plain";
            // The address is wrapped in "#IP#" and "#" so that a reader can pick it out of the
            // plain-text body.
            Response.Output.Write("#IP#" + Request.UserHostAddress + "#");
        }
    }
}
