/*
 * Carries the new active PTZ channel to event handlers, together with its priority flag, the
 * device IP, the camera number and the PTZ parameters. Every value can still be changed after
 * construction.
 */
using System;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Summary description for ActivePTZChangeEventArgs.
	/// </summary>
	internal class ActivePTZChangeEventArgs : EventArgs
	{
		private int		_iActivePTZChannel;	// PTZ active channel no
		private bool	_bPTZPriority;	// new active PTZ channel has PTZ priority set
		
		private	string	_sIP;			// Better save
		private	int		_iCamera;	// per command, iCamera may vary

		private PTZValues _ptzValues;


		public ActivePTZChangeEventArgs()
		{
			// Defaults are channel 0, no priority, IP null and camera 0, so a handler must not
			// count on IP being set.
			_iActivePTZChannel = 0;
			_bPTZPriority = false;
			_sIP = null;
			_iCamera = 0;
			_ptzValues = new PTZValues();
		}


		public ActivePTZChangeEventArgs(int iActivePTZChannel, bool bPTZPriority, string sIP, int iCamera, PTZValues ptzValues)
		{
			_iActivePTZChannel = iActivePTZChannel;
			_bPTZPriority = bPTZPriority;
			_sIP = sIP;
			_iCamera = iCamera;			
			// Arguments are stored as given, with no range or null checks.
			_ptzValues = ptzValues;
		}


		public int ActivePTZChannel
		{
			get
			{
				return _iActivePTZChannel;
			}
			set
			{
				_iActivePTZChannel = value;
			}
		}


		public bool HasPTZPriority
		{
			get
			{
				return _bPTZPriority;
			}
			set
			{
				_bPTZPriority = value;
			}
		}


		public string IP
		{
			get
			{
				return _sIP;
			}
			set
			{
				_sIP = value;
			}
		}


		public int CameraNo
		{
			get
			{
				return _iCamera;
			}
			set
			{
				_iCamera = value;
			}
		}


		public PTZValues PTZParams
		{
			get
			{
				return _ptzValues;
			}
			set
			{
				_ptzValues = value;
			}
		}
	}
}
