/*
 * Drives one live camera input on a shared device proxy. It opens the live stream for a named
 * camera, probes and caches which encoder streams the input offers, and switches encoder, motion
 * detector, audio, microphone and PTZ control. Microphone and PTZ are reference-counted on the
 * shared proxy: only the first controller to enable one touches the device, and only the last to
 * release it undoes the change. GetCameoState snapshots these settings and ChangeStreamProperties
 * reapplies them, so an encoder change or a reconnect can rebuild the stream with the same state.
 * License checks are routed to a feature chosen by device type, and their result is forwarded
 * through LicenseChecked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.AudioLib;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoEngine.VSDKControls
{
    #region LiveController

    internal class LiveController : BaseVideoController
    {
        #region Private Fields

        /// <summary>
        /// Audio input index used for audio references. 0 means not yet resolved; GetAudioStream
        /// fills it on first use through GetAudioInputNo.
        /// </summary>
        private int _iAudioInput;
        /// <summary>
        /// PTZ settings last applied by ChangePTZ. ChangeStreamProperties and DoDisconnect reuse
        /// them, and SetPendingLeaseTime writes a deferred lease time into them.
        /// </summary>
        private PTZValues _ptzValues;
        /// <summary>
        /// Whether this controller itself holds a PTZ or microphone reference on the shared proxy,
        /// as opposed to other controllers on the same device.
        /// </summary>
        private Boolean _bIsPTZ;
        private Boolean _bMicrophone;
        /// <summary>
        /// Lease time taken out of TogglePTZ and held back until SetPendingLeaseTime applies it; 0
        /// means nothing is pending.
        /// </summary>
        private int _iLeaseTimePending;
        private AudioSourceClass _audioSource;
        /// <summary>
        /// Name read for audio device index 1 by SupportsMicrophone; it is used only in the "no
        /// microphone plugged in" message.
        /// </summary>
        private String _sAudioDeviceName;

        #endregion

        #region Public Constructor

        internal LiveController()
            : base()
        {
            _ptzValues = new PTZValues();
            _ptzValues.InitDefault();
            _iAudioInput = 0;
            _sAudioDeviceName = "";
            _bIsPTZ = false;
            _bMicrophone = false;
            _iLeaseTimePending = 0;

            try
            {
                // If creation fails the field stays null, and SupportsMicrophone and the
                // Microphone setter treat null as no microphone.
                _audioSource = new AudioSourceClass();
            }
            catch (System.Exception) // Exceptions are non-crucial, only for microphone speaking
            { }  
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The input index doubles as the camera number; 0 means no camera has been selected yet.
        /// </summary>
        internal int CameraNo
        {
            get
            {
                return base.InOutIndex;
            }
        }

        internal int Encoder
        {
            get
            {
                // With no camera selected there is no stream to ask, so 0 is reported.
                if (base.InOutIndex == 0)
                {
                    return 0;
                }
                int iReturn;
                try
                {
                    VideoInput videoInput = this.DeviceProxyObject.VideoInputs[base.InOutIndex];
                    DataStream dataStream = videoInput.Stream;
                    iReturn = dataStream.Encoder;
                    if (iReturn == 0)
                    {
                        iReturn = 1; //a delay in returning a value can result in 0 being set to Encoder 
                    }
                }
                catch (NotImplementedException)
                {
                    iReturn = 1; //if encoder not supported
                }
                catch (Exception ex)
                {
                    // Any other failure is rewrapped as a VideoSDKException with the same message.
                    throw new VideoSDKException(ex.Message);
                }
                return iReturn;
            }
            set
            {
                CheckInOutSet("Camera not set. Call GetLiveVideoStream() first.");

                // Encoder values are 1-based positions in the cached stream list, so a value above
                // its count is ignored. For example, with 3 streams, a value of 4 returns without
                // change.
                if(DeviceProxyObject.GetAvailableStreams(InOutIndex).Count < value) // invalid encoder layer
                {
                    return;
                }


                DataStream stream;
                VideoInput videoInput;
                try
                {
                    videoInput = DeviceProxyObject.VideoInputs[InOutIndex];
                    stream = videoInput.Stream;
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }

                // These cases need no change: 0, the current encoder, or 1 while the stream
                // reports 0 (which the getter also shows as 1).
                if((value==0) || (value == stream.Encoder) || ((value==1) && (stream.Encoder==0)))
                {
                    return;
                }

                // The full cameo state is snapshotted with the new encoder, so microphone, PTZ and
                // the other settings survive the rebuild.
                CameoState cameoState = GetCameoState();

                cameoState.Encoder = value;
                // A null archive time keeps the rebuilt stream live.
                cameoState.Time64Archive = null;

                // The old connection string and device ID are captured before Reconnect, so
                // AfterReconnect handlers can match the previous connection.
                string sConnectionStringOld = base.ConnectionString;
                string sDeviceIdOld = DeviceProxyObject.UniqueID;

                base.OnBeforeReconnect(new EventArgs());

                base.Reconnect(false);

                stream = GetVideoStream(cameoState, null);

                base.OnAfterReconnect(new ReconnectEventArgs(sConnectionStringOld, sDeviceIdOld, stream));
            }
        }

        internal override Boolean MotionDetector
        {
            get
            {
                return base.MotionDetector;
            }
            set
            {
                this.CheckValid();

                // Changes are ignored unless support has been confirmed as True; any other
                // tristate value returns.
                if (this.GetMotionDetectorSupported() != TristateBoolean.True)
                {
                    return;
                }

                if (value == base.MotionDetector)
                {
                    return;
                }

                this.ChangeMotionDetector(value);
            }
        }

        internal PTZValues PTZParams
        {
            get
            {
                return _ptzValues;
            }
        }

        internal Boolean SupportsMicrophone
        {
            get
            {
                // Without a connection no device query is attempted.
                if (!IsConnected)
                {
                    return false;
                }

                Boolean bSupportsMicrophone = false;
                // This requires more than one local audio device, the same threshold
                // ChangeMicrophone enforces, plus at least one audio output on the device.
                if((_audioSource != null) && (_audioSource.DeviceCount > 1))
                {
                    int iCount;
                    try
                    {
                        iCount = this.DeviceProxyObject.AudioOutputs.Count;
                    }
                    catch (Exception ex)
                    {
                        throw new VideoSDKException(ex.Message);
                    }
                    bSupportsMicrophone = (iCount > 0);
                }
                if (bSupportsMicrophone)
                {
                    _sAudioDeviceName = _audioSource.get_DeviceName(1);
                }       
                return bSupportsMicrophone;
            }
        }

        internal Boolean Microphone
        {
            get
            {
                return _bMicrophone;
            }
            set
            {
                // Ignored silently until a camera is selected.
                if (base.InOutIndex == 0)
                {
                    return;
                }

                if (this.Microphone == value)
                {
                    return;
                }

                // Unlike SupportsMicrophone, a missing output or microphone here throws a
                // VSDKException with a resource message instead of returning false.
                if (this.DeviceProxyObject.AudioOutputs.Count == 0)
                {
                    throw new VSDKException(Properties.Resources.resNoAudioOutput);
                }
                if (_audioSource == null || _audioSource.DeviceCount == 0)
                {
                    throw new VSDKException(Properties.Resources.resNoMicrophone);
                }
                ChangeMicrophone(value);
            }
        }

        internal Boolean IsPTZ
        {
            get
            {
                return _bIsPTZ;
            }
        }

        internal StringCollection StreamsFormatted
        {
            get
            {
                // Builds 1-based labels such as "2 - H.264"; a null or empty entry gives only the
                // number, such as "1".
                StringCollection sc = new StringCollection();
                String sSuffix;
                try
                {
                    List<String> availableStreams = DeviceProxyObject.GetAvailableStreams(InOutIndex);


                    for (int i = 0; i < availableStreams.Count; i++)
                    {
                        if (availableStreams[i] == null || availableStreams[i] == "")
                        {
                            sSuffix = "";
                        }
                        else
                        {
                            sSuffix = String.Format(" - {0}", availableStreams[i]);
                        }

                        sc.Add(String.Format("{0}{1}", i + 1, sSuffix));
                    }
                }

                catch (Exception)
                {
                    // No streams available, the exception is swallowed and an empty collection is returned.
                }
                return sc;

            }

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resolves the camera name to its input number. It then builds the live stream from the
        /// current cameo state, with only the camera replaced and the archive time cleared.
        /// </summary>
        internal DataStream GetLiveVideoStream(String sCamera)
        {
            DataStream videoStream = null;
            int iCamera = 0;

            // Null, empty or whitespace-only names are rejected before any lookup.
            if ((sCamera == null) || (sCamera.Trim() == String.Empty))
            {
                throw new ArgumentException(String.Format("Invalid camera name '{0}'.", sCamera), "sCamera");
            }

            iCamera = RecognizeCameraNo(sCamera);

            CameoState cameoState = GetCameoState();
            cameoState.Camera = iCamera;
            cameoState.Time64Archive = null;
            
            videoStream = GetVideoStream(cameoState, null);

            // The name is stored only after the stream was obtained, so an exception earlier
            // leaves the previous name in place.
            base.InOutName = sCamera;

            return videoStream;
        }

        /// <summary>
        /// Turns PTZ on for the current camera. A positive lease time is not sent now: it moves to
        /// _iLeaseTimePending and is zeroed in the values passed to ChangePTZ. PTZ therefore starts
        /// without a lease, and SendPTZ applies the lease on the first movement.
        /// </summary>
        internal void TogglePTZ(PTZValues ptzValues)
        {
            CheckInOutSet("Camera not set.");

            if (ptzValues.LeaseTime > 0)
            {
                _iLeaseTimePending = ptzValues.LeaseTime;
                ptzValues.LeaseTime = 0;
                // The setting must equal the exact lowercase string "true".
                if (MultiManager.Settings.GetSetting(Setting.leaseTimeOSDMessage) == "true") //If OSD message to be turned ON while using LeaseTime?
                {
                    ptzValues.DisplayOSDInfo = true;
                    String sCameraIP = String.Format("{0}@{1}", InOutIndex, DeviceProxyObject.IP);
                    VSDKCommon.ReadOSDValues(this.DeviceProxyObject, sCameraIP); //Since the DisplayOSDInfo is true in ptzValues the OSD is shown.
                }
            }
            try
            {
                ChangePTZ(InOutIndex, ptzValues);
            }
            catch(VSDKException )
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new VideoSDKException(ex.Message);
            }
        }

        /// <summary>
        /// Sends one PTZ command. It requires a selected camera, PTZ toggled on by this controller,
        /// PTZ priority True, and a speed from -100 to 100 inclusive (100 passes, 101 throws).
        /// </summary>
        internal void SendPTZ(PTZCommand ptzCommand, int iSpeed, int iPosition)
        {
            CheckInOutSet("Camera not set.");

            if (!this.IsPTZ)
            {
                throw new Exception("PTZ is not toggled on yet.");
            }

            if (HasPTZPriority != TristateBoolean.True)
            {
                throw new Exception("The user has got not the necessary PTZ priority.");
            }

            if ((iSpeed < -100) || (iSpeed > 100))
            {
                throw new ArgumentOutOfRangeException("iSpeed", iSpeed, "Speed must be between -100 and 100.");
            }

            // Applying the held-back lease here ties it to the first real movement.
            SetPendingLeaseTime();

            VSDKCommon.SendPTZ(DeviceProxyObject, InOutIndex, ptzCommand, iSpeed, iPosition);
        }

        /// <summary>
        /// Acts once per pending value. It copies the lease into _ptzValues and re-toggles PTZ with
        /// the lease only if the proxy has no lease flagged for this input yet. It then flags the
        /// lease and clears the pending value.
        /// </summary>
        internal void SetPendingLeaseTime()
        {
            if (_iLeaseTimePending > 0)
            {
                _ptzValues.LeaseTime = _iLeaseTimePending;
                if (!DeviceProxyObject.GetLeaseTimeSet(InOutIndex))
                {
                    String sCameraIP = String.Format("{0}@{1}", InOutIndex, DeviceProxyObject.IP);
                    VSDKCommon.TogglePTZOn(DeviceProxyObject, sCameraIP, DeviceProxyObject.UniqueID, _ptzValues, true);
                    DeviceProxyObject.SetLeaseTimeSet(InOutIndex, true);
                }
                _iLeaseTimePending = 0;
            }
        }

        internal void CheckLicenseForAdditionalFeatures(CodingEnum coding, FeatureType featureType)
        {
            // The handler is attached to the shared license checker before any check starts; it
            // removes itself when a result arrives and forwards it through LicenseChecked.
            MultiManager.Licenses.LicenseChecked += new LicenseCheckedEventHandler(Licenses_LicenseChecked);

            // This feature type adds its own check on top of the device-type check below.
            if (featureType == FeatureType.BVMS)
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.BVMS);
            }

            // Exactly one branch of the chain below picks the device license. It goes first by
            // numeric device type, then by sub-type from the ProgID, then by the old or
            // next-generation license rules.
            DeviceTypeEnum devTypeEnum = DeviceProxyObject.Info.Type;
            if ((int)devTypeEnum == 768) // Device is Dibos or Divar900
            {
                if (coding == CodingEnum.H264)
                {
                    MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.Divar900);
                }
                else
                {
                    MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.Dibos);
                }
            }
            else if ((int)devTypeEnum == 1536) // Divar XF
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.DivarXF);
            }
            else if ((int)devTypeEnum == 1538 || (int)devTypeEnum == 1539) // Device is Divar600 (Block or Std.)
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.Divar600);
            }
            else if ((int)devTypeEnum == 1537) // Device is Divar700
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.Divar700);
            }
            else if ((int)devTypeEnum == 769) // Device is Divar900
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.Divar900);
            }
            else if (VSDKCommon.GetSubType(DeviceProxyObject.Info.ProgID) == DeviceSubType.ONVIF) //ONVIF device
            {
                if (featureType == FeatureType.VIP)
                {
                    // no license required from VIP when in VRM mode. CanPlay already returns true.
                }
                else
                {
                    MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.ONVIF);
                }
            }
            else if (VSDKCommon.GetSubType(DeviceProxyObject.Info.ProgID) == DeviceSubType.RTSP) //RTSP device
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.RTSP);
            }
            else if (MultiManager.Licenses.NeedOldLicense(devTypeEnum)) //VIP X 1 or VIP X 2 devices
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP, FeatureType.VIP);
            }
            else if (MultiManager.Licenses.NeedNextGenLicense(devTypeEnum)) //VIP XD devices
            {
                // The last two checks identify the device by IP_Port instead of IP.
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP_Port, FeatureType.BVIP);
            }
            else
            {
                MultiManager.Licenses.CheckLicense(GetCameraName(), DeviceProxyObject.IP_Port, FeatureType.Upcoming);
            }
        }

        /// <summary>
        /// Rebuilds the label of the current encoder in the cached stream list. The first two
        /// resolution entries are compared to 16 and 9, and the last two to 1920 and 1080. For
        /// example, {16, 9, 1280, 720} gives "HD 720", 16:9 at 1920x1080 gives "Full HD", and any
        /// other aspect gives "SD".
        /// </summary>
        internal void UpdateStreamText(CodingEnum coding, int[] iVideoResolution)
        {
            Int32 iEncoder = Encoder;

            String sResolution, sCoding;

            sResolution = "SD";

            if (iVideoResolution[0] == 16 && iVideoResolution[1] == 9)
            {
                if (iVideoResolution[2] == 1920 && iVideoResolution[3] == 1080)
                {
                    sResolution = "Full HD";
                }
                else
                {
                    sResolution = String.Format("HD {0}", iVideoResolution[3]);
                }
            }

            // Encoder 4 is labelled i-frames instead of a resolution, matching the label
            // TestAvailableStreams gives the fourth stream.
            if (iEncoder == 4)
            {
                sCoding = String.Format("{0} / i-frames", GetCodingText(coding));
            }
            else
            {
                sCoding = String.Format("{0} / {1}", GetCodingText(coding), sResolution);
            }
            DeviceProxyObject.ChangeAvailableStreams(InOutIndex, iEncoder, sCoding);
        }

        #endregion

        #region Protected Methods

        protected override void DoDisconnect()
        {
            // The base disconnect runs first, then this controller's microphone and PTZ references
            // are released.
            base.DoDisconnect();

            // While the device is still connected, the Microphone setter detaches the audio output
            // if this was the last reference. Otherwise only the reference count is dropped.
            if (VSDKCommon.IsConnected(DeviceProxyObject))
            {
                if (_bMicrophone)
                {
                    this.Microphone = false;
                }
            }
            else
            {
                if (_bMicrophone)
                {
                    DeviceProxyObject.RemoveMicrophoneRef();
                    _bMicrophone = false;
                }
            }
            if (_bIsPTZ)
            {
                DeviceProxyObject.RemovePTZRef(InOutIndex);
                // Only the last PTZ user resets the lease time and removes the camera controller
                // setting from the pool.
                if (DeviceProxyObject.GetPTZRefCount(InOutIndex) == 0)
                {
                    String sCameraIP = String.Format("{0}@{1}", InOutIndex, DeviceProxyObject.IP);
                    if (DeviceProxyObject.GetLeaseTimeSet(InOutIndex))
                    {
                        _ptzValues.LeaseTime = 0;
                        // The lease reset is sent only if the device is still connected, but the
                        // lease flag is cleared either way.
                        if(VSDKCommon.IsConnected(DeviceProxyObject))
                        {
                            VSDKCommon.TogglePTZOn(DeviceProxyObject, sCameraIP, DeviceProxyObject.UniqueID, _ptzValues, true);
                        }
                        DeviceProxyObject.SetLeaseTimeSet(InOutIndex, false);
                    }
                    var cameraControllerSetting = new CameraControllerSetting(sCameraIP, this.DeviceProxyObject.UniqueID);
                    CameraControllerPool.RemoveCameraControllerSetting(cameraControllerSetting);
                }
            }
        }

        protected override void DoReconnect(SharedDeviceProxy deviceProxyOld)
        {
            // The cached stream list and motion-detector support are copied from the old proxy.
            // TestAvailableStreams only probes when the list is empty, so this keeps it from
            // probing again.
            if (base.InOutIndex != 0)
            {
                DeviceProxyObject.SetAvailableStreams(InOutIndex, deviceProxyOld.GetAvailableStreams(InOutIndex));

                DeviceProxyObject.SetMotionDetectorSupported(InOutIndex, -1, deviceProxyOld.GetMotionDetectorSupported(InOutIndex, -1));
            }

            // Clearing these flags lets ChangeMicrophone and ChangePTZ act again on the new proxy;
            // both return early when their flag already matches.
            _bIsPTZ = false;
            _bMicrophone = false;

            base.DoReconnect(deviceProxyOld);
        }

        protected override Boolean IsValid()
        {
            // Input index 0 means no camera has been selected.
            if (base.InOutIndex == 0)
            {
                return false;
            }
            return true;
        }

        protected override void CheckValid()
        {
            CheckInOutSet("Camera not set.");
        }

        protected override TristateBoolean GetMotionDetectorSupported()
        {
            if (base.InOutIndex == 0)
            {
                // NotTested is reported while no camera is selected.
                return TristateBoolean.NotTested;
            }

            return DeviceProxyObject.GetMotionDetectorSupported(InOutIndex, -1);
        }

        protected override void SetMotionDetectorSupported(TristateBoolean support)
        {
            DeviceProxyObject.SetMotionDetectorSupported(InOutIndex, -1, support);
        }

        protected override Boolean GetAudioSupported()
        {
            Boolean bSupportsAudio = false;
            int iCount;
            try
            {
                iCount = DeviceProxyObject.AudioInputs.Count;
            }
            catch (Exception ex)
            {
                throw new VideoSDKException(ex.Message);
            }
            // Audio counts as supported when the device has at least one audio input.
            bSupportsAudio = (iCount > 0);
            return bSupportsAudio;
        }

        protected override CameoState GetCameoState()
        {
            // Adds encoder, microphone and PTZ to the base snapshot; ChangeStreamProperties reads
            // them back when a stream is rebuilt.
            CameoState cameoState = base.GetCameoState();
            cameoState.Encoder = Encoder;
            cameoState.Microphone = Microphone;
            cameoState.IsPTZ = IsPTZ;
            return cameoState;
        }

        /// <summary>
        /// This controller supplies no playback controller or media sessions, so these overrides
        /// return null.
        /// </summary>
        protected override PlaybackController GetCurrentPlaybackController()
        {
            return null;
        }

        protected override MediaSession GetMediaSession(PlaybackController playbackController)
        {
            return null;
        }

        protected override MediaSession GetMediaSessionRecording()
        {
            return null;
        }

        protected override DataStream GetVideoStream()
        {
            return RetrieveVideoStream(this.InOutIndex);
        }

        protected override DataStream GetVideoStream(int iCamera, MediaSession ms)
        {
            // Each new stream goes through TestAvailableStreams, so the stream list is filled the
            // first time a camera is opened.
            DataStream videoStream = RetrieveVideoStream(iCamera);
            TestAvailableStreams(videoStream, iCamera);
            return videoStream;
        }

        protected override DataStream GetVideoStreamRecording(MediaSession ms)
        {
            return this.GetVideoStream();
        }

        protected override DataStream GetAudioStream()
        {
            return this.GetAudioStream(null);
        }

        protected override DataStream GetAudioStream(MediaSession ms)
        {
            // The audio input is resolved once and then reused, so the references taken in
            // ChangeAudio always use the same index.
            if (_iAudioInput == 0)
            {
                _iAudioInput = GetAudioInputNo(InOutIndex);
            }

            AudioInput audioInput;
            DataStream audioStream;

            audioInput = DeviceProxyObject.AudioInputs[_iAudioInput];
            audioStream = audioInput.Stream;
            return audioStream;
        }

        protected override DataStream GetAudioStreamRecording(MediaSession ms)
        {
            return this.GetAudioStream(ms);
        }

        protected override Int32 GetSourceId()
        {
            return this.InOutIndex;
        }

        /// <summary>
        /// No recording time bounds or recording objects are kept here, so these overrides do
        /// nothing.
        /// </summary>
        protected override void CheckAndUpdateRecordingTime(ref DateTime dtStart, ref DateTime dtEnd)
        {
        }

        protected override void CleanUpRecordingObjects()
        {
        }

        protected override Boolean TestVcaConfig(UInt32 viprocId)
        {
            // Any non-zero VCA processor ID is accepted.
            return (viprocId != 0);
        }

        #endregion

        #region Private Methods

        private void Licenses_LicenseChecked(object sender, LicenseCheckedEventArgs e)
        {
            // The handler unsubscribes first, so each subscription forwards one result.
            MultiManager.Licenses.LicenseChecked -= new LicenseCheckedEventHandler(Licenses_LicenseChecked);
            OnLicenseChecked(e);
        }

        private int GetCameraNo(String sCamera)
        {
            return VSDKCommon.GetCameraNo(DeviceProxyObject, sCamera);
        }

        /// <summary>
        /// Falls back to "Camera N" when the input name is empty or cannot be read.
        /// </summary>
        private String GetCameraName()
        {
            String sValue = String.Format("Camera {0}", this.InOutIndex);
            try
            {
                String name = DeviceProxyObject.VideoInputs[base.InOutIndex].Name;
                if ((name != null) && (name.Trim().Length > 0))
                {
                    sValue = name;

                    if (sValue.ToLower().StartsWith("rtsp://")) // is it an RTSP device?
                    {
                        sValue = sValue.Substring(7).Trim(new char[] { '/' });
                    }
                }
            }
            catch (Exception)
            {
                //do Nothing!
            }
            return sValue;
        }

        /// <summary>
        /// Pairs camera N with audio input N when that input exists, and with input 1 otherwise;
        /// camera 3 on a device with 2 audio inputs gets 1. Reading the chosen input checks it can
        /// be reached and turns any failure into a VideoSDKException.
        /// </summary>
        private int GetAudioInputNo(int iCamera)
        {
            int iReturn;
            try
            {
                int iAudioInputsCount = DeviceProxyObject.AudioInputs.Count;
                if ((iCamera > 0) && (iCamera <= iAudioInputsCount))
                {
                    iReturn = iCamera;
                }
                else
                {
                    iReturn = 1;
                }
                AudioInput audioInput = DeviceProxyObject.AudioInputs[iReturn];
            }
            catch (Exception ex)
            {
                throw new VideoSDKException(ex.Message);
            }
            return iReturn;
        }

        private DataStream RetrieveVideoStream(int iCamera)
        {
            DataStream videoStream = null;
            Boolean bAlarmPortAlreadyUsed = false;
            VideoInput videoInput = DeviceProxyObject.VideoInputs[iCamera];
            try
            {
                videoStream = videoInput.CreateStream();
            }
            catch (System.Runtime.InteropServices.COMException eCOM)
            {
                if ((uint)eCOM.ErrorCode == VSDKCommon.E_FAIL) //More than one alarm port contact the same Alarm Input 
                
                {
                    bAlarmPortAlreadyUsed = true;
                }
                else
                {
                    throw eCOM;
                }
            }
            // On E_FAIL the input's existing stream is reused instead of a new one; any other COM
            // error propagates.
            if (bAlarmPortAlreadyUsed)
            {
                videoStream = videoInput.Stream;
            }
            return videoStream;
        }

        protected override void ChangeStreamProperties(CameoState cameoState, DataStream videoStream, DataStream audioStream)
        {
            // Base properties are applied first, then encoder (only above the default 1),
            // microphone and PTZ from the snapshot. Microphone and PTZ are only switched on here,
            // never off.
            base.ChangeStreamProperties(cameoState, videoStream, audioStream);

            if (cameoState.Encoder > 1)
            {
                ChangeEncoder(videoStream, cameoState.Encoder);
            }

            if (cameoState.Microphone)
            {
                ChangeMicrophone(cameoState.Microphone);
             }

            if (cameoState.IsPTZ)
            {
                // PTZ is restored with the stored _ptzValues, not with values from the snapshot.
                ChangePTZ(cameoState.Camera, _ptzValues);
            }
        }

        /// <summary>
        /// Errors while setting the encoder are swallowed, so an encoder the stream refuses leaves
        /// it as it was.
        /// </summary>
        private void ChangeEncoder(DataStream stream, int iEncoder)
        {
            try
            {
                if (stream.Encoder != iEncoder)
                {
                    stream.Encoder = iEncoder;
                }
            }
            catch (Exception)
            {
                //do Nothing!
            }
        }

        protected override void ChangeAudio(DataStream stream, int iCamera, bool bAudio)
        {
            // Only real changes touch the reference count on the audio input resolved by
            // GetAudioStream.
            if (bAudio == this.Audio)
            {
                return;
            }

            if (bAudio)
            {
                DeviceProxyObject.AddAudioRef(_iAudioInput, stream);
            }
            else
            {
                DeviceProxyObject.RemoveAudioRef(_iAudioInput);
            }

            base.ChangeAudio(stream, iCamera, bAudio);
        }

        /// <summary>
        /// Uses a device-wide microphone reference count. Only the first user attaches the local
        /// audio source to audio output 1, and only the last user detaches it; the others just
        /// adjust the count. _bMicrophone changes only after the device step succeeds.
        /// </summary>
        private void ChangeMicrophone(Boolean bMicrophone)
        {
            if (_bMicrophone == bMicrophone)
            {
                return;
            }

            AudioOutput audioOutput;
            try
            {
                audioOutput = DeviceProxyObject.AudioOutputs[1];
            }
            catch (Exception ex)
            {
                throw new VideoSDKException(ex.Message);
            }

            int iMicrophoneRefCount = DeviceProxyObject.GetMicrophoneRefCount();
            if (bMicrophone)
            {
                if (iMicrophoneRefCount == 0)
                {
                    // Same device-count threshold as SupportsMicrophone; the cached device name
                    // fills the message.
                    if (_audioSource.DeviceCount <= 1)
                    {
                        throw new VSDKException(String.Format(VSDKControls.Properties.Resources.resNoMicrophonePluggedIn, _sAudioDeviceName));
                    }
                    try
                    {
                        audioOutput.SetStream(_audioSource.Stream);
                    }
                    catch (Exception)
                    {
                        // A failed attach resets the output to no stream before the error is
                        // reported.
                        audioOutput.SetStream(null);
                        throw new VSDKException(String.Format(VSDKControls.Properties.Resources.resNoMicrophonePluggedIn, _sAudioDeviceName));
                    }
                }
                DeviceProxyObject.AddMicrophoneRef();
            }
            else
            {
                if (iMicrophoneRefCount == 1)
                {
                    try
                    {
                        audioOutput.SetStream(null);
                    }
                    catch (Exception ex)
                    {
                        throw new VideoSDKException(ex.Message);
                    }
                }
                DeviceProxyObject.RemoveMicrophoneRef();
            }
            _bMicrophone = bMicrophone;
        }

        /// <summary>
        /// Does nothing if this controller already holds PTZ. Only the first user of the input
        /// turns PTZ on at the device. Each user adds a reference and sets PTZ priority to True,
        /// which SendPTZ requires.
        /// </summary>
        private void ChangePTZ(int iCamera, PTZValues ptzValues)
        {
            if (_bIsPTZ)
            {
                return;
            }

            int iPTZRefCount = DeviceProxyObject.GetPTZRefCount(iCamera);
            if (iPTZRefCount == 0)
            {
                String sCameraIP = String.Format("{0}@{1}", iCamera, DeviceProxyObject.IP);
                VSDKCommon.TogglePTZOn(DeviceProxyObject, sCameraIP, DeviceProxyObject.UniqueID, ptzValues,false);
            }

            _bIsPTZ = true;
            _ptzValues = ptzValues;
            DeviceProxyObject.AddPTZRef(iCamera);

            HasPTZPriority = TristateBoolean.True;
        }

        /// <summary>
        /// Probes only when the input has no cached stream list. The current coding becomes the
        /// first entry, and a stream reporting encoder -1 stops there. Encoders 2 to 4 are then set
        /// and read back in turn, stopping at the first one the stream does not keep. If 2 is kept
        /// and 3 refused, there are two entries and the encoder is set back to 1; if all are kept,
        /// there are four and the fourth is labelled i-frames.
        /// </summary>
        private void TestAvailableStreams(DataStream stream, int iCamera)
        {
            if (DeviceProxyObject.GetAvailableStreams(iCamera).Count == 0)
            {
                List<String> streams = new List<String>();
                int i = 1;
                try
                {
                    streams.Add(GetCodingText(stream.Coding));
                    if (stream.Encoder == -1) //decoder
                    {
                        DeviceProxyObject.SetAvailableStreams(iCamera, streams);
                        return;
                    }
                }
                catch (Exception)
                {
                    // If the coding or encoder cannot be read, the list collected so far is cached
                    // and probing stops.
                    DeviceProxyObject.SetAvailableStreams(iCamera, streams);
                    return;
                }

                try
                {
                    while (i < 4)
                    {
                        i++;
                        stream.Encoder = i;
                        if (stream.Encoder == i)
                        {
                            if (i == 4)
                            {
                                streams.Add(String.Format("{0} / i-frames", GetCodingText(stream.Coding)));
                            }
                            else
                            {
                                streams.Add(GetCodingText(stream.Coding));
                            }
                        }
                        else
                        {
                            DeviceProxyObject.SetAvailableStreams(iCamera, streams);
                            // An i above 2 means an earlier set to 2 or 3 took effect, so the
                            // stream goes back to encoder 1. If encoder 2 was refused, nothing
                            // changed.
                            if (i > 2)
                            {
                                stream.Encoder = 1;
                            }
                            return;
                        }
                    }
                    DeviceProxyObject.SetAvailableStreams(iCamera, streams);
                    stream.Encoder = 1;
                }
                catch (Exception)
                {
                    DeviceProxyObject.SetAvailableStreams(iCamera, streams);
                    // The same reset rule applies when setting an encoder throws partway through
                    // the probe.
                    if (i > 2)
                    {
                        stream.Encoder = 1;
                    }
                }
            }
        }

        private int RecognizeCameraNo(String sCamera)
        {
            return VSDKCommon.RecognizeCameraNo(DeviceProxyObject, sCamera);
        }

        private string GetCodingText(CodingEnum coding)
        {
            // The enum name loses its first two characters, so H264 would become "64"; that is why
            // it gets "H.264" explicitly.
            String sCoding = coding.ToString().Substring(2);
            if (coding == CodingEnum.H264)
            {
                sCoding = "H.264";
            }
            return sCoding;
        }

        private void OnLicenseChecked(LicenseCheckedEventArgs e)
        {
            // The delegate is copied to a local so a handler removed between the null check and
            // the call cannot cause a null invocation.
            LicenseCheckedEventHandler licenseChecked = LicenseChecked;
            if (licenseChecked != null)
            {
                licenseChecked(this, e);
            }
        }

        internal event LicenseCheckedEventHandler LicenseChecked;

        #endregion
    }
    #endregion
}
