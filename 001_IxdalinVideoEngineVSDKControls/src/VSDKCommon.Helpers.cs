/*
 * Static helpers for the video controls. They turn connection URLs and device type identifiers
 * into usable values, report connection states as resource text, resolve camera names to input
 * numbers, drive pan/tilt/zoom controllers and manage the on-screen camera-name overlay. The PTZ
 * and overlay helpers identify a camera by a key of the form "<camera number>@<device address>",
 * and they share state through CameraControllerPool, which holds lease settings and the overlay
 * values read from the device. TogglePTZOn records the caller's lease in that pool, then calls
 * SetController, then may call DisplayPTZControllingInfo, which stores the device's overlay values
 * before changing them so that a later reset can restore them. Failures worded by this code are
 * raised as VSDKException, and errors caught from the underlying library are rewrapped as
 * VideoSDKException carrying only their message text.
 */
using System;
using System.Linq;
using System.Windows;

using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoSDK.AudioLib;
using Ixdalin.VideoSDK.Device;

using Ixdalin.VideoSDK.CameoLib;
using Ixdalin.VideoSDK.AxCameoLib;
using Ixdalin.VideoSDK.MediaDatabase;

using Ixdalin.VideoSDK.Timeline;
using Ixdalin.VideoEngine.VSDKPTZModels;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal static class VSDKCommon
    {
        // constants
        internal const int ciDefaultZoomSpeed = 100;
        /// <summary>
        /// Fallback speeds that SendPTZ uses when the caller passes speed 0, and that
        /// PTZValues.InitDefault copies into a new value. The zoom default is the constant above,
        /// 100.
        /// </summary>
        internal const int ciDefaultFocusSpeed = 50;
        internal const int ciDefaultIrisSpeed = 50;

        internal const uint E_FAIL = 0x80004005;

        // function definitions
        #region device
        internal static bool IsConnected(IDeviceProxy deviceProxy)
        {
            // A null proxy counts as not connected. Connected and Reconnected are both treated as
            // live, matching the private state-to-text mapping, which gives both the same message.
            if (deviceProxy == null)
                return false;

            return (deviceProxy.ConnectionState == ConnectResultEnum.Connected 
                 || deviceProxy.ConnectionState == ConnectResultEnum.Reconnected);
        }

        /// <summary>
        /// Picks a subtype-specific message for three states and falls back to the generic
        /// per-state text for everything else. For example, ConnectedUnavailable on the subtype
        /// that AvailableRemoteConnections maps to 4 formats the "limited remote" resource with 4.
        /// </summary>
        internal static string GetConnectionStateString(ConnectResultEnum connectionState, DeviceSubType subType)
        {
            if (connectionState == ConnectResultEnum.ConnectedUnavailable)
            {
                if (subType == DeviceSubType.Divar600 || subType == DeviceSubType.Divar700)
                {
                    return string.Format(Properties.Resources.resConnectionUnavailableLimitedRemote, AvailableRemoteConnections(subType));
                }
            }
            else if (connectionState == ConnectResultEnum.ConnectedIncompatibleDevice)
            {
                if (subType == DeviceSubType.Dibos)
                {
                    return Properties.Resources.resConnectionIncompatibleDeviceDibos;
                }
            }
            else if (connectionState == ConnectResultEnum.InvalidCredentials)
            {
                if (subType == DeviceSubType.Divar600 || subType == DeviceSubType.Divar700)
                {
                    return string.Format(Properties.Resources.resConnectionInvalidCredentialsLimitedRemote, AvailableRemoteConnections(subType));
                }
                else if (subType == DeviceSubType.ONVIF)
                {
                    return Properties.Resources.resConnectionInvalidCredentialsONVIF;
                }
            }
            // Reached for every state/subtype pair not handled above, including those three states
            // on other subtypes.
            return VSDKCommon.GetConnectionStateString(connectionState);
        }

        /// <summary>
        /// Overload that reads the state from a live proxy. A null proxy yields the "not connected"
        /// text without touching the device.
        /// </summary>
        internal static string GetConnectionStateString(IDeviceProxy deviceProxy, DeviceSubType subType)
        {
            if (deviceProxy == null)
                return Properties.Resources.resConnectionNotConnected;

            ConnectResultEnum connectionState;
            try
            {
                // Reading the state can fail inside the device library, so the failure is
                // rewrapped as VideoSDKException, keeping only its message.
                connectionState = deviceProxy.ConnectionState;
            }
            catch (Exception ex) { throw new VideoSDKException(ex.Message); }

            return VSDKCommon.GetConnectionStateString(connectionState, subType);
        }

        internal static string ConvertConnectionString(string sUrl)
        {
            string sURITemp;
            string sIPAddr;
            string sURIScheme = "";
            string sURIUserInfo = "";
            string sURIPort = "";

            sURITemp = sUrl;
            if (sURITemp.Contains("://"))
            {
                // The "+3" keeps "://" inside the scheme part, so the reassembled string needs no
                // separator.
                sURIScheme = sURITemp.Substring(0, sURITemp.IndexOf("://")+3);
                sURITemp = sURITemp.Substring(sURIScheme.Length);
            }
            if (sURITemp.Contains("@"))
            {
                // The first '@' ends the user info, and the '@' itself is kept with it.
                sURIUserInfo = sURITemp.Substring(0, sURITemp.IndexOf("@")+1);
                sURITemp = sURITemp.Substring(sURIUserInfo.Length);
            }
            // Everything from the first ':' onward (port plus any path) is carried over unchanged.
            // The '/' branch only applies when there is no port.
            if (sURITemp.Contains(":"))
            {
                sURIPort = sURITemp.Substring(sURITemp.IndexOf(":"));
                sURITemp = sURITemp.Substring(0, sURITemp.IndexOf(":"));
            }
            else if (sURITemp.Contains("/"))
            {
                sURIPort = sURITemp.Substring(sURITemp.IndexOf("/"));
                sURITemp = sURITemp.Substring(0, sURITemp.IndexOf("/"));
            }
            // Anything that is not a dotted IPv4 literal, including a hostname or an empty host,
            // goes through DNS resolution, which throws on failure.
            if (!IsValidIP(sURITemp))
            {
                sIPAddr = VSDKCommon.GetIPAddress(sURITemp);
                if (sIPAddr == null)
                    throw new Exception(Properties.Resources.resConnectionFailure);
                sURITemp = sIPAddr; // domain name
            }

            return String.Format("{0}{1}{2}{3}", sURIScheme, sURIUserInfo, sURITemp, sURIPort);
        }

        internal static string GetIPFromConnectionString(string sConnectionString, bool bPort)
        {
            if (sConnectionString == null)
                return null;

            string sIP = sConnectionString;

            if (sIP.Contains("://"))                // cut off http:// , rtsp:// things
                sIP = sIP.Substring(sIP.IndexOf("://") + 3);

            if (sIP.Contains("@"))                  // cut off user @
                sIP = sIP.Substring(sIP.IndexOf('@') + 1);

            // The port is removed before the path cut. With bPort true, the '/' cut still removes
            // the path and keeps "host:port".
            if (!bPort)
            {
                if (sIP.Contains(":"))
                    sIP = sIP.Substring(0, sIP.IndexOf(':'));
            }

            if (sIP.Contains("/"))
                sIP = sIP.Substring(0, sIP.IndexOf('/'));

            return sIP;
        }

        /// <summary>
        /// Maps a ProgID to a subtype by substring tests in a fixed order, so the first marker
        /// found wins. Null or empty input, and any ProgID with no known marker, give Unknown. Each
        /// ProgID produced by GetProgID maps back to the subtype it came from.
        /// </summary>
        internal static DeviceSubType GetSubType(string sProgID)
        {
            DeviceSubType subType;
            if (sProgID == null || sProgID == "")
            {
                subType = DeviceSubType.Unknown;
            }
            else if (sProgID.Contains("Divar2"))
            {
                subType = DeviceSubType.Divar2;
            }
            else if (sProgID.Contains("Dibos"))
            {
                subType = DeviceSubType.Dibos;
            }
            else if (sProgID.Contains("Divar600"))
            {
                subType = DeviceSubType.Divar600;
            }
            else if (sProgID.Contains("DivarXF") || sProgID.Contains("Divar700"))
            {
                subType = DeviceSubType.Divar700;

            }
            else if (sProgID.Contains("ONVIF"))
            {
                subType = DeviceSubType.ONVIF;
            }

            else if (sProgID.Contains("RTSP"))
            {
                subType = DeviceSubType.RTSP;
            }
            else if (sProgID.Contains("VIP"))
            {
                subType = DeviceSubType.VIP;
            }
            else
            {
                subType = DeviceSubType.Unknown;
            }
            return subType;
        }

        /// <summary>
        /// Inverse of GetSubType: each known subtype gets its "GCA.&lt;marker&gt;.DeviceProxy"
        /// identifier. Unknown and any unlisted value give an empty string.
        /// </summary>
        internal static string GetProgID(DeviceSubType subType)
        {
            string sProgID;
            if (subType == DeviceSubType.Unknown)
            {
                sProgID = "";
            }
            else if (subType == DeviceSubType.Divar2)
            {
                sProgID = "GCA.Divar2.DeviceProxy";
            }
            else if (subType == DeviceSubType.Dibos)
            {
                sProgID = "GCA.Dibos.DeviceProxy";
            }
            else if (subType == DeviceSubType.Divar600)
            {
                sProgID = "GCA.Divar600.DeviceProxy";
            }
            else if (subType == DeviceSubType.Divar700)
            {
                sProgID = "GCA.Divar700.DeviceProxy";
            }
            else if (subType == DeviceSubType.ONVIF)
            {
                sProgID = "GCA.ONVIF.DeviceProxy";
            }
            else if (subType == DeviceSubType.RTSP)
            {
                sProgID = "GCA.RTSP.DeviceProxy";
            }
            else if (subType == DeviceSubType.VIP)
            {
                sProgID = "GCA.VIP.DeviceProxy";
            }
            else
            {
                sProgID = "";
            }
            return sProgID;
        }

        /// <summary>
        /// Number of remote connections reported in the "limited remote" connection messages: 5 or
        /// 4 for the two subtypes listed, and 0 for every other subtype.
        /// </summary>
        internal static int AvailableRemoteConnections(DeviceSubType subType)
        {
            int iRes;
            switch (subType)
            {
                case DeviceSubType.Divar700:
                    iRes = 5;
                    break;
                case DeviceSubType.Divar600:
                    iRes = 4;
                    break;
                default:
                    iRes = 0;
                    break;
            }
            return iRes;
        }
        #endregion

        #region camera
        /// <summary>
        /// Converts a camera name into a number by searching through deviceProxy.VideoInputs.
        /// </summary>
        internal static int RecognizeCameraNo(IDeviceProxy deviceProxy, string sCamera)
        {
            // Stays 0 until a lookup succeeds. It is also the number reported if the final input
            // lookup throws an ArgumentException.
            int iCameraNo = 0;
            try
            {
                string sRawCam = sCamera;

                // Exact name match first. It returns 0 when no input name matches.
                iCameraNo = VSDKCommon.GetCameraNo(deviceProxy, sCamera);
                // For RTSP devices the number is forced to 1 whatever name was given, and the
                // fallbacks below are skipped.
                if (VSDKCommon.GetSubType(deviceProxy.Info.ProgID) == DeviceSubType.RTSP)
                {
                    iCameraNo = 1;
                }

                // Second try for names with a parenthesised suffix. For example, "Lobby (north)"
                // is retried as "Lobby". The suffix must close the trimmed name and its '(' must
                // come before the first ')'.
                if (iCameraNo == 0 && sCamera.Contains("(") && sCamera.IndexOf('(') < sCamera.IndexOf(')') && sCamera.Trim().EndsWith(")"))
                {
                    sRawCam = sCamera.Substring(0, sCamera.IndexOf('(')).Trim();

                    iCameraNo = VSDKCommon.GetCameraNo(deviceProxy, sRawCam);
                }

                // Last resort: drops leading characters one at a time until the rest parses as an
                // integer. For example, "Camera 12" goes through "amera 12", "mera 12" and so on
                // down to "12", which gives 12. TryParse resets the number to 0 on each failure,
                // so an unparseable name leaves it at 0.
                if (iCameraNo == 0)
                {
                    string sTry = sRawCam.Trim();
                    while (sTry.Length > 0)
                    {
                        if (int.TryParse(sTry, out iCameraNo))
                            break;
                        sTry = sTry.Substring(1).Trim();
                    }
                }

                if (iCameraNo == 0)
                {
                    throw new VSDKException(string.Format(Properties.Resources.resCameraNameNotAvailable, sCamera));
                }
                else
                {
                    // The indexer access only checks that the number exists on the device. An
                    // ArgumentException from it becomes the "camera number not available" message
                    // below.
                    VideoInput videoInput = deviceProxy.VideoInputs[iCameraNo];
                }
            }
            catch (ArgumentException)
            {
                throw new VSDKException(string.Format(Properties.Resources.resCameraNoNotAvailable, iCameraNo));
            }
            catch (VSDKException) { throw; }
            catch (Exception ex) { throw new VideoSDKException(ex.Message); }
            return iCameraNo;
        }

        /// <summary>
        /// Searches the inputs by 1-based index up to Count and returns the first match, or 0 when
        /// none matches. Inputs with a null name are skipped. The comparison ignores case and
        /// trailing spaces and also accepts the given name with '_' read as '.', so "cam_01"
        /// matches an input named "Cam.01 ".
        /// </summary>
        internal static int GetCameraNo(IDeviceProxy deviceProxy, string sCamera)
        {
            int iVisibleCamNo;
            for (iVisibleCamNo = 1; iVisibleCamNo <= deviceProxy.VideoInputs.Count; iVisibleCamNo++)
            {
                if (deviceProxy.VideoInputs[iVisibleCamNo].Name != null)
                {
                    // trim space on right side to avoid conflicts with backward compatibility
                    string sDPCamera = deviceProxy.VideoInputs[iVisibleCamNo].Name.ToLower().TrimEnd(' ');
                    string sVSCam1 = sCamera.ToLower().TrimEnd(' ');
                    string sVSCam2 = sCamera.Replace('_', '.').ToLower().TrimEnd(' ');
                    if (sDPCamera == sVSCam1 || sDPCamera == sVSCam2)
                    {
                        return iVisibleCamNo;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Extracts the unique number in square brackets.
        /// </summary>
        /// <returns>Returns the number or 0 if none was found in the camera name.</returns>
        internal static int GetCameraUniqueNo(string sCamera)
        {
            // Only the first '[' and the first ']' after it are used. For example, "Door [17] x"
            // gives 17. Text that is not a number, such as "[x]", makes Convert throw, the
            // exception is swallowed, and the result stays 0.
            int iCamBracket = 0;
            if (sCamera.Contains("[") && sCamera.Contains("]") && sCamera.IndexOf('[') < sCamera.IndexOf(']'))
            {
                string sUniqueNo = sCamera.Substring(sCamera.IndexOf('[') + 1);
                sUniqueNo = sUniqueNo.Substring(0, sUniqueNo.IndexOf(']'));

                try
                {
                    iCamBracket = Convert.ToInt32(sUniqueNo);
                }
                catch (Exception) { }
            }
            return iCamBracket;
        }

        /// <summary>
        /// Fills the pool's cached overlay values (the device's camera-name stamping flag and the
        /// camera's second name line) only where they are not yet known. A failed read is swallowed
        /// and leaves the value unset, so the next call tries again.
        /// </summary>
        internal static void ReadOSDValues(IDeviceProxy deviceProxy, string sCameraKey)
        {
            string sDP_IPPort = sCameraKey.Substring(sCameraKey.IndexOf('@') + 1);
            int iCamNo = Convert.ToInt32(sCameraKey.Substring(0, sCameraKey.IndexOf('@')));

            bool bDevValueSet = false;
            // The device flag counts as known once it is no longer NotTested. The camera value
            // counts as known once its second name line is non-null.
            DeviceOSDConfiguration devOSDConfig = CameraControllerPool.GetDeviceOSDConfiguration(sDP_IPPort);
            if (devOSDConfig == null)
                bDevValueSet = false;
            else
                bDevValueSet = devOSDConfig.CameraNameOn != TristateBoolean.NotTested;

            bool bCamValueSet = false;
            CameraOSDConfiguration camOSDConfig = CameraControllerPool.GetCameraOSDConfiguration(sCameraKey);
            if (camOSDConfig == null)
                bCamValueSet = false;
            else
                bCamValueSet = camOSDConfig.CameraName2 != null;

            if (bDevValueSet && bCamValueSet)
                return;

            // get the device specific communicator
            BaseCommunicator commDevice = VSDKCommon.GetDeviceSpecificCommunicator(deviceProxy);
            // Only one ProgID has a communicator. For every other device, nothing is read and
            // nothing is cached.
            if (commDevice == null)
                return;

            if (!bDevValueSet)
            {
                try
                {
                    bool bIsCameraNameStampingOn = commDevice.IsCameraNameStampingOn(sDP_IPPort);
                    DeviceOSDConfiguration newDevOSDConfig = new DeviceOSDConfiguration(sDP_IPPort, bIsCameraNameStampingOn, false);
                    // The new config is added if the pool had none and replaces the stored one
                    // otherwise.
                    if (devOSDConfig == null)
                        CameraControllerPool.AddDeviceOSDConfiguration(newDevOSDConfig);
                    else
                        CameraControllerPool.UpdateDeviceOSDConfiguration(newDevOSDConfig);

                }
                catch (Exception) { }
            }

            if (!bCamValueSet)
            {
                // retrieve via communicator
                try
                {
                    string sOSD = commDevice.GetCameraName2(sDP_IPPort, iCamNo);
                    CameraOSDConfiguration newCamOSDConfig = new CameraOSDConfiguration(sCameraKey, sOSD, false);

                    if (camOSDConfig == null)
                        CameraControllerPool.AddCameraOSDConfiguration(newCamOSDConfig);
                    else
                        CameraControllerPool.UpdateCameraOSDConfiguration(newCamOSDConfig);
                }
                catch (Exception) { }
            }
        }

        // Toggles controller to user control using SetController with the leaseTime interval.
        // Should be called before adding media client if internal timer renewal of control interval is used and the device has VIP firmware.
        // Toggle controller interval, need to be done for VIP device since controller control is only for a given internal (10 s) otherwise otherwise the connected device takes back the control.
        internal static void TogglePTZOn(IDeviceProxy deviceProxy, string sCameraKey, string sUniqueID, PTZValues ptzValues, bool bUpdate)
        {
            // The camera number comes from the part of the key before '@'. A key without a number
            // makes Convert throw before the try block.
            ICameraController controller = null;
            int iCam = Convert.ToInt32(sCameraKey.Split('@')[0]);
            try
            {
                VideoInput vi = deviceProxy.VideoInputs[iCam];
                controller = vi.CameraController;
            }
            catch (NotImplementedException)
            {
                // An input without controller support reports NotImplementedException, which
                // becomes the "PTZ not supported" message. A null controller below gets the same
                // message.
                throw new VSDKException(Properties.Resources.resPTZNotSupported);
            }
            catch (Exception ex) { throw new VideoSDKException(ex.Message); }

            if (controller == null)
                throw new VSDKException(Properties.Resources.resPTZNotSupported);

            // A first-time call does nothing if the controller is already controllable. Updates
            // always continue so that the lease can be renewed.
            if (!bUpdate && controller.IsControllable)
                return;

            string sModelName = null;
            // Looks for the controller's own spelling of the model name by a case-insensitive
            // comparison with the real name for ModelNameId.
            foreach (string s in controller.ModelNames)
            {
                if (s.ToLower() == VSDKPTZModels.VSDKPTZModels.GetRealModelName(ptzValues.ModelNameId).ToLower())
                {
                    sModelName = s;
                    break;
                }
            }
            if (sModelName == null)
            {
                try
                {
                    // Fallback: the enum's integer value is used as an index into the controller's
                    // model list. An out-of-range value, or any other failure, becomes the "model
                    // name invalid" message.
                    sModelName = controller.ModelNames[(int)ptzValues.ModelNameId].ToString();
                }
                catch (Exception)
                {
                    throw new VSDKException(Properties.Resources.resModelNameInvalid);
                }
            }

            string sParam = "";
            CameraControllerSetting ccSettingsLocal = new CameraControllerSetting(sCameraKey, sUniqueID, ptzValues.LeaseTime);
            // The pool is queried with a null ID and with the caller's ID. On an update where the
            // null-ID result already equals this caller's lease, only the pool entry is refreshed
            // and SetController is not called again.
            int iLeaseTimeDevice = CameraControllerPool.GetMaxLeaseTime(sCameraKey, null);
            if (bUpdate && iLeaseTimeDevice == ptzValues.LeaseTime)
            {
                CameraControllerPool.UpdateCameraControllerSetting(ccSettingsLocal);
                return;
            }
            // Effective lease is the larger of the pool value for this ID and the caller's own
            // lease. For example, a pool value of 10 and an own lease of 30 give 30.
            int iLeaseTime = CameraControllerPool.GetMaxLeaseTime(sCameraKey, sUniqueID);
            if (ptzValues.LeaseTime > iLeaseTime)
                iLeaseTime = ptzValues.LeaseTime;

            // The pool entry is written before SetController runs, so it is already present if the
            // controller call below throws.
            if (bUpdate)
                CameraControllerPool.UpdateCameraControllerSetting(ccSettingsLocal);
            else
                CameraControllerPool.AddCameraControllerSetting(ccSettingsLocal);

            // Without an update and with a lease of 0, the parameter string stays empty and no
            // lease is sent.
            if (bUpdate || iLeaseTime > 0)
                sParam = string.Format("<config>\n\t<parameter name='leaseTimeSeconds'>{0}</parameter>\n</config>", iLeaseTime);

            try
            {
                // The model name, lease configuration and COM port are applied together, and the
                // address parameter is then set on the controller's parameter list.
                controller.SetController(sModelName, sParam, ptzValues.ComPortNr);

                NameValuePairs nameValuePairs = controller.Parameters;
                foreach (NameValuePair nvPair in nameValuePairs)
                {
                    if (nvPair.Name.ToLower() == "address")
                    {
                        // An address of -1 (the InitDefault value) means the camera number itself
                        // is used as the address.
                        if (ptzValues.Address == -1)
                        {
                            nvPair.Value = iCam.ToString();
                            break;
                        }
                        else
                        {
                            nvPair.Value = ptzValues.Address.ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { throw new VideoSDKException(ex.Message); }

            // The overlay note is shown when the effective lease is positive and removed when it
            // is 0. This happens only if overlay display is enabled and the call set or renewed a
            // lease.
            if (ptzValues.DisplayOSDInfo)
            {
                if (bUpdate || iLeaseTime > 0)
                {
                    DisplayPTZControllingInfo(deviceProxy, sCameraKey, ptzValues.User, (iLeaseTime > 0));
                }
            }
        }

        // Sends the PTZ command to a specified camera and a device.
        internal static void SendPTZ(IDeviceProxy deviceProxy, int iCamera, PTZCommand ptzCommand, int iSpeed, int iPosition)
        {
            // Looking up the input and its controller can fail for a bad camera number. Such a
            // failure is wrapped as VideoSDKException by the last catch.
            try
            {
                VideoInput viCamera = deviceProxy.VideoInputs[iCamera];
                ICameraController controller = viCamera.CameraController;

                // Only zoom, focus and iris get a default speed. A pan/tilt command with speed 0
                // is sent with zero movement.
                if (iSpeed == 0)
                {
                    if (ptzCommand == PTZCommand.ZoomIn || ptzCommand == PTZCommand.ZoomOut)
                        iSpeed = VSDKCommon.ciDefaultZoomSpeed;
                    else if (ptzCommand == PTZCommand.FocusNear || ptzCommand == PTZCommand.FocusFar)
                        iSpeed = VSDKCommon.ciDefaultFocusSpeed;
                    else if (ptzCommand == PTZCommand.IrisClose || ptzCommand == PTZCommand.IrisOpen)
                        iSpeed = VSDKCommon.ciDefaultIrisSpeed;
                }

                // change the speed in the opposite direction
                if (deviceProxy.Info.Type == DeviceTypeEnum.Dibos)
                {
                    // For these two device types one axis has its sign flipped before the command
                    // mapping below. For example, FocusNear at speed 50 on the G4Analog type
                    // becomes -50, so Focus(-50) is sent.
                    if (ptzCommand == PTZCommand.IrisClose || ptzCommand == PTZCommand.IrisOpen)
                        iSpeed = -iSpeed;
                }
                else if (deviceProxy.Info.Type == DeviceTypeEnum.G4Analog)
                {
                    if (ptzCommand == PTZCommand.FocusFar || ptzCommand == PTZCommand.FocusNear)
                        iSpeed = -iSpeed;
                }

                // Continuous PTZ takes pan, tilt and zoom in that order. Right and top use
                // positive values, left and bottom negative, and stop commands send zeros.
                switch (ptzCommand)
                {
                    case PTZCommand.Stop:
                    case PTZCommand.ZoomStop:
                        controller.PTZ(0, 0, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.Top:
                        controller.PTZ(0, iSpeed, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.TopRight:
                        controller.PTZ(iSpeed, iSpeed, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.Right:
                        controller.PTZ(iSpeed, 0, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.BottomRight:
                        controller.PTZ(iSpeed, -iSpeed, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.Bottom:
                        controller.PTZ(0, -iSpeed, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.BottomLeft:
                        controller.PTZ(-iSpeed, -iSpeed, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.Left:
                        controller.PTZ(-iSpeed, 0, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.TopLeft:
                        controller.PTZ(-iSpeed, iSpeed, 0, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.ZoomIn:
                        controller.PTZ(0, 0, iSpeed, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.ZoomOut:
                        controller.PTZ(0, 0, -iSpeed, PTZModeEnum.Continuous);
                        break;
                    case PTZCommand.FocusNear:
                        controller.Focus(iSpeed);
                        break;
                    case PTZCommand.FocusFar:
                        controller.Focus(-iSpeed);
                        break;
                    case PTZCommand.FocusStop:
                        controller.Focus(0);
                        break;
                    case PTZCommand.IrisOpen:
                        controller.Iris(iSpeed);
                        break;
                    case PTZCommand.IrisClose:
                        controller.Iris(-iSpeed);
                        break;
                    case PTZCommand.IrisStop:
                        controller.Iris(0);
                        break;
                    case PTZCommand.GoToPosition:
                        controller.GotoPreset(iPosition);
                        break;
                    case PTZCommand.SetPosition:
                        controller.SetPreset(iPosition);
                        break;
                    default:
                        // The NotImplementedException is rethrown unchanged by the first catch, so
                        // callers can tell unsupported commands apart from device failures.
                        throw new NotImplementedException(string.Format("The PTZ command {0} is not implemented yet.", ptzCommand.ToString()));
                }
            }
            catch (NotImplementedException) { throw; }
            catch (Exception ex) { throw new VideoSDKException(ex.Message); }
        }
        #endregion

        #region communication with devices
        /// <summary>
        /// Returns a share object of the device specific communicator.
        /// </summary>
        /// <param name="deviceProxy">The device to connect</param>
        /// <returns>Returns communicator object or null if not available.</returns>
        internal static BaseCommunicator GetDeviceSpecificCommunicator(IDeviceProxy deviceProxy)
        {
            // Only the exact ProgID compared here gets a communicator, and a new instance is
            // created on every call. Callers treat null as "no overlay support" and return without
            // doing anything.
            BaseCommunicator comm = null;
            if (deviceProxy.Info.ProgID == "GCA.VIP.DeviceProxy")
            {
                comm = new BVIPCommunicator();
            }
            return comm;
        }
        #endregion
        #region time helper

        /// <summary>
        /// Stores the UTC form of the time. A DateTime whose Kind is Unspecified is treated as
        /// local time by ToUniversalTime.
        /// </summary>
        internal static Time64 GetTime64(DateTime dt)
        {
            Time64 time64 = new Time64Class();
            time64.UTC = dt.ToUniversalTime();
            return time64;
        }

        /// <summary>
        /// Inverse of GetTime64: converts the stored UTC value back to local time.
        /// </summary>
        internal static DateTime GetLocalDateTime(Time64 time64)
        {
            return time64.UTC.ToLocalTime();
        }

        /// <summary>
        /// Converts both ends to UTC-based Time64 values. The order of start and end is not
        /// checked.
        /// </summary>
        internal static TimeInterval64 GetTimeInterval64(DateTime dtStart, DateTime dtEnd)
        {
            return new TimeInterval64(VSDKCommon.GetTime64(dtStart), VSDKCommon.GetTime64(dtEnd));
        }
        #endregion

        #region private functions
        /// <summary>
        /// Returns true if a given address is a valid IP address.
        /// </summary>
        private static bool IsValidIP(string sAddr)
        {
            string pattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            System.Text.RegularExpressions.Regex addrCheck = new System.Text.RegularExpressions.Regex(pattern);

            bool bIsValid = false;
            // An empty string is rejected directly, so ConvertConnectionString sends it on to DNS
            // resolution.
            if (sAddr == "")
            {
                bIsValid = false;
            }
            else
            {
                bIsValid = addrCheck.IsMatch(sAddr, 0);
            }
            return bIsValid;
        }

        /// <summary>
        /// Returns the IP address for a given host.
        /// </summary>
        private static string GetIPAddress(string sHostName)
        {
            string sIP = null;
            try
            {
                IPHostEntry host = Dns.GetHostEntry(sHostName);
                IPAddress[] ipAddrList = host.AddressList;
                // The first entry of the DNS result is used, and it can be an IPv6 address. An
                // empty list and a lookup error are both turned into the "connection failure"
                // message.
                sIP = ipAddrList[0].ToString();
            }
            catch (Exception)
            {
                throw new Exception(Properties.Resources.resConnectionFailure);
            }
            return sIP;
        }

        /// <summary>
        /// Generic state text used when no subtype-specific message applies. States without a case
        /// are reported by their enum name through the "unknown state" resource.
        /// </summary>
        private static string GetConnectionStateString(ConnectResultEnum connectionState)
        {
            switch (connectionState)
            {
                case ConnectResultEnum.Connected:
                case ConnectResultEnum.Reconnected:
                    return Properties.Resources.resConnectionConnected;
                case ConnectResultEnum.ConnectionTimedOut:
                    return Properties.Resources.resConnectionTimedOut;
                case ConnectResultEnum.ConnectedIncompatibleDevice:
                    return Properties.Resources.resConnectionIncompatibleDevice;
                case ConnectResultEnum.ConnectedUnavailable:
                    return Properties.Resources.resConnectionUnavailable;
                case ConnectResultEnum.InvalidCredentials:
                    return Properties.Resources.resConnectionInvalidCredentials;
                case ConnectResultEnum.NetworkError:
                    return Properties.Resources.resConnectionFailure;
                case ConnectResultEnum.Terminated:
                    return Properties.Resources.resConnectionTerminated;
                case ConnectResultEnum.ConnectionLost:
                    return Properties.Resources.resConnectionLost;
                default:
                    return string.Format(Properties.Resources.resConnectionUnknownState, connectionState.ToString());
            }
        }

        /// <summary>
        /// Shows or removes the "controlling" note on the camera image. Before anything is changed,
        /// the device's current stamping state and second name line are stored in the pool, so the
        /// later reset writes back those stored values; while this code's change is in place, a
        /// renewed show keeps them. A read failure while showing aborts without changing the device.
        /// </summary>
        private static void DisplayPTZControllingInfo(IDeviceProxy deviceProxy, string sCameraKey, string sUser, bool bShow)
        {
            // get the device specific communicator
            BaseCommunicator commDevice = VSDKCommon.GetDeviceSpecificCommunicator(deviceProxy);
            // Devices without a communicator get no overlay changes at all.
            if (commDevice == null)
                return;

            // read out values as key information
            string sDP_IPPort = sCameraKey.Substring(sCameraKey.IndexOf('@') + 1);
            int iCamNo = Convert.ToInt32(sCameraKey.Substring(0, sCameraKey.IndexOf('@')));

            DeviceOSDConfiguration devOSDConfig = CameraControllerPool.GetDeviceOSDConfiguration(sDP_IPPort);
            CameraOSDConfiguration camOSDConfig = CameraControllerPool.GetCameraOSDConfiguration(sCameraKey);

            if (bShow)
            {
                bool bOSDCamName;
                string sOSDCamName;
                try
                {
                    // get the current values
                    bOSDCamName = commDevice.IsCameraNameStampingOn(sDP_IPPort);
                    if (devOSDConfig == null)
                    {
                        devOSDConfig = new DeviceOSDConfiguration(sDP_IPPort, bOSDCamName, false);
                    }
                    else if (!devOSDConfig.Changed && (devOSDConfig.CameraNameOn == TristateBoolean.NotTested || (devOSDConfig.CameraNameOn == TristateBoolean.True != bOSDCamName)))
                    {
                        devOSDConfig.CameraNameOn = bOSDCamName ? TristateBoolean.True : TristateBoolean.False;
                        CameraControllerPool.UpdateDeviceOSDConfiguration(devOSDConfig);
                    }

                    // If either read throws, the method returns before any value is written to the
                    // device.
                    sOSDCamName = commDevice.GetCameraName2(sDP_IPPort, iCamNo);
                    if (camOSDConfig == null)
                    {
                        camOSDConfig = new CameraOSDConfiguration(sCameraKey, sOSDCamName, false);
                    }
                    else if (!camOSDConfig.Changed && camOSDConfig.CameraName2 != sOSDCamName)
                    {
                        camOSDConfig.CameraName2 = sOSDCamName;
                        CameraControllerPool.UpdateCameraOSDConfiguration(camOSDConfig);
                    }
                }
                catch (Exception) { return; }

                // Stamping needs no change if this code already switched it on, or if it was
                // already on originally.
                bool bOSDAlreadyChanged = devOSDConfig.Changed ?
                    true : devOSDConfig.CameraNameOn == TristateBoolean.True ? true : false;
                // The name line is left alone if this code already changed it, or if it already
                // starts with the "controlling" text.
                bool bOSDCamAlreadyChanged = camOSDConfig.Changed ?
                    true : (camOSDConfig.CameraName2 != null && camOSDConfig.CameraName2.StartsWith(Properties.Resources.resPTZControlling)) ? true : false;

                if (!bOSDAlreadyChanged)
                {
                    // set the new values
                    try
                    {
                        commDevice.SetCameraNameStampingOn(sDP_IPPort, true);
                        devOSDConfig.Changed = true;

                        CameraControllerPool.UpdateDeviceOSDConfiguration(devOSDConfig);
                    }
                    catch (Exception) { }
                }

                if (!bOSDCamAlreadyChanged)
                {
                    string sOSD = Properties.Resources.resPTZControlling;
                    if (sUser != null && sUser != "")
                        sOSD = string.Format("{0} [{1}]", sOSD, sUser);

                    try
                    {
                        commDevice.SetCameraName2(sDP_IPPort, iCamNo, sOSD);

                        camOSDConfig.Changed = true;

                        CameraControllerPool.UpdateCameraOSDConfiguration(camOSDConfig);
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                // Reset writes back the stored original values and clears Changed. Write failures
                // are swallowed and leave Changed set, so a later reset retries.
                if (devOSDConfig != null && devOSDConfig.Changed)
                {
                    // reset original value
                    try
                    {
                        commDevice.SetCameraNameStampingOn(sDP_IPPort, devOSDConfig.CameraNameOn == TristateBoolean.True);
                        devOSDConfig.Changed = false;

                        CameraControllerPool.UpdateDeviceOSDConfiguration(devOSDConfig);
                    }
                    catch (Exception) { }
                }

                if (camOSDConfig != null && camOSDConfig.Changed)
                {
                    // reset original value
                    try
                    {
                        commDevice.SetCameraName2(sDP_IPPort, iCamNo, camOSDConfig.CameraName2);
                        camOSDConfig.Changed = false;

                        CameraControllerPool.UpdateCameraOSDConfiguration(camOSDConfig);
                    }
                    catch (Exception) { }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the PTZValues (needed for PTZ camera controlling).
    /// </summary>
    internal struct PTZValues
    {
        // private vars
        private ModelName _iModelNameId;
        /// <summary>
        /// Serial port number passed to SetController. InitDefault sets it to 1.
        /// </summary>
        private int _iComPortNr;
        /// <summary>
        /// Controller address. -1 means the camera number is used instead. A default-constructed
        /// value holds 0 here, because only InitDefault sets -1.
        /// </summary>
        private int _iAddress;
        /// <summary>
        /// Lease time in seconds requested from the controller. 0 means no lease parameter is sent
        /// when a controller is first set up.
        /// </summary>
        private int _iLeaseTime;
        private int _iZoomSpeed;
        private int _iFocusSpeed;
        private int _iIrisSpeed;
        private int _iPosition;
        /// <summary>
        /// Whether TogglePTZOn shows or removes the "controlling" overlay note.
        /// </summary>
        private bool _bDisplayOSDInfo;
        /// <summary>
        /// Appended in brackets to the overlay note when it is neither null nor empty.
        /// </summary>
        private string _sUser;

        // properties
        internal ModelName ModelNameId
        {
            get { return _iModelNameId; }
            set { _iModelNameId = value; }
        }

        internal int ComPortNr
        {
            get { return _iComPortNr; }
            set { _iComPortNr = value; }
        }

        internal int Address
        {
            get { return _iAddress; }
            set { _iAddress = value; }
        }

        internal int LeaseTime
        {
            get { return _iLeaseTime; }
            set { _iLeaseTime = value; }
        }

        internal int ZoomSpeed
        {
            get { return _iZoomSpeed; }
            set { _iZoomSpeed = value; }
        }

        internal int FocusSpeed
        {
            get { return _iFocusSpeed; }
            set { _iFocusSpeed = value; }
        }

        internal int IrisSpeed
        {
            get { return _iIrisSpeed; }
            set { _iIrisSpeed = value; }
        }

        internal int Position
        {
            get { return _iPosition; }
            set { _iPosition = value; }
        }

        internal bool DisplayOSDInfo
        {
            get { return _bDisplayOSDInfo; }
            set { _bDisplayOSDInfo = value; }
        }

        internal string User
        {
            get { return _sUser; }
            set { _sUser = value; }
        }

        /// <summary>
        /// Because this is a struct, a value created with new has all fields zero or null. Calling
        /// InitDefault gives the intended defaults instead: model, port 1, address -1, no lease,
        /// the shared default speeds, and no overlay.
        /// </summary>
        internal void InitDefault()
        {
            _iModelNameId = ModelName.BiCOM_OR_160_9600;
            _iComPortNr = 1;
            _iAddress = -1;
            _iLeaseTime = 0;
            _iZoomSpeed = VSDKCommon.ciDefaultZoomSpeed;
            _iFocusSpeed = VSDKCommon.ciDefaultFocusSpeed;
            _iIrisSpeed = VSDKCommon.ciDefaultIrisSpeed;
            _iPosition = 0;
            _bDisplayOSDInfo = false;
            _sUser = null;
        }
    }

    /// <summary>
    /// Holds an exception used by the VSDK.
    /// </summary>
    internal class VSDKException : Exception
    {
        // constructors
        public VSDKException() : base() { }
        /// <summary>
        /// Used for errors this code words itself. RecognizeCameraNo rethrows it unchanged rather
        /// than wrapping it.
        /// </summary>
        public VSDKException(string message) : base(message) { }
    }

    /// <summary>
    /// Holds an exception usually thrown from the VideoSDK.
    /// </summary>
    internal class VideoSDKException : Exception
    {
        // constructors
        public VideoSDKException() : base() { }
        /// <summary>
        /// Wraps the message text of an exception caught from the underlying library.
        /// </summary>
        public VideoSDKException(string message) : base(message) { }

        /// <summary>
        /// Prefixes every message with the resource error line, followed by a newline.
        /// </summary>
        public override string Message
        {
            get { return string.Format("{0}\n{1}", Properties.Resources.resVideoSDKErrorPrefix, base.Message); }
        }
    }

    /// <summary>
    /// Carries a connection result, its display text and the connection string used.
    /// </summary>
    internal class ConnectEventArgs : EventArgs
    {
        private ConnectResultEnum _connectResult;
        private string _sConnectResultString;
        private string _sConnectionString;

        public ConnectEventArgs()
        {
            // A default-constructed instance reports Reconnected with empty result text and no
            // connection string.
            _connectResult = ConnectResultEnum.Reconnected;
            _sConnectResultString = "";
            _sConnectionString = null;
        }

        public ConnectEventArgs(ConnectResultEnum connectResult,
                                 string sConnectResultString,
                                 string sConnectionString)
        {
            _connectResult = connectResult;
            _sConnectResultString = sConnectResultString;
            _sConnectionString = sConnectionString;
        }

        public ConnectResultEnum ConnectResult
        {
            get { return _connectResult; }
            set { _connectResult = value; }
        }

        public string ConnectResultString
        {
            get { return _sConnectResultString; }
            set { _sConnectResultString = value; }
        }

        public string ConnectionString
        {
            get { return _sConnectionString; }
            set { _sConnectionString = value; }
        }
    }

    /// <summary>
    /// Carries a progress value and a failure flag. A default-constructed instance reports 0 and
    /// not failed.
    /// </summary>
    internal class ProgressEventArgs : EventArgs
    {
        private int _iProgress;
        private bool _bFailed;

        public ProgressEventArgs()
        {
            _iProgress = 0;
            _bFailed = false;
        }

        public ProgressEventArgs(int iProgress, bool bFailed)
        {
            _iProgress = iProgress;
            _bFailed = bFailed;
        }

        public int Progress
        {
            get { return _iProgress; }
            set { _iProgress = value; }
        }

        public bool Failed
        {
            get { return _bFailed; }
            set { _bFailed = value; }
        }
    }
}
