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
		private int m_iFrames;
		private int m_iColumns;
		private int m_iRows;
		private bool m_bArchive;
		#endregion

		#region Event handlers
		protected void Page_Load(object sender, System.EventArgs e)
		{
			setupPage();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Start parameters: layout (the number of camera frames, 1 if missing), archive (1: the archive toolbar
		/// frame is shown), title; frameN names the page of camera frame N (imageVSDK if missing),
		/// frameN.name=value goes to frame N only, every other parameter to all camera frames.
		/// </summary>
		private void setupPage()
		{
			NameValueCollection parameters = getParameters();
			m_StartParameters = parameters.ToString();
			int layout;
			if (!int.TryParse(parameters["layout"], out layout) || layout < 1)
				layout = 1;
			m_bArchive = parameters["archive"] == "1" || string.Equals(parameters["archive"], "true", StringComparison.OrdinalIgnoreCase);
			setFrameLayout(layout, m_bArchive);

			StringBuilder builder = new StringBuilder();
			appendFrames(builder);
			mainFrames = builder.ToString();

			sOnLoadText = "document.title = '" + HttpUtility.JavaScriptStringEncode(parameters["title"] ?? "Video") + "';";
			DynamicSettings = "<script type=\"text/javascript\"> StartParameters = '" + HttpUtility.JavaScriptStringEncode(m_StartParameters) + "'; FrameCount = " + m_iFrames + "; Archive = " + (m_bArchive ? "true" : "false") + "; </script>";
			cssPage.Href = buildStyle();
		}

		/// <summary>
		/// The camera frames fill a grid of as many columns as rows, or one column more; the top row holds the
		/// hide-frames bar and the bottom row the archive toolbar, both only when the toolbar is shown.
		/// </summary>
		private void setFrameLayout(int layout, bool showBottomFrame)
		{
			m_iFrames = layout;
			m_iColumns = (int)Math.Ceiling(Math.Sqrt(layout));
			m_iRows = (layout + m_iColumns - 1) / m_iColumns;
			rowsTop = showBottomFrame ? "20,*,80" : "0,*,0";
			colsMiddle = string.Join(",", new string[m_iColumns]).Replace(",", "*,") + "*";
			rowsInner = string.Join(",", new string[m_iRows]).Replace(",", "*,") + "*";
			buildingFrameSetStart = "<frameset rows=\"" + rowsInner + "\">\n";
			buildingFrameSetEnd = "</frameset>\n";
		}

		/// <summary>
		/// The camera grid (colsMiddle columns, each a frameset of rowsInner rows; the frames are numbered row
		/// by row, and a place beyond the layout shows blank), then the bottom frame (its parameters prefixed
		/// "bottomFrame.").
		/// </summary>
		private void appendFrames(System.Text.StringBuilder builder)
		{
			NameValueCollection parameters = getParameters();
			FrameDefinition defaultFrame = new FrameDefinition(getFrameSource("frame", m_bArchive), parameters, "");
			builder.Append("<frameset id=\"fsMiddle\" cols=\"" + colsMiddle + "\">\n");
			for (int column = 0; column < m_iColumns; column++)
			{
				builder.Append(buildingFrameSetStart);
				for (int row = 0; row < m_iRows; row++)
				{
					int index = row * m_iColumns + column + 1;
					string name = "frame" + index;
					if (index > m_iFrames)
						appendFrame(builder, parameters, name, new FrameDefinition("blank", new NameValueCollection(), ""), null);
					else
						appendFrame(builder, parameters, name, new FrameDefinition(parameters[name], parameters, name + "."), defaultFrame);
				}
				builder.Append(buildingFrameSetEnd);
			}
			builder.Append("</frameset>\n");
			appendFrame(builder, parameters, "bottomFrame", new FrameDefinition(parameters["bottomFrame"], parameters, "bottomFrame."), new FrameDefinition(getFrameSource("bottomFrame", m_bArchive), new NameValueCollection(), ""));
		}

		/// <summary>
		/// The frameset's style sheet, the site's template.
		/// </summary>
		private string buildStyle()
		{
			return "style/template/" + Settings.templateName;
		}

		private NameValueCollection getParameters()
		{
			return HttpUtility.ParseQueryString(Request.QueryString.ToString());
		}

		/// <summary>
		/// defaultFrame is passed alongside frame, which lets a frame fall back to a second
		/// definition.
		/// </summary>
		private void appendFrame(System.Text.StringBuilder builder, NameValueCollection parameters, string name, startVideo3t.FrameDefinition frame, startVideo3t.FrameDefinition defaultFrame)
		{
			string url = getFrameUrl(string.IsNullOrEmpty(frame.page) ? defaultFrame.page : frame.page);
			if (defaultFrame != null)
				foreach (string key in defaultFrame.parameters.AllKeys)
					if (frame.parameters[key] == null)
						url = addParameter(url, key + "=" + encodeParameter(defaultFrame.parameters[key]));
			foreach (string key in frame.parameters.AllKeys)
				url = addParameter(url, key + "=" + encodeParameter(frame.parameters[key]));
			builder.Append("<frame name=\"" + name + "\" src=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" scrolling=\"no\" />\n");
		}

		/// <summary>
		/// The URL of a page of the site, given with or without ".aspx".
		/// </summary>
		private string getFrameUrl(string name)
		{
			return name.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) ? name : name + ".aspx";
		}

		private string encodeParameter(string value)
		{
			return HttpUtility.UrlEncode(value);
		}

		private string addParameter(string url, string parameter)
		{
			return url + (url.IndexOf('?') < 0 ? "?" : "&") + parameter;
		}

		/// <summary>
		/// The page a frame shows unless the start parameters name another: the archive toolbar (bottomFrame)
		/// in archive mode, else blank; a camera frame shows the live camera.
		/// </summary>
		private string getFrameSource(string name, bool archive)
		{
			if (name == "bottomFrame")
				return archive ? "bottomFrame" : "blank";
			return "imageVSDK";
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
