using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;

namespace LORMELIA
{
    /// <summary>
    /// Derives from imageBase, so the ReadParameters override is part of the base page flow.
    /// </summary>
    public class error : imageBase
    {
        protected HtmlLink cssPage;

        protected HtmlTableRow rowHeader;
        protected HtmlImage imgErrorIcon;
        protected Label lblHeader;
        protected HtmlTableCell tdIcons;
        protected HtmlImage btnRemoveFrame;
        protected Label lblMessage;
        protected HyperLink lnkRetry;
        protected HyperLink lnkCopyKey;

        /// <summary>
        /// The message and additional info start empty rather than null.
        /// </summary>
        private string sMessage = "";
        /// <summary>
        /// The page treats its content as an error unless this is cleared. The header is shown
        /// unless bHideHeader is set.
        /// </summary>
        private bool bIsError = true;
        private string sAdditionalInfo = "";
        private string sUrl;
        private bool bHideHeader = false;

        protected string DynamicSettings;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void ReadParameters()
        {
        }
    }
}
