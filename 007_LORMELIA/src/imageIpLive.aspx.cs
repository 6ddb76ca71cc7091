using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;

namespace LORMELIA
{
	public class imageIpLive: imageBase
	{
       protected System.Web.UI.HtmlControls.HtmlImage btnRemoveFrame;
	   #region Dynamic settings
		/// <summary>
		/// Protected so the derived .aspx page can reach it.
		/// </summary>
		protected string DynamicStyle;
		#endregion

		/// <summary>
		/// The live image of an IP camera, loaded by the browser straight from videoUrl (a JPEG or MJPEG URL) and
		/// scaled to width x height when given.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			btnRemoveFrame.Visible = pageLayout == PageLayout.OSD;
			btnRemoveFrame.Alt = getString("ttBtnRemoveFrame");
			lblHeader.Text = deviceConfig.displayName;
			DynamicStyle = "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + getPathWebsite() + "/style/template/" + getTemplateName() + "\" />\n";
			if (cameraOutput.Width > 0 && cameraOutput.Height > 0)
				DynamicStyle += "<style type=\"text/css\"> img.live { width: " + cameraOutput.Width + "px; height: " + cameraOutput.Height + "px; } </style>\n";
			if (string.IsNullOrEmpty(deviceConfig.videoUrl))
				logger.logMessage("no videoUrl: " + Request.RawUrl);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so anything it attaches is in place when
		/// the Init event is raised.
		/// </summary>
		protected override void OnInit(EventArgs e){InitializeComponent();
			base.OnInit(e);}
		private void InitializeComponent(){}
		#endregion
	}
}
