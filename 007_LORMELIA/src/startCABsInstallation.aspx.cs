using System;
using System.Management;
using System.Configuration;
using System.Web.UI.WebControls;
using LORMELIA.Classes;

namespace LORMELIA
{
    public class startCABsInstallation : System.Web.UI.Page
    {
	    #region Public attributes
		/// <summary>
		/// Protected so the derived .aspx page can reach VieVersion and VSDKVersion.
		/// </summary>
		protected string VieVersion;
		protected string VSDKVersion;
		#endregion

        #region Webcontrols
		protected System.Web.UI.HtmlControls.HtmlLink cssPage;
		#endregion

		#region Event handlers
		/// <summary>
		/// The versions of the Video Engine and video SDK packages from the site's settings, with commas as the
		/// CAB object tags take them ("" when not set: the browser then installs any version once).
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			VieVersion = (ConfigurationManager.AppSettings["VieVersion"] ?? "").Replace('.', ',');
			VSDKVersion = (ConfigurationManager.AppSettings["VSDKVersion"] ?? "").Replace('.', ',');
			cssPage.Href = "style/template/" + Settings.templateName;
		}
		#endregion
    }
}
