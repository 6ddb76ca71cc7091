/*
 * Exposes to COM, as a Windows Forms control, three blocking HTTP helpers that work against the
 * base URL in WebServiceUrl, which must be set before any call. UploadFile reads a whole file into
 * memory, wraps it as a one-part multipart/form-data body, posts it and returns the trimmed
 * response text. DeleteFile issues a GET with one escaped query parameter and returns the trimmed
 * reply. DownloadImage fetches an image and writes it to a local file as JPEG. Network and file
 * errors propagate to the caller.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;                         // Stream
using System.Net;                        // HttpWebRequest
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace Ixdalin.VideoEngine.VSDKControls
{
	[Guid("32816385-807F-43C5-B18B-EB80B589FCF0")]
	[ComSourceInterfaces("Ixdalin.VideoEngine.VSDKControls.IWebServiceClient")]
	[ComVisible(true)]
	public class WebServiceClient : System.Windows.Forms.Control
	{
		#region Member

		private string _sWebServiceUrl = null;

		#endregion Member

		#region Properties

		/// <summary>
		/// Base address given without a trailing slash; each method appends '/' and the page name,
		/// so a trailing slash here would produce a double slash.
		/// </summary>
		public string WebServiceUrl
		{
			get
			{
				return _sWebServiceUrl;
			}
			set
			{
				_sWebServiceUrl = value;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Uploads the stream to the server.
		/// </summary>
		public string UploadFile(string sWebServicePage, string sFile)
		{

			// Basic URL checks
			if (WebServiceUrl == null || WebServiceUrl == "")
			{
				throw new Exception("Please set the property 'WebServiceUrl' first!");
			}

			byte[] binaryBuffer;
			string sFileName;

			// Read the input file
			try
			{
				// FileInfo.Name drops the directory, so a path ending in \pics\cam.jpg sends
				// filename="cam.jpg".
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(sFile);

				System.IO.FileStream fileStream = fileInfo.OpenRead();

				// The whole file is buffered, so its size is limited by memory and by the int cast
				// of its length.
				binaryBuffer = new byte[fileStream.Length];
				fileStream.Read(binaryBuffer, 0, (int)fileStream.Length);

				fileStream.Close();

				sFileName = fileInfo.Name;
			}
			catch (Exception)
			{
				throw;
			}

			// Write multipart content into an inputstream
			System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(memoryStream);
			// The same boundary is declared in ContentType below and used to open and close the
			// body; it must not appear inside the file data.
			String sBoundary = "-----------------------------7cf2a327f01ae";
			String sMimeHeader = String.Format("--{0}\r\nContent-Disposition: form-data; name=\"File\"; filename=\"{1}\"\r\n\r\n",
												sBoundary, sFileName);
			// Body layout: --boundary, the part headers and a blank line, the raw file bytes,
			// CRLF, then --boundary-- to close the form.
			writer.Write(Encoding.GetEncoding(1252).GetBytes(sMimeHeader));
			writer.Write(binaryBuffer);
			writer.Write(Encoding.GetEncoding(1252).GetBytes("\r\n"));
			writer.Write(Encoding.GetEncoding(1252).GetBytes("--" + sBoundary + "--\r\n"));

			// Make a request to the server to upload the file
			string sServerPath = string.Format("{0}/{1}", WebServiceUrl, sWebServicePage);
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(sServerPath);
			request.UserAgent = this.GetType().Name;
			// The timeout is in milliseconds: 30 seconds for obtaining the request stream and the
			// response.
			request.Timeout = 30000;
			// A fresh cookie container lets this request accept cookies, but none carry over
			// between calls.
			request.CookieContainer = new CookieContainer();
			request.Method = "POST";
			request.ContentType = "multipart/form-data; boundary=" + sBoundary;

			Stream outputStream = request.GetRequestStream();
			memoryStream.WriteTo(outputStream);

			memoryStream.Close();
			memoryStream = null;
			writer.Close();
			writer = null;

			outputStream.Close();

			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (Exception)
			{
				throw;
			}

			// The response is read as code page 1252 unless the server names a charset that .NET
			// recognises. An unknown name is ignored.
			Encoding enc = Encoding.GetEncoding(1252);
			try
			{
				if (response.CharacterSet.Length > 0)
					enc = Encoding.GetEncoding(response.CharacterSet);
			}
			catch
			{
			}

			StreamReader sr = new StreamReader(response.GetResponseStream(), enc);
			if (sr == null)
				return "";

			long iContentLength;
			// ContentLength is -1 when the server sends none, so it serves only as a capacity
			// hint, clamped at 0.
			if (response.ContentLength > 0)
				iContentLength = response.ContentLength;
			else
				iContentLength = 0;

			StringBuilder responseData = new StringBuilder((int)iContentLength);
			Char[] buffer = new Char[4096];
			int length = 1;
			// Reads 4096-character chunks until Read returns 0 at the end of the stream; length
			// starts at 1 so the loop is entered.
			while (length > 0)
			{
				length = sr.Read(buffer, 0, buffer.Length);
				if (length > 0)
					responseData.Append(buffer, 0, length);
			}
			sr.Close();
			response.Close();

			// Surrounding whitespace and line breaks from the server are removed before returning.
			return responseData.ToString().Trim();

		}/// UploadFile

		public string DeleteFile(string sWebServicePage, string sParamName, string sFileName)
		{

			string sStatus = "";

			// Basic URL checks
			if (WebServiceUrl == null || WebServiceUrl == "")
			{
				throw new Exception("Please set the property 'WebServiceUrl' first!");
			}

			// Delete is a GET with one query parameter, its value escaped. For example, page
			// "del.aspx", param "file" and name "a b.jpg" give base/del.aspx?file=a%20b.jpg.
			String sServerPath = String.Format("{0}/{1}?{2}={3}", WebServiceUrl, sWebServicePage, sParamName, Uri.EscapeDataString(sFileName));

			// DownloadString decodes the reply and throws WebException on HTTP errors, which is
			// rethrown to the caller.
			WebClient call = new WebClient();
			try
			{
				sStatus = call.DownloadString(sServerPath);
			}
			catch (Exception)
			{
				throw;
			}
			return sStatus.Trim();
		}/// DeleteFile

		public void DownloadImage(string sWebServicePage, string sFile)
		{

			WebRequest request;
			WebResponse response = null;
			Stream responseStream = null;
			StreamReader responseReader = null;
			System.Drawing.Image img = null;

			// Basic URL checks
			if (WebServiceUrl == null || WebServiceUrl == "")
			{
				throw new Exception("Please set the property 'WebServiceUrl' first!");
			}

			// No query is added, so the page alone decides which image is returned.
			string sServerPath = string.Format("{0}/{1}", WebServiceUrl, sWebServicePage);

			try
			{
				request = WebRequest.Create(sServerPath);
				if (request != null)
				{
					response = request.GetResponse();
					if (response != null)
					{
						responseStream = response.GetResponseStream();
						responseReader = new System.IO.StreamReader(responseStream);
					}
				}

				// The image is decoded from the response whatever its format, then re-encoded as
				// JPEG at sFile.
				img = Image.FromStream(responseStream);

				if (img != null)
				{
					img.Save(sFile, System.Drawing.Imaging.ImageFormat.Jpeg);
				}


			}
			catch (Exception)
			{
				throw;
			}

			finally
			{

				// Cleanup runs on success and on error; each object is closed only if it was
				// created.
				if (response != null)
				{
					response.Close();
				}
				if (responseStream != null)
				{
					responseStream.Close();
				}
				if (responseReader != null)
				{
					responseReader.Close();
				}
				if (img != null)
				{
					img.Dispose();
				}

			}

		}/// DownloadImage

		#endregion Methods
	}///class
}
