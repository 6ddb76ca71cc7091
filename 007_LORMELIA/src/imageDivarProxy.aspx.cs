using System;
using System.ComponentModel;
using System.Security.Policy;

using System.Drawing.Imaging;

using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;

namespace LORMELIA
{
    /// <summary>
    /// Derives straight from Page, so the imageBase ReadParameters step does not run for this page.
    /// </summary>
    public class imageDivarProxy : System.Web.UI.Page
    {
        protected string DynamicStyle;
        protected string passwordString;
        protected string DynamicSettings;
        protected string getLocaleDateFunction;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {

            // Page_Load is attached here directly. base.OnInit is not called.
            this.Load += new System.EventHandler(this.Page_Load);
        }

        void InitializeComponent()
        {
        }
    #endregion
    }
}
