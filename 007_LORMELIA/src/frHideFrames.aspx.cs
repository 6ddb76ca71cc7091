using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using LORMELIA.Classes;

namespace LORMELIA
{
    /// <summary>
    /// Derives from Page, not imageBase. It therefore declares its own getString.
    /// </summary>
    public class frHideFrames : System.Web.UI.Page
    {
        protected string DynamicStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        #region Web Form Designer generated code
        /// <summary>
        /// Only Page_Load is attached, then base.OnInit raises Init.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: Dieser Aufruf ist für den ASP.NET Web Form-Designer erforderlich.
            //
            this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        void InitializeComponent()
        {
        }
        #endregion


        private static readonly ResourceManager _texts = new ResourceManager("LORMELIA.Classes.Texts", typeof(frHideFrames).Assembly);

        /// <summary>
        /// The bar above the camera frames that hides and shows the archive toolbar frame.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            DynamicStyle = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style/template/" + Settings.templateName + "\" />";
        }

        /// <summary>
        /// The localized text of ressource, "" when there is none.
        /// </summary>
        protected string getString(string ressource)
        {
            return _texts.GetString(ressource) ?? "";
        }
    }
}
