using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ixdalin.VideoEngine.VSDKPTZModels;

using LORMELIA;
using LORMELIA.Classes;
using Ixdalin.VideoEngine;
using LORMELIA.RCService;

namespace LORMELIA
{
	/// <summary>
	/// Summary description for imageVSDKviewer.
	/// </summary>
	public class imageVSDKviewer : System.Web.UI.Page
	{

        /// <summary>
        /// The same page strings as imageVSDK plus WsClientObject. This class derives from Page,
        /// not imageBase.
        /// </summary>
        protected string DynamicSettings;
        protected string CameoObject;
        protected string WsClientObject;

		protected void Page_Load(object sender, EventArgs e)
		{
		}

        /// <summary>
        /// Each Get helper takes a default value that stands in when the named value is not
        /// supplied.
        /// </summary>
        private bool GetBoolParameter(string name, bool defaultValue)
        {
            return true;
        }

        protected string AssignVariable(string sName, bool bValue)
            {
                return "";
            }

        private int GetIntParameter(string name, int defaultValue)
        {
            return 1;
        }

        private bool GetBoolSetting(string name, bool defaultValue)
        {
            return true;
        }

        private bool IsLicensed(LicenseClassification classification)
        {
            return true;
        }
    }
}
