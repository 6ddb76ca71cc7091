/*
 * Subscribes to the Connection and Disconnection callbacks of one VideoOutputChannel and re-raises
 * both as a single ChannelConnectionDisconnection event, tagged with the stored channel number and
 * a Connection flag.
 */
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoSDK.GCALib;

namespace Ixdalin.VideoEngine.VSDKControls
{
	internal class ChannelEventHandlerClass
	{
		private int _iChannel;
		private VideoOutputChannel _channel;

		internal event ChannelConnectionDisconnectionEventHandler ChannelConnectionDisconnection;

		/// <summary>
		/// Listens to the connect and disconnect callbacks of one channel (1-based number).
		/// </summary>
		internal ChannelEventHandlerClass(int iChannel, VideoOutputChannel channel)
		{
			_iChannel = iChannel;
			_channel = channel;
			// Both subscriptions are made here and never removed in this class, so the channel's
			// events keep this object reachable.
			_channel.Connection += _channel_Connection;
			_channel.Disconnection += _channel_Disconnection;
		}

		internal void _channel_Connection(MediaSession MediaSession)
		{
			ChannelConnectionDisconnectionEventArgs e = new ChannelConnectionDisconnectionEventArgs();
			e.Channel = _iChannel;
			e.Connection = true;
			e.MS2 = (IMediaSession2)MediaSession;
			OnChannelConnectionDisconnection(e);
		}

		/// <summary>
		/// The Status value is not forwarded; handlers only see Connection false.
		/// </summary>
		internal void _channel_Disconnection(MediaSession MediaSession, short Status)
		{
			ChannelConnectionDisconnectionEventArgs e = new ChannelConnectionDisconnectionEventArgs();
			e.Channel = _iChannel;
			e.Connection = false;
			e.MS2 = (IMediaSession2)MediaSession;
			OnChannelConnectionDisconnection(e);
		}

		private void OnChannelConnectionDisconnection(ChannelConnectionDisconnectionEventArgs e)
		{
			// The delegate is copied first, so a handler that unsubscribes between the null check
			// and the call cannot cause a null invocation.
			ChannelConnectionDisconnectionEventHandler handler = ChannelConnectionDisconnection;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
