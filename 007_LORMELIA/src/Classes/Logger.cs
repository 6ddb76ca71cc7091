using System;
using System.Web;
using System.Web.UI;

namespace LORMELIA.Classes
{
	/// <summary>
	/// The log of one page request: lines go to the site's log file, tagged with the page's name.
	/// </summary>
	public class Logger
	{
		private Page _page;

		public Logger(Page page)
		{
			_page = page;
		}

		public void logMessage(string message)
		{
			Tracer.writeLine("INFO", _page.GetType().BaseType.Name + ": " + message);
		}

		/// <summary>
		/// Logs the method, URL and client address of a request.
		/// </summary>
		public void LogRequest(HttpRequest request)
		{
			logMessage("Request: " + request.HttpMethod + " " + request.RawUrl + " from " + request.UserHostAddress);
		}

		public void LogException(Exception e)
		{
			Tracer.writeError(_page.GetType().BaseType.Name + ": " + e);
		}

		/// <summary>
		/// Shows the message in the browser as an alert.
		/// </summary>
		public void logJavaScriptMessage(string message)
		{
			_page.Response.Write("<script type=\"text/javascript\">alert(\"" + HttpUtility.JavaScriptStringEncode(message) + "\");</script>\n");
		}
	}
}
