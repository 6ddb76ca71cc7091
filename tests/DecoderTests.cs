using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Ixdalin.VideoEngine.VSDKControls;
using Ixdalin.VideoEngine.VSDKPTZModels;
using Ixdalin.VideoSDK.Live;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 001's decoder as DecoderControlHost and DecoderView use it (WPF does not run here): the view
	/// model's commands and the host's calls, against the simulated decoder of
	/// stubs/VideoSDK/devices.xml (outputs "Monitor 1" with 4 channels, 1x1 and 2x2, "Monitor 2",
	/// "Monitor 3" with a 1+7 layout) and its cameras at 127.0.0.1 to 127.0.0.3.
	/// </summary>
	public class DecoderTests : IDisposable
	{
		/// <summary>
		/// Every test connects to this one simulated decoder, so a test changes state the others
		/// also see.
		/// </summary>
		const string Decoder = "127.0.0.1:8081";
		const string ProgId = "GCA.VIP.DeviceProxy";
		/// <summary>
		/// {0} takes extra cameras inside CameraList and {1} a sequence after it. With both empty,
		/// the payload holds the single camera c1 on e1, and DecoderDragDropObject needs exactly
		/// that or a sequence. Only e1 has a connection string.
		/// </summary>
		const string Payload = "<BisClipboardDataFormat DataFormatMajorVersion='1'><Content><EncoderList>"
			+ "<Encoder Id='e1' EncoderConnectionString='http://127.0.0.2'/><Encoder Id='e2'/></EncoderList><CameraList>"
			+ "<Camera Id='c1' EncoderIdRef='e1' InputNumber='1' StreamNumber='2'/>{0}</CameraList>{1}</Content></BisClipboardDataFormat>";
		/// <summary>
		/// c3 refers to e2, which has no address, so a parsed payload drops it.
		/// </summary>
		const string Camera2 = "<Camera Id='c2' EncoderIdRef='e1' InputNumber='2'/><Camera Id='c3' EncoderIdRef='e2' InputNumber='1'/>";
		/// <summary>
		/// The steps are listed out of order so tests can see sorting by StepNumber, and step 1
		/// names c9, which no Camera defines.
		/// </summary>
		const string Tour = "<Sequence Id='s1'><Step StepNumber='2' DwellTime='3'><Action ActionNumber='1' CameraIdRef='c2'/></Step>"
			+ "<Step StepNumber='1' DwellTime='5'><Action ActionNumber='1' CameraIdRef='c1'/><Action ActionNumber='2' CameraIdRef='c9'/></Step></Sequence>";

		/// <summary>
		/// The host page's thread: the decoder's channel events wait here until Pump runs them.
		/// </summary>
		class PageThread : SynchronizationContext
		{
			/// <summary>
			/// Post only queues the callback, so channel events run in FIFO order on the test
			/// thread when Pump is called and never during the call that raised them. Send is not
			/// overridden and still runs inline.
			/// </summary>
			readonly Queue<Action> m_events = new Queue<Action>();

			public override void Post(SendOrPostCallback d, object state)
			{
				m_events.Enqueue(() => d(state));
			}

			public void Pump()
			{
				while (m_events.Count > 0) m_events.Dequeue()();
			}
		}

		readonly PageThread m_page = new PageThread();

		void Pump()
		{
			m_page.Pump();
		}

		/// <summary>
		/// Only clears the context when it is still this instance, leaving any other test's context
		/// in place.
		/// </summary>
		public void Dispose()
		{
			// the test thread may run other tests next
			if (SynchronizationContext.Current == m_page) SynchronizationContext.SetSynchronizationContext(null);
		}

		DecoderViewModel Open(string sOutput)
		{
			// Installed before the view model is built and connected, so anything posted through
			// the current context from then on waits for Pump.
			SynchronizationContext.SetSynchronizationContext(m_page);
			DecoderViewModel vm = new DecoderViewModel();
			vm.Controller.Connect(Decoder, ProgId);
			vm.Controller.Output = sOutput;
			return vm;
		}

		/// <summary>
		/// Reads a private instance field declared on the object's own type. A renamed field makes
		/// GetField return null, so this fails with a NullReferenceException rather than at compile
		/// time.
		/// </summary>
		static object Field(object o, string sName)
		{
			return o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// iChannel is the decoder's channel number on the current output, not a tile index. Tile
		/// index 1 maps to channel 2 in the 2x2 layout.
		/// </summary>
		static Ixdalin.VideoSDK.DataStream Shown(DecoderController c, short iChannel)
		{
			return c.DeviceProxyObject.VideoOutputs[c.OutputNo].Channels[iChannel].MediaSession.GetVideoStream();
		}

		[Fact]
		public void ConnectChoosesTheOutputAndItsFirstMonitor()
		{
			// No page context is installed here, so the assertions below run without any Pump.
			DecoderViewModel vm = new DecoderViewModel();
			bool bConnected = false;
			vm.Controller.Connected += (s, e) => bConnected = e.ConnectResult == Ixdalin.VideoSDK.Device.ConnectResultEnum.Success;
			vm.Controller.Connect(Decoder, ProgId);
			// The bracketed number becomes the first tile's monitor number, and the text before it
			// picks the output.
			vm.Controller.Output = "Monitor 1 [5]";

			Assert.True(bConnected);
			Assert.Equal(1, vm.Controller.OutputNo);
			Assert.Equal(5, vm.DecoderCameos[0].Monitor);
			Assert.True(vm.ClearAllCommand.CanExecute(null));
			// A name of the form "Output n" selects output n even though no output carries that
			// name.
			vm.Controller.Output = "Output 2";
			Assert.Equal(2, vm.Controller.OutputNo);
			Assert.ThrowsAny<Exception>(() => vm.Controller.Output = "Monitor 9");
			vm.Disconnect();
		}

		[Fact]
		public void LayoutMenuAndDoubleClickSwitchLayouts()
		{
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			Assert.Equal(2, vm.AvailableLayouts.Count);
			vm.ChangeLayoutCommand.Execute(null);
			Assert.True(vm.ChangeLayoutShowContextMenu);

			// Index 1 is the 2x2 layout, whose ID is 2.
			vm.AvailableLayouts[1].SelectLayoutCommand.Execute(null);
			Assert.Equal(2, c.Layout.LayoutID);
			Assert.Equal(4, vm.DecoderCameos.Count);
			Assert.Equal(2, vm.LayoutRows);
			Assert.Equal(2, vm.LayoutColumns);
			// Tiles fill row by row, so index 3 lands at row 1, column 1.
			Assert.Equal(1, vm.DecoderCameos[3].RowIndex);
			Assert.Equal(1, vm.DecoderCameos[3].ColumnIndex);
			Assert.Equal(4, c.ConnectedCameras.Length);

			// A double click on the third tile switches to layout 1 and remembers channel 3, which
			// the single tile then shows.
			vm.DecoderCameos[2].CameoDoubleClickCommand.Execute(null);
			Assert.Equal(1, c.Layout.LayoutID);
			Assert.Equal(3, c.ChannelInSingleView);
			Assert.Equal(3, vm.DecoderCameos[0].Monitor);

			// A double click in single view returns to 2x2 with channel n on tile n again.
			vm.DecoderCameos[0].CameoDoubleClickCommand.Execute(null);
			Assert.Equal(2, c.Layout.LayoutID);
			Assert.Equal(1, c.GetChannelMappedToCameo(1));
			Assert.Equal(3, c.GetChannelMappedToCameo(3));
			vm.Disconnect();
		}

		[Fact]
		public void ConnectCameraFromCsvParametersLabelsTheTile()
		{
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			c.SwitchLayout(2, 1);

			// "Lobby [17]" labels the tile 17. In "TCP,2,0" the first two values give the protocol
			// and stream 2. The key reads "input@address", and the target is tile 2, which is
			// index 1.
			vm.ConnectCamera("127.0.0.2", "Lobby [17]", StreamParameters.FromCSV("TCP,2,0"), 2);
			Pump();
			Assert.Equal("17", vm.DecoderCameos[1].CameraText);
			Assert.Equal("1@127.0.0.2", c.ConnectedCameraKeys[1]);
			Assert.Equal(2, Shown(c, 2).Encoder);
			Assert.Equal(Ixdalin.VideoSDK.StreamingProtocolEnum.TCP, Shown(c, 2).Protocol);
			// Credentials the simulated device refuses make ConnectCamera throw.
			Assert.ThrowsAny<Exception>(() => vm.ConnectCamera("service:wrong@127.0.0.1", "1", new StreamParameters(), 3));
			vm.Disconnect();
		}

		[Fact]
		public void ConnectCameraByUniqueNumberAsksTheConfigurationServer()
		{
			// cameras.xml is read from the test output folder.
			CameraConfiguration.Server server = new CameraConfiguration.Server(FreePort(),
				Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cameras.xml"));
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			c.CameraConfigurationUrl = server.Url;
			try
			{
				c.SwitchLayout(2, 1);
				// The server resolves unique number 22 to input 2 of 127.0.0.1.
				vm.ConnectCameraUniqueNo(22, 3);
				Pump();
				Assert.Equal("22", vm.DecoderCameos[2].CameraText);
				Assert.Equal("2@127.0.0.1", c.ConnectedCameraKeys[2]);

				// a PTZ camera: PTZ goes on with the model, port and address the server gives
				vm.ConnectCameraUniqueNo(21, 4);
				Pump();
				Assert.Equal("21", vm.DecoderCameos[3].CameraText);
				Assert.Equal(4, c.ActivePTZChannel);
				// A number the server does not know throws.
				Assert.ThrowsAny<Exception>(() => vm.ConnectCameraUniqueNo(99, 1));
			}
			finally
			{
				// The decoder is disconnected before the server it may still query stops.
				vm.Disconnect();
				server.Stop();
			}
		}

		[Fact]
		public void TileLabelsFollowTheUniqueNumbersOrTheAddress()
		{
			DecoderViewModel vm = Open("Monitor 2");
			vm.ConnectCamera("127.0.0.2", "Yard", new StreamParameters(), 1);
			Pump();
			// Without a unique number for the camera's key, the tile shows the end of the address
			// and a number in brackets, not the given name.
			Assert.Equal("...0.2 (2)", vm.DecoderCameos[0].CameraText);

			// DecoderControlHost.SetCameraUniqueNumbers
			DecoderUniqueNumbersPool.SetCameraUniqueNumbers("2@127.0.0.2--44");
			// The pool entry takes the form "key--number", and the tile label follows it without a
			// Pump.
			Assert.Equal("44", vm.DecoderCameos[0].CameraText);
			vm.Disconnect();
		}

		[Fact]
		public void DragAndDropAndClickToPlace()
		{
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			// Switched to 2x2 first so tiles 2 to 4 exist. The drops below invoke the tile's
			// private Drop delegate, the way its drop command would, with the tile's channel
			// number.
			c.SwitchLayout(2, 1);

			// what the tile's drop command raises with the parsed payload
			DecoderCameoViewModel tile = vm.DecoderCameos[1];
			((DecoderCameoEventHandler)Field(tile, "Drop"))(tile, new DecoderCameoEventArgs(2, TristateBoolean.NotTested,
				new DecoderDragDropObject(string.Format(Payload, "", ""))));
			Pump();
			Assert.Equal("1@127.0.0.2", c.ConnectedCameraKeys[1]);
			Assert.Equal(2, Shown(c, 2).Encoder);

			tile = vm.DecoderCameos[2];
			((DecoderCameoEventHandler)Field(tile, "Drop"))(tile, new DecoderCameoEventArgs(3, TristateBoolean.NotTested,
				new DecoderDragDropObject(string.Format(Payload, Camera2, Tour))));
			Pump();
			// A payload with a sequence starts that sequence on the tile, and the first camera
			// shown is step 1's c1.
			Assert.Equal(TristateBoolean.True, c.RunningSequences[2]);
			Assert.Equal("1@127.0.0.2", c.ConnectedCameraKeys[2]);

			// click to place: the host turns the drop cursor on, a click names the tile
			int iDropped = 0;
			vm.Drop += i => iDropped = i;
			vm.LayoutDropCursor = true;
			// While the drop cursor is on, double click is disabled and a click raises Drop with
			// the 1-based tile number, then turns the cursor off.
			Assert.False(vm.DecoderCameos[3].CameoDoubleClickCommand.CanExecute(null));
			vm.DecoderCameos[3].CameoClickCommand.Execute(null);
			Assert.Equal(4, iDropped);
			Assert.False(vm.LayoutDropCursor);
			vm.Disconnect();
		}

		[Fact]
		public void SequenceStartsAdvancesPausesAndResumes()
		{
			DecoderViewModel vm = Open("Monitor 1");
			// StartSequence takes parallel arrays of addresses, inputs and stream parameters, then
			// the tile and the interval in milliseconds. With 2000 ms and one-second ticks, the
			// first tick keeps camera 1 and the second switches.
			DecoderController c = vm.Controller;
			// DecoderControlHost.StartSequence("127.0.0.2;127.0.0.2", "1;2", "TCP,1,0;TCP,2,0", 1, 2000)
			vm.StartSequence(new[] { "127.0.0.2", "127.0.0.2" }, new[] { "1", "2" },
				new[] { StreamParameters.FromCSV("TCP,1,0"), StreamParameters.FromCSV("TCP,2,0") }, 1, 2000);
			Pump();
			Assert.Equal("1@127.0.0.2", c.ConnectedCameraKeys[0]);

			// the view model's one-second timer tick
			c.ConnectNextSequenceCameras();
			Pump();
			Assert.Equal("1@127.0.0.2", c.ConnectedCameraKeys[0]);
			c.ConnectNextSequenceCameras();
			Pump();
			Assert.Equal("2@127.0.0.2", c.ConnectedCameraKeys[0]);
			Assert.Equal(2, Shown(c, 1).Encoder);

			// Pauses the tile's sequence, and ticks while paused leave the camera as it is.
			vm.DecoderCameos[0].SequenceCommand.Execute(null);
			Assert.Equal(TristateBoolean.False, c.RunningSequences[0]);
			c.ConnectNextSequenceCameras();
			c.ConnectNextSequenceCameras();
			Assert.Equal("2@127.0.0.2", c.ConnectedCameraKeys[0]);

			// Resumes, after which two ticks step on and wrap back to the first camera.
			vm.DecoderCameos[0].SequenceCommand.Execute(null);
			Assert.Equal(TristateBoolean.True, c.RunningSequences[0]);
			c.ConnectNextSequenceCameras();
			Pump();
			c.ConnectNextSequenceCameras();
			Pump();
			Assert.Equal("1@127.0.0.2", c.ConnectedCameraKeys[0]);
			vm.Disconnect();
		}

		[Fact]
		public void DisconnectOneTileAndClearAll()
		{
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			c.SwitchLayout(2, 1);
			vm.ConnectCamera("127.0.0.2", "1", new StreamParameters(), 1);
			Pump();
			vm.ConnectCamera("127.0.0.2", "2", new StreamParameters(), 2);
			Pump();
			Assert.True(vm.DecoderCameos[0].DisconnectCommand.CanExecute(null));

			// Disconnecting empties the key and the label of that tile only.
			vm.DecoderCameos[0].DisconnectCommand.Execute(null);
			Pump();
			Assert.Null(c.ConnectedCameraKeys[0]);
			Assert.Equal("", vm.DecoderCameos[0].CameraText);
			Assert.Equal("2@127.0.0.2", c.ConnectedCameraKeys[1]);

			vm.ClearAllCommand.Execute(null);
			Pump();
			// ClearAll leaves no key on any tile.
			Assert.All(c.ConnectedCameraKeys, Assert.Null);
			Assert.Equal("", vm.DecoderCameos[1].CameraText);
			vm.Disconnect();
		}

		[Fact]
		public void OutputChosenAgainKeepsTheConnectedCameraAndItsPtz()
		{
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			// Choosing the same output again keeps the camera already connected.
			c.Output = "Monitor 1";
			vm.ConnectCamera("service:secret@127.0.0.1", "Entrance", new StreamParameters(), 1);
			Pump();
			Assert.Equal("1@127.0.0.1", c.ConnectedCameraKeys[0]);
			PTZValues ptz = new PTZValues();
			ptz.InitDefault();
			ptz.ModelNameId = ModelName.Ixdalin_AutoDome;
			// TogglePTZ takes a channel number, which GetChannelMappedToCameo gives for a 1-based
			// tile.
			c.TogglePTZ(c.GetChannelMappedToCameo(1), ptz);
			Assert.Equal(1, c.ActivePTZChannel);
			vm.Disconnect();
		}

		[Fact]
		public void PtzOnATileTakesTheLeaseWithTheFirstCommandAndShowsItsUser()
		{
			// the camera's rcp.xml (stubs/RcpDevice), unless it already answers for another test
			HttpListener rcp = null;
			// Another test's listener may already hold port 80 and answer instead, so a failed
			// start is ignored.
			try { rcp = Ixdalin.Stubs.RcpDevice.Start(80); }
			catch (Exception) { }
			BVIPCommunicator camera = new BVIPCommunicator();
			// Stamping off and the name "Door" are set so the release at the end can be checked
			// for restoring both.
			camera.SetCameraNameStampingOn("127.0.0.1", false);
			camera.SetCameraName2("127.0.0.1", 1, "Door");
			// DecoderControlHost.SetSetting("leaseTimeOSDMessage", "true")
			MultiManager.Settings.SetSetting(Setting.leaseTimeOSDMessage, "true");
			// MultiManager settings are shared by all tests, so the finally block resets them.
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			try
			{
				ActivePTZChangeEventArgs changed = null;
				c.ActivePTZChanged += (s, e) => changed = e;
				vm.ConnectCamera("service:secret@127.0.0.1", "Entrance", new StreamParameters(), 1);
				Pump();
				// The lease time and user are set before PTZ starts, and the 30 seconds show up in
				// the lease request.
				c.LeaseTime = 30;
				c.User = "op1";

				// DecoderControlHost.EnablePTZ(1, (int)ModelName.Ixdalin_AutoDome, 1, 3)
				PTZValues ptz = new PTZValues();
				ptz.InitDefault();
				ptz.ModelNameId = ModelName.Ixdalin_AutoDome;
				ptz.ComPortNr = 1;
				ptz.Address = 3;
				c.TogglePTZ(c.GetChannelMappedToCameo(1), ptz);
				Assert.Equal(1, changed.ActivePTZChannel);
				Assert.True(changed.HasPTZPriority);
				Assert.Equal("127.0.0.1", changed.IP);
				Assert.Equal("#FF8BB6B1", vm.DecoderCameos[0].DecoderCameoColorTop);

				c.SendPTZ(PTZCommand.Right, 50, 0);
				// Follows private fields from the first channel's values to its device proxy,
				// whose simulated camera controller logs every call.
				object proxy = Field(((ChannelValues[])Field(c, "_channelValues"))[0].Connection, "_deviceProxy");
				List<string> calls = ((CameraController)((Ixdalin.VideoSDK.Device.DeviceProxy)proxy).VideoInputs[1].CameraController).Calls;
				Assert.Contains(calls, s => s.Contains("leaseTimeSeconds'>30<"));
				// The lease request comes first and the move itself is the last call.
				Assert.StartsWith("PTZ 50 0 0", calls[calls.Count - 1]);
				Assert.Equal("controlling [op1]", camera.GetCameraName2("127.0.0.1", 1));
				Assert.True(camera.IsCameraNameStampingOn("127.0.0.1"));
				// A pan speed of 101 is rejected before anything is sent.
				Assert.Throws<ArgumentOutOfRangeException>(() => c.SendPTZ(PTZCommand.Right, 101, 0));

				// releasing the lease gives the camera its text back
				c.ActivePTZChannel = 0;
				// Setting the channel to 0 releases PTZ and the lease.
				Assert.Equal("#FFA2BAD2", vm.DecoderCameos[0].DecoderCameoColorTop);
				Assert.Equal("Door", camera.GetCameraName2("127.0.0.1", 1));
				Assert.False(camera.IsCameraNameStampingOn("127.0.0.1"));
			}
			finally
			{
				MultiManager.Settings.SetSetting(Setting.leaseTimeOSDMessage, "");
				vm.Disconnect();
				if (rcp != null) rcp.Close();
			}
		}

		[Fact]
		public void SettingsPermissionsAndPasswordsSteerStreamsAndPtz()
		{
			DecoderViewModel vm = Open("Monitor 1");
			DecoderController c = vm.Controller;
			c.SwitchLayout(2, 1);
			// DecoderControlHost.SetSetting / SetPermission / SetPassword
			MultiManager.Settings.SetSetting(Setting.switchStreamOnSwitchingSingleQuadView, "true");
			// With PTZ not permitted, TogglePTZ leaves ActivePTZChannel at 0. With the stream
			// switch setting on, the quad view shows stream 2 although the CSV asked for 1.
			MultiManager.Permissions.SetPermission(Permission.permissionForUsingPTZ, false);
			MultiManager.Accounts.SetPassword(Account.BVIP_live, "livepw");
			try
			{
				vm.ConnectCamera("service:secret@127.0.0.1", "Entrance", StreamParameters.FromCSV("TCP,1,0"), 1);
				Pump();
				Assert.Equal(2, Shown(c, 1).Encoder);
				PTZValues ptz = new PTZValues();
				ptz.InitDefault();
				c.TogglePTZ(1, ptz);
				Assert.Equal(0, c.ActivePTZChannel);

				// another client shows stream 2 of a camera on channel 3; single view takes its
				// first stream, connecting with the live account's password
				Ixdalin.VideoSDK.Device.DeviceProxy other = new Ixdalin.VideoSDK.Device.DeviceConnector().Connect("live:livepw@127.0.0.3", ProgId);
				other.VideoInputs[1].Stream.Encoder = 2;
				c.DeviceProxyObject.VideoOutputs[1].Channels[3].ConnectTo(other.VideoInputs[1].Stream, AudioChannelFlags.NoChannels);
				Pump();
				Assert.Equal("1@127.0.0.3", c.ConnectedCameraKeys[2]);
				// Single view switches that channel to its first stream.
				vm.DecoderCameos[2].CameoDoubleClickCommand.Execute(null);
				Pump();
				Assert.Equal(1, Shown(c, 3).Encoder);
			}
			finally
			{
				MultiManager.Settings.SetSetting(Setting.switchStreamOnSwitchingSingleQuadView, "");
				MultiManager.Permissions.SetPermission(Permission.permissionForUsingPTZ, true);
				MultiManager.Accounts.SetPassword(Account.BVIP_live, "");
				vm.Disconnect();
			}
		}

		[Fact]
		public void LayoutIdNibblesPlaceTheTiles()
		{
			DecoderViewModel vm = Open("Monitor 3");
			DecoderController c = vm.Controller;
			Assert.EndsWith("/ChangeLayout.png", vm.ChangeLayoutImage);

			// 625 = 0x271: one row, 7 thumbnails at the bottom right
			vm.AvailableLayouts[2].SelectLayoutCommand.Execute(null);
			Assert.Equal(8, vm.DecoderCameos.Count);
			Assert.Equal(4, vm.LayoutRows);
			Assert.Equal(4, vm.LayoutColumns);
			// In the 4x4 grid the main tile spans 3x3. Thumbnails fill the right column and then
			// the bottom row, so index 3 sits at (2,3) and index 4 at (3,0).
			Assert.Equal(3, vm.DecoderCameos[0].RowSpan);
			Assert.Equal(3, vm.DecoderCameos[0].ColumnSpan);
			Assert.Equal(new[] { 2, 3 }, new[] { vm.DecoderCameos[3].RowIndex, vm.DecoderCameos[3].ColumnIndex });
			Assert.Equal(new[] { 3, 0 }, new[] { vm.DecoderCameos[4].RowIndex, vm.DecoderCameos[4].ColumnIndex });

			// with more than two layouts only the first tile goes to single view
			vm.DecoderCameos[1].CameoDoubleClickCommand.Execute(null);
			// A double click on a thumbnail leaves the layout unchanged.
			Assert.Equal(625, c.Layout.LayoutID);
			vm.DecoderCameos[0].CameoDoubleClickCommand.Execute(null);
			Assert.Equal(1, c.Layout.LayoutID);
			vm.Disconnect();
		}

		[Fact]
		public void UniqueNumberPoolTakesWellFormedNewEntriesOnly()
		{
			List<string> changed = new List<string>();
			UniqueNumberEventHandler handler = (s, e) => changed.Add(e.CameraKey + "=" + e.UniqueNo);
			DecoderUniqueNumbersPool.Changed += handler;
			// Entries are comma-separated, and spaces around "--" are trimmed. "x" is not a
			// number, three parts are rejected, and "pa--9" is ignored because pa is already set.
			// Null changes nothing, and Changed fires once for each accepted entry. The pool is
			// static, so these keys are chosen apart from the camera keys of other tests.
			DecoderUniqueNumbersPool.SetCameraUniqueNumbers("pa--1, pb -- 2,pc--x,pd--1--2,pa--9");
			DecoderUniqueNumbersPool.SetCameraUniqueNumbers(null);
			DecoderUniqueNumbersPool.Changed -= handler;

			Assert.Equal(new[] { "pa=1", "pb=2" }, changed);
			Assert.Equal(1, DecoderUniqueNumbersPool.Get("pa"));
			Assert.False(DecoderUniqueNumbersPool.ContainsKey("pc"));
			Assert.False(DecoderUniqueNumbersPool.ContainsKey("pd"));
		}

		[Fact]
		public void DragPayloadNeedsContentAndOneCameraOrASequence()
		{
			DecoderDragDropObject single = new DecoderDragDropObject(string.Format(Payload, "", ""));
			Assert.Equal("127.0.0.2", single.Camera.ConnectionString);
			Assert.Equal(2, single.Camera.Stream);
			Assert.Null(single.Sequence);

			// steps in StepNumber order, unknown camera references and encoders without address dropped
			DecoderDragDropObject tour = new DecoderDragDropObject(string.Format(Payload, Camera2, Tour));
			Assert.Null(tour.Camera);
			Assert.Equal(new[] { 1, 2 }, tour.Sequence.Steps.Values.Select(s => s.Camera.Input));
			Assert.Equal(5, tour.Sequence.Steps.Values[0].DwellTime);

			// More than one camera without a sequence throws, and so does a payload without
			// Content.
			Assert.ThrowsAny<Exception>(() => new DecoderDragDropObject(string.Format(Payload, Camera2, "")));
			Assert.ThrowsAny<Exception>(() => new DecoderDragDropObject("<BisClipboardDataFormat/>"));
		}

		[Fact]
		public void SequenceStepsWhenItsIntervalIsDueAndWrapsAround()
		{
			// Each Tick counts a second. With 2500 ms the third tick is the first one due, because
			// 3000 ms is at least 2500. NextCamera moves on at every read and wraps, giving a, b,
			// a.
			CameraConnection a = new CameraConnection(), b = new CameraConnection();
			Sequence sequence = new Sequence(new[] { a, b }, 2500);
			Assert.False(sequence.Tick());
			Assert.False(sequence.Tick());
			Assert.True(sequence.Tick());
			Assert.Same(a, sequence.NextCamera);
			Assert.False(sequence.Tick());
			Assert.Same(b, sequence.NextCamera);
			Assert.Same(a, sequence.NextCamera);

			// no interval: 30 seconds
			Sequence standard = new Sequence(new[] { a }, 0);
			// An interval of 0 takes 30 ticks.
			for (int i = 1; i < 30; i++) Assert.False(standard.Tick());
			Assert.True(standard.Tick());
		}

		static int FreePort()
		{
			// Port 0 lets the system pick a free port, and stopping the listener frees it for the
			// server.
			System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			l.Start();
			int iPort = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return iPort;
		}
	}
}
