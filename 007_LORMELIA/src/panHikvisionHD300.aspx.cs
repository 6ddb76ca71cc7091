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

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Protected so the derived .aspx page can call it.
		/// </summary>
		protected string getCredentials()
		{
            return default(string);
		}
	}
}
