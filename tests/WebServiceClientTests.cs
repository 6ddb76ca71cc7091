using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Ixdalin.VideoEngine.VSDKControls;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// The FileService stand-in on a free 127.0.0.1 port, storing into a folder of its own.
	/// </summary>
	public class FileServiceHost : IDisposable
	{
		/// <summary>
		/// A new Guid per host keeps runs apart; Dispose deletes the folder with everything in it.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "WebServiceClientTests." + Guid.NewGuid().ToString("N"));
		public readonly string Url;
		private readonly Process _host;

		public FileServiceHost()
		{
			string sRoot = Path.GetDirectoryName(typeof(FileServiceHost).Assembly.Location);
			// Walks up from the test assembly's folder to the folder holding the solution file,
			// which the relative exe path needs; if no such folder exists, sRoot becomes null and
			// Path.Combine throws.
			while (!File.Exists(Path.Combine(sRoot, "Ixdalin.sln")))
				sRoot = Path.GetDirectoryName(sRoot);
			// Port 0 lets the system pick a free port, which is read and released so the service
			// can bind to it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int iPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			ProcessStartInfo start = new ProcessStartInfo("mono", "stubs/FileService/bin/Release/net48/FileService.exe " + iPort + " " + Folder);
			start.WorkingDirectory = sRoot;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			_host = Process.Start(start);
			// ReadLine blocks until the service prints its first line, so no test runs before it
			// reports it is listening.
			Assert.StartsWith("Listening", _host.StandardOutput.ReadLine());
			Url = "http://127.0.0.1:" + iPort;
		}

		public void Dispose()
		{
			_host.Kill();
			Directory.Delete(Folder, true);
		}
	}

	public class WebServiceClientTests : IClassFixture<FileServiceHost>
	{
		private readonly FileServiceHost _service;
		private readonly WebServiceClient _client = new WebServiceClient();

		public WebServiceClientTests(FileServiceHost service)
		{
			_service = service;
			_client.WebServiceUrl = service.Url;
		}

		private static string LocalFile(string sName, byte[] data)
		{
			string sFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), sName);
			Directory.CreateDirectory(Path.GetDirectoryName(sFile));
			File.WriteAllBytes(sFile, data);
			return sFile;
		}

		[Fact]
		public void UploadFileStoresTheFileUnderItsName()
		{
			byte[] data = { 0, 1, 13, 10, 45, 45, 255 };
			// UploadFile returns the name the file was stored under, and the content must arrive
			// byte for byte.
			Assert.Equal("upload.bin", _client.UploadFile("upload.aspx", LocalFile("upload.bin", data)));
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(_service.Folder, "upload.bin")));
		}

		[Fact]
		public void DeleteFileRemovesTheStoredFile()
		{
			_client.UploadFile("upload.aspx", LocalFile("gone.txt", new byte[] { 65 }));
			Assert.Equal("OK", _client.DeleteFile("delete.aspx", "file", "gone.txt"));
			Assert.False(File.Exists(Path.Combine(_service.Folder, "gone.txt")));
			// Deleting a name that is already gone throws WebException.
			Assert.Throws<WebException>(() => _client.DeleteFile("delete.aspx", "file", "gone.txt"));

			// a name with a space, '&', '+' and '#' reaches the server whole
			_client.UploadFile("upload.aspx", LocalFile("a b&c+d#e.txt", new byte[] { 65 }));
			Assert.Equal("OK", _client.DeleteFile("delete.aspx", "file", "a b&c+d#e.txt"));
			Assert.False(File.Exists(Path.Combine(_service.Folder, "a b&c+d#e.txt")));
		}

		[Fact]
		public void DownloadImageSavesTheServedImageAsJpeg()
		{
			// The PNG is written straight into the service folder; the download must come back as
			// a JPEG of the same 40 by 30 size.
			using (Bitmap bitmap = new Bitmap(40, 30))
				bitmap.Save(Path.Combine(_service.Folder, "shot.png"), ImageFormat.Png);
			string sFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
			_client.DownloadImage("shot.png", sFile);
			using (Image image = Image.FromFile(sFile))
			{
				Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
				Assert.Equal(new Size(40, 30), image.Size);
			}
		}

		[Fact]
		public void DownloadImageOfMissingOrNonImagePageThrowsAndWritesNothing()
		{
			File.WriteAllText(Path.Combine(_service.Folder, "text.txt"), "no image");
			string sFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
			// A missing page throws WebException and a non-image page throws ArgumentException;
			// neither leaves an output file.
			Assert.Throws<WebException>(() => _client.DownloadImage("missing.png", sFile));
			Assert.Throws<ArgumentException>(() => _client.DownloadImage("text.txt", sFile));
			Assert.False(File.Exists(sFile));
		}

		[Fact]
		public void CallsWithoutUrlOrLocalFileThrow()
		{
			Assert.Throws<FileNotFoundException>(() => _client.UploadFile("upload.aspx", Path.Combine(_service.Folder, "none.bin")));
			// With an empty URL, each of the three calls throws exactly Exception; the change
			// affects only this test's client instance.
			_client.WebServiceUrl = "";
			Assert.Throws<Exception>(() => _client.UploadFile("upload.aspx", "a.bin"));
			Assert.Throws<Exception>(() => _client.DeleteFile("delete.aspx", "file", "a.bin"));
			Assert.Throws<Exception>(() => _client.DownloadImage("a.jpg", "a.jpg"));
		}
	}
}
