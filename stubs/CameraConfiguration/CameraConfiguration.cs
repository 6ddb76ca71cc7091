// Stand-in for the video system's camera configuration server, which the decoder control asks
// through its CameraConfigurationUrl setting: GET ?uniqueNo=N and GET ?key=CAMERA@IP answer with
// the <Camera> elements of the cameras file whose UniqueNo or Key child matches (none: an empty
// <Cameras/>). The file is read on every request. 127.0.0.1 only.
// Usage: mono CameraConfiguration.exe PORT [FILE]   (default: cameras.xml beside the program)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace CameraConfiguration
{
	/// <summary>
	/// Serves one cameras file at http://127.0.0.1:PORT/.
	/// </summary>
	public class Server
	{
		private readonly HttpListener m_listener = new HttpListener();
		private readonly string m_sFile;

		/// <summary>
		/// Starts answering on 127.0.0.1:iPort; Url is the address to set as CameraConfigurationUrl.
		/// </summary>
		public Server(int iPort, string sFile)
		{
			m_sFile = sFile;
			Url = string.Format("http://127.0.0.1:{0}/", iPort);
			m_listener.Prefixes.Add(Url);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string Url { get; private set; }

		public void Stop()
		{
			m_listener.Close();
		}

		public static int Main(string[] args)
		{
			if (args.Length < 1 || args.Length > 2)
			{
				Console.Error.WriteLine("usage: CameraConfiguration PORT [FILE]");
				return 2;
			}
			string sFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cameras.xml");
			Server server = new Server(int.Parse(args[0]), Path.GetFullPath(sFile));
			Console.WriteLine("Camera configuration of {0} at {1}", sFile, server.Url);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		private void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				byte[] answer = Encoding.UTF8.GetBytes(Answer(context.Request.QueryString["uniqueNo"], context.Request.QueryString["key"]));
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}

		/// <summary>
		/// The cameras whose UniqueNo is sUniqueNo, or whose Key is sKey.
		/// </summary>
		private string Answer(string sUniqueNo, string sKey)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(m_sFile);
			StringBuilder sb = new StringBuilder("<Cameras>");
			foreach (XmlElement camera in doc.DocumentElement.SelectNodes("Camera"))
			{
				if ((sUniqueNo != null && camera["UniqueNo"] != null && camera["UniqueNo"].InnerText.Trim() == sUniqueNo.Trim())
					|| (sKey != null && camera["Key"] != null && camera["Key"].InnerText.Trim() == sKey.Trim()))
					sb.Append(camera.OuterXml);
			}
			return sb.Append("</Cameras>").ToString();
		}
	}
}
