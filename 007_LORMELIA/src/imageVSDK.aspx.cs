/*
 * Prepares a browser video frame for a video SDK camera. ReadParameters adjusts the device's URLs
 * and output format, sets tooltips, icon and header, and maps the intro stream type. It then
 * serializes the player settings as JSON into CameoObject. Page_Load chooses the visible buttons,
 * inserts the style sheet links in place of cssPage and copies CameoObject into DynamicSettings,
 * so ReadParameters has to run before Load.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using LORMELIA;
using LORMELIA.Classes;
using Ixdalin.VideoEngine;
using Ixdalin.VideoSDK;
using Ixdalin.VideoEngine.VSDKPTZModels;
using System.Text;
using LicenseClient;

namespace LORMELIA
{
    public partial class imageVSDK : imageBase
    {
        protected string DynamicSettings;
        protected string CameoObject;
        protected HtmlLink cssPage;
        protected HtmlImage imgCameraIcon;
        protected HtmlImage btnToggleStream;
        protected HtmlImage btnTrackInfo;
        protected HtmlImage btnToggleSound;
        protected HtmlImage btnToggleMicrophone;
        protected HtmlImage btnToggleMotionInfo;
        protected HtmlImage btnDeviceSettings;
        protected HtmlImage btnRecording;
        protected HtmlImage btnRemoveFrame;

        protected override void ReadParameters()
        {
            try
            {
                // GetExtraSettings reads this flag and passes it to the script as
                // ShowQualityLevel.
                showQualityLevel = true;

                // video
                if (deviceConfig.requestCert)
                    deviceConfig.videoUrl = "https" + getServerUrl(deviceConfig.videoUrl).Substring(4);

                deviceConfig.setUrls(deviceConfig.videoUrl + ":" + deviceConfig.vsdkPort, true);

                logger.logMessage("EngineVersion: " + deviceConfig.EngineVersion);

                if (deviceConfig.EngineVersion.ToUpper().IndexOf("4.0.2.") > -1)
                    deviceConfig.cameraOutput = deviceConfig.cameraOutput.Replace("RBGav01sr/gbr+apple", "RBG8r/gbr+apple");

                //
                // tooltips
                //
                this.btnToggleStream.Alt = this.getString("ttBtnToggleStream");
                this.btnToggleSound.Alt = this.getString("ttBtnToggleSound");
                this.btnTrackInfo.Alt = this.getString("ttBtnTrackInfo");
                this.btnDeviceSettings.Alt = this.getString("ttBtnDeviceSettings");
                this.btnRecording.Alt = this.getString("ttBtnRecording");
                this.btnRemoveFrame.Alt = this.getString("ttBtnRemoveFrame");

                // Only elements 1 and 5 are used here. For an unsupported subtype such as Dibos on
                // a desktop, they are images/camera_unknown_16.png and the alt key
                // altCameraUnknown.
                string[] IconInfo = GetCameraIconInfo(deviceConfig.deviceSubtype, deviceConfig.EngineVersion, deviceConfig.isMobile);

                imgCameraIcon.Src = this.getPathWebsite() + "/" + IconInfo[1];
                imgCameraIcon.Alt = this.getString("alt" + IconInfo[5]);

                // The header is filled here even though Page_Load hides lblHeader and
                // imgCameraIcon afterwards.
                if (deviceConfig.titleText.Length > 0)
                    this.lblHeader.Text = deviceConfig.displayName + ": " + deviceConfig.titleText;
                else
                    this.lblHeader.Text = deviceConfig.displayName;

                if (deviceConfig.typeId == VirtualMatrixType.SSC)
                {
                    string[] urlParts = deviceConfig.videoUrl.Split(new char[] { '/' });
                    if ((urlParts != null) && (urlParts.Length > 2))
                    {
                        this.lblDeviceIP.Text = urlParts[2];
                        this.lblDeviceIP.Visible = true;
                    }
                }

                // Values 0 to 3 select the stream type; any other number keeps the MSE preset
                // without disabling the toggle. A value Convert cannot turn into an int throws
                // into the catch below.
                int introStreamType = Convert.ToInt32(deviceConfig.introStreamType);

                DefaultStreamType defaultStreamType = DefaultStreamType.eStreamTargetMSE;
                switch (introStreamType)
                {
                    case 0:
                        defaultStreamType = DefaultStreamType.eStreamDefault;
                        break;

                    case 1:
                        defaultStreamType = DefaultStreamType.eStreamTargetH264;
                        break;

                    case 2:
                        defaultStreamType = DefaultStreamType.eStreamTargetMJPEG;
                        break;

                    case 3:
                        defaultStreamType = DefaultStreamType.eStreamTargetMSE;
                        // Only the explicit MSE choice locks the toggle here; the check below can
                        // also lock it for the other cases.
                        this.btnToggleStream.Disabled = true;
                        break;
                }

                // backwards compatibility: enable/disable feature
                if (deviceConfig.deactivateStreamSwitch || !deviceConfig.isVSDKVideoRender())
                    this.btnToggleStream.Disabled = true;

                VideoDetail detail = new VideoDetail();
                TrackingInfoMetadataTokenVisibility tokenVisibility = new TrackingInfoMetadataTokenVisibility();
                OsdItem osdItem = new OsdItem();
                CameoProperties properties = new CameoProperties();

                // The MJPEG reconnect timeout, retry count and delay come straight from the device
                // configuration.
                VideoEngineMJPEGReconnectProperties jpgReconn = new VideoEngineMJPEGReconnectProperties();
                jpgReconn.ReconnectTimeoutInSeconds = deviceConfig.timeout;
                jpgReconn.ReconnectRetries = deviceConfig.retries;
                jpgReconn.ReconnectDelayInSeconds = deviceConfig.delay;

                properties.DeviceID = deviceConfig.deviceId;
                properties.ShowDeviceStatus = deviceConfig.showCameraStatus;
                properties.ShowTimeIndicator = deviceConfig.showTimeIndicator;
                properties.ShowStreamTypeSwitchErrorSign = true;
                properties.MJPEGReconnectProperties = jpgReconn;
                properties.VMURL = deviceConfig.matrixUrl;
                properties.DeviceURL = deviceConfig.deviceUrl;
                properties.VideoURL = deviceConfig.videoUrl;
                properties.LibraryLocation = getServerPath();
                properties.StreamQualityLevel = deviceConfig.requestedStreamQuality;
                properties.DefaultStreamType = defaultStreamType;
                properties.RecordingDetail = detail;
                properties.MetadataTokenVisibility = tokenVisibility;
                properties.OsdTextItems = osdItem;

                // Metadata ids are set only when VSDK metadata is enabled, the same test that
                // shows btnTrackInfo in Page_Load.
                if (deviceConfig.isVSDKMetadataEnabled())
                    properties.Metadata_id_list = deviceConfig.metadataID;


                // log info
                logger.LogRequest(this.Request);
                logger.logMessage("DefaultStreamType=" + defaultStreamType);
                logger.logMessage("VMURL=" + deviceConfig.matrixUrl);
                logger.logMessage("DeviceURL=" + deviceConfig.deviceUrl);
                logger.logMessage("VideoURL=" + deviceConfig.videoUrl);
                logger.logMessage("CameraOutput=" + deviceConfig.cameraOutput + " scale=" + this.cameraOutput.Width + "x" + this.cameraOutput.Height);
                logger.logMessage("UserId: " + deviceConfig.userName + " QualityLevel=" + properties.StreamQualityLevel);
                logger.logMessage(deviceConfig.dump(false));

                // The JSON of properties, including its nested detail, token, OSD and reconnect
                // objects, is assigned to CameoObject and followed by the GetExtraSettings
                // statements. Page_Load is what puts this string into the page.
                this.CameoObject = "\n<script type=\"text/javascript\"> CameoObject = " + new JavaScriptSerializer().Serialize(properties) + "; " + GetExtraSettings() + " </script>";

            }
            catch (Exception e)
            {
                // The exception is logged, and in a camera frame its message also goes to
                // logJavaScriptMessage. CameoObject stays null, so DynamicSettings gets no
                // settings.
                logger.LogException(e);
                if (cameraFrame)
                    this.logger.logJavaScriptMessage(e.Message);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder stringBuilder = new StringBuilder();

            this.btnTrackInfo.Visible = this.deviceConfig.isVSDKMetadataEnabled();

            // Without the hasVideoVolumeControl option, btnToggleSound keeps the visibility set in
            // its markup.
            if (deviceConfig.hasOption("hasVideoVolumeControl")) {
                this.btnToggleSound.Visible = true;   
            }

            // The microphone button is hidden in every case.
            this.btnToggleMicrophone.Visible = false;

            // The base player sheet, the template and the narrow-width sheet are always linked;
            // the 270px sheet is added only for the responsive layout.
            stringBuilder.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"style/playerbase.css\" />\n");
            stringBuilder.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + getPathWebsite() + "/style/template/" + getTemplateName() + "\" />\n");
            stringBuilder.Append("<link rel=\"stylesheet\" media=\"(max-width: 1000px)\" type=\"text/css\" href=\"" + getPathWebsite() + "/style/responsive/width_smaller_than_1000px.css\" />\n");

            if (this.pageLayout == PageLayout.Responsive)
                stringBuilder.Append("<link rel=\"stylesheet\" media=\"(max-width: 270px)\" type=\"text/css\" href=\"" + getPathWebsite() + "/style/responsive/width_smaller_than_270px.css\" />\n");

            // Three <link> tags do not fit into one HtmlLink's Href (they would be encoded into one
            // attribute), so they are written as markup in place of cssPage.
            this.cssPage.Parent.Controls.AddAt(this.cssPage.Parent.Controls.IndexOf(this.cssPage), new LiteralControl(stringBuilder.ToString()));
            // Hiding cssPage keeps it from rendering its own link beside the inserted markup.
            this.cssPage.Visible = false;

            this.btnRemoveFrame.Visible = this.pageLayout == PageLayout.OSD;

            this.lblHeader.Visible = false;
            this.imgCameraIcon.Visible = false;

            // This is null when ReadParameters failed or has not run.
            this.DynamicSettings = this.CameoObject;
        }

        /// <summary>
        /// The camera icon of a device type: [0] the type shown (Unknown when this page does not
        /// support it), [1] the icon path, [2] and [3] its width and height (larger on mobiles),
        /// [4] the engine version, [5] the key of its alt text without "alt".
        /// </summary>
        private string[] GetCameraIconInfo(DeviceSubtype deviceSubtype, string engineVersion, bool isMobile)
        {
            // Subtypes this page does not serve fall back to Unknown, so their icon and alt key
            // use the Unknown names.
            string sType = (IsSubtypeSupported(deviceSubtype) ? deviceSubtype : DeviceSubtype.Unknown).ToString();
            string sSize = isMobile ? "32" : "16";
            // A supported subtype on a mobile device gets size 32, giving
            // images/camera_<lower-case name>_32.png, width and height 32, and alt suffix
            // Camera<name>.
            return new string[] { sType, "images/camera_" + sType.ToLower() + "_" + sSize + ".png", sSize, sSize, engineVersion, "Camera" + sType };
        }

        /// <summary>
        /// DiBos and DIVAR 2 cameras have their own frames (imageDibosLive, imageDivarProxy).
        /// </summary>
        private bool IsSubtypeSupported(DeviceSubtype deviceSubtype)
        {
            // Unknown is excluded as well, so it only appears through the fallback in
            // GetCameraIconInfo.
            return deviceSubtype != DeviceSubtype.Unknown && deviceSubtype != DeviceSubtype.Dibos && deviceSubtype != DeviceSubtype.Divar2;
        }

        /// <summary>
        /// The frame's settings beside CameoObject, as script variables.
        /// </summary>
        private string GetExtraSettings()
        {
            // With both flags on and the OSD layout this yields ShowQualityLevel = true;
            // PageLayout = "OSD"; CameraFrame = true; where the layout is written as the enum
            // member's name.
            return "ShowQualityLevel = " + (showQualityLevel ? "true" : "false") + "; PageLayout = \"" + pageLayout + "\"; CameraFrame = " + (cameraFrame ? "true" : "false") + ";";
        }
        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent attaches Page_Load before base.OnInit runs.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
