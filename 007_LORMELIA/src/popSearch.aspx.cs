/*
 * Popup for choosing the start and end times of a search. A calendar and the hour, minute and
 * second fields, each with a slider, build a "yyyy-MM-dd HH:mm:ss" string. The add buttons put
 * that string into TextBox1 (start) or TextBox2 (end). The first load fills both boxes from the
 * query parameters start and end and selects today. Saving and cancelling only set onLoadScript:
 * save passes both strings and the transaction fields to window.opener.setSearchTimes, and both
 * close the window.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LORMELIA.Controls;
using LORMELIA.Classes;

namespace LORMELIA
{
	#region popSearch
	/// <summary>
	/// Summary description for popSearch.
	/// </summary>
	public class popSearch : System.Web.UI.Page
	{
		#region Webcontrols
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Calendar calHoliday;
		protected System.Web.UI.WebControls.Label lblHour;
		protected System.Web.UI.WebControls.Label lblMinute;
		protected System.Web.UI.WebControls.Label lblSecond;
		protected System.Web.UI.WebControls.TextBox txtHour;
		protected System.Web.UI.WebControls.TextBox txtMinute;
		protected System.Web.UI.WebControls.TextBox txtSecond;
		protected System.Web.UI.WebControls.Label lblCopyTime;
		protected System.Web.UI.WebControls.ImageButton btnDelEndTime;
		protected System.Web.UI.WebControls.Button btnAddEndTime;
		protected System.Web.UI.WebControls.Button btnAddStartTime;
		protected System.Web.UI.WebControls.Button btSave;
		protected System.Web.UI.WebControls.Button btCancel;
		protected System.Web.UI.WebControls.Label lblHeader;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnTransactionData;
		protected System.Web.UI.WebControls.Label lblTransactionData;
		protected System.Web.UI.WebControls.Label lblAmount;
		/// <summary>
		/// The transaction inputs are named by their IDs (Betrag, Kreditkartennr and so on), and
		/// btSave_Click uses those IDs as the keys of the object it sends.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputText Betrag;
		protected System.Web.UI.WebControls.Label lblCreditCardNo;
		protected System.Web.UI.HtmlControls.HtmlInputText Kreditkartennr;
		protected System.Web.UI.WebControls.Label lblAccountNr;
		protected System.Web.UI.HtmlControls.HtmlInputText Kontonummer;
		protected System.Web.UI.WebControls.Label lblATMNo;
		protected System.Web.UI.HtmlControls.HtmlInputText Geldautomat;
		protected System.Web.UI.WebControls.Label lblBankCode;
		protected System.Web.UI.HtmlControls.HtmlInputText BLZ;
		protected System.Web.UI.WebControls.Label lblTransactionNo;
		protected System.Web.UI.HtmlControls.HtmlInputText TAN;
		protected System.Web.UI.WebControls.Label lblScanCode;
		protected System.Web.UI.HtmlControls.HtmlInputText Scancode;
		protected System.Web.UI.WebControls.ImageButton btnDelStartTime;
		protected System.Web.UI.HtmlControls.HtmlGenericControl spanATMPos;
		protected System.Web.UI.WebControls.Label lblATMPos;
		protected System.Web.UI.HtmlControls.HtmlInputText txtATMPos;
		#endregion		
		
		#region Dynamic Option
		/// <summary>
		/// Declared as UserControl, but updateTimes casts each of the three to slider, so the cast
		/// throws if one is any other control.
		/// </summary>
		protected System.Web.UI.UserControl sliHour;
	    protected System.Web.UI.UserControl sliMinute;
	    protected System.Web.UI.UserControl sliSecond;
		protected string DynamicSettings;
		#endregion
		
		#region public Members
		/// <summary>
		/// Script text that a handler sets to close the window, show an alert or call the opener;
		/// it is empty when a handler sets nothing.
		/// </summary>
		protected string onLoadScript;
		protected string strWindowTitle;
		protected string DynamicStyle;
		#endregion

		#region Event handlers
		protected void Page_Load(object sender, System.EventArgs e)
		{
			strWindowTitle = "Search";
			DynamicStyle = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style/template/" + Settings.templateName + "\" />";
			// Only the first request reads the query string; on a postback TextBox1 and TextBox2
			// keep their posted values.
			if (!IsPostBack)
			{
				TextBox1.Text = Request.QueryString["start"] ?? "";
				TextBox2.Text = Request.QueryString["end"] ?? "";
				calHoliday.SelectedDate = DateTime.Today;
			}
			// Runs on every request, including postbacks, before the button handlers, so typed
			// times are already padded when a handler reads them.
			updateTimes();
		}

		/// <summary>
		/// Das OnInit-Ereignis wird im benutzerdefinierten Initialisierungscode vorgenommen
		/// </summary>
		protected override void OnInit(EventArgs  e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Only the two delete image buttons are wired up in code.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnDelStartTime.Click += new System.Web.UI.ImageClickEventHandler(this.btnDelStartTime_Click);
			this.btnDelEndTime.Click += new System.Web.UI.ImageClickEventHandler(this.btnDelEndTime_Click);
		}

		private string formatTimePart(int value)
		{
			// Example: 7 becomes "07"; a value above 99, such as 123, keeps all its digits.
			return value.ToString("00", CultureInfo.InvariantCulture);
		}

		protected void calHoliday_SelectionChanged(object sender, System.EventArgs e)
		{
			// Turns the calendar to the month of the chosen day.
			calHoliday.VisibleDate = calHoliday.SelectedDate;
		}

		protected void btCancel_Click(object sender, System.EventArgs e)
		{
			onLoadScript = "window.close();";
		}

		/// <summary>
		/// Checks the chosen day and the hour, minute and second fields; a wrong entry is shown in an alert.
		/// </summary>
		private bool validateInput()
		{
			int iValue;
			string sError = null;
			// A Calendar reports DateTime.MinValue as its SelectedDate when no day is selected.
			if (calHoliday.SelectedDate == DateTime.MinValue)
				sError = "Please choose a day.";
			else if (!int.TryParse(txtHour.Text, out iValue) || iValue < 0 || iValue > 23)
				sError = "The hour must be a number from 0 to 23.";
			else if (!int.TryParse(txtMinute.Text, out iValue) || iValue < 0 || iValue > 59)
				sError = "The minute must be a number from 0 to 59.";
			else if (!int.TryParse(txtSecond.Text, out iValue) || iValue < 0 || iValue > 59)
				sError = "The second must be a number from 0 to 59.";
			if (sError == null)
				return true;
			// With true, JavaScriptStringEncode also adds the quotes, giving alert("...").
			onLoadScript = "alert(" + HttpUtility.JavaScriptStringEncode(sError, true) + ");";
			return false;
		}

		/// <summary>
		/// Hands the start and end time and the transaction data to the opener page and closes the popup.
		/// </summary>
		protected void btSave_Click(object sender, System.EventArgs e)
		{
			System.Collections.Generic.Dictionary<string, string> transaction = new System.Collections.Generic.Dictionary<string, string>();
			// Example: Betrag holding 12 adds "Betrag":"12" to the object; every field is sent,
			// including empty ones.
			foreach (HtmlInputText field in new HtmlInputText[] { Betrag, Kreditkartennr, Kontonummer, Geldautomat, BLZ, TAN, Scancode, txtATMPos })
				transaction[field.ID] = field.Value;
			// The opener is called only if it still exists and defines setSearchTimes; the window
			// closes either way.
			onLoadScript = "if (window.opener && window.opener.setSearchTimes) window.opener.setSearchTimes("
				+ HttpUtility.JavaScriptStringEncode(TextBox1.Text, true) + ", " + HttpUtility.JavaScriptStringEncode(TextBox2.Text, true) + ", "
				+ new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(transaction) + "); window.close();";
		}

		private string buildDateTime(string date, string time)
		{
			return date + " " + time;
		}

		/// <summary>
		/// The chosen day and time as "yyyy-MM-dd HH:mm:ss", or null when the input is not valid.
		/// </summary>
		private string chosenDateTime()
		{
			if (!validateInput())
				return null;
			// Example: fields 9, 5 and 7, already padded by updateTimes, give the chosen day
			// followed by " 09:05:07".
			return buildDateTime(calHoliday.SelectedDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
				txtHour.Text + ":" + txtMinute.Text + ":" + txtSecond.Text);
		}

		protected void btnAddStartTime_Click(object sender, System.EventArgs e)
		{
			// Null means validation failed and an alert is queued; the box keeps its old value.
			string sDateTime = chosenDateTime();
			if (sDateTime != null)
				TextBox1.Text = sDateTime;
		}

		protected void btnAddEndTime_Click(object sender, System.EventArgs e)
		{
			string sDateTime = chosenDateTime();
			if (sDateTime != null)
				TextBox2.Text = sDateTime;
		}

		private void btnDelStartTime_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			TextBox1.Text = "";
		}

		private void btnDelEndTime_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			TextBox2.Text = "";
		}

		/// <summary>
		/// Writes the time fields that hold a number as two digits and moves their sliders there; empty fields
		/// (the first load) take the time of day.
		/// </summary>
		private void updateTimes()
		{
			DateTime now = DateTime.Now;
			TextBox[] fields = { txtHour, txtMinute, txtSecond };
			UserControl[] sliders = { sliHour, sliMinute, sliSecond };
			int[] current = { now.Hour, now.Minute, now.Second };
			// Parallel arrays: index 0 is the hour, 1 the minute and 2 the second.
			for (int i = 0; i < fields.Length; i++)
			{
				int iValue = current[i];
				// Text that is not a number stays as typed for validateInput to reject, and its
				// slider does not move; an empty field takes the current time.
				if (fields[i].Text != "" && !int.TryParse(fields[i].Text, out iValue))
					continue;
				fields[i].Text = formatTimePart(iValue);
				((slider)sliders[i]).Value = iValue;
			}
		}
		#endregion
	}
	#endregion
}
