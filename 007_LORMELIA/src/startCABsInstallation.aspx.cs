using System;
using System.Management;
using System.Web.UI.WebControls;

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
		protected void Page_Load(object sender, EventArgs e)
		{
		}
		#endregion
    }
}
