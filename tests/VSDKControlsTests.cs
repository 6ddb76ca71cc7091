using System;
using System.Windows.Forms;
using Ixdalin.VideoEngine.VSDKControls;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 001's controls as a host page uses them, against the simulated devices of
	/// stubs/VideoSDK/devices.xml (a recorder at 127.0.0.1 with two recorded tracks).
	/// </summary>
	public class VSDKControlsTests
	{
		const string Recorder = "service:secret@127.0.0.1";
		const string ProgId = "GCA.VIP.DeviceProxy";

		static void PumpUntil(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void CreateArchiveFindsTheTrackAndItsRecords()
		{
			CameoControl cameo = new CameoControl();
			bool bReady = false, bComplete = false, bTrackNotFound = true, bFailed = true;
			cameo.ArchiveReady += (timeout, failed, notFound) => { bReady = true; bTrackNotFound = notFound; };
			cameo.ArchiveComplete += (timeout, failed) => { bComplete = true; bFailed = failed || timeout; };
			cameo.Connect(Recorder, ProgId);

			cameo.CreateArchive("Entrance", null, 1);
			PumpUntil(() => bComplete);

			Assert.True(bReady && bComplete);
			Assert.False(bTrackNotFound);
			Assert.False(bFailed);
			Assert.Equal(1, cameo.TrackId);
			Assert.Equal(2, cameo.Tracks.Count);
			// two recordings with a gap between them
			Assert.Equal(2, cameo.Records.Count);
		}

		[Fact]
		public void ConnectAsyncReportsTheResultThroughConnected()
		{
			CameoControl cameo = new CameoControl();
			bool? bOk = null;
			cameo.Connected += (ok, text, url) => bOk = ok;

			cameo.ConnectAsync("service:wrong@127.0.0.1", ProgId);
			PumpUntil(() => bOk != null);
			Assert.False(bOk);
			Assert.False(cameo.IsConnected);

			bOk = null;
			cameo.ConnectAsync(Recorder, ProgId);
			PumpUntil(() => bOk != null);
			Assert.True(bOk);
			Assert.True(cameo.IsConnected);
		}
	}
}
