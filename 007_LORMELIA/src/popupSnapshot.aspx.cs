/*
 * Shows one snapshot with its details taken from the request. The parameters camera, time,
 * computer and source fill labels, HTML-encoded, or "-" when missing. The image parameter becomes
 * the image source, with images/blank.png as the fallback.
 */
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
	public class popupSnapshot : System.Web.UI.Page
	{
		#region Public attributes
		protected string DynamicSettings;
		#endregion

		#region Web controls
		protected System.Web.UI.HtmlControls.HtmlLink cssPage;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl h1Caption;
		protected System.Web.UI.WebControls.Label lblCameraName;
		protected System.Web.UI.WebControls.Label lblCameraNameValue;
		protected System.Web.UI.WebControls.Label lblTime;
		protected System.Web.UI.WebControls.Label lblTimeValue;
		protected System.Web.UI.WebControls.Label lblComputer;
		protected System.Web.UI.WebControls.Label lblSource;
		protected System.Web.UI.WebControls.Label lblSourceValue;
		protected System.Web.UI.HtmlControls.HtmlImage imgSnapshot;
		protected System.Web.UI.WebControls.Button btnPrint;
		#endregion

		#region Event handlers
		/// <summary>
		/// Shows the snapshot (parameter image) with the parameters camera, time, computer and source.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			cssPage.Href = "style/template/" + Settings.templateName;
			lblCameraNameValue.Text = formatValue(Request["camera"]);
			lblTimeValue.Text = formatValue(Request["time"]);
			// This adds to the label's existing text instead of replacing it.
			lblComputer.Text += formatValue(Request["computer"]);
			lblSourceValue.Text = formatValue(Request["source"]);
			// The URL is used as given; only a missing parameter, not an empty one, falls back to
			// the blank image.
			imgSnapshot.Src = Request["image"] ?? "images/blank.png";
		}
		#endregion

		#region Private methods
		private string formatValue(string value)
		{
			// Example: "A&B" becomes "A&amp;B"; null or "" becomes "-".
			return string.IsNullOrEmpty(value) ? "-" : HttpUtility.HtmlEncode(value);
		}
		#endregion
	}
}
