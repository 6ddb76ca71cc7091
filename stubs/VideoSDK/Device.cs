// Stand-in for the maker's video SDK, device part (Ixdalin.VideoSDK.Device): connecting to a
// simulated device of the description file (see DeviceDescription.cs) and its connection states.
using System;
using Ixdalin.VideoSDK.GCALib;

namespace Ixdalin.VideoSDK.GCALib
{
	public delegate void _IDeviceProxyEvents_ConnectionStateChangedEventHandler(object EventSource, Device.ConnectResultEnum State);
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

	public class DeviceConnector
	{
		/// <summary>
		/// Connects to the device of the description file that the URL names. The proxy's state
		/// tells the result: CrUnknownHost for an address the file lacks, InvalidCredentials for a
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

	public class DeviceProxy
	{
		internal DeviceDescription m_device;
		private ConnectResultEnum m_state = ConnectResultEnum.Terminated;
		private DeviceInfo m_info;
		private MediaDatabase.MediaDatabase m_mediaDatabase;

		public event _IDeviceProxyEvents_ConnectionStateChangedEventHandler ConnectionStateChanged;

		internal void Connect(string sUrl, string sProgID)
		{
			string sUser, sPassword;
			DeviceDescription device = DeviceDescription.Find(sUrl, out sUser, out sPassword);
			if (device == null)
			{
				SetState(ConnectResultEnum.CrUnknownHost);
				return;
			}
			if (device.Password != "" && (sUser != device.User || sPassword != device.Password))
			{
				SetState(ConnectResultEnum.InvalidCredentials);
				return;
			}
			m_device = device;
			DeviceTypeEnum type;
			if (!Enum.TryParse(device.Type, out type)) type = (DeviceTypeEnum)Enum.Parse(typeof(DeviceTypeEnum), "DEVICE_TYPE_" + device.Type);
			m_info = new DeviceInfo { ProgID = device.ProgID, Type = type };
			m_mediaDatabase = device.Tracks.Count > 0 ? new MediaDatabase.MediaDatabaseClass(device, sUrl) : null;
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

		public void Disconnect()
		{
			m_device = null;
			m_mediaDatabase = null;
			SetState(ConnectResultEnum.Terminated);
		}
	}

	public class DeviceProxyClass : DeviceProxy
	{
	}
}
