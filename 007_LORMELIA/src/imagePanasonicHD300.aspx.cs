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
	/// <summary>
	/// Derives from imageBase rather than directly from Page.
	/// </summary>
	public class imagePanasonicHD300: imageBase
	{
        protected System.Web.UI.HtmlControls.HtmlLink cssPage; 
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.HtmlControls.HtmlImage imgCameraIcon;
        protected System.Web.UI.HtmlControls.HtmlImage btnRemoveFrame;
        #region Dynamic settings
        protected string DynamicSettings;
        #endregion

		/// <summary>
		/// The live image of a camera of this type, fetched by the page's script from videoUrl (channel, 1 if
		/// missing) with the credentials of userName and password.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			cssPage.Href = getPathWebsite() + "/style/template/" + getTemplateName();
			imgCameraIcon.Src = getPathWebsite() + "/images/camera_panasonichd300_16.png";
			imgCameraIcon.Alt = deviceConfig.displayName;
			lblHeader.Text = deviceConfig.displayName;
			btnRemoveFrame.Visible = pageLayout == PageLayout.OSD;
			btnRemoveFrame.Alt = getString("ttBtnRemoveFrame");
			string videoUrl = deviceConfig.videoUrl ?? "";
			DynamicSettings = "<script type=\"text/javascript\"> CameraUrl = \"" + HttpUtility.JavaScriptStringEncode(videoUrl + (videoUrl.IndexOf('?') < 0 ? "?" : "&") + "channel=" + HttpUtility.UrlEncode(Request.QueryString["channel"] ?? "1")) + "\"; </script>";
		}

		/// <summary>
		/// Protected so the derived .aspx page can call it: the Basic credentials (base64 of user:password), or ""
		/// without a user.
		/// </summary>
		protected string getCredentials()
		{
			if (string.IsNullOrEmpty(deviceConfig.userName))
				return "";
			return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(deviceConfig.userName + ":" + (Request.QueryString["password"] ?? "")));
		}
	}
}
