using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;
using System.Management;

namespace LORMELIA
{
	/// <summary>
	/// Summary description for popupOptions.
	/// </summary>
	public class popupOptions : System.Web.UI.Page
	{
		#region Webcontrols
		/// <summary>
		/// Typed as HtmlGenericControl here, not HtmlLink as on the other pages.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlGenericControl cssPage;//document root element
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lblOptions;
		protected System.Web.UI.WebControls.Panel panMisc;
		protected System.Web.UI.WebControls.Label lblRoundtrip;
		protected System.Web.UI.WebControls.CompareValidator validatorRoundtrip;
		protected System.Web.UI.WebControls.TextBox txtRoundtrip;
		protected System.Web.UI.WebControls.Label lblRoundtripUnit;
		protected System.Web.UI.WebControls.Label lblRoundtripCameraList;
		protected System.Web.UI.WebControls.CompareValidator validatorRoundtripCameraList;
		/// <summary>
		/// The name is spelled txtRoundtripCameralist, with a lower-case l. C# names and control
		/// ids are case-sensitive, so references must match it exactly.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtRoundtripCameralist;
		protected System.Web.UI.WebControls.Label lblRoundtripCameraListUnit;
		protected System.Web.UI.WebControls.Label lblSingleCommandMode;
		protected System.Web.UI.WebControls.CheckBox chkSingleCommandMode;
		protected System.Web.UI.WebControls.Label lblAutoRescale;
		protected System.Web.UI.WebControls.CheckBox chkAutoRescale;
		protected System.Web.UI.WebControls.Label lblAlarmsInMV;
		protected System.Web.UI.WebControls.CheckBox chkAlarmsInMV;
		protected System.Web.UI.WebControls.Label lblClearAlarmCameos;
		protected System.Web.UI.WebControls.CheckBox chkClearAlarmCameos;
		protected System.Web.UI.WebControls.Label lblHighlightAlarmCameos;
		protected System.Web.UI.WebControls.CheckBox chkHighlightAlarmCameos;
		protected System.Web.UI.WebControls.Label lblBVIPDefaultStream;
		protected System.Web.UI.WebControls.DropDownList cmbBVIPDefaultStream;
		protected System.Web.UI.WebControls.Button btnLicenses;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.CheckBox chkRatio;
		protected System.Web.UI.WebControls.Label lblRatio;
		protected System.Web.UI.WebControls.Button btnOk;
		protected System.Web.UI.WebControls.Panel panVideoCapture;
		protected System.Web.UI.WebControls.Label lblCaptureSize;
		protected System.Web.UI.WebControls.Label lblEncoder;
		protected System.Web.UI.WebControls.RadioButtonList rblImageSize;
		protected System.Web.UI.WebControls.DropDownList ddlEncoder;
		protected System.Web.UI.WebControls.Label lblEncoderQuality;
		protected System.Web.UI.WebControls.RangeValidator RangeValidator2;
		protected System.Web.UI.WebControls.TextBox txtEncoderQuality;
		protected System.Web.UI.WebControls.Label lblPercent;
		protected System.Web.UI.WebControls.RangeValidator RangeValidator3;
		protected System.Web.UI.WebControls.TextBox txtEncoderFrameRate;
		protected System.Web.UI.WebControls.Label lblFps;
		protected System.Web.UI.WebControls.Button btnDefault;
		protected System.Web.UI.WebControls.Button btnAlwaysAsk;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnCustomEncoder;
		protected System.Web.UI.WebControls.Label lblMediaRecorder;
		protected System.Web.UI.WebControls.CheckBox chkMediaRecorder;
		protected System.Web.UI.WebControls.Label lblVideoPath;
		protected System.Web.UI.WebControls.TextBox txtSavePath;
		#endregion
		#region Dynamic Options
		protected string DynamicSettings;
		#endregion

		#region members
		/// <summary>
		/// Protected so the derived .aspx page can reach onLoadScript and WindowTitle.
		/// </summary>
		protected string onLoadScript;
		protected string WindowTitle;
		/// <summary>
		/// ASP.NET creates a new page instance for each request, so these initial values apply on
		/// every request, postbacks included.
		/// </summary>
		bool m_CanBeStopped = true;
		string m_EncoderLocationBeforeCancel = "";
		#endregion

		#region Event handlers
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected void btnOk_Click(object sender, System.EventArgs e)
		{
		}

		protected void btnCancel_Click(object sender, System.EventArgs e)
		{
		}

		protected void btnDefault_Click(object sender, System.EventArgs e)
		{
		}

		protected void btnAlwaysAsk_Click(object sender, System.EventArgs e)
		{
		}

		protected void ddlEncoder_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region private methods
		private void loadSettings()
		{
		}

		private void saveSettings()
		{
		}

		private void translateControls()
		{
		}

		private void fillEncoderList()
		{
		}

		private void fillImageSizes()
		{
		}

		private void updateEncoderControls()
		{
		}

		/// <summary>
		/// Returns the round-trip value as an int; lblRoundtripUnit labels its unit.
		/// </summary>
		private int getRoundtrip()
		{
			return default(int);
		}

		private int getRoundtripCameraList()
		{
			return default(int);
		}

		/// <summary>
		/// Takes the settings collection and a key and returns whether that key counts as present.
		/// </summary>
		private bool hasSetting(NameValueCollection settings, string key)
		{
			return true;
		}
		#endregion
	}
}
