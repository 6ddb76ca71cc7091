/*
 * Popup for editing viewer options kept in App_Data/options.config, read and written through
 * AppConfig under the options node. Labels are translated on every request. Only the first request
 * fills the encoder and image-size lists, shows the stored values and enables the quality field
 * for Motion JPEG only; later requests keep the posted values. Most options are stored under their
 * control's ID without its three-letter prefix, and load, save and reset all walk the same
 * optionControls list; the two roundtrip values are handled by name. OK saves when the validators
 * pass and then closes; Default removes the stored keys and reloads the page.
 */
using System;
using System.Collections.Specialized;
using System.Resources;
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
		/// Set to a window.close() script by OK and Cancel; empty otherwise.
		/// </summary>
		protected string onLoadScript;
		protected string WindowTitle;
		bool m_CanBeStopped = true;
		string m_EncoderLocationBeforeCancel = "";
		/// <summary>
		/// The options file (an AppConfig document); its entries stand under the node options.
		/// </summary>
		private const string OptionsFile = "~/App_Data/options.config";
		private const string OptionsNode = "options";
		#endregion

		#region Event handlers
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The texts are set before the first-load branch, on every request.
			translateControls();
			if (!IsPostBack)
			{
				// The lists are filled before loadSettings, so a stored SelectedValue has items to
				// match.
				fillEncoderList();
				fillImageSizes();
				loadSettings();
				// Runs after loadSettings, so it sees the stored encoder.
				updateEncoderControls();
			}
		}

		protected void btnOk_Click(object sender, System.EventArgs e)
		{
			// IsValid reflects the page's validators; with invalid input nothing is saved and the
			// popup stays open.
			if (!IsValid)
				return;
			// saveSettings reads the two roundtrip boxes with int.Parse, so it relies on their
			// validators having accepted them.
			saveSettings();
			onLoadScript = "window.close();";
		}

		protected void btnCancel_Click(object sender, System.EventArgs e)
		{
			onLoadScript = "window.close();";
		}

		/// <summary>
		/// Removes the stored options and shows the page again with the defaults of its markup.
		/// </summary>
		protected void btnDefault_Click(object sender, System.EventArgs e)
		{
			AppConfig config = openSettings();
			// Keys are removed, not set to defaults, so loadSettings then leaves each control at
			// its markup value.
			config.removeElement("Roundtrip", OptionsNode);
			config.removeElement("RoundtripCameraList", OptionsNode);
			foreach (Control control in optionControls())
				config.removeElement(control.ID.Substring(3), OptionsNode);
			config.saveXmlDoc(config.docName);
			// Redirecting to the same URL starts a new first request, so every control is reset
			// from the markup and the now reduced file.
			Response.Redirect(Request.RawUrl);
		}

		/// <summary>
		/// An empty video path: the path is asked at each capture.
		/// </summary>
		protected void btnAlwaysAsk_Click(object sender, System.EventArgs e)
		{
			txtSavePath.Text = "";
		}

		protected void ddlEncoder_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			updateEncoderControls();
		}
		#endregion

		#region private methods
		/// <summary>
		/// The options file, started empty when there is none yet.
		/// </summary>
		private AppConfig openSettings()
		{
			// MapPath turns the app-relative path into a file path on the server.
			string sFile = Server.MapPath(OptionsFile);
			if (!System.IO.File.Exists(sFile))
			{
				// On first use this creates App_Data and a file with an empty options element, so
				// loadXmlDoc always has a document to read.
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(sFile));
				System.IO.File.WriteAllText(sFile, "<configuration><" + OptionsNode + " /></configuration>");
			}
			AppConfig config = new AppConfig();
			config.loadXmlDoc(sFile);
			return config;
		}

		/// <summary>
		/// The controls whose value is stored under their ID without its three-letter prefix.
		/// </summary>
		private Control[] optionControls()
		{
			// A control added here is stored, loaded and reset with the others. Its ID needs a
			// three-letter prefix, because Substring(3) drops it. It must be a CheckBox,
			// ListControl or TextBox, or the casts in loadSettings and saveSettings fail.
			return new Control[] { chkSingleCommandMode, chkAutoRescale, chkAlarmsInMV, chkClearAlarmCameos, chkHighlightAlarmCameos, chkRatio,
				chkMediaRecorder, cmbBVIPDefaultStream, ddlEncoder, rblImageSize, txtEncoderQuality, txtEncoderFrameRate, txtSavePath };
		}

		/// <summary>
		/// Shows the stored options; an option not stored keeps the default of the markup.
		/// </summary>
		private void loadSettings()
		{
			AppConfig config = openSettings();
			// Values are first gathered by key and then applied; a missing or empty value leaves
			// the control unchanged.
			NameValueCollection settings = new NameValueCollection();
			foreach (string sKey in new string[] { "Roundtrip", "RoundtripCameraList" })
				settings[sKey] = config.GetValue(sKey, OptionsNode);
			foreach (Control control in optionControls())
				settings[control.ID.Substring(3)] = config.GetValue(control.ID.Substring(3), OptionsNode);

			if (hasSetting(settings, "Roundtrip"))
				txtRoundtrip.Text = settings["Roundtrip"];
			if (hasSetting(settings, "RoundtripCameraList"))
				txtRoundtripCameralist.Text = settings["RoundtripCameraList"];
			foreach (Control control in optionControls())
			{
				string sKey = control.ID.Substring(3);
				if (!hasSetting(settings, sKey))
					continue;
				if (control is CheckBox)
					((CheckBox)control).Checked = settings[sKey] == bool.TrueString;
				else if (control is ListControl)
					((ListControl)control).SelectedValue = settings[sKey];
				else
					((TextBox)control).Text = settings[sKey];
			}
		}

		private void saveSettings()
		{
			AppConfig config = openSettings();
			// The roundtrip values are saved as parsed integers, so " 5 " is stored as "5".
			config.SetValue("Roundtrip", getRoundtrip().ToString(), OptionsNode);
			config.SetValue("RoundtripCameraList", getRoundtripCameraList().ToString(), OptionsNode);
			foreach (Control control in optionControls())
			{
				string sValue;
				if (control is CheckBox)
					sValue = ((CheckBox)control).Checked.ToString();
				else if (control is ListControl)
					sValue = ((ListControl)control).SelectedValue;
				else
					sValue = ((TextBox)control).Text;
				// Values are written under the same prefix-less key that loadSettings reads.
				config.SetValue(control.ID.Substring(3), sValue, OptionsNode);
			}
			config.saveXmlDoc(config.docName);
		}

		/// <summary>
		/// Sets the window title and the texts of the labels, buttons and validators from the texts "opt" + ID.
		/// </summary>
		private void translateControls()
		{
			// GetString looks the texts up in the resource set LORMELIA.Classes.Texts of this
			// assembly, in the current UI culture.
			ResourceManager texts = new ResourceManager("LORMELIA.Classes.Texts", typeof(popupOptions).Assembly);
			WindowTitle = texts.GetString("optWindowTitle");
			// The validators can share this Label array because CompareValidator and
			// RangeValidator derive from Label, so their error texts are set the same way.
			foreach (Label label in new Label[] { lblOptions, lblRoundtrip, lblRoundtripUnit, lblRoundtripCameraList, lblRoundtripCameraListUnit,
				lblSingleCommandMode, lblAutoRescale, lblAlarmsInMV, lblClearAlarmCameos, lblHighlightAlarmCameos, lblRatio, lblMediaRecorder,
				lblBVIPDefaultStream, lblCaptureSize, lblEncoder, lblEncoderQuality, lblPercent, lblFps, lblVideoPath,
				validatorRoundtrip, validatorRoundtripCameraList, RangeValidator2, RangeValidator3 })
				label.Text = texts.GetString("opt" + label.ID);
			foreach (Button button in new Button[] { btnLicenses, btnCancel, btnOk, btnDefault, btnAlwaysAsk })
				button.Text = texts.GetString("opt" + button.ID);
		}

		private void fillEncoderList()
		{
			// The item values are what gets stored; "MJPEG" is the value updateEncoderControls
			// tests.
			ddlEncoder.Items.Add(new ListItem("Motion JPEG", "MJPEG"));
			ddlEncoder.Items.Add(new ListItem("H.264", "H264"));
		}

		private void fillImageSizes()
		{
			rblImageSize.Items.Add(new ListItem("Original", "Original"));
			rblImageSize.Items.Add(new ListItem("640 x 480", "640x480"));
			rblImageSize.Items.Add(new ListItem("320 x 240", "320x240"));
			// Original is selected first; loadSettings may replace it with the stored size.
			rblImageSize.SelectedIndex = 0;
		}

		/// <summary>
		/// The quality applies to Motion JPEG only.
		/// </summary>
		private void updateEncoderControls()
		{
			// The range validator is disabled together with the field, so a disabled, out-of-range
			// quality cannot fail validation.
			txtEncoderQuality.Enabled = RangeValidator2.Enabled = ddlEncoder.SelectedValue == "MJPEG";
		}

		private int getRoundtrip()
		{
			// Surrounding spaces are trimmed; any other text that is not a number throws
			// FormatException.
			return int.Parse(txtRoundtrip.Text.Trim());
		}

		private int getRoundtripCameraList()
		{
			return int.Parse(txtRoundtripCameralist.Text.Trim());
		}

		private bool hasSetting(NameValueCollection settings, string key)
		{
			// An empty stored value counts as missing.
			return !string.IsNullOrEmpty(settings[key]);
		}
		#endregion
	}
}
