#region Using Directives

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.Live;

#endregion

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Cycles through a set of camera connections at a fixed interval.
	/// </summary>
	internal class Sequence 
	{
		/// <summary>
		/// Sequence cycling through connections at a fixed interval; NextCamera assumes a non-empty
		/// array and throws when it is null or empty.
		/// </summary>
		private CameraConnection[] _connections;		// active connections defining sequence, can be null
		private int _iNextIndex;						// next index to be returned
		private int _iInterval;							// milliseconds
		private int _iSecondsSinceLastChange;			// seconds

		
		internal Sequence()
		{
			_connections = null;
			_iNextIndex = 0;
			// 30000 ms default; a non-positive interval passed in keeps this default.
			_iInterval = 30000;	// default interval
			_iSecondsSinceLastChange = 0;
		}

		internal Sequence(CameraConnection[] connections, int iInterval) : this()
		{
			_connections = connections;
			if (iInterval > 0)
			{
				_iInterval = iInterval;
			}
		}

		internal CameraConnection NextCamera
		{
			get
			{
				CameraConnection connection = _connections[_iNextIndex];

				// next time return a new (maybe the same) camera
				if (_iNextIndex == _connections.Length - 1)
				{
					_iNextIndex = 0;
				}
				else
				{
					_iNextIndex++;
				}

				_iSecondsSinceLastChange = 0;
				return connection;
			}
		}

		internal void Clear()
		{
			if (_connections == null)
			{
				return;
			}

			for (int i = 0; i < _connections.Length; i++)
			{
				// Clear disconnects every member, so the sequence owns its connections.
				_connections[i].Disconnect();
			}

			_connections = null;
		}

		internal bool Tick()
		{
			_iSecondsSinceLastChange++;

			// Counted in whole seconds against a millisecond interval, e.g. 30000 ms fires on the
			// 30th tick; NextCamera resets the count.
			return _iSecondsSinceLastChange * 1000 >= _iInterval;
		}
	}
}
