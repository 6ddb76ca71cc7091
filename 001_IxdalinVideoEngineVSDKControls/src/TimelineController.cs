using System;
using System.Collections.Generic;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Timeline;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Keeps one timeline row per device key of the host, with the device proxy and the track
	/// whose recordings the row shows while the device is connected.
	/// </summary>
	internal class TimelineController
	{
		private class DeviceRow
		{
			internal IDeviceProxy Proxy;
			internal int TrackId;
			internal TLLine Line;
			internal ITLTrack Track;
		}

		private Dictionary<int, DeviceRow> _devices = new Dictionary<int, DeviceRow>();
		/// <summary>
		/// Start and end of the last replay; MinValue while none was set.
		/// </summary>
		private DateTime[] _dtReplayInterval = new DateTime[] { DateTime.MinValue, DateTime.MinValue };

		internal int DeviceCount
		{
			get { return _devices.Count; }
		}

		internal int ConnectedDevicesCount
		{
			get
			{
				int iCount = 0;
				foreach (DeviceRow row in _devices.Values)
				{
					if (row.Track != null)
						iCount++;
				}
				return iCount;
			}
		}

		internal DateTime[] ReplayInterval
		{
			get { return _dtReplayInterval; }
			set { _dtReplayInterval = value; }
		}

		/// <summary>
		/// Creates the row of a device; its recordings show once the device is connected.
		/// </summary>
		internal TLLine AddDevice(int iKey, IDeviceProxy deviceProxy, int iTrackId, string sCameraName)
		{
			if (_devices.ContainsKey(iKey))
				throw new ArgumentException(string.Format("Device key {0} is already in use.", iKey), "iKey");

			DeviceRow row = new DeviceRow();
			row.Proxy = deviceProxy;
			row.TrackId = iTrackId;
			row.Line = new TLLine();
			row.Line.Name = sCameraName;
			_devices.Add(iKey, row);
			return row.Line;
		}

		/// <summary>
		/// Puts another proxy of the device behind a row; a connected row stays connected.
		/// </summary>
		internal void ChangeDevice(int iKey, IDeviceProxy deviceProxyNew)
		{
			DeviceRow row = GetRow(iKey);
			bool bConnected = (row.Track != null);

			DisconnectDevice(iKey);
			row.Proxy = deviceProxyNew;
			if (bConnected)
				ConnectDevice(iKey);
		}

		/// <summary>
		/// Lets the row read the recordings of its track from the device's media database.
		/// </summary>
		internal void ConnectDevice(int iKey)
		{
			DeviceRow row = GetRow(iKey);
			if (row.Track != null)
				return;
			if (row.Proxy == null)
				throw new InvalidOperationException(string.Format("Device {0} has no device proxy.", iKey));

			ITLTrack track = new TLTrack();
			track.Database = (IMediaDatabase)row.Proxy.MediaDatabase;
			track.TrackIndex = row.TrackId;
			row.Line.Tracks.Add(track);
			row.Track = track;
		}

		internal void DisconnectDevice(int iKey)
		{
			DeviceRow row = GetRow(iKey);
			if (row.Track == null)
				return;

			row.Line.Tracks.Remove(row.Track);
			row.Track = null;
		}

		/// <summary>
		/// Disconnects and forgets the row of a device; returns its line.
		/// </summary>
		internal TLLine RemoveDevice(int iKey)
		{
			DisconnectDevice(iKey);
			TLLine line = _devices[iKey].Line;
			_devices.Remove(iKey);
			return line;
		}

		internal List<TLLine> RemoveAllDevices()
		{
			List<TLLine> lines = new List<TLLine>();
			foreach (int iKey in new List<int>(_devices.Keys))
			{
				lines.Add(RemoveDevice(iKey));
			}
			return lines;
		}

		private DeviceRow GetRow(int iKey)
		{
			DeviceRow row;
			if (!_devices.TryGetValue(iKey, out row))
				throw new ArgumentException(string.Format("No device with key {0}.", iKey), "iKey");
			return row;
		}
	}
}
