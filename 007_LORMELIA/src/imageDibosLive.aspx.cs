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
        /// <summary>
        /// The live image of a DiBos recorder's camera: GetPdata is its URL, with the operator password as an MD5
        /// hash (pdata).
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ApplySettings();
            string pdata = "";
            using (MD5 md5 = MD5.Create())
                foreach (byte b in md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(operatorPassword)))
                    pdata += b.ToString("x2");
            GetPdata = BuildDibosUrl(pdata, cameraChannel, useOperatorRights ? Request.QueryString["operatorIdx"] : null, FeatureType.Dibos);

            imgCameraIcon.Src = getPathWebsite() + "/images/camera_dibos_16.png";
            imgCameraIcon.Alt = deviceConfig.displayName;
            lblHeader.Text = deviceConfig.displayName;
            btnRemoveFrame.Visible = pageLayout == PageLayout.OSD;
            btnRemoveFrame.Alt = getString("ttBtnRemoveFrame");
            DynamicStyle = "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + getPathWebsite() + "/style/template/" + getTemplateName() + "\" />";
            DynamicSettings = "<script type=\"text/javascript\"> DibosUrl = \"" + HttpUtility.JavaScriptStringEncode(dibosUrl) + "\"; CameraChannel = \"" + HttpUtility.JavaScriptStringEncode(cameraChannel) + "\"; </script>";
        }

        /// <summary>
        /// The recorder (videoUrl), its camera channel (channel, 1 if missing), the operator password
        /// (password) and, with an operator index (operatorIdx), operator rather than application rights.
        /// </summary>
        private void ApplySettings()
        {
            dibosUrl = getServerUrl(deviceConfig.videoUrl);
            cameraChannel = Request.QueryString["channel"] ?? "1";
            operatorPassword = Request.QueryString["password"] ?? "";
            useOperatorRights = !string.IsNullOrEmpty(Request.QueryString["operatorIdx"]);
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
            string url = dibosUrl + "/live.jpg?channel=" + HttpUtility.UrlEncode(channel) + "&feature=" + (int)featureType;
            if (operatorIdx != null)
                return url + "&operatorpdata=" + pdata + "&operatoridx=" + HttpUtility.UrlEncode(operatorIdx);
            return url + "&apppdata=" + pdata;
        }
        #endregion

    }
}
