using System;
using Ixdalin.VideoSDK.Live;
using System.Windows;
using System.Windows.Controls;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Holds the camera and connection state of a single channel.
	/// </summary>
	internal class ChannelValues 
	{
		private string _sCameraKey;
		private bool _bJustConnected;
		private CameraConnection _connection;
		
		private TristateBoolean _bSequence;	// true = user have enabled sequencing for this channel (toggle switch pressed),
											// false = user have not enabled sequencing for this channel but a channel with lower channel no has enabled sequencing,
											// as a result this channel can be used for a new connection if all channels have enabled sequencing,
											// not tested = the whole sequence game does not apply (SequencingEnabled = false for the VSDK_Control)) or this channel has no higher/lower channel with sequencing enabled

		public string CameraKey
		{
			get
			{
				// While a connection is set, its key wins over the stored key, so a key set
				// directly only shows once the connection is gone.
				if ( _connection != null )
				{
					return _connection.CameraKey;
				}
				else
				{
					return _sCameraKey;	
				}
			}
			set
			{
				_sCameraKey = value;
			}
		}
		public string CameraAbbreviation
		{
			get
			{	// e.g. shortify an inconveniently long camera name
				string sCamera = "";
				
				if ( CameraKey == null )
				{ // intentionally returning null
					return null;
				}

				// Expects "camera@host"; a key without '@' leaves no second part and indexing it
				// throws.
				string[] sTemp = CameraKey.Split('@');
				string[] sParts = sTemp[1].Split('.');
				
				if ( sParts.Length == 4 )
				{
					sCamera = string.Format("...{0}.{1} ({2})", sParts[2], sParts[3], sTemp[0]);
				}

				return sCamera;
			}
		}
		public bool JustConnected
		{
			get
			{
				return _bJustConnected;
			}
			set
			{
				_bJustConnected = value;
			}
		}
		public CameraConnection Connection
		{
			get
			{
				return _connection;
			}
			set
			{
				_connection = value;
			}
		}
		public TristateBoolean Sequence
		{
			get
			{
				return _bSequence;
			}
			set
			{
				_bSequence = value;
			}
		}
		internal void Disconnect()
		{
			if (_connection != null)
			{	// only disconnect when not part of sequence
				// Connections shared with a sequence are left open here; the channel only drops
				// its reference to them.
				if (_bSequence == TristateBoolean.NotTested)
				{
					_connection.Disconnect();
				}
			}
			// The reference is cleared even when the connection itself stays open.
			_connection = null;
		}
	}
}
