/*
 * Builds the settings for a page that shows a DIVAR camera image. Page_Load reads the query string
 * and writes a script block with the image URL, a date function for the browser's first language,
 * an optional credentials suffix and the template style sheet link.
 */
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
    public class imageDivarProxy : System.Web.UI.Page
    {
        protected string DynamicStyle;
        protected string passwordString;
        protected string DynamicSettings;
        protected string getLocaleDateFunction;

        /// <summary>
        /// The live image of a DIVAR camera, reloaded every second: videoUrl (the image URL), channel, userName and
        /// password (passed on in passwordString), with the time shown in the browser's language.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string videoUrl = Request.QueryString["videoUrl"] ?? "";
            string channel = Request.QueryString["channel"] ?? "1";
            string password = Request.QueryString["password"];
            // Credentials are added only when a password is given, and a missing userName becomes
            // empty, so password pw gives &user=&password=pw.
            passwordString = password == null ? "" : "&user=" + HttpUtility.UrlEncode(Request.QueryString["userName"] ?? "") + "&password=" + HttpUtility.UrlEncode(password);
            // The weight is cut from the first preferred language, so en-GB;q=0.8 gives en-GB;
            // without a language list, en is used.
            string language = Request.UserLanguages != null && Request.UserLanguages.Length > 0 ? Request.UserLanguages[0].Split(';')[0] : "en";
            getLocaleDateFunction = "function getLocaleDate(date) { return date.toLocaleString(\"" + HttpUtility.JavaScriptStringEncode(language) + "\"); }";
            // The channel is joined with ? or & depending on whether the URL already has a query,
            // so cam/snap.jpg becomes cam/snap.jpg?channel=1 and cam/snap.jpg?res=2 becomes
            // cam/snap.jpg?res=2&channel=1.
            DynamicSettings = "<script type=\"text/javascript\"> DivarUrl = \"" + HttpUtility.JavaScriptStringEncode(videoUrl + (videoUrl.IndexOf('?') < 0 ? "?" : "&") + "channel=" + HttpUtility.UrlEncode(channel)) + "\"; </script>";
            DynamicStyle = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style/template/" + Settings.templateName + "\" />";
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {

            this.Load += new System.EventHandler(this.Page_Load);
        }

        void InitializeComponent()
        {
        }
    #endregion
    }
}
