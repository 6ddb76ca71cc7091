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
		/// The sliders are declared only as UserControl, so anything beyond UserControl members
		/// needs a cast.
		/// </summary>
		protected System.Web.UI.UserControl sliHour;
	    protected System.Web.UI.UserControl sliMinute;
	    protected System.Web.UI.UserControl sliSecond;
		protected string DynamicSettings;
		#endregion
		
		#region public Members
		protected string onLoadScript;
		protected string strWindowTitle;
		/// <summary>
		/// Protected so the derived .aspx page can reach these values.
		/// </summary>
		protected string DynamicStyle;
		#endregion

		#region Event handlers
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Das OnInit-Ereignis wird im benutzerdefinierten Initialisierungscode vorgenommen
		/// </summary>
		protected override void OnInit(EventArgs  e)
		{
			// InitializeComponent runs before base.OnInit, so anything it attaches is in place
			// when the Init event is raised.
			InitializeComponent();
			base.OnInit(e);
		}
		#endregion
		#region Private methods
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Turns one int time part into the string used in the time fields.
		/// </summary>
		private string formatTimePart(int value)
		{
			return default(string);
		}

		protected void calHoliday_SelectionChanged(object sender, System.EventArgs e)
		{
		}

		protected void btCancel_Click(object sender, System.EventArgs e)
		{
		}

		private bool validateInput()
		{
		    return true;
		}

		protected void btSave_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Combines separate date and time strings into one string.
		/// </summary>
		private string buildDateTime(string date, string time)
		{
		    return default(string);
		}

		protected void btnAddStartTime_Click(object sender, System.EventArgs e)
		{
		}

		protected void btnAddEndTime_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Being private, this handler can only be attached from code in this class, not from an
		/// event attribute in the markup.
		/// </summary>
		private void btnDelStartTime_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		}

		/// <summary>
		/// Being private, this handler can only be attached from code in this class, not from an
		/// event attribute in the markup.
		/// </summary>
		private void btnDelEndTime_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		}

		private void updateTimes()
		{
		}
		#endregion
	}
	#endregion
}
