using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ixdalin.VideoEngine.VSDKPTZModels;

using LORMELIA;
using LORMELIA.Classes;
using Ixdalin.VideoEngine;
using LORMELIA.RCService;

namespace LORMELIA
{
	/// <summary>
	/// Summary description for imageVSDKviewer.
	/// </summary>
	public class imageVSDKviewer : System.Web.UI.Page
	{

        /// <summary>
        /// The same page strings as imageVSDK plus WsClientObject. This class derives from Page,
        /// not imageBase.
        /// </summary>
        protected string DynamicSettings;
        protected string CameoObject;
        protected string WsClientObject;

		/// <summary>
		/// Writes 001's CameoControl for the camera of the parameters url, progId and camera, checking its
		/// licences at this site's wsLicenseChecker. Playback, audio, PTZ and export are on when the request
		/// (by default the site's setting of the same name, else on) asks for them and they are licensed.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			string sSite = Request.Url.GetLeftPart(UriPartial.Authority) + Request.ApplicationPath.TrimEnd('/');
			bool bPlayback = GetBoolParameter("playback", GetBoolSetting("playback", true)) && IsLicensed(LicenseClassification.Playback);
			bool bAudio = GetBoolParameter("audio", GetBoolSetting("audio", true)) && IsLicensed(LicenseClassification.Audio);
			bool bPTZ = GetBoolParameter("ptz", GetBoolSetting("ptz", true)) && IsLicensed(LicenseClassification.PTZ);
			bool bExport = GetBoolParameter("export", GetBoolSetting("export", true)) && IsLicensed(LicenseClassification.Export);

			CameoObject = "<object id=\"Cameo\" classid=\"clsid:12EDBA54-086D-41BD-A432-1E9C8793E50C\" width=\"" + GetIntParameter("width", 640) + "\" height=\"" + GetIntParameter("height", 480) + "\">"
				+ "<param name=\"LicenseCheckerUrl\" value=\"" + sSite + "/wsLicenseChecker.aspx\" />"
				+ "<param name=\"KeepAspectRatio\" value=\"" + GetBoolParameter("keepAspectRatio", GetBoolSetting("keepAspectRatio", true)) + "\" />"
				+ "<param name=\"EnableOverlay\" value=\"" + GetBoolParameter("overlay", false) + "\" />"
				+ "<param name=\"EnableInWinPTZ\" value=\"" + bPTZ + "\" /></object>";

			// The web service client uploads exported media to the site.
			if (bExport)
				WsClientObject = "<object id=\"WsClient\" classid=\"clsid:32816385-807F-43C5-B18B-EB80B589FCF0\"><param name=\"WebServiceUrl\" value=\"" + sSite + "\" /></object>";

			DynamicSettings = "<script type=\"text/javascript\">" + AssignVariable("PlaybackEnabled", bPlayback) + AssignVariable("AudioEnabled", bAudio)
				+ AssignVariable("PTZEnabled", bPTZ) + AssignVariable("ExportEnabled", bExport)
				+ "ConnectionUrl = \"" + HttpUtility.JavaScriptStringEncode(Request.QueryString["url"]) + "\"; ProgId = \"" + HttpUtility.JavaScriptStringEncode(Request.QueryString["progId"])
				+ "\"; Camera = \"" + HttpUtility.JavaScriptStringEncode(Request.QueryString["camera"]) + "\";</script>";
		}

        /// <summary>
        /// Each Get helper takes a default value that stands in when the named value is not
        /// supplied.
        /// </summary>
        private bool GetBoolParameter(string name, bool defaultValue)
        {
            return (bool)DeviceConfiguration.getParameter(Request.QueryString, name, typeof(bool), defaultValue);
        }

        /// <summary>
        /// A script statement setting the variable sName to bValue.
        /// </summary>
        protected string AssignVariable(string sName, bool bValue)
            {
                return sName + " = " + (bValue ? "true" : "false") + "; ";
            }

        private int GetIntParameter(string name, int defaultValue)
        {
            return (int)DeviceConfiguration.getParameter(Request.QueryString, name, typeof(int), defaultValue);
        }

        /// <summary>
        /// A setting of the site's web.config (appSettings).
        /// </summary>
        private bool GetBoolSetting(string name, bool defaultValue)
        {
            return (bool)DeviceConfiguration.getParameter(ConfigurationManager.AppSettings, name, typeof(bool), defaultValue);
        }

        /// <summary>
        /// Whether the site's licence, as wsLicenseChecker last judged it, allows the feature; not before
        /// any judgement.
        /// </summary>
        private bool IsLicensed(LicenseClassification classification)
        {
            return VMSClient.Current != null && VMSClient.Current.isLicensed;
        }
    }
}
