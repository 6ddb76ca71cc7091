/*
 * Renders an error or notice page. ReadParameters copies the query string into private fields, and
 * Page_Load builds the header, icon, encoded message, retry and copy links and a script block from
 * those fields, so the parameters must be read before Load. Only errors are written to the trace.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;

namespace LORMELIA
{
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
        /// Without parameters the page is an error with an empty message, and Page_Load shows the
        /// msgUnknownError text in its place.
        /// </summary>
        private string sMessage = "";
        private bool bIsError = true;
        private string sAdditionalInfo = "";
        private string sUrl;
        private bool bHideHeader = false;

        protected string DynamicSettings;

        protected void Page_Load(object sender, EventArgs e)
        {
            string sHeader = getString(bIsError ? "hdrError" : "hdrInfo");
            cssPage.Href = getPathWebsite() + "/style/template/" + getTemplateName();
            rowHeader.Visible = !bHideHeader;
            // A configured device display name replaces the localized header text, but the icon's
            // alt text still uses the header text.
            lblHeader.Text = string.IsNullOrEmpty(deviceConfig.displayName) ? sHeader : deviceConfig.displayName;
            imgErrorIcon.Src = "images/" + (bIsError ? "error" : "info") + ".png";
            imgErrorIcon.Alt = sHeader;

            // The message and the additional info are HTML-encoded separately, so only the
            // inserted <br /> between them renders as markup.
            lblMessage.Text = HttpUtility.HtmlEncode(sMessage.Length > 0 ? sMessage : getString("msgUnknownError"));
            if (sAdditionalInfo.Length > 0)
                lblMessage.Text += "<br />" + HttpUtility.HtmlEncode(sAdditionalInfo);

            // Retry loads sUrl again; the copy-key link puts the additional info (e.g. a licence key) on the clipboard.
            lnkRetry.Visible = !string.IsNullOrEmpty(sUrl);
            lnkRetry.NavigateUrl = sUrl;
            lnkRetry.Text = getString("lnkRetry");
            lnkCopyKey.Visible = sAdditionalInfo.Length > 0;
            lnkCopyKey.NavigateUrl = "javascript:copyKey();";
            lnkCopyKey.Text = getString("lnkCopyKey");

            btnRemoveFrame.Alt = getString("ttBtnRemoveFrame");
            tdIcons.Visible = pageLayout == PageLayout.OSD;

            // The info is encoded as a JavaScript string, so quotes or line breaks in it stay
            // inside the ErrorKey literal.
            DynamicSettings = "<script type=\"text/javascript\"> IsError = " + (bIsError ? "true" : "false") + "; ErrorKey = \"" + HttpUtility.JavaScriptStringEncode(sAdditionalInfo) + "\"; </script>";
            if (bIsError)
                Tracer.writeError("error page: " + sMessage + " " + sAdditionalInfo);
        }

        /// <summary>
        /// Parameters: message, info (the additional info, e.g. a key to copy), url (retry), type=info (not an
        /// error) and hideHeader.
        /// </summary>
        protected override void ReadParameters()
        {
            sMessage = Request.QueryString["message"] ?? "";
            sAdditionalInfo = Request.QueryString["info"] ?? "";
            sUrl = Request.QueryString["url"];
            // Only the exact value info makes a notice; a missing type or another value such as
            // Info keeps the page an error.
            bIsError = Request.QueryString["type"] != "info";
            bHideHeader = (bool)DeviceConfiguration.getParameter(Request.QueryString, "hideHeader", typeof(bool), false);
        }
    }
}
