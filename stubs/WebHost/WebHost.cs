// Stand-in for the web server (IIS; Debian's xsp4 does not start on this Mono): serves one ASP.NET site
// folder under a virtual path on 127.0.0.1 only, with Mono's System.Web and HttpListener.
// Usage: mono WebHost.exe PORT SITE_FOLDER VIRTUAL_PATH   (e.g. 8080 004_ClientDeploy/site /ClientDeploy)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
	/// <summary>
	/// Takes requests on 127.0.0.1:PORT and hands each one to the site's ASP.NET application domain.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("usage: WebHost PORT SITE_FOLDER VIRTUAL_PATH");
				return 2;
			}
			string sSite = Path.GetFullPath(args[1]);
			string sVirtual = "/" + args[2].Trim('/');
			// CreateApplicationHost loads the host type in the site's domain, from the site's bin/ folder.
			string sSelf = typeof(Program).Assembly.Location;
			string sCopy = Path.Combine(sSite, "bin", Path.GetFileName(sSelf));
			Directory.CreateDirectory(Path.GetDirectoryName(sCopy));
			if (!File.Exists(sCopy) || new FileInfo(sCopy).Length != new FileInfo(sSelf).Length || File.GetLastWriteTimeUtc(sCopy) < File.GetLastWriteTimeUtc(sSelf))
				File.Copy(sSelf, sCopy, true);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
			listener.Start();
			AppHost host = null;
			Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + sVirtual + "/");
			// Requests are served one at a time on this thread, each waiting in Process until
			// ASP.NET ends it, unlike IIS, which serves requests concurrently.
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					HttpListenerRequest request = context.Request;
					string sPath = request.Url.AbsolutePath;
					if (!(sPath + "/").StartsWith(sVirtual + "/", StringComparison.OrdinalIgnoreCase))
					{
						// A path outside the virtual path gets a 404 with an empty body; continue
						// still runs the finally below, which closes the response.
						context.Response.StatusCode = 404;
						continue;
					}
					string[] headers = new string[request.Headers.Count * 2];
					for (int i = 0; i < request.Headers.Count; i++)
					{
						headers[2 * i] = request.Headers.GetKey(i);
						headers[2 * i + 1] = request.Headers.Get(i);
					}
					MemoryStream body = new MemoryStream();
					request.InputStream.CopyTo(body);
					string sPage = sPath.Substring(Math.Min(sPath.Length, sVirtual.Length + 1));
					string sQuery = request.Url.Query.TrimStart('?');
					Reply reply;
					try
					{
						if (host == null)
							host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), sVirtual, sSite);
						reply = host.Process(request.HttpMethod, sPage, sQuery, headers, body.ToArray(), request.RemoteEndPoint.Address.ToString(), request.RemoteEndPoint.Port);
					}
					catch (AppDomainUnloadedException)
					{
						// The site's domain restarts when its bin/ or web.config changes.
						host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), sVirtual, sSite);
						reply = host.Process(request.HttpMethod, sPage, sQuery, headers, body.ToArray(), request.RemoteEndPoint.Address.ToString(), request.RemoteEndPoint.Port);
					}
					context.Response.StatusCode = reply.Status;
					for (int i = 0; i < reply.Headers.Count; i += 2)
					{
						// The application's own Content-Length is dropped because the length is
						// set from the collected body after the loop.
						if (string.Equals(reply.Headers[i], "Content-Length", StringComparison.OrdinalIgnoreCase))
							continue;
						if (string.Equals(reply.Headers[i], "Content-Type", StringComparison.OrdinalIgnoreCase))
							context.Response.ContentType = reply.Headers[i + 1];
						else
							context.Response.AddHeader(reply.Headers[i], reply.Headers[i + 1]);
					}
					context.Response.ContentLength64 = reply.Body.Length;
					context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
					try { context.Response.StatusCode = 500; } catch { }
				}
				finally
				{
					try { context.Response.Close(); } catch { }
				}
			}
		}
	}

	/// <summary>
	/// The response of one request, handed back from the site's domain.
	/// </summary>
	[Serializable]
	public class Reply
	{
		public int Status = 200;
		public List<string> Headers = new List<string>();
		public byte[] Body;
	}

	/// <summary>
	/// Lives in the site's application domain and runs requests through HttpRuntime.
	/// </summary>
	public class AppHost : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public Reply Process(string sVerb, string sPage, string sQuery, string[] headers, byte[] body, string sRemoteAddress, int iRemotePort)
		{
			Reply reply = new Reply();
			MemoryStream output = new MemoryStream();
			WorkerRequest wr = new WorkerRequest(sVerb, sPage, sQuery, headers, body, sRemoteAddress, iRemotePort, reply, output);
			HttpRuntime.ProcessRequest(wr);
			// HttpRuntime may finish the request later on another thread, so the body is read only
			// once EndOfRequest has set Done.
			wr.Done.WaitOne();
			reply.Body = output.ToArray();
			return reply;
		}
	}

	/// <summary>
	/// One request as ASP.NET sees it: the request data taken from the listener, the response collected into a Reply.
	/// </summary>
	public class WorkerRequest : SimpleWorkerRequest
	{
		private string _sVerb;
		private string[] _headers;
		private byte[] _body;
		private string _sRemoteAddress;
		private int _iRemotePort;
		private Reply _reply;
		private MemoryStream _output;
		public System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

		public WorkerRequest(string sVerb, string sPage, string sQuery, string[] headers, byte[] body, string sRemoteAddress, int iRemotePort, Reply reply, MemoryStream output)
			: base(sPage, sQuery, TextWriter.Null)
		{
			_sVerb = sVerb;
			_headers = headers;
			_body = body;
			_sRemoteAddress = sRemoteAddress;
			_iRemotePort = iRemotePort;
			_reply = reply;
			_output = output;
		}

		public override string GetHttpVerbName() { return _sVerb; }
		// The whole path is the file (SimpleWorkerRequest would take only its first folder, so files in
		// sub-folders such as style/x.css were not found); the port is the one the client asked.
		public override string GetFilePath() { return GetUriPath(); }
		public override string GetPathInfo() { return ""; }
		public override string GetFilePathTranslated() { return HostingEnvironment.MapPath(GetUriPath()); }
		public override int GetLocalPort() { string sHost = Header("Host") ?? ""; int i = sHost.LastIndexOf(':'); return i < 0 ? 80 : int.Parse(sHost.Substring(i + 1)); }
		public override string GetRemoteAddress() { return _sRemoteAddress; }
		public override int GetRemotePort() { return _iRemotePort; }
		public override string GetLocalAddress() { return "127.0.0.1"; }
		public override byte[] GetPreloadedEntityBody() { return _body; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		public override int GetTotalEntityBodyLength() { return _body.Length; }
		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

		public override string GetKnownRequestHeader(int index)
		{
			return Header(GetKnownRequestHeaderName(index));
		}

		public override string GetUnknownRequestHeader(string name)
		{
			return Header(name);
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			List<string[]> unknown = new List<string[]>();
			for (int i = 0; i < _headers.Length; i += 2)
				if (GetKnownRequestHeaderIndex(_headers[i]) < 0)
					unknown.Add(new string[] { _headers[i], _headers[i + 1] });
			return unknown.ToArray();
		}

		private string Header(string sName)
		{
			for (int i = 0; i < _headers.Length; i += 2)
				if (string.Equals(_headers[i], sName, StringComparison.OrdinalIgnoreCase))
					return _headers[i + 1];
			return null;
		}

		public override void SendStatus(int statusCode, string statusDescription) { _reply.Status = statusCode; }

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			_reply.Headers.Add(name);
			_reply.Headers.Add(value);
		}

		public override void SendResponseFromMemory(byte[] data, int length) { _output.Write(data, 0, length); }

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (FileStream file = File.OpenRead(filename))
				SendResponseFromFile(file, offset, length);
		}

		public override void SendResponseFromFile(IntPtr handle, long offset, long length)
		{
			using (FileStream file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
				SendResponseFromFile(file, offset, length);
		}

		private void SendResponseFromFile(FileStream file, long offset, long length)
		{
			if (length < 0)
				length = file.Length - offset;
			byte[] data = new byte[length];
			file.Seek(offset, SeekOrigin.Begin);
			int iRead = 0;
			while (iRead < length)
				iRead += file.Read(data, iRead, (int)length - iRead);
			_output.Write(data, 0, iRead);
		}

		/// <summary>
		/// Flushes are ignored, so the client gets output only after the whole reply is collected,
		/// unlike IIS, which sends flushed output as it goes.
		/// </summary>
		public override void FlushResponse(bool finalFlush) { }

		public override void EndOfRequest() { Done.Set(); }
	}
}
