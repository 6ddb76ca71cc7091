using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Ixdalin.Stubs;
using Ixdalin.VideoEngine.VSDKControls;
using Ixdalin.VideoSDK.Device;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 001's CameoControl as examples/Cameo hosts it (a tile on a shown form), against the simulated
	/// recorder at 127.0.0.1 of stubs/VideoSDK/devices.xml; its rcp.xml is stubs/RcpDevice on port 80.
	/// </summary>
	public class CameoControlTests : IDisposable
	{
		const string Recorder = "service:secret@127.0.0.1";
		const string ProgId = "GCA.VIP.DeviceProxy";
		static HttpListener s_rcpDevice;
		readonly Form _form = new Form();
		// what the SDK and the web clients post back runs on the test's thread, as on the host's UI thread
		static VSDKControlsTests.PumpContext s_pump;
		readonly VSDKControlsTests.PumpContext _pump = s_pump = new VSDKControlsTests.PumpContext();

		public void Dispose()
		{
			// as the host page does when it closes: every tile disconnects
			foreach (Control control in _form.Controls)
			{
				CameoControl cameo = control as CameoControl;
				if (cameo != null && cameo.IsConnected) cameo.Disconnect();
			}
			_form.Dispose();
			_pump.Dispose();
		}

		/// <summary>A tile on the form, shown (and so loaded), as the host page has it.</summary>
		CameoControl Tile(bool bConnect = true)
		{
			CameoControl cameo = new CameoControl();
			cameo.SetBounds(0, 0, 640, 480);
			_form.Controls.Add(cameo);
			_form.Show();
			Application.DoEvents();
			System.Threading.SynchronizationContext.SetSynchronizationContext(_pump);
			if (bConnect) cameo.Connect(Recorder, ProgId);
			return cameo;
		}

		static void PumpUntil(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				// showing a form installs a Windows Forms context, which posts to the thread that made the first one
				System.Threading.SynchronizationContext.SetSynchronizationContext(s_pump);
				s_pump.RunPosted();
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>The text the CGI result label shows for a command sent through the tile.</summary>
		static string CgiResult(CameoControl cameo, string sQuery, string sHost = "127.0.0.1")
		{
			lock (typeof(CameoControlTests))
			{
				if (s_rcpDevice == null) s_rcpDevice = RcpDevice.Start(80);
			}
			Control label = cameo.Controls["lblCGI"];
			cameo.SendCGICommand("http://" + sHost + "/rcp.xml?" + sQuery);
			string sSending = label.Text;
			PumpUntil(() => label.Text != sSending);
			return label.Text;
		}

		/// <summary>Runs the CGI timer's next tick now, as its interval would, if it is running.</summary>
		static void TickCgiTimer(CameoControl cameo)
		{
			Timer timer = (Timer)typeof(CameoControl).GetField("timerCGI", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cameo);
			if (timer.Enabled) typeof(Timer).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(timer, new object[] { EventArgs.Empty });
		}

		static ArchiveResult CreateArchive(CameoControl cameo, string sCamera, string sSourceUrl)
		{
			ArchiveResult result = new ArchiveResult();
			cameo.ArchiveReady += (timeout, failed, notFound) => result.TrackNotFound = notFound;
			cameo.ArchiveComplete += (timeout, failed) => result.Complete = true;
			cameo.CreateArchive(sCamera, sSourceUrl, 1);
			PumpUntil(() => result.Complete || result.TrackNotFound);
			return result;
		}

		class ArchiveResult { public bool Complete, TrackNotFound; }

		[Fact]
		public void SecondTileSharesTheDeviceAndOutlivesTheFirst()
		{
			CameoControl first = Tile(), second = Tile(false);
			first.ShowLive("1");
			second.ConnectShared(first.DeviceProxy);
			second.ShowLive("Parking");
			SharedDeviceProxy proxy = (SharedDeviceProxy)first.DeviceProxy;
			Assert.Equal(1, first.CameraNo);
			Assert.Equal(2, second.CameraNo);
			Assert.Same(proxy, second.DeviceProxy);
			Assert.Equal(2, proxy.RefCount);

			first.Disconnect();
			Assert.False(first.IsConnected);
			Assert.Equal(1, proxy.RefCount);
			Assert.True(second.IsConnected);
			second.ShowLive("Entrance");
			Assert.Equal(1, second.CameraNo);
			Assert.Throws<Exception>(() => second.ConnectShared("not a proxy"));
		}

		[Fact]
		public void ConnectToADeviceThatCannotBeReachedFails()
		{
			CameoControl cameo = Tile(false);
			int iOpen = DeviceProxy.Open;
			Assert.Equal("Cannot connect to the device.", Assert.ThrowsAny<Exception>(() => cameo.Connect("service:secret@127.0.0.77", ProgId)).Message);
			Assert.False(cameo.IsConnected);
			// each attempt's proxy is closed
			Assert.Equal(iOpen, DeviceProxy.Open);
		}

		[Fact]
		public void DisconnectWithoutAStreamReleasesTheDevice()
		{
			CameoControl cameo = Tile();
			SharedDeviceProxy proxy = (SharedDeviceProxy)cameo.DeviceProxy;
			cameo.Disconnect();
			Assert.Equal(0, proxy.RefCount);
		}

		[Fact]
		public void ATileWhosePageClosedReportsNoConnection()
		{
			CameoControl cameo = Tile();
			cameo.ShowLive("Entrance");
			_form.Close();
			Assert.False(cameo.IsConnected);
			Assert.Null(cameo.DeviceProxy);
		}

		[Fact]
		public void ConnectAgainAfterTheLinkDroppedReleasesTheOldDevice()
		{
			CameoControl cameo = Tile();
			cameo.ShowLive("Entrance");
			SharedDeviceProxy proxy = (SharedDeviceProxy)cameo.DeviceProxy;
			// the device ends the link
			((DeviceProxy)typeof(SharedDeviceProxy).GetField("_deviceProxy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(proxy)).Disconnect();
			Assert.False(cameo.IsConnected);
			cameo.Connect(Recorder, ProgId);
			Assert.True(cameo.IsConnected);
			Assert.Equal(0, proxy.RefCount);
		}

		[Fact]
		public void ADisconnectBeforeConnectAsyncLeavesTheLaterConnection()
		{
			CameoControl cameo = Tile(false);
			bool? bOk = null;
			cameo.Connected += (ok, text, url) => bOk = ok;
			cameo.Disconnect();
			cameo.ConnectAsync(Recorder, ProgId);
			PumpUntil(() => bOk != null);
			Assert.True(bOk);
			Assert.True(cameo.IsConnected);
		}

		[Fact]
		public void StreamSettingsHoldAfterTheirReconnect()
		{
			CameoControl cameo = Tile();
			cameo.ShowLive("Entrance");
			Assert.Equal(2, cameo.Streams.Count);
			cameo.Encoder = 2;
			cameo.KeyFrameMode = true;
			cameo.Protocol = "tcp";
			Assert.Equal(2, cameo.Encoder);
			Assert.True(cameo.KeyFrameMode);
			Assert.Equal("TCP", cameo.Protocol);
			Assert.Throws<ArgumentOutOfRangeException>(() => cameo.Protocol = "smoke signals");
		}

		[Fact]
		public void AudioAndMicrophoneTakeAndReleaseTheirReferences()
		{
			CameoControl cameo = Tile();
			cameo.ShowLive("Entrance");
			SharedDeviceProxy proxy = (SharedDeviceProxy)cameo.DeviceProxy;
			Assert.True(cameo.SupportsAudio && cameo.SupportsMicrophone);
			cameo.AudioPlay();
			cameo.MicrophoneOn();
			Assert.Equal(1, proxy.GetAudioRefCount(1));
			Assert.Equal(1, proxy.GetMicrophoneRefCount());
			cameo.AudioStop();
			cameo.MicrophoneOff();
			Assert.Equal(0, proxy.GetAudioRefCount(1));
			Assert.Equal(0, proxy.GetMicrophoneRefCount());
		}

		[Fact]
		public void PtzWithALeaseShowsTheControllingTextOnTheDeviceUntilDisconnect()
		{
			CameoControl cameo = Tile();
			const string sReadName = "command=0x0a7e&type=P_UNICODE&direction=READ&num=1";
			cameo.ShowLive("Entrance");
			CgiResult(cameo, "command=0x0a7e&type=P_UNICODE&direction=WRITE&num=1&payload=0x004E0000");
			cameo.SetSetting("leaseTimeOSDMessage", "true");
			cameo.EnablePTZ(0, 0, -1, 30, "op1");
			cameo.EnableInWinPTZ = true;
			Assert.Throws<ArgumentOutOfRangeException>(() => cameo.SendPTZ(3, 101, 0));
			cameo.SendPTZ(3, 50, 0);
			Assert.Equal("controlling [op1]", CgiResult(cameo, sReadName));

			cameo.Disconnect();
			CameoControl other = Tile();
			other.ShowLive("Entrance");
			Assert.Equal("N", CgiResult(other, sReadName));
			Assert.Equal("CGI command failed: RCP_ERROR_INVALID_CMD", CgiResult(other, "command=0x0999&type=T_DWORD&direction=READ"));
		}

		[Fact]
		public void ASecondLeaseOnTheCameraKeepsTheOriginalOsdForTheReset()
		{
			CameoControl first = Tile(), second = Tile();
			const string sReadName = "command=0x0a7e&type=P_UNICODE&direction=READ&num=1", sReadStamping = "command=0x0084&type=T_OCTET&direction=READ";
			first.ShowLive("Entrance");
			second.ShowLive("Entrance");
			CgiResult(first, "command=0x0a7e&type=P_UNICODE&direction=WRITE&num=1&payload=0x004E0000");
			CgiResult(first, "command=0x0084&type=T_OCTET&direction=WRITE&payload=0");
			first.SetSetting("leaseTimeOSDMessage", "true");
			first.EnablePTZ(0, 0, -1, 30, "op1");
			first.SendPTZ(3, 50, 0);
			second.EnablePTZ(0, 0, -1, 60, "op2");
			second.SendPTZ(3, 50, 0);
			Assert.Equal("controlling [op1]", CgiResult(second, sReadName));

			first.Disconnect();
			second.Disconnect();
			CameoControl other = Tile();
			other.ShowLive("Entrance");
			Assert.Equal("N", CgiResult(other, sReadName));
			Assert.Equal("0", CgiResult(other, sReadStamping));
		}

		[Fact]
		public void CgiCommandsWithoutAReplyOrWithABrokenOne()
		{
			CameoControl cameo = Tile();
			cameo.ShowLive("Entrance");
			Control label = cameo.Controls["lblCGI"];
			// takes requests and never answers
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			// answers with a body broken off after its first chunk
			TcpListener broken = new TcpListener(IPAddress.Loopback, 0);
			broken.Start();
			broken.BeginAcceptTcpClient(ar =>
			{
				using (TcpClient client = broken.EndAcceptTcpClient(ar))
				{
					NetworkStream stream = client.GetStream();
					stream.Read(new byte[4096], 0, 4096);
					byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n5\r\n<rcp>\r\n");
					stream.Write(reply, 0, reply.Length);
				}
			}, null);
			try
			{
				string sSilent = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/rcp.xml?command=0x0084&type=T_OCTET&direction=READ";
				Assert.StartsWith("CGI command failed: ", CgiResult(cameo, "command=0x0084&type=T_OCTET&direction=READ", "127.0.0.1:" + ((IPEndPoint)broken.LocalEndpoint).Port));
				cameo.SendCGICommand(sSilent);
				TickCgiTimer(cameo);
				Assert.True(label.Visible);
				Assert.Equal("The CGI command timed out.", label.Text);

				cameo.SendCGICommand(sSilent);
				cameo.Disconnect();
				TickCgiTimer(cameo);
			}
			finally
			{
				silent.Stop();
				broken.Stop();
			}
		}

		[Fact]
		public void ArchivePlaybackByRecordTimeAndMarks()
		{
			CameoControl cameo = Tile();
			Assert.True(CreateArchive(cameo, "Entrance", null).Complete);
			cameo.ShowArchiveRecord(1);
			Assert.Equal(cameo.GetRecordStart(1), cameo.PlaybackTime);
			string sNext = cameo.GetNextArchiveMark(cameo.GetRecordStart(0));
			Assert.Equal(cameo.GetRecordStart(0), cameo.GetPreviousArchiveMark(sNext));
			cameo.ShowArchiveDateTime(sNext);
			Assert.Equal(sNext, cameo.PlaybackTime);
			cameo.ShowArchiveBack(600);
			Assert.InRange(DateTime.ParseExact(cameo.PlaybackTime, "dd.MM.yyyy HH:mm:ss", null), DateTime.Now.AddSeconds(-610), DateTime.Now.AddSeconds(-590));
			Assert.Throws<ArgumentException>(() => cameo.ShowArchiveDateTime("yesterday"));
		}

		[Fact]
		public void MediaExportWritesTheSpanAndReportsWhyItStopped()
		{
			CameoControl cameo = Tile();
			CreateArchive(cameo, "Entrance", null);
			cameo.ShowArchiveBack(600);
			string sFile = Path.GetTempFileName();
			int? iReason = null;
			cameo.MediaRecordingStopped += (ok, reason, text) => iReason = ok ? reason : -reason;
			DateTime now = DateTime.Now;
			cameo.StartMediaRecording(sFile, 0, now.AddSeconds(-600).ToString("dd.MM.yyyy HH:mm:ss"), now.AddSeconds(-590).ToString("dd.MM.yyyy HH:mm:ss"));
			PumpUntil(() => iReason != null);
			Assert.Equal(1, iReason);
			Assert.Equal(11, File.ReadAllLines(sFile).Length);
			File.Delete(sFile);
		}

		[Fact]
		public void SnapshotDigitalZoomAndPrivacyZones()
		{
			CameoControl cameo = Tile();
			cameo.ShowLive("Entrance");
			string sFile = Path.GetTempFileName();
			cameo.CreateSnapshot(sFile);
			byte[] jpeg = File.ReadAllBytes(sFile);
			File.Delete(sFile);
			Assert.Equal(0xD8FF, BitConverter.ToUInt16(jpeg, 0));

			cameo.SetDigitalZoomParameters(0, 0, 500, 400);
			Assert.Equal(2, cameo.DigitalZoom);

			int iControls = cameo.Controls.Count;
			cameo.SetPrivacyZones(3, "11, 23");
			Assert.Equal(iControls + 2, cameo.Controls.Count);
			Assert.Throws<VSDKException>(() => cameo.SetPrivacyZones(3, "12,41"));
			Assert.Equal(iControls + 1, cameo.Controls.Count);
			cameo.Width = 600;
			cameo.SetPrivacyZones(0, null);
			Assert.Equal(iControls, cameo.Controls.Count);
		}

		[Fact]
		public void HostTextsAndTheAspectRatioEvent()
		{
			CameoControl cameo = Tile();
			string sAspect = null;
			cameo.AspectRatioChanged += (x, y) => sAspect = x + ":" + y;
			cameo.ShowLive("Entrance");
			PumpUntil(() => sAspect != null);
			Assert.Equal("16:9", sAspect);
			cameo.CustomText = "North door";
			cameo.LicenseWarning = "Host warning";
			Assert.True(cameo.Controls["lblCustom"].Visible && cameo.Controls["lblWarning"].Visible);
			cameo.CustomText = null;
			Assert.Equal("", cameo.CustomText);
			Assert.False(cameo.Controls["lblCustom"].Visible);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void LicenceBannerWhenTheServiceRefusesOrIsMissing(bool bService)
		{
			HttpListener service = new HttpListener();
			int iPort = new Random().Next(20000, 40000);
			if (bService)
			{
				// a reply that is not the encrypted answer to this check: a refusal
				service.Prefixes.Add("http://127.0.0.1:" + iPort + "/");
				service.Start();
				service.BeginGetContext(ar =>
				{
					HttpListenerContext context = service.EndGetContext(ar);
					byte[] body = System.Text.Encoding.ASCII.GetBytes("OK|" + context.Request.QueryString["random"]);
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}, null);
			}
			CameoControl cameo = Tile();
			try
			{
				cameo.LicenseCheckerUrl = "http://127.0.0.1:" + iPort + "/wsLicenseChecker.aspx";
				cameo.ShowLive("Entrance");
				PumpUntil(() => cameo.LicenseWarning != "");
				Assert.Equal("No valid licence for this feature.", cameo.LicenseWarning);
			}
			finally
			{
				cameo.LicenseCheckerUrl = null;
				if (bService) service.Close();
			}
		}

		[Fact]
		public void SettingsPasswordsAndLanguage()
		{
			CameoControl cameo = Tile(false);
			cameo.SetPassword("bvip_service", "s3cret");
			Assert.Equal("s3cret", MultiManager.Accounts.GetPassword(Account.BVIP_service));
			Assert.Throws<Exception>(() => cameo.SetPassword("root", "x"));
			Assert.Throws<Exception>(() => cameo.SetSetting("volume", "11"));

			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			try
			{
				new GlobalSettings().Language = "de-DE";
				new CameoControl().Dispose();
				Assert.Equal("de-DE", System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
			}
			finally
			{
				new GlobalSettings().Language = null;
				System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Theory]
		[InlineData("Track_2", null, 2)]
		[InlineData("parking", null, 2)]
		[InlineData("Camera 2 (lot)", "127.0.0.1", 2)]
		[InlineData("Entrance", "nohost", -1)]
		[InlineData("Track_9", null, -1)]
		[InlineData("Camera 5", "127.0.0.1", -1)]
		public void FindTrackMatchesTheCameraToATrack(string sCamera, string sSourceUrl, int iTrackId)
		{
			CameoControl cameo = Tile();
			ArchiveResult result = CreateArchive(cameo, sCamera, sSourceUrl);
			Assert.Equal(iTrackId == -1, result.TrackNotFound);
			if (iTrackId != -1) Assert.Equal(iTrackId, cameo.TrackId);
		}

		[Theory]
		[InlineData(ConnectResultEnum.InvalidCredentials, "VIP", "Invalid user name or password.")]
		[InlineData(ConnectResultEnum.InvalidCredentials, "Divar600", "4")]
		[InlineData(ConnectResultEnum.ConnectedUnavailable, "Divar700", "5")]
		[InlineData(ConnectResultEnum.Reconnected, "VIP", "Connected.")]
		[InlineData(ConnectResultEnum.CrUnknownHost, "VIP", "Unknown connection state: CrUnknownHost.")]
		public void ConnectionStateTexts(ConnectResultEnum state, string sSubType, string sText)
		{
			Assert.Contains(sText, VSDKCommon.GetConnectionStateString(state, (DeviceSubType)Enum.Parse(typeof(DeviceSubType), sSubType)));
		}

		[Fact]
		public void StreamParametersFromCsv()
		{
			StreamParameters parameters = StreamParameters.FromCSV(" tcp, 2, 1, extra");
			Assert.Equal(StreamingProtocol.TCP, parameters.Protocol);
			Assert.Equal(2, parameters.Encoder);
			Assert.Equal(1, (int)parameters.AudioChannelFlag);
			parameters = StreamParameters.FromCSV("carrier pigeon,two");
			Assert.Equal(StreamingProtocol.NotSet, parameters.Protocol);
			Assert.Equal(0, parameters.Encoder);
		}
	}
}
