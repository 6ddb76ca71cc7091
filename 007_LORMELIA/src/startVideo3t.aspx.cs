using System;
using System.Text;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Web;
using LORMELIA.Classes;

namespace LORMELIA
{
	/// <summary>
	/// Shown as frameset.
	/// </summary>
	public partial class startVideo3t : System.Web.UI.Page
	{
		#region Webcontrols
		protected System.Web.UI.HtmlControls.HtmlLink cssPage;
		#endregion

		#region Public attributes
		/// <summary>
		/// Protected so the derived .aspx page can reach these values when it writes the frameset.
		/// </summary>
		protected string DynamicSettings;
		protected string sOnLoadText;
		protected string rowsTop;
		protected string colsMiddle;
		protected string rowsInner;
		protected string mainFrames;
		protected string buildingFrameSetStart;
		protected string buildingFrameSetEnd;
		#endregion

		#region Private members
		private string m_StartParameters;
		#endregion

		#region Event handlers
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region Private methods
		private void setupPage()
		{
		}

		private void setFrameLayout(int layout, bool showBottomFrame)
		{
		}

		private void appendFrames(System.Text.StringBuilder builder)
		{
		}

		private string buildStyle()
		{
			return default(string);
		}

		private NameValueCollection getParameters()
		{
			return default(NameValueCollection);
		}

		/// <summary>
		/// defaultFrame is passed alongside frame, which lets a frame fall back to a second
		/// definition.
		/// </summary>
		private void appendFrame(System.Text.StringBuilder builder, NameValueCollection parameters, string name, startVideo3t.FrameDefinition frame, startVideo3t.FrameDefinition defaultFrame)
		{
		}

		private string getFrameUrl(string name)
		{
			return default(string);
		}

		private string encodeParameter(string value)
		{
			return default(string);
		}

		private string addParameter(string url, string parameter)
		{
			return default(string);
		}

		private string getFrameSource(string name, bool archive)
		{
			return default(string);
		}
		#endregion
		#region Web Form Designer generated code
		/// <summary>
		/// Das OnInit-Ereignis wird im benutzerdefinierten Initialisierungscode vorgenommen
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: Dieser Aufruf ist für den ASP.NET Web Form-Designer erforderlich.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so anything it attaches is in place
			// when the Init event is raised.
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
