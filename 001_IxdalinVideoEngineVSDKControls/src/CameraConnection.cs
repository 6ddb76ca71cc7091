#region Using Directives

using System;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoSDK.AxCameoLib;

#endregion

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Utility class.
	/// </summary>
	internal class CameraConnection
	{
		private DeviceProxy _deviceProxy;
		private string _sConnectionString;

		private int _iCamera;

		private bool _bPTZ;
		private PTZValues _ptzValues;			// due to internal removal of PTZ connection when activating other PTZ channels
												// store params here to be able to reactivate PTZ when user activates it again

		private int _iLeaseTimePending;			// activated but not send with next PTZ control, for more detailed info see further below

		private StreamParameters _streamParameters;

		private string _sUniqueID;				// must be unique per session
		// while trying out in VIP streaming monitor, I’ve discovered that it hardly possible to re-activate
		// directly after closing it, so we must provide a mechanism to ensure a unique id

		private Exception _exception;

		/// <summary>
		/// dummy constructor.
		/// </summary>
		internal CameraConnection()
		{
			_deviceProxy = null;
			_sConnectionString = null;

			_iCamera = 0;

			_bPTZ = false;
			_ptzValues = new PTZValues();
			_ptzValues.InitDefault();
			_iLeaseTimePending = 0;			

			_streamParameters = new StreamParameters();
			_streamParameters.InitDefault();
			
			// Tick count of creation time serves as the session-unique id passed with every PTZ
			// toggle and controller setting.
			_sUniqueID = DateTime.Now.Ticks.ToString();

			_exception = null;
		}

		/// <summary>
		/// Constructor, take over parameters from deviceproxy and capabilities as well as camera selection.
		/// </summary>
		/// <param name="sConnectionString"></param>
		/// <param name="sCamera"></param>
		/// 
		internal CameraConnection(string sConnectionString, string sCamera) : this()
		{
			// A null connection string leaves the object unconnected with no ConnectionException,
			// so callers must not treat a missing exception as a live connection.
			if (sConnectionString == null)
			{	// no connection but no failure, e.g. when using empty layout
				return;
			}

			if (sCamera == null || sCamera.Trim() == string.Empty)
			{	// programmatical error, e.g. client has specified a certain connection but no camera
				_exception = new ArgumentException(String.Format("Invalid camera name '{0}'.", sCamera), "sCamera");
				return;
			}

			// The string is converted before connecting, and only a fully successful path stores
			// it, so IP and CameraKey rely on the stored string being set only after a camera
			// number was resolved.
			sConnectionString = VSDKCommon.ConvertConnectionString(sConnectionString);
			DeviceConnector connector = new DeviceConnectorClass();
			// Care about inconvenient exception messages
			try
			{
				_deviceProxy = (DeviceProxy)connector.Connect(sConnectionString, "GCA.VIP.DeviceProxy");
			}
			catch (Exception e)
			{
				// Matches the SDK's message text to swap in a readable resource string; a reworded
				// SDK message falls through to the generic wrapper.
				if (e.Message.StartsWith("Cannot connect to the video input device."))
				{	// e.g. wrong password, inexistent host name
					_exception = new Exception(Properties.Resources.resConnectionFailure);
				}
				else
				{
					_exception = new VideoSDKException(e.Message);
				}
				return;
			}

			// Check for successful connection.
			if (!VSDKCommon.IsConnected(_deviceProxy))
			{
				_exception = new Exception(VSDKCommon.GetConnectionStateString(_deviceProxy, DeviceSubType.VIP));
				return;
			}

			// Determine camera no from string, which can be a camera name or a channel no
			try
			{
				_iCamera = VSDKCommon.RecognizeCameraNo(_deviceProxy, sCamera);
			}
			catch (Exception e)
			{	// other kind of exception
				_exception = e;
				return;
			}

			_sConnectionString = sConnectionString;			
		}

		#region Properties.

		internal bool IsConnected
		{
			get
			{
				return VSDKCommon.IsConnected(_deviceProxy);
			}
		}

		internal string IP
		{
			get
			{
				return VSDKCommon.GetIPFromConnectionString(_sConnectionString, false);
			}
		}

		internal int Camera
		{
			get
			{
				return _iCamera;
			}
		}

		internal string CameraKey
		{
			get
			{
				return String.Format("{0}@{1}", _iCamera, IP);
			}
		}

		internal IDataStream VideoStream
		{
			get
			{
				// Needs a connected device proxy; on an unconnected instance this dereferences a
				// null proxy.
				IVideoInput inp = (IVideoInput)((IVideoInputs)_deviceProxy.VideoInputs)[_iCamera];
				IDataStream stream = inp.Stream;

				try
				{	// Setting the streaming protocol is possible...
					// NotSet and an encoder of 0 or less mean "keep the stream's own setting".
					if (_streamParameters.Protocol != StreamingProtocol.NotSet)
					{
						stream.Protocol = (StreamingProtocolEnum)_streamParameters.Protocol;
					}

					// ...and the encoder can be changed dynamically.
					if (_streamParameters.Encoder > 0)
					{
						stream.Encoder = _streamParameters.Encoder;
					}
				}
				catch (Exception)
				{	// some VIPs/MpegEncoders may not support protocol-settings for MpegStreams.
				}

				return stream;
			}
		}

		internal Exception ConnectionException
		{
			get
			{
				return _exception;
			}
		}

		internal bool PTZ
		{
			get
			{
				return _bPTZ;
			}
		}

		internal PTZValues PTZParams
		{
			get
			{
				return _ptzValues;
			}
		}

		internal StreamParameters StreamParams
		{
			get
			{
				return _streamParameters;
			}
			set
			{
				_streamParameters = value;
			}
		}
		#endregion

		#region Methods.

		internal void Disconnect()
		{
			try
			{	
				// Lease release and controller removal are only attempted while connected; any
				// failure is swallowed so disconnect never throws.
				if ( VSDKCommon.IsConnected( _deviceProxy ) )
				{
					if ( _bPTZ )
					{	// Call accordingly - neccessary?
						// Sending a zero lease time with the final flag set gives up the lease
						// before the controller setting is removed.
						if (_ptzValues.LeaseTime > 0)
						{
							_ptzValues.LeaseTime = 0;
							VSDKCommon.TogglePTZOn(_deviceProxy, CameraKey, _sUniqueID, _ptzValues, true);
						}
						CameraControllerSetting setting = new CameraControllerSetting(CameraKey, _sUniqueID);
						CameraControllerPool.RemoveCameraControllerSetting(setting);
					}
					_deviceProxy.Disconnect();
				}
			}
			catch (Exception)
			{	// clean exit here
			}
		}

		internal void EnablePTZ(PTZValues ptzValues)
		{
			// fix for removal of PTZPriority request from server-side. Not as clean as it could be but...
			if (ptzValues.LeaseTime > 0)
			{
				// A positive lease time is held back and first sent with the next PTZ command, so
				// the enable call always goes out with a lease time of 0. Note this mutates the
				// caller's PTZValues.
				_iLeaseTimePending = ptzValues.LeaseTime;
				ptzValues.LeaseTime = 0;
				// reading out OSD infos is costly - only do it when needed
				if (ptzValues.DisplayOSDInfo)
				{
					VSDKCommon.ReadOSDValues(_deviceProxy, CameraKey);
				}
			}
			VSDKCommon.TogglePTZOn(_deviceProxy, CameraKey, _sUniqueID, ptzValues, false);
			_bPTZ = true;
			_ptzValues = ptzValues;	// take over for self
		}

		internal void SendPTZ(PTZCommand ptzCommand, int iSpeed, int iPosition)
		{
			// Care about pending LeaseTime request
			SetPendingLeaseTime();
			// Any pending lease time is sent before the command itself, in that order.
			VSDKCommon.SendPTZ(_deviceProxy, _iCamera, ptzCommand, iSpeed, iPosition);
			// Release Position by avoiding issuing position command repeatedly.
			if ( iPosition == _ptzValues.Position )
			{
				_ptzValues.Position = 0;
			}
		}
	
		internal void DisablePTZ()
		{
			if (_bPTZ)
			{	// Call accordingly - necessary?
				if (_ptzValues.LeaseTime > 0)
				{
					_ptzValues.LeaseTime = 0;
					VSDKCommon.TogglePTZOn(_deviceProxy, CameraKey, _sUniqueID, _ptzValues, true);
				}
				CameraControllerSetting setting = new CameraControllerSetting(CameraKey, _sUniqueID);
				CameraControllerPool.RemoveCameraControllerSetting(setting);
				_bPTZ = false;
			}
		}

		private void SetPendingLeaseTime()
		{
			// Sent once only; the pending value is cleared after use.
			if (_iLeaseTimePending > 0)
			{
				_ptzValues.LeaseTime = _iLeaseTimePending;
				VSDKCommon.TogglePTZOn(_deviceProxy, CameraKey, _sUniqueID, _ptzValues, true);
				_iLeaseTimePending = 0;
			}
		}
		#endregion
	}
}
