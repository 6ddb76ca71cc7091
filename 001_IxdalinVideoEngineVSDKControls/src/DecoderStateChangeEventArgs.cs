/*
 * Reports a decoder state change with the camera, the channel number and the cameo count.
 */
using System;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Summary description for DecoderStateChangeEventArgs.
	/// </summary>
	internal class DecoderStateChangeEventArgs : EventArgs
	{
		private string _sCamera;	
		private int	_iChannel;
		private int _iCameoCount;

		public DecoderStateChangeEventArgs()
		{
			_sCamera = null;
			_iChannel = 0;
			// The cameo count defaults to 1 while the camera is null and the channel is 0, so a
			// default instance reports one cameo rather than zero.
			_iCameoCount = 1;
		}

		public DecoderStateChangeEventArgs(string sCamera, int iChannel, int iCameoCount)
		{
			_sCamera = sCamera;
			_iChannel = iChannel;
			_iCameoCount = iCameoCount;
		}

		public string Camera
		{
			get
			{
				return _sCamera;
			}
			set
			{
				_sCamera = value;
			}
		}

		public int Channel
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

		public int CameoCount
		{
			get
			{
				return _iCameoCount;
			}
			set
			{
				_iCameoCount = value;
			}
		}
	}
}
