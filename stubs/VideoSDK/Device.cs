// Stand-in for the maker's video SDK, device part (Ixdalin.VideoSDK.Device): connecting to a
// simulated device of the description file (see DeviceDescription.cs) and its connection states.
using System;
using System.Threading;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Live;

namespace Ixdalin.VideoSDK.GCALib
{
	public enum AlarmStateEnum
	{
		NoAlarm = 0,
	}

	public enum ConfigurationActionEnum
	{
		ConfigurationChanged = 0,
	}

	/// <summary>
	/// An event the device reports; the simulated devices report none.
	/// </summary>
	public interface IEvent
	{
	}

	public delegate void _IDeviceProxyEvents_ConnectionStateChangedEventHandler(object EventSource, Device.ConnectResultEnum State);
	public delegate void _IDeviceProxyEvents_AlarmStateChangedEventHandler(object EventSource, AlarmStateEnum AlarmState);
	public delegate void _IDeviceProxyEvents_ConfigurationChangedEventHandler(object EventSource, ConfigurationActionEnum Action);
	public delegate void _IDeviceProxyEvents_DeviceEventReceivedEventHandler(object EventSource, IEvent Event);

	public interface IDeviceProxy
	{
		void AcknowledgeAlarm();
		Live.AlarmInputs AlarmInputs { get; }
		AlarmStateEnum AlarmState { get; }
		Live.AudioInputs AudioInputs { get; }
		Live.AudioOutputs AudioOutputs { get; }
		object CommandProcessor { get; }
		Device.ConnectResultEnum ConnectionState { get; }
		int DefaultTimeout { set; }
		object GetInterface(string UUID);
		Device.DeviceInfo Info { get; }
		MediaDatabase.MediaDatabase MediaDatabase { get; }
		Live.Relays Relays { get; }
		Live.VideoInputs VideoInputs { get; }
		Live.VideoOutputs VideoOutputs { get; }
		event _IDeviceProxyEvents_AlarmStateChangedEventHandler AlarmStateChanged;
		event _IDeviceProxyEvents_ConfigurationChangedEventHandler ConfigurationChanged;
		event _IDeviceProxyEvents_ConnectionStateChangedEventHandler ConnectionStateChanged;
		event _IDeviceProxyEvents_DeviceEventReceivedEventHandler DeviceEventReceived;
	}
}

namespace Ixdalin.VideoSDK.Device
{
	/// <summary>
	/// Connection states. The callers name one state in several ways; those names share its value.
	/// A connected proxy is 7 and a disconnected one 8.
	/// </summary>
	public enum ConnectResultEnum
	{
		UnknownError = 0,
		CrUnknownHost = 1,
		InvalidCredentials = 2,
		ConnectionTimedOut = 3,
		NetworkError = 4,
		ConnectedUnavailable = 5,
		ConnectedIncompatibleDevice = 6,
		CrOK = 7,
		Connected = 7,
		OK = 7,
		ConnectResultOk = 7,
		Success = 7,
		Terminated = 8,
		Reconnected = 9,
		ConnectionLost = 10,
		OkFromCache = 11,
		GotCredentials = 12,
		ConnectResultForced = 13,
	}

	public enum DeviceTypeEnum
	{
		DEVICE_TYPE_BVIP = 0,
		Dibos = 1,
		G4Analog = 2,
	}

	public class DeviceInfo
	{
		public string ProgID { get; internal set; }
		public DeviceTypeEnum Type { get; internal set; }
	}

	public delegate void _IDeviceConnectorEvents_ConnectResultEventHandler(ConnectResultEnum ConnectResult, string URL, DeviceProxy Proxy);

	public class DeviceConnector
	{
		public event _IDeviceConnectorEvents_ConnectResultEventHandler ConnectResult;

		/// <summary>
		/// Connects as Connect does and reports the result later, by ConnectResult (through the
		/// calling thread's synchronization context when it has one).
		/// </summary>
		public void ConnectAsync(string URL, string ProgID)
		{
			SynchronizationContext context = SynchronizationContext.Current;
			ThreadPool.QueueUserWorkItem(delegate
			{
				DeviceProxy proxy = Connect(URL, ProgID);
				SendOrPostCallback report = delegate { if (ConnectResult != null) ConnectResult(proxy.ConnectionState, URL, proxy); };
				if (context != null) context.Post(report, null);
				else report(null);
			});
		}

		/// <summary>
		/// Connects to the device of the description file that the URL names. The proxy's state
		/// tells the result: NetworkError for an address the file lacks, InvalidCredentials for a
		/// wrong user or password, else connected.
		/// </summary>
		public DeviceProxy Connect(string URL, string ProgID)
		{
			DeviceProxy proxy = new DeviceProxyClass();
			proxy.Connect(URL, ProgID);
			return proxy;
		}
	}

	public class DeviceConnectorClass : DeviceConnector
	{
	}

	/// <summary>
	/// A connection to a simulated device: its inputs, outputs and media database, empty while not
	/// connected.
	/// </summary>
	public class DeviceProxy : IDeviceProxy
	{
		internal DeviceDescription m_device;
		private ConnectResultEnum m_state = ConnectResultEnum.Terminated;
		private DeviceInfo m_info;
		private MediaDatabase.MediaDatabase m_mediaDatabase;
		private VideoInputs m_videoInputs = new VideoInputs();
		private AudioInputs m_audioInputs = new AudioInputs();
		private AudioOutputs m_audioOutputs = new AudioOutputs();
		private VideoOutputs m_videoOutputs = new VideoOutputs();

		public event _IDeviceProxyEvents_ConnectionStateChangedEventHandler ConnectionStateChanged;
		public event _IDeviceProxyEvents_AlarmStateChangedEventHandler AlarmStateChanged;
		public event _IDeviceProxyEvents_ConfigurationChangedEventHandler ConfigurationChanged;
		public event _IDeviceProxyEvents_DeviceEventReceivedEventHandler DeviceEventReceived;

		/// <summary>Proxies connected (successfully or not) and not disconnected since, for tests.</summary>
		public static int Open { get { return s_iOpen; } }
		private static int s_iOpen;

		internal void Connect(string sUrl, string sProgID)
		{
			Interlocked.Increment(ref s_iOpen);
			string sUser, sPassword;
			DeviceDescription device = DeviceDescription.Find(sUrl, out sUser, out sPassword);
			if (device == null)
			{
				SetState(ConnectResultEnum.NetworkError);
				return;
			}
			if (device.Password != "" && (sUser != device.User || sPassword != device.Password))
			{
				SetState(ConnectResultEnum.InvalidCredentials);
				return;
			}
			m_device = device;
			// The sources are named by the URL without its user and password.
			int iAt = sUrl.IndexOf('@');
			if (iAt >= 0) sUrl = (sUrl.Contains("://") ? sUrl.Substring(0, sUrl.IndexOf("://") + 3) : "") + sUrl.Substring(iAt + 1);
			DeviceTypeEnum type;
			if (!Enum.TryParse(device.Type, out type)) type = (DeviceTypeEnum)Enum.Parse(typeof(DeviceTypeEnum), "DEVICE_TYPE_" + device.Type);
			m_info = new DeviceInfo { ProgID = device.ProgID, Type = type };
			m_mediaDatabase = device.Tracks.Count > 0 ? new MediaDatabase.MediaDatabaseClass(device, sUrl) : null;
			for (int i = 0; i < device.VideoInputs.Count; i++) m_videoInputs.m_items.Add(new VideoInput(sUrl, i + 1, device.VideoInputs[i]));
			for (int i = 0; i < device.AudioInputs.Count; i++) m_audioInputs.m_items.Add(new AudioInput(sUrl, i + 1, device.AudioInputs[i]));
			foreach (string sName in device.AudioOutputs) m_audioOutputs.m_items.Add(new AudioOutput { Name = sName });
			foreach (OutputDescription o in device.VideoOutputs) m_videoOutputs.m_items.Add(new VideoOutputClass(sUrl, o));
			SetState(ConnectResultEnum.Connected);
		}

		private void SetState(ConnectResultEnum state)
		{
			m_state = state;
			if (ConnectionStateChanged != null) ConnectionStateChanged(this, state);
		}

		public ConnectResultEnum ConnectionState
		{
			get { return m_state; }
		}

		public DeviceInfo Info
		{
			get { return m_info; }
		}

		/// <summary>
		/// The recorded tracks, or null when the device records nothing.
		/// </summary>
		public MediaDatabase.MediaDatabase MediaDatabase
		{
			get { return m_mediaDatabase; }
		}

		public VideoInputs VideoInputs
		{
			get { return m_videoInputs; }
		}

		public AudioInputs AudioInputs
		{
			get { return m_audioInputs; }
		}

		public AudioOutputs AudioOutputs
		{
			get { return m_audioOutputs; }
		}

		public VideoOutputs VideoOutputs
		{
			get { return m_videoOutputs; }
		}

		public AlarmInputs AlarmInputs { get; } = new AlarmInputs();
		public Relays Relays { get; } = new Relays();
		public AlarmStateEnum AlarmState { get; private set; }
		public object CommandProcessor { get { return null; } }
		public int DefaultTimeout { get; set; }

		public void AcknowledgeAlarm()
		{
			AlarmState = AlarmStateEnum.NoAlarm;
		}

		/// <summary>
		/// The simulated devices have no further interfaces.
		/// </summary>
		public object GetInterface(string UUID)
		{
			return null;
		}

		public void Disconnect()
		{
			if (m_state != ConnectResultEnum.Terminated) Interlocked.Decrement(ref s_iOpen);
			m_device = null;
			m_mediaDatabase = null;
			m_videoInputs = new VideoInputs();
			m_audioInputs = new AudioInputs();
			m_audioOutputs = new AudioOutputs();
			m_videoOutputs = new VideoOutputs();
			SetState(ConnectResultEnum.Terminated);
		}
	}

	public class DeviceProxyClass : DeviceProxy
	{
	}
}
