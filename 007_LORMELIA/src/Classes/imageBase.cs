using System;
using System.Drawing;
using System.Resources;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LORMELIA.Classes
{
	/// <summary>
	/// The base of the camera frames: before the page's Load handlers run, it reads the device configuration
	/// and the frame's own parameters from the request and calls ReadParameters.
	/// </summary>
	public class imageBase : Page
	{
		private static readonly ResourceManager _texts = new ResourceManager("LORMELIA.Classes.Texts", typeof(imageBase).Assembly);

		#region Web controls
		protected Label lblHeader;
		protected Label lblDeviceIP;
		#endregion

		#region Frame settings
		protected DeviceConfiguration deviceConfig;
		protected Logger logger;
		protected bool showQualityLevel;
		/// <summary>
		/// Set when the page is shown as a camera frame: errors are then shown in the browser too.
		/// </summary>
		protected bool cameraFrame;
		/// <summary>
		/// The size the video is scaled to (parameters width and height).
		/// </summary>
		protected Size cameraOutput;
		protected PageLayout pageLayout;
		#endregion

		/// <summary>
		/// Runs before the Load event, so also for pages whose OnInit does not call base.OnInit.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			logger = new Logger(this);
			deviceConfig = new DeviceConfiguration(Request.QueryString);
			cameraFrame = (bool)DeviceConfiguration.getParameter(Request.QueryString, "cameraFrame", typeof(bool), false);
			pageLayout = (PageLayout)DeviceConfiguration.getParameter(Request.QueryString, "layout", typeof(PageLayout), PageLayout.Standard);
			cameraOutput = new Size((int)DeviceConfiguration.getParameter(Request.QueryString, "width", typeof(int), 0), (int)DeviceConfiguration.getParameter(Request.QueryString, "height", typeof(int), 0));
			ReadParameters();
			base.OnLoad(e);
		}

		/// <summary>
		/// Reads the page's own parameters; deviceConfig and logger are set when it runs.
		/// </summary>
		protected virtual void ReadParameters()
		{
		}

		/// <summary>
		/// The localized text of key from Texts.resx, or null when there is none.
		/// </summary>
		protected string getString(string key)
		{
			return _texts.GetString(key);
		}

		/// <summary>
		/// The http URL of a server given as a URL or host name; without one, the web server itself.
		/// </summary>
		protected string getServerUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				url = Request.Url.Host;
			int iScheme = url.IndexOf("://");
			return "http://" + (iScheme < 0 ? url : url.Substring(iScheme + 3));
		}

		/// <summary>
		/// The site's virtual path, without a trailing slash ("" at the root).
		/// </summary>
		protected string getPathWebsite()
		{
			return Request.ApplicationPath.TrimEnd('/');
		}

		/// <summary>
		/// The absolute URL of the site, where the browser loads the player from.
		/// </summary>
		protected string getServerPath()
		{
			return Request.Url.GetLeftPart(UriPartial.Authority) + getPathWebsite() + "/";
		}

		/// <summary>
		/// The style sheet under style/template/ that the site's settings name.
		/// </summary>
		protected string getTemplateName()
		{
			return Settings.templateName;
		}
	}
}
