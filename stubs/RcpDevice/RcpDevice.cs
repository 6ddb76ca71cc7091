// Stands in for the HTTP side of a video device's firmware (the RCP commands behind /rcp.xml) that
// 001's BVIPCommunicator and CameoControl.SendCGICommand call: it keeps, in memory, the device's
// camera-name stamping value (command 0x0084, T_OCTET) and each camera's second name line
// (command 0x0a7e, P_UNICODE, num = camera), reads and writes them, and answers anything else with
// an RCP error. Bound to 127.0.0.1 only: mono RcpDevice.exe [PORT] (default 80, where the client
// looks for a device's rcp.xml).
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;

namespace Ixdalin.Stubs
{
	public static class RcpDevice
	{
		static int s_iStamping;
		static bool s_bLog;
		static readonly Dictionary<string, string> s_names = new Dictionary<string, string>();

		static void Main(string[] args)
		{
			s_bLog = true;
			Start(args.Length > 0 ? int.Parse(args[0]) : 80);
			Console.WriteLine("rcp.xml at http://127.0.0.1:" + (args.Length > 0 ? args[0] : "80") + "/rcp.xml");
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}

		/// <summary>Listens on 127.0.0.1:PORT and answers each request on a pool thread.</summary>
		public static HttpListener Start(int iPort)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + iPort + "/");
			listener.Start();
			AsyncCallback next = null;
			next = delegate(IAsyncResult ar)
			{
				HttpListenerContext context;
				try { context = listener.EndGetContext(ar); }
				catch (Exception) { return; }
				listener.BeginGetContext(next, null);
				string sAnswer = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
				if (s_bLog) Console.WriteLine(context.Request.Url.PathAndQuery + " -> " + sAnswer);
				byte[] body = Encoding.UTF8.GetBytes(sAnswer);
				context.Response.ContentType = "text/xml";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			};
			listener.BeginGetContext(next, null);
			return listener;
		}

		/// <summary>The RCP reply to one request: the value read, or the value written, or an error.</summary>
		static string Answer(string sPath, System.Collections.Specialized.NameValueCollection query)
		{
			string sCommand = (query["command"] ?? "").ToLowerInvariant();
			string sType = query["type"] ?? "";
			string sDirection = (query["direction"] ?? "READ").ToUpperInvariant();
			string sNum = query["num"] ?? "1";
			string sPayload = query["payload"];
			string sResult;
			lock (s_names)
			{
				if (!sPath.EndsWith("/rcp.xml", StringComparison.OrdinalIgnoreCase)) sResult = "<err>0x30</err>";
				else if (sCommand == "0x0084" && sType == "T_OCTET")
				{
					if (sDirection == "WRITE") s_iStamping = sPayload == null ? 0 : Convert.ToInt32(sPayload, sPayload.StartsWith("0x") ? 16 : 10);
					sResult = "<dec>" + s_iStamping + "</dec>";
				}
				else if (sCommand == "0x0a7e" && sType == "P_UNICODE")
				{
					if (sDirection == "WRITE") s_names[sNum] = FromPayload(sPayload ?? "");
					string sName;
					s_names.TryGetValue(sNum, out sName);
					sResult = "<str>" + ToHexBytes((sName ?? "") + "\0") + "</str>";
				}
				else sResult = "<err>0x40</err>";
			}
			return "<rcp><command><hex>" + SecurityElement.Escape(sCommand) + "</hex></command><type>" + SecurityElement.Escape(sType) +
				"</type><direction>" + SecurityElement.Escape(sDirection) + "</direction><num>" + SecurityElement.Escape(sNum) +
				"</num><result>" + sResult + "</result></rcp>";
		}

		/// <summary>A payload of big-endian UTF-16 hex (0x prefix, 0000 end) as text.</summary>
		static string FromPayload(string sPayload)
		{
			if (sPayload.StartsWith("0x")) sPayload = sPayload.Substring(2);
			byte[] bytes = new byte[sPayload.Length / 2];
			for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(sPayload.Substring(2 * i, 2), 16);
			return new UnicodeEncoding(true, false).GetString(bytes).TrimEnd('\0');
		}

		/// <summary>Text as big-endian UTF-16 bytes in hex, each followed by a space.</summary>
		static string ToHexBytes(string sText)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in new UnicodeEncoding(true, false).GetBytes(sText)) sb.Append(b.ToString("x2")).Append(' ');
			return sb.ToString();
		}
	}
}
