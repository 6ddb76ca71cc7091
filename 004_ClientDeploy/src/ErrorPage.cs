using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using System.Resources;


using Microsoft.Win32;
using System.Management;


namespace ClientDeploy
{
    public class ErrorPage : BasePage
    {
        protected HtmlForm Form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            OnPageLoad(sender, e); // Call basepage onload first
        }

        /// <summary>
        /// Page with the error headers and a link back to the loader.
        /// </summary>
        protected void Output_ErrorComponents()
        {

            CenterText(LocRM.GetString("ErrorHeader1"), 4);
            CenterText(LocRM.GetString("ErrorHeader2"), 4);

            // The link is relative, so loader.aspx must sit in the same folder as this page. The
            // resource text is written as HTML.
            string sRetryLink = "<a href=\"loader.aspx\" style='color:#ffffff;font:bold 14 Arial'>";
            sRetryLink += LocRM.GetString("ErrorRetryLink");
            sRetryLink += "</a>";

            // Written in size 3, one step smaller than the size-4 headers above it.
            CenterText(sRetryLink, 3);

        }
        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
