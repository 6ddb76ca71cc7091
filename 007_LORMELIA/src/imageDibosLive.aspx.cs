using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using LORMELIA.Classes;

namespace LORMELIA
{
    /// <summary>
    /// Derives from imageBase like imageVSDK. Its settings are held as fields: recorder URL, camera
    /// channel and operator password.
    /// </summary>
    public class imageDibosLive : imageBase
    {

        protected HtmlImage imgCameraIcon;
        protected HtmlImage btnRemoveFrame;
        protected string DynamicStyle;
        protected string DynamicSettings;
        protected string GetPdata;

        private string dibosUrl;

        private string cameraChannel;
        private string operatorPassword;
        private bool useOperatorRights;

        #region Web Form Designer generated code
        /// <summary>
        /// Attaches Page_Load directly. Neither InitializeComponent nor base.OnInit is called.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {

            //
            // CODEGEN: Dieser Aufruf ist für den ASP.NET Web Form-Designer erforderlich.
            //
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void InitializeComponent()
        {
        }
        #endregion

        #region Functions
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        private void ApplySettings()
        {
        }

        /// <summary>
        /// Generate Dibos URL for Get Variables for the corresponding access method
        /// NOTE: At this time EL-Client uses a different access method for application and operator rights (apppdata,operatorpdata)
        ///       As a workaround, this function creates the Dibos URL to support both.
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="channel"></param>
        /// <param name="operatorIdx"></param>
        /// <param name="featureType"></param>
        /// <returns></returns>
        private string BuildDibosUrl(string pdata, string channel, string operatorIdx, FeatureType featureType)
        {
            return "";
        }
        #endregion

    }
}
