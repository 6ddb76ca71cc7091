using System;
using System.Collections.Specialized;
using System.Resources;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;
using Ixdalin.VideoEngine.VSDKControls;

namespace LORMELIA
{
	public class wsLicenseChecker : System.Web.UI.Page
	{
		/// <summary>
		/// The pass phrase of the licence checks; the same as the client's (001's LicenseManager).
		/// </summary>
		private const string csPassPhrase = "<license-pass-phrase>";

		/// <summary>
		/// Answers a licence request of the video controls: cryptString holds "ChannelName=..&amp;DeviceLocation=..&amp;random=N",
		/// encrypted and with '=', '/' and '+' replaced by '-', '_' and '*'; FeatureType is the feature's number.
		/// The answer is "OK|N" or the licence warning and N, encrypted. A request that cannot be read gets
		/// status 400 and no licence.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Logger logger = new Logger(this);
			logger.LogRequest(Request);
			Response.ContentType = "text/plain";
			try
			{
				string sRequest = TDES_Encryption.DecryptString(Request.QueryString["cryptString"].Replace('-', '=').Replace('_', '/').Replace('*', '+'), csPassPhrase);
				NameValueCollection values = HttpUtility.ParseQueryString(sRequest);
				analyzeLicense(Settings.licenseKey, Request.QueryString["FeatureType"], Settings.hostId);
				string sAnswer = VMSClient.Current.isLicensed ? "OK" : new ResourceManager("LORMELIA.Classes.Texts", typeof(wsLicenseChecker).Assembly).GetString("msgLicenseRefused");
				logger.logMessage("Licence of " + values["ChannelName"] + " at " + values["DeviceLocation"] + " for feature " + Request.QueryString["FeatureType"] + ": " + sAnswer);
				Response.Write(TDES_Encryption.EncryptString(sAnswer + "|" + values["random"], csPassPhrase));
			}
			catch (Exception ex)
			{
				logger.LogException(ex);
				Response.StatusCode = 400;
				Response.Write("Invalid licence request");
			}
		}

		private void analyzeLicense(string licenseKey, string featureKey, string hostId)
		{
			// Replaces the shared VMSClient.Current with the result for these three inputs. Any
			// earlier value is overwritten.
			LORMELIA.Classes.VMSClient.Current = VMSClient.analyzeLicenseString(licenseKey, featureKey, hostId);
		}
	}
}
