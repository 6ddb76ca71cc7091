using System;
using LORMELIA.Controls;
using System.Web.UI.HtmlControls;

namespace LORMELIA
{
	/// <summary>
	/// Summary description for bottomFrame.
	/// </summary>
	public class bottomFrame : System.Web.UI.Page
	{
		#region Web Controls
		protected System.Web.UI.HtmlControls.HtmlHead header;
		protected System.Web.UI.HtmlControls.HtmlLink cssPage;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// ArchiveToolbar and slider are control types from LORMELIA.Controls, not standard Web
		/// Forms controls.
		/// </summary>
		protected ArchiveToolbar ArchiveToolbar1;
		protected slider Slider1;
		protected slider Slider2;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblLayoutNo;
		/// <summary>
		/// The alarm layout fields are HtmlControls, so their contents are held in Value or Checked
		/// rather than Text.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputText txtAlarmLayoutNum;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnAlarmlayoutRestore;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnAlarmlayoutDelete;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblGroupSize;
		protected System.Web.UI.HtmlControls.HtmlInputText txtCameoNumForAlarm;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblMonitor;
		protected System.Web.UI.HtmlControls.HtmlInputText txtAlarmLayoutMonitor;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblDefault;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkDefaultAlarmLayout;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnAlarmlayoutSave;		
		#endregion
		/// <summary>
		/// Fills the alarm-layout fields from the parameters alarmLayout, alarmCameos, alarmMonitor and
		/// defaultAlarmLayout, and the sliders (speed, volume) from speed and volume.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			cssPage.Href = "style/template/" + LORMELIA.Classes.Settings.templateName;
			txtAlarmLayoutNum.Value = Request.QueryString["alarmLayout"] ?? "";
			txtCameoNumForAlarm.Value = Request.QueryString["alarmCameos"] ?? "";
			txtAlarmLayoutMonitor.Value = Request.QueryString["alarmMonitor"] ?? "";
			chkDefaultAlarmLayout.Checked = Request.QueryString["defaultAlarmLayout"] == "1";
			int value;
			if (int.TryParse(Request.QueryString["speed"], out value))
				Slider1.Value = value;
			if (int.TryParse(Request.QueryString["volume"], out value))
				Slider2.Value = value;
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Das OnInit-Ereignis wird im benutzerdefinierten Initialisierungscode vorgenommen
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// InitializeComponent runs before base.OnInit, so anything it attaches is in place
			// when the Init event is raised.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung - 
		/// der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
		
}
