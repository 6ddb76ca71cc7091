/*
 * Serves an empty page in the site's template style: on load it builds a stylesheet link from
 * Settings.templateName into DynamicStyle.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using LORMELIA.Classes;

namespace LORMELIA
{
 public class  blank:System.Web.UI.Page
	{
		#region Dynamic Settings
		protected string DynamicStyle;
		#endregion

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// An empty frame in the site's template style.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			// The template name goes into the href without encoding, as a file name under
			// style/template/.
			DynamicStyle = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style/template/" + Settings.templateName + "\" />";
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e){InitializeComponent();
       base.OnInit(e);}
		private void InitializeComponent(){}
		#endregion
    }
}
