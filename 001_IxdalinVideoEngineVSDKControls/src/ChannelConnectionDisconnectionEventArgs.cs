/*
 * Tells event handlers that a channel got connected (Connection true) or disconnected (false),
 * with the channel number and the media session involved.
 */
using System;
using Ixdalin.VideoSDK.GCALib;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Summary description for ChannelConnectionDisconnectionEventArgs.
	/// </summary>
	internal class ChannelConnectionDisconnectionEventArgs : EventArgs
	{
		private IMediaSession2 _ms2;
		private int	_iChannel;
		private bool _bConnection;

		public ChannelConnectionDisconnectionEventArgs()
		{
			// A default instance has no session, channel 0 and Connection false, so it reads as a
			// disconnection until the values are set.
			_ms2 = null;
			_iChannel = 0;
			_bConnection = false;
		}

		public ChannelConnectionDisconnectionEventArgs(IMediaSession2 ms2, int iChannel, bool bConnection)
		{
			_ms2 = ms2;
			_iChannel = iChannel;
			_bConnection = bConnection;
		}

		internal IMediaSession2 MS2
		{
			get
			{
				return _ms2;
			}
			set
			{
				_ms2 = value;
			}
		}

		internal int Channel
		{
			get
			{
				return _iChannel;
			}
			set
			{
				_iChannel = value;
			}
		}

		internal bool Connection
		{
			get
			{
				return _bConnection;
			}
			set
			{
				_bConnection = value;
			}
		}
	}
}
