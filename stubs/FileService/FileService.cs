// Stand-in for the server pages that 001's WebServiceClient calls (upload, delete, download), which nothing in
// the tree serves: stores, deletes and returns files in one folder, on 127.0.0.1 only.
// Usage: mono FileService.exe PORT [FOLDER]   (FOLDER defaults to a new folder under the temp folder)
//   POST /PAGE          multipart/form-data: stores each file part under its file name; answers the names
//   GET  /PAGE?NAME=F   deletes the stored file F; answers OK (404 when there is none)
//   GET  /F             returns the stored file F (404 when there is none)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace FileService
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1 || args.Length > 2)
			{
				Console.Error.WriteLine("usage: FileService PORT [FOLDER]");
				return 2;
			}
			string sFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "FileService." + Guid.NewGuid().ToString("N")));
			Directory.CreateDirectory(sFolder);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
			listener.Start();
			Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/, files in " + sFolder);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				int iStatus = 200;
				string sAnswer;
				try
				{
					sAnswer = Serve(context, sFolder, ref iStatus);
				}
				catch (Exception e)
				{
					iStatus = 400;
					sAnswer = (e.InnerException ?? e).Message;
				}
				if (sAnswer != null)
				{
					byte[] answer = Encoding.UTF8.GetBytes(sAnswer);
					context.Response.StatusCode = iStatus;
					context.Response.ContentType = "text/plain; charset=utf-8";
					context.Response.OutputStream.Write(answer, 0, answer.Length);
				}
				context.Response.Close();
			}
		}

		/// <summary>
		/// Does one request; returns the text to answer, or null when the file itself was written.
		/// </summary>
		private static string Serve(HttpListenerContext context, string sFolder, ref int iStatus)
		{
			HttpListenerRequest request = context.Request;
			if (request.HttpMethod == "POST")
			{
				StreamContent body = new StreamContent(request.InputStream);
				body.Headers.TryAddWithoutValidation("Content-Type", request.ContentType);
				MultipartMemoryStreamProvider parts = body.ReadAsMultipartAsync().Result;
				string sNames = "";
				foreach (HttpContent part in parts.Contents.Where(p => p.Headers.ContentDisposition?.FileName != null))
				{
					string sName = Path.GetFileName(part.Headers.ContentDisposition.FileName.Trim('"'));
					File.WriteAllBytes(Path.Combine(sFolder, sName), part.ReadAsByteArrayAsync().Result);
					sNames += sName + "\r\n";
				}
				if (sNames == "")
					throw new InvalidDataException("no file in the request");
				return sNames;
			}
			string sFile = request.QueryString.Count > 0 ? request.QueryString[0] : Uri.UnescapeDataString(request.Url.AbsolutePath);
			sFile = Path.Combine(sFolder, Path.GetFileName(sFile ?? ""));
			if (!File.Exists(sFile))
			{
				iStatus = 404;
				return "not found";
			}
			if (request.QueryString.Count > 0)
			{
				File.Delete(sFile);
				return "OK";
			}
			byte[] data = File.ReadAllBytes(sFile);
			context.Response.ContentType = "application/octet-stream";
			context.Response.OutputStream.Write(data, 0, data.Length);
			return null;
		}
	}
}
