using System;
using System.Configuration;
using System.IO;
using System.Web;

namespace LORMELIA.Classes
{
	/// <summary>
	/// The site's settings from the appSettings of web.config. Relative paths are taken from the site folder.
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// Where the snapshot images are written (under images/); always ends with a separator.
		/// </summary>
		public static string imageOutputPath = sitePath(ConfigurationManager.AppSettings["imageOutputPath"]).TrimEnd('/', '\\') + "/";

		/// <summary>
		/// The log file of the site.
		/// </summary>
		public static string logFile = sitePath(ConfigurationManager.AppSettings["logFile"] ?? "App_Data/LORMELIA.log");

		/// <summary>
		/// The style sheet under style/template/ that the camera frames use.
		/// </summary>
		public static string templateName = ConfigurationManager.AppSettings["template"] ?? "default.css";

		/// <summary>
		/// The site's licence key and the host id it is bound to, which wsLicenseChecker has judged.
		/// </summary>
		public static string licenseKey = ConfigurationManager.AppSettings["licenseKey"] ?? "";
		public static string hostId = ConfigurationManager.AppSettings["hostId"] ?? "";

		private static string sitePath(string path)
		{
			return Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, path ?? "");
		}
	}

	/// <summary>
	/// Writes lines to the site's log file.
	/// </summary>
	public static class Tracer
	{
		private static readonly object _lock = new object();

		public static void writeError(string message)
		{
			writeLine("ERROR", message);
		}

		internal static void writeLine(string level, string message)
		{
			lock (_lock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Settings.logFile));
				File.AppendAllText(Settings.logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + message + Environment.NewLine);
			}
		}
	}
}
