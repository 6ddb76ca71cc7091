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

		protected void Page_Load(object sender, System.EventArgs e)
		{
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
