/*
 * Xunit tests that drive CameoControl and TimelineControl the way a host page would, through their
 * public calls and through their protected mouse handlers, which are invoked by reflection.
 * Callbacks that the SDK posts back are held by PumpContext while it is installed for a using
 * block. PumpUntil runs them on the test thread, together with pending Windows Forms messages,
 * until a condition holds or ten seconds pass. The tests then check the events raised to the host
 * and the playback rate held by the timeline's PlaybackController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.VideoEngine.VSDKControls;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.Timeline;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 001's controls as a host page uses them, against the simulated devices of
	/// stubs/VideoSDK/devices.xml (a recorder at 127.0.0.1 with two recorded tracks).
	/// </summary>
	public class VSDKControlsTests
	{
		/// <summary>
		/// Connection target for every test; the ConnectAsync test expects a variant with a
		/// different part before '@' to be refused.
		/// </summary>
		const string Recorder = "service:secret@127.0.0.1";
		const string ProgId = "GCA.VIP.DeviceProxy";

		/// <summary>
		/// While in use, keeps what the SDK stand-in posts back and runs it on the test's thread in
		/// PumpUntil. A Windows Forms context would hand it to the thread that first made one, which
		/// need not be the thread xunit runs the test on.
		/// </summary>
		internal class PumpContext : SynchronizationContext, IDisposable
		{
			/// <summary>
			/// Read during field initialisation, before the constructor installs this context, so
			/// Dispose restores whatever was current beforehand; nested contexts must be disposed
			/// in reverse order.
			/// </summary>
			readonly SynchronizationContext _old = Current;
			readonly Queue<KeyValuePair<SendOrPostCallback, object>> _posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

			internal PumpContext()
			{
				// SetSynchronizationContext is per thread, so the posts are queued here only for
				// work started on the thread that created the context.
				SetSynchronizationContext(this);
			}

			public override void Post(SendOrPostCallback d, object state)
			{
				// The lock is needed because Post may come from another thread; nothing runs until
				// RunPosted, and Send is not overridden, so it still runs synchronously.
				lock (_posted) _posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
			}

			internal void RunPosted()
			{
				KeyValuePair<SendOrPostCallback, object> item;
				while (true)
				{
					lock (_posted)
					{
						if (_posted.Count == 0) return;
						item = _posted.Dequeue();
					}
					// Runs outside the lock, so a callback can post again without deadlocking; the
					// loop picks up such new items in the same call.
					item.Key(item.Value);
				}
			}

			public void Dispose()
			{
				SetSynchronizationContext(_old);
			}
		}

		static void PumpUntil(Func<bool> done)
		{
			// When the ten-second deadline passes, the method returns silently; the assertions
			// that follow then report the failure.
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				PumpContext pump = SynchronizationContext.Current as PumpContext;
				// Without a PumpContext, as in the replay test, only Windows Forms messages are
				// processed.
				if (pump != null) pump.RunPosted();
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		[Fact]
		public void CreateArchiveFindsTheTrackAndItsRecords()
		{
			CameoControl cameo = new CameoControl();
			// Each flag starts at the value that fails its assertion, so an event that never
			// arrives fails the test.
			bool bReady = false, bComplete = false, bTrackNotFound = true, bFailed = true;
			cameo.ArchiveReady += (timeout, failed, notFound) => { bReady = true; bTrackNotFound = notFound; };
			// A timeout counts as a failure.
			cameo.ArchiveComplete += (timeout, failed) => { bComplete = true; bFailed = failed || timeout; };
			cameo.Connect(Recorder, ProgId);

			using (new PumpContext())
			{
				// Called inside the using block so that the control's posted callbacks land in the
				// queue that PumpUntil drains.
				cameo.CreateArchive("Entrance", null, 1);
				PumpUntil(() => bComplete);
			}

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
			// Null means "not reported yet", which is what PumpUntil waits on.
			bool? bOk = null;
			cameo.Connected += (ok, text, url) => bOk = ok;

			using (new PumpContext())
			{
				cameo.ConnectAsync("service:wrong@127.0.0.1", ProgId);
				PumpUntil(() => bOk != null);
				Assert.False(bOk);
				Assert.False(cameo.IsConnected);

				// Reset so the second PumpUntil waits for the new result and not the old false.
				bOk = null;
				cameo.ConnectAsync(Recorder, ProgId);
				PumpUntil(() => bOk != null);
				Assert.True(bOk);
				Assert.True(cameo.IsConnected);
			}
		}

		/// <summary>Calls a control's mouse handler, as the window's mouse input would.</summary>
		static void Mouse(Control control, string sHandler, MouseButtons button, int x, int y)
		{
			// GetMethod on Control finds the protected virtual, and Invoke dispatches to the
			// control's override; an unknown handler name gives null here and a
			// NullReferenceException.
			typeof(Control).GetMethod(sHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
		}

		[Fact]
		public void TimelineRowsFollowAddConnectDisconnectAndRemove()
		{
			CameoControl cameo = new CameoControl();
			cameo.Connect(Recorder, ProgId);
			TimelineControl timeline = new TimelineControl();

			// Both rows share one proxy and differ only in track id, 1 and 2.
			timeline.AddDevice(1, cameo.DeviceProxy, 1, "Entrance");
			timeline.AddDevice(2, cameo.DeviceProxy, 2, "Parking");
			timeline.ConnectDevice(1);
			timeline.ConnectDevice(2);
			Assert.Equal(2, timeline.DeviceCount);
			Assert.Equal(2, timeline.ConnectedDevicesCount);

			CameoControl second = new CameoControl();
			second.Connect(Recorder, ProgId);
			timeline.ChangeDevice(2, second.DeviceProxy);
			Assert.Equal(2, timeline.ConnectedDevicesCount);
			// Assert.Throws requires the exact type, so a subclass of Exception would fail this
			// check.
			Assert.Throws<Exception>(() => timeline.ChangeDevice(2, null));

			timeline.DisconnectDevice(2);
			Assert.Equal(1, timeline.ConnectedDevicesCount);
			timeline.RemoveDevice(1);
			Assert.Equal(1, timeline.DeviceCount);
			Assert.Equal(0, timeline.ConnectedDevicesCount);
			// After RemoveDevice(1), id 1 is unknown and connecting it throws ArgumentException.
			Assert.Throws<ArgumentException>(() => timeline.ConnectDevice(1));
			// A value that is not a proxy is refused at AddDevice.
			Assert.Throws<Exception>(() => timeline.AddDevice(3, "no proxy", 1, "x"));

			timeline.Close();
			Assert.Equal(0, timeline.DeviceCount);
		}

		[Fact]
		public void ToolbarCommandsDriveThePlaybackController()
		{
			TimelineControl timeline = new TimelineControl();
			PlaybackController pc = (PlaybackController)timeline.PlaybackController;
			string sCommand = null, sArg = null;
			timeline.ToolbarCommand += (command, arg) => { sCommand = command; sArg = arg; };

			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.Play);
			// A rate of 100 is normal speed; the popup test shows 1000 displayed as "10x".
			Assert.Equal(100, pc.Rate);
			Assert.Equal("Play", sCommand);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.PlayFast);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.PlayFast);
			// Each PlayFast multiplies the rate by ten: 100, then 1000, then 10000.
			Assert.Equal(10000, pc.Rate);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.BackFast);
			// From 10000, BackFast gives -1000 and Back then gives -100.
			Assert.Equal(-1000, pc.Rate);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.Back);
			Assert.Equal(-100, pc.Rate);

			// Playback time uses the dd.MM.yyyy HH:mm:ss form and is set again after Stop before
			// it is checked.
			timeline.PlaybackTime = "13.12.2026 10:00:00";
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.Stop);
			timeline.PlaybackTime = "13.12.2026 10:00:00";
			Assert.Equal(0, pc.Rate);
			Assert.Equal("13.12.2026 10:00:00", timeline.PlaybackTime);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.NextFrame);
			// NextFrame moves 40 ms; the controller's UTC display time is converted to local time
			// for the comparison.
			Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0).AddMilliseconds(40), pc.GetCurrentDisplayTime().UTC.ToLocalTime());
			// A string without a date part is rejected with ArgumentException.
			Assert.Throws<ArgumentException>(() => timeline.PlaybackTime = "10:00");
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.PreviousFrame);
			// PreviousFrame steps the 40 ms back, to the whole second.
			Assert.Equal("13.12.2026 10:00:00", timeline.PlaybackTime);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.ZoomIn);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.ZoomOut);
			Assert.Equal("ZoomOut", sCommand);

			// no replay interval yet: nothing replays, the host gets MinValue
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.Replay);
			Assert.Equal(DateTime.MinValue.ToString("dd.MM.yyyy HH:mm:ss"), sArg);
			timeline.Replay("13.12.2026 09:00:00", "13.12.2026 09:10:00");
			Assert.Equal(100, pc.Rate);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.Replay);
			Assert.Equal("13.12.2026 09:00:00", sArg);
			// StartsWith allows for up to ten seconds of playing since the jump to the interval
			// start.
			Assert.StartsWith("13.12.2026 09:00:0", timeline.PlaybackTime);
			Assert.True(timeline.TimeSet);
			timeline.Close();
		}

		[Fact]
		public void ReplayPausesOnceThePlaybackLeavesItsInterval()
		{
			TimelineControl timeline = new TimelineControl();
			PlaybackController pc = (PlaybackController)timeline.PlaybackController;

			// A one-second interval; PumpUntil then waits up to ten seconds for the rate to drop
			// to 0.
			timeline.Replay("13.12.2026 09:00:00", "13.12.2026 09:00:01");
			Assert.Equal(100, pc.Rate);
			PumpUntil(() => pc.Rate == 0);
			Assert.Equal(0, pc.Rate);
			Assert.StartsWith("13.12.2026 09:00:0", timeline.PlaybackTime);
			timeline.Close();
		}

		[Fact]
		public void ClickAndDragOnTheTimelineReachTheHostAsSeekAndRange()
		{
			TimelineControl timeline = new TimelineControl();
			// The timeline holds exactly one TLPanel; its Area receives the mouse input.
			TLArea area = timeline.Controls.OfType<TLPanel>().Single().Area;
			string sSeek = null, sRange = null;
			timeline.SeekPerformed += sTimestamp => sSeek = sTimestamp;
			timeline.SelectedTimeRangeChanged += () => sRange = timeline.SelectedTimeRange;
			// the area takes no press as a seek within 100 ms of its creation or of the last press
			Thread.Sleep(150);

			// Press and release at the same x count as a seek: the host gets the new playback time
			// and no range.
			Mouse(area, "OnMouseDown", MouseButtons.Left, 100, 30);
			Mouse(area, "OnMouseUp", MouseButtons.Left, 100, 30);
			Assert.Equal(timeline.PlaybackTime, sSeek);
			Assert.Null(sRange);

			// A drag from x 300 to x 400 selects a range instead.
			Mouse(area, "OnMouseDown", MouseButtons.Left, 300, 30);
			Mouse(area, "OnMouseMove", MouseButtons.Left, 400, 30);
			Mouse(area, "OnMouseUp", MouseButtons.Left, 400, 30);
			Assert.Equal(timeline.SelectedTimeRange, sRange);
			// The range's last 19 characters, one dd.MM.yyyy HH:mm:ss timestamp, equal the value
			// SeekPerformed delivered last, and its first timestamp differs from it.
			Assert.Equal(sSeek, sRange.Substring(sRange.Length - 19));
			Assert.NotEqual(sRange.Substring(0, 19), sSeek);
			Assert.True(timeline.TimeSet);
		}

		[Fact]
		public void PopupToolbarOpensFromItsButtonAndRunsTheClickedCommand()
		{
			TimelineControl timeline = new TimelineControl();
			string sCommand = null;
			timeline.ToolbarCommand += (command, arg) => sCommand = command;

			// The timeline's only Button opens the TimelineToolbar form, which is then found
			// through Application.OpenForms.
			timeline.Controls.OfType<Button>().Single().PerformClick();
			TimelineToolbar toolbar = Application.OpenForms.OfType<TimelineToolbar>().Single();
			ToolStrip strip = toolbar.Controls.OfType<ToolStripContainer>().Single().TopToolStripPanel.Controls.OfType<ToolStrip>().Single();
			Rectangle bounds = strip.Items["btnPlayFast"].Bounds;
			// The pointer is moved over the item before the press and release, as a real pointer
			// would move.
			Mouse(strip, "OnMouseMove", MouseButtons.None, bounds.X + 2, bounds.Y + 2);
			Mouse(strip, "OnMouseDown", MouseButtons.Left, bounds.X + 2, bounds.Y + 2);
			Mouse(strip, "OnMouseUp", MouseButtons.Left, bounds.X + 2, bounds.Y + 2);

			Assert.Equal("PlayFast", sCommand);
			// PlayFast from a stopped controller gives 1000, shown as "10x".
			Assert.Equal(1000, ((PlaybackController)timeline.PlaybackController).Rate);
			Assert.Equal("10x", strip.Items["txtSpeed"].Text);
			timeline.Close();
		}
	}
}
