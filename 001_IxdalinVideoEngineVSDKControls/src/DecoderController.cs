/*
 * Drives one video output of a decoder device. Setting Output resolves and stores the output,
 * after which the class can map cameos to channels, connect single cameras or timed camera
 * sequences, switch layouts and manage one active PTZ channel. Per-channel state lives in
 * _channelValues and _sequences, both indexed by channel number minus one. Device callbacks for
 * channel connection, display configuration and connection state keep that state in step with the
 * device and raise DecoderStateChanged. Camera keys of the form "SourceID@IP" are turned into
 * unique numbers through the shared DecoderUniqueNumbersPool, which is filled from the connect
 * calls or by querying the web service at CameraConfigurationUrl. Most members first call
 * CheckInOutSet and then look up the output by InOutIndex on DeviceProxyObject, so Output must be
 * set before they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Xml;

using Ixdalin.VideoEngine.VSDKPTZModels;
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoEngine.VSDKControls.Properties;
using Live = Ixdalin.VideoSDK.Live;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal partial class DecoderController : BaseController
    {
        /// <summary>
        /// DeviceProxyObject_ConnectionStateChanged compares against these two values. Connected
        /// triggers re-initialisation and Terminated triggers a full state reset; that handler
        /// ignores every other ConnectResultEnum value.
        /// </summary>
        private const ConnectResultEnum ConnectionStateConnected = ConnectResultEnum.Connected;
        private const ConnectResultEnum ConnectionStateDisconnected = ConnectResultEnum.Terminated;

        Live.VideoOutputClass _output;

        private ChannelEventHandlerClass[] _channelEventHandlers;
        /// <summary>
        /// Per-channel bookkeeping, with element channel-1 belonging to the device channel with
        /// that number. It holds the camera key, the current CameraConnection, the sequence state
        /// and the JustConnected flag. The loops here assume its length equals the output's channel
        /// count.
        /// </summary>
        private ChannelValues[] _channelValues;
        /// <summary>
        /// Null until the first CreateSequence call allocates one slot per output channel. A null
        /// slot means the channel has no sequence. DisconnectAllCameras sets the whole array back
        /// to null, and the next CreateSequence reallocates it.
        /// </summary>
        private Sequence[] _sequences;

        /// <summary>
        /// Starts at 1 and is replaced by the number in brackets of the Output name.
        /// MonitorInSingleView adds the single-view cameo offset to it.
        /// </summary>
        private int _iFirstMonitorNo;
        /// <summary>
        /// The channel whose camera currently takes PTZ commands. 0 means no channel is active, and
        /// SendPTZ refuses to work while it is 0.
        /// </summary>
        private int _iPTZChannel;
        /// <summary>
        /// The channel that cameo 1 showed before SwitchLayout moved another channel onto it for
        /// single view. A later switch to a multiview layout restores it. 0 means nothing is to be
        /// restored, and a device disconnection resets it to 0.
        /// </summary>
        private int _iChannelOn1stCameo;
        /// <summary>
        /// The cameo chosen in the last switch to single view. It is set back to 0 when a multiview
        /// layout becomes active or the device disconnects.
        /// </summary>
        private int _iLastSingleCameo;
        private int _iLastMultiviewLayoutID;
        /// <summary>
        /// Cached lazily by SingleviewLayoutID. 0 means not yet found, so the lookup is repeated on
        /// each read until a one-cameo layout is seen.
        /// </summary>
        private int _iSingleviewLayoutID;
        
        /// <summary>
        /// Copied into the PTZValues by TogglePTZ. Only a value above 0 makes TogglePTZ apply the
        /// lease-time OSD setting.
        /// </summary>
        private int _iLeaseTime;
        private string _sUser;
        private string _sCameraConfigurationUrl;

        /// <summary>
        /// The pool subscription below lets a unique number learnt elsewhere be pushed to listeners
        /// of this decoder through DecoderUniqueNumbersPool_Changed.
        /// </summary>
        internal DecoderController()
        {
            _iPTZChannel = 0;
            _iLastSingleCameo = 0;
            _iLastMultiviewLayoutID = 0;
            _iSingleviewLayoutID = 0;
            _iLeaseTime = 0;
            _sUser = null;
            _iFirstMonitorNo = 1;

            DecoderUniqueNumbersPool.Changed += new UniqueNumberEventHandler(DecoderUniqueNumbersPool_Changed);
        }

        #region events

        /// <summary>
        /// These backing delegates are raised only through the On... helpers at the end of the
        /// class, which check them for null first.
        /// </summary>
        private DecoderStateChangeEventHandler DecoderStateChangeEvent;
        internal event DecoderStateChangeEventHandler DecoderStateChanged
        {
            add { DecoderStateChangeEvent += value; }
            remove { DecoderStateChangeEvent -= value; }
        }

        private ActivePTZChangeEventHandler ActivePTZChangeEvent;
        internal event ActivePTZChangeEventHandler ActivePTZChanged
        {
            add { ActivePTZChangeEvent += value; }
            remove { ActivePTZChangeEvent -= value; }
        }

        private SequencesRunningEventHandler SequencesRunningEvent;
        internal event SequencesRunningEventHandler SequencesRunning
        {
            add { SequencesRunningEvent += value; }
            remove { SequencesRunningEvent -= value; }
        }

        #endregion

        #region properties
        
        /// <summary>
        /// Auf den je Decoder verwendeten Ausgang setzen und Verbindung mit Device herstellen
        /// </summary>
        internal string Output
        {
            get
            {
                return InOutName;
            }

            set
            {
                // A name that is null, empty or only whitespace is rejected before any state
                // changes.
                if (value == null || value.Trim() == string.Empty)
                    throw new ArgumentException(string.Format("Invalid output name '{0}'.", value));

                // derived number of first monitor
                int start = value.IndexOf('[');
                // Example: for "VGA [3]" the index of "[" is 4 and of "]" is 6. The device name
                // "VGA" is resolved, and Substring(5, 1) gives "3" as the first monitor. Without a
                // "]", or with "]" before "[", the whole value is taken as the output name.
                int end = value.IndexOf(']');

                // Resolving the output number validates the name, without its "[n]", against the
                // device before anything is stored.
                InOutIndex = RecognizeOutputNo(value.Contains("[") && start < end
                    ? value.Substring(0, start).Trim() : value);
                // RecognizeOutputNo throws for an unknown output, so a failed assignment leaves
                // InOutName and the first monitor unchanged.
                InOutName = value;

                if (value.Contains("[") && start < end)
                {
                    string firstmonitor = value.Substring(start + 1, end - start - 1); 
                    try
                    {
                        // Text that is not a number, including the empty "[]", fails the
                        // conversion. The exception is swallowed, so the previous first monitor
                        // number stays in force.
                        _iFirstMonitorNo = Convert.ToInt32(firstmonitor);
                    }
                    catch (Exception)
                    { }
                }

                // Runs after InOutIndex and InOutName are both set, so the initialisation works on
                // the newly chosen output.
                Initialize(true);

            }
        }

        /// <summary>
        /// InOutIndex is 0 while no output is set. DecoderUniqueNumbersPool_Changed relies on that
        /// to skip its work.
        /// </summary>
        internal int OutputNo
        {
            get { return InOutIndex; }
        }

        /// <summary>
        /// The number of the first monitor associated with this decoder
        /// </summary>
        internal int FirstMonitor
        {
            get { return _iFirstMonitorNo; }
            // Listeners get a general refresh: channel 0 and no camera. CameoCount is sent as 0
            // here rather than the real layout count.
            set
            {
                _iFirstMonitorNo = value;

                DecoderStateChangeEventArgs args = new DecoderStateChangeEventArgs();
                args.Channel = 0;
                args.Camera = null;
                args.CameoCount = 0; //don't care
                OnDecoderStateChanged(args);
            }
        }

        /// <summary>
        /// Number of cameos in the current layout
        /// </summary>
        internal int CameoCount
        {
            get
            {
                // With no device connection the property reports a single cameo and does not touch
                // the device.
                if (!IsConnected)
                    return 1;

                CheckInOutSet("Video output not specified.");

                try
                {
                    Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                    var displayConfiguration = output.GetDisplayConfiguration();
                    var layout = displayConfiguration.Layout;
                    return layout.CameoCount;
                }
                catch (Exception e)
                {
                    // Device errors are rethrown as VideoSDKException, which carries only the
                    // message and drops the original exception.
                    throw new VideoSDKException(e.Message);
                }

            }
        }

        /// <summary>
        /// The currest layout
        /// </summary>
        internal LayoutInfo Layout
        {
            get
            {
                DisplayLayout layout = null;

                // When not connected or with no output set, no device call is made and a
                // LayoutInfo is built from a null layout. SwitchLayout reads LayoutID from this
                // result.
                if (IsConnected && InOutIndex != 0)
                {
                    try
                    {
                        Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];

                        DisplayConfiguration displayConfiguration = output.GetDisplayConfiguration();
                        layout = displayConfiguration.Layout;
                    }
                    catch (Exception e)
                    {
                        throw new VideoSDKException(e.Message);
                    }
                }

                return new LayoutInfo(layout);
            }
        }

        /// <summary>
        /// For every cameo a connected camera - uniqueno if exists otherwise camera's abbreviation for live purpose
        /// </summary>
        internal string[] ConnectedCameras
        {
            get
            {
                CheckInOutSet("Video output not specified.");

                // Camera keys are rebuilt from the channels' media sessions before they are read,
                // so the result reflects the device and not stale bookkeeping.
                RefreshChannelValues(DeviceProxyObject);

                string[] cameraKeys;
                DisplayConfiguration conf = null;

                try
                {
                    Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                    conf = output.GetDisplayConfiguration();
                }
                catch (Exception e)
                {
                    throw new VideoSDKException(e.Message);
                }

                // The array has one entry per channel, not per cameo of the current layout. Entry
                // n is read through the device's mapping of cameo n+1.
                cameraKeys = new string[_channelValues.Length];

                for (int cameo = 0; cameo < cameraKeys.Length; cameo++)
                {
                    // Example: if cameo 2 is mapped to channel 3, entry 1 is taken from
                    // _channelValues[2]. It becomes the unique number from the pool or web service
                    // when that number is not 0, and otherwise the camera abbreviation.
                    int iChannel = conf.get_CameoMapping((short)(cameo + 1));

                    if (_channelValues[iChannel - 1].CameraKey == null)
                        cameraKeys[cameo] = null;
                    else
                    {
                        int uniqueno = GetCameraUniqueNumber(_channelValues[iChannel - 1].CameraKey);
                        if (uniqueno != 0)
                            cameraKeys[cameo] = uniqueno.ToString();
                        else
                            cameraKeys[cameo] = _channelValues[iChannel - 1].CameraAbbreviation;
                    }
                }

                return cameraKeys;
            }
        }

        /// <summary>
        /// For every cameo a connected camera's key
        /// </summary>
        internal string[] ConnectedCameraKeys
        {
            get
            {
                CheckInOutSet("Video output not specified.");

                // Same cameo-to-channel walk as ConnectedCameras, but the raw "SourceID@IP" keys
                // are returned without any unique-number lookup.
                RefreshChannelValues(DeviceProxyObject);

                string[] cameraKeys;
                DisplayConfiguration conf = null;

                try
                {
                    Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                    conf = output.GetDisplayConfiguration();
                }
                catch (Exception e)
                {
                    throw new VideoSDKException(e.Message);
                }

                cameraKeys = new string[_channelValues.Length];

                for (int cameo = 0; cameo < cameraKeys.Length; cameo++)
                {
                    int iChannel = conf.get_CameoMapping((short)(cameo + 1));
                    cameraKeys[cameo] = _channelValues[iChannel - 1].CameraKey;
                }

                return cameraKeys;
            
            }

        }

        /// <summary>
        /// For every cameo whether a sequence is defined for it
        /// </summary>
        internal TristateBoolean[] RunningSequences
        {
            get
            {
                CheckInOutSet("Video output not specified.");

                // Entries are stored per channel in channel order and are not passed through the
                // cameo mapping. Nothing is refreshed from the device.
                TristateBoolean[] states = new TristateBoolean[_channelValues.Length];

                for (int i = 0; i < _channelValues.Length; i++)
                    states[i] = _channelValues[i].Sequence;

                return states;
            }
        }

        /// <summary>
        /// All layouts supported by the device
        /// </summary>
        internal DisplayLayout[] SupportedLayouts
        {
            get
            {
                // The empty array returned when not connected or no output is set makes
                // SingleviewLayoutID and QuadviewLayoutID find no layout, without throwing.
                DisplayLayout[] layouts = new DisplayLayoutClass[0];
                
                if (!IsConnected || InOutIndex == 0)
                    return layouts;
                
                try
                {
                    Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];

                    return output.SupportedLayouts;
                }
                catch (Exception e)
                {
                    throw new VideoSDKException(e.Message);
                }
            }

        }

        /// <summary>
        /// If has single view layout: the camera in single view
        /// Otherwise: 0
        /// </summary>
        internal int ChannelInSingleView
        {
            get
            {
                // A result of 0 covers three cases: no device connection, no output set, or a
                // layout with more than one cameo.
                if (!IsConnected)
                {
                    return 0;
                }
                else if (InOutIndex == 0)
                {
                    return 0;
                }
                else if (CameoCount != 1)
                {
                    return 0;
                }
                else
                {
                    // In a one-cameo layout, the channel shown is whatever cameo 1 is mapped to.
                    return GetChannelMappedToCameo(1);
                }
            }
        }

        /// <summary>
        /// The channel the PTZ camera is connected to
        /// Gets 0 if there is no active PTZ channel.
        /// Sets 0 if thereby the TimeInterlock-lease is to be released.
        /// </summary>
        internal int ActivePTZChannel
        {
            get { return _iPTZChannel; }
            set {
                // The event arguments are prepared first, with the current PTZ priority captured.
                // Any exception thrown during validation leaves _iPTZChannel and the old channel
                // untouched.
                ActivePTZChangeEventArgs args = new ActivePTZChangeEventArgs();
                args.ActivePTZChannel = value;
                args.HasPTZPriority = HasPTZPriority == TristateBoolean.True;
                
                // A non-zero channel must exist on the output and must hold a connected camera
                // with PTZ already enabled, as TogglePTZ does. Setting 0 skips all of these
                // checks.
                if (value != 0)
                { 
                    CheckInOutSet("Video output not specified.");

                    int devicechannels = 0;
                    try
                    {
                        devicechannels = DeviceProxyObject.VideoOutputs[InOutIndex].Channels.Count;
                    }
                    catch (Exception e)
                    {
                        throw new VideoSDKException(e.Message);
                    }
                    if (value < 1 || value > devicechannels)
                    {
                        throw new VSDKException(string.Format(
                            Resources.resChannelNotAvailable, InOutIndex, value));
                    }

                    CameraConnection connection = _channelValues[value - 1].Connection;
                    if (connection == null || !connection.IsConnected)
                        throw new VSDKException("No PTZ camera on the selected channel available.");

                    if (!connection.PTZ)
                        throw new Exception("PTZ is not toggled on yet.");

                    args.IP = connection.IP;
                    args.CameraNo = connection.Camera;
                    args.PTZParams = connection.PTZParams;
                }

                // When moving to another channel or releasing with 0, PTZ is disabled on the
                // previously active connection if that connection is still up.
                if (_iPTZChannel != value && _iPTZChannel > 0)
                { 
                    CameraConnection oldconnection = _channelValues[_iPTZChannel - 1].Connection;
                    if (oldconnection != null && oldconnection.IsConnected)
                        oldconnection.DisablePTZ();
                }

                _iPTZChannel = value;

                // The event is raised even when the value did not change, for example when 0 is
                // set again.
                OnActivePTZChanged(args);
            }
        }

        /// <summary>
        /// The cameo in single view that was seen last.
        /// In fact the channel displayed in fullscreen. If resolution OK stream from camera.
        /// </summary>
        internal int LastSingleCameo
        {
            get
            {
                // When no single-view cameo was recorded, the result falls back to
                // ChannelInSingleView. That is the channel of cameo 1 in a one-cameo layout, or 0.
                if (_iLastSingleCameo == 0)
                    return ChannelInSingleView;

                return _iLastSingleCameo;
            }
        }

        /// <summary>
        /// The layoutID of the multiview layout that was seen last
        /// </summary>
        internal int LastMultiviewLayoutID
        {
            get
            {
                // Until a multiview layout has been seen, the single-view layout ID is returned,
                // or 0 if none is known.
                if (_iLastMultiviewLayoutID == 0)
                    return SingleviewLayoutID;

                return _iLastMultiviewLayoutID;
            }
        }

        /// <summary>
        /// The ID of the 'single view'-layout.
        /// </summary>
        internal int SingleviewLayoutID
        {
            get
            {
                // Takes the first supported layout with exactly one cameo. If the device is not
                // connected or has no such layout, the field stays 0 and the search runs again on
                // the next read.
                if (_iSingleviewLayoutID == 0)
                {
                    DisplayLayout[] layouts = SupportedLayouts;

                    foreach (DisplayLayout layout in layouts)
                    {
                        if (layout.CameoCount == 1)
                        {
                            _iSingleviewLayoutID = layout.LayoutID;
                            break;
                        }
                    }
                }

                return _iSingleviewLayoutID;}
        }

        /// <summary>
        /// The ID of the first layout with 4 cameos.
        /// If the device doesn't have a 4-layout, the ID of the single view layout is returned.
        /// </summary>
        internal int QuadviewLayoutID
        {
            get
            {
                // Not cached: the supported layouts are read and searched on every call.
                DisplayLayout[] layouts = SupportedLayouts;

                foreach (DisplayLayout layout in layouts)
                {
                    if (layout.CameoCount == 4)
                    {
                        return layout.LayoutID;
                    }
                }

                return this.SingleviewLayoutID;
            }
        }

        /// <summary>
        /// The monitor no of the channel seen in single view layout.
        /// </summary>
        internal int MonitorInSingleView
        {
            get
            {
                int iCameo = this.LastSingleCameo;

                // Example: with first monitor 5 and last single cameo 3 the result is 5 + 3 - 1 =
                // 7. With no single cameo known, the first monitor itself is returned.
                if (iCameo == 0)
                    return _iFirstMonitorNo;
                else
                    return _iFirstMonitorNo + iCameo - 1;
            }
        }
        
        /// <summary>
        /// The LeaseTime for locking the PTZ controls (TimeInterlock)
        /// </summary>
        internal int LeaseTime
        {
            get { return _iLeaseTime;  }
            set { _iLeaseTime = value; }
        }

        /// <summary>
        /// The user identification to be used for the TimeInterlock-lease
        /// </summary>
        internal string User  
        {
            get { return _sUser;  }
            set { _sUser = value; }
        }

        /// <summary>
        /// Address of the web service from which the decoder accepts the camera params
        /// </summary>
        internal string CameraConfigurationUrl
        {
            // Base address of the camera web service. ConnectCameraUniqueNo appends "?uniqueNo="
            // and GetCameraUniqueNumber appends "?key=". With null, unique numbers come only from
            // the pool and ConnectCameraUniqueNo throws.
            get { return _sCameraConfigurationUrl; }
            set { _sCameraConfigurationUrl = value; }
        }

        /// <summary>
        /// Controls whether your account has the permission to use PTZR cameras.
        /// </summary>
        public override TristateBoolean HasPTZPriority
        {
            get { return base.HasPTZPriority; }

            set
            {
                // ActivePTZChanged is raised only on an actual change. TogglePTZ sets
                // base.HasPTZPriority directly, so that assignment raises no event from here.
                if (base.HasPTZPriority != value)
                {
                    base.HasPTZPriority = value;

                    ActivePTZChangeEventArgs args = new ActivePTZChangeEventArgs();
                    args.ActivePTZChannel = this.ActivePTZChannel;
                    args.HasPTZPriority = value == TristateBoolean.True;

                    OnActivePTZChanged(args);

                }
            }
        }

        #endregion properties
        
        /// <summary>
        /// Connect a cameo to a certain camera
        /// </summary>
        /// <param name="sConnectionString">Camera connection string</param>
        /// <param name="sCamera">Number of the camera - not required if the camera acutally has got multiple camera oututs</param>
        /// <param name="streamParameters">stream params</param>
        /// <param name="iCameo">The number of the cameo the camera is to be displayed in</param>
        internal void ConnectCamera(string sConnectionString, string sCamera,
            StreamParameters streamParameters, int iCameo)
        {
            // Steps: pause any sequence, build the connection, choose the channel from the layout,
            // connect it on the device, then replace the channel's bookkeeping. A failure before
            // or during the device call leaves the previous bookkeeping in place.
            CheckInOutSet("Video output not specified.");

            if (sConnectionString == null)
                throw new ArgumentNullException("sConnectionString");

            //disable sequence if existing
            PauseSequence(iCameo);

            int iChannel;

            CameraConnection connection = new CameraConnection(sConnectionString, sCamera);

            // CameraConnection reports construction problems through ConnectionException instead
            // of throwing. Rethrowing it here stops before the device is touched.
            if (connection.ConnectionException != null)
                throw connection.ConnectionException;

            // When the setting is the string "true" and the current layout has 4 cameos, encoder 2
            // replaces the encoder requested by the caller. The string comparison is exact, so
            // "True" does not match.
            if (MultiManager.Settings.GetSetting(Setting.switchStreamOnSwitchingSingleQuadView)
                == "true" && this.CameoCount == 4)
                streamParameters.Encoder = 2;
            connection.StreamParams = streamParameters;

            // Registers the camera's unique number under its key before connecting. The later
            // connection callback can then find the number in the pool.
            UpdateCameraUniqueNumber(connection.CameraKey, sCamera);

            try
            {
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                DisplayConfiguration config = output.GetDisplayConfiguration();
                
                int iChannelOld = config.get_CameoMapping((short)iCameo);
               
                // In single view, cameo 1 keeps whatever channel it already shows, for example
                // channel 3 after SwitchLayout moved it there. Otherwise cameo n is bound to
                // channel n, and the display configuration is written only when the mapping
                // differs. Example: in a quad layout with cameo 2 mapped to channel 4, cameo 2 is
                // remapped to channel 2.
                if (config.Layout.CameoCount == 1 && iCameo == 1)
                {
                    iChannel = iChannelOld;
                }
                else
                {
                    iChannel = iCameo;
                    if (iChannelOld != iChannel)
                    {
                        config.set_CameoMapping((short)iCameo, (short)iChannel);
                        output.SetDisplayConfiguration(config);
                    }
                }

                // The flag is set before ConnectTo so that the device's connection callback is
                // recognised as this request. ChannelConnectionDisconnection then only clears the
                // flag and reports the camera instead of resetting the channel.
                _channelValues[iChannel-1].JustConnected = true;
                output.Channels[(short)iChannel].ConnectTo(connection.VideoStream,
                        connection.StreamParams.AudioChannelFlag);
            }
            catch (ArgumentException)
            {
                // An ArgumentException from indexing the output, channel or mapping is reported as
                // an unknown cameo number.
                throw new ArgumentOutOfRangeException("iCameo", iCameo,
                    string.Format("The device has got no channel {0}", iCameo));
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            // Only after the device accepted the stream is the old connection released and the new
            // one stored. A sequence on the channel is cleared and removed, and the
            // running-sequences state is broadcast again.
            _channelValues[iChannel - 1].Disconnect();
            _channelValues[iChannel - 1].Connection = connection;
            _channelValues[iChannel - 1].Sequence = TristateBoolean.NotTested;
            
            if (_sequences != null && _sequences[iChannel - 1] != null)
            {
                _sequences[iChannel - 1].Clear();
                _sequences[iChannel - 1] = null;

                CheckRunningSequences();
            }

            // The channel's previous camera was replaced, so PTZ control on it is released.
            if (iChannel == _iPTZChannel)
                this.ActivePTZChannel = 0;
        }

        /// <summary>
        /// Connects a camera using its unique number. In order to get the camera connection
        /// the decoder controller executes a web service found at the CameraConfigurationUrl-
        ///  property
        /// </summary>
        /// <param name="iCameraUniqueNo">the camera's unique number</param>
        /// <param name="iCameo">the cameo the camera is to be con</param>
        internal void ConnectCameraUniqueNo(int iCameraUniqueNo, int iCameo)
        {

            int iChannel;

            string sConnectionString = null;
            int iCamera = 0;
            bool bIsPTZ = false;
            string sPTZKey = null;
            // PTZ values start from their defaults, and only elements present in the service reply
            // override them.
            PTZValues ptzValues = new PTZValues();
            ptzValues.InitDefault();
            int iPosition = 0;
            string sPtzLwProtocol = "";
            int iEncoder = 0;
            bool bAudioOn = false;
            bool bMicOn = false;

            CheckInOutSet("Video output not specified.");

            // Both checks run before the sequence is paused, so a missing output or URL leaves any
            // sequence running.
            if (_sCameraConfigurationUrl == null)
                throw new Exception("URL of the web service providing camera parameters not set.");

            //disable sequence if existing
            PauseSequence(iCameo);

            string sUrl = string.Format("{0}?uniqueNo={1}", _sCameraConfigurationUrl, iCameraUniqueNo);
            WebClient webClient = new WebClient();
            try
            {
                string sResult = webClient.DownloadString(sUrl);

                XmlDocument sXmlDoc = new XmlDocument();
                // With XmlResolver set to null, loading does not fetch any external resources
                // named in the reply.
                sXmlDoc.XmlResolver = null;
                sXmlDoc.LoadXml(sResult);

                XmlNodeList nodes = sXmlDoc.GetElementsByTagName("Camera");
                if (nodes.Count == 0)
                    throw new VSDKException(
                        string.Format(Resources.resDecoderNoCameraToUniqueNo,
                        iCameraUniqueNo));

                // Only the first Camera element is read. Child elements with unknown names are
                // ignored. IsPTZ counts only when it is exactly "true". AudioOn and MicrophoneOn
                // switch their flag on by being present, whatever their content.
                var node = (XmlElement)nodes[0];

                var children = node.ChildNodes;

                foreach (XmlNode child in children)
                {
                    if (child.Name == "Key")
                    {
                        sPTZKey = child.InnerText;
                    }
                    else if (child.Name == "ConnectionString")
                    {
                        sConnectionString = child.InnerText;
                    }
                    else if (child.Name == "CameraNo")
                    {
                        iCamera = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "IsPTZ")
                    {
                        bIsPTZ = child.InnerText == "true" ? true : false;
                    }
                    else if (child.Name == "PTZ_ModelNameId")
                    {
                        ptzValues.ModelNameId = (ModelName)Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "PTZ_ComPortNo")
                    {
                        ptzValues.ComPortNr = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "PTZ_Address")
                    {
                        ptzValues.Address = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "PTZ_ZoomSpeed")
                    {
                        ptzValues.ZoomSpeed = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "PTZ_FocusSpeed")
                    {
                        ptzValues.FocusSpeed = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "PTZ_IrisSpeed")
                    {
                        ptzValues.IrisSpeed = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "Position")
                    {
                        iPosition = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "Protocol")
                    {
                        sPtzLwProtocol = child.InnerText;
                    }
                    else if (child.Name == "Encoder")
                    {
                        iEncoder = Convert.ToInt32(child.InnerText);
                    }
                    else if (child.Name == "AudioOn")
                    {
                        bAudioOn = true;
                    }
                    else if (child.Name == "MicrophoneOn")
                    {
                        bMicOn = true;
                    }
                
                }

            }
            catch (VSDKException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new VSDKException(
                    string.Format(Resources.resDecoderCannotGetCameraParameters,
                    iCameraUniqueNo));
            }
            
            // The connection string and a non-zero camera number are the only required elements.
            // All other elements keep their defaults when absent.
            if (sConnectionString == null || iCamera == 0)
                throw new Exception("Not all necessary paramaters was provided by the web service.");


            CameraConnection connection = new CameraConnection(sConnectionString,
                iCamera.ToString());

            if (connection.ConnectionException != null)
                throw connection.ConnectionException;

            // The Key element ties the camera key to the unique number that was requested. It is
            // added only if the pool does not already hold that key.
            if (sPTZKey != null && DecoderUniqueNumbersPool.ContainsKey(sPTZKey) == false)
                DecoderUniqueNumbersPool.Add(sPTZKey, iCameraUniqueNo);

            // The microphone takes precedence: MicrophoneOn gives 2, AudioOn alone gives 1, and
            // neither gives 0. Example: with no Protocol element, Encoder 1 and AudioOn present,
            // the CSV text is ",1,1".
            int iFlag = bMicOn ? 2 : (bAudioOn ? 1 : 0);
            StreamParameters streamParameters = StreamParameters.FromCSV(
                                                    string.Format("{0},{1},{2}", sPtzLwProtocol,
                                                                       iEncoder,
                                                                      iFlag));
            if (MultiManager.Settings.GetSetting(Setting.switchStreamOnSwitchingSingleQuadView)
                == "true" && this.CameoCount == 4)
                streamParameters.Encoder = 2;
            connection.StreamParams = streamParameters;


            try
            {
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                DisplayConfiguration config = output.GetDisplayConfiguration();

                // The channel is chosen with the same single-view rule as in ConnectCamera.
                int iChannelOld = config.get_CameoMapping((short)iCameo);

                if (config.Layout.CameoCount == 1 && iCameo == 1)
                {
                    iChannel = iChannelOld;
                }
                else
                {
                    iChannel = iCameo;
                    if (iChannelOld != iChannel)
                    {
                        config.set_CameoMapping((short)iCameo, (short)iChannel);
                        output.SetDisplayConfiguration(config);
                    }
                }

                // Set before ConnectTo so that the resulting connection callback is treated as
                // this request and not as an outside change.
                _channelValues[iChannel - 1].JustConnected = true;
                output.Channels[(short)iChannel].ConnectTo(connection.VideoStream,
                    connection.StreamParams.AudioChannelFlag);
            }
            catch (ArgumentException)
            {
                throw new ArgumentOutOfRangeException("iCameo", iCameo,
                    string.Format("The device has got no channel {0}", iCameo));
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            _channelValues[iChannel - 1].Disconnect();
            _channelValues[iChannel - 1].Connection = connection;
            _channelValues[iChannel - 1].Sequence = TristateBoolean.NotTested;

            if (_sequences != null && _sequences[iChannel - 1] != null)
            {
                _sequences[iChannel - 1].Clear();
                _sequences[iChannel - 1] = null;

                CheckRunningSequences();
            }

            // A PTZ camera becomes the active PTZ channel only when the PTZ permission is granted.
            // A stored position replaces the default only when it is above 0. Without permission,
            // the active PTZ channel is left as it was.
            if (bIsPTZ)
            {
                if (MultiManager.Permissions.HasPermission(Permission.permissionForUsingPTZ))
                {
                    if (iPosition > 0)
                        ptzValues.Position = iPosition;

                    TogglePTZ(iChannel, ptzValues);
                }
            }
            else if (iChannel == _iPTZChannel)
                this.ActivePTZChannel = 0;

        }

        /// <summary>
        /// Connects the next sequence camera for all cameos that possess a sequence.
        /// </summary>
        internal void ConnectNextSequenceCameras()
        {
            // Each call advances every running sequence by one Tick. The next camera is connected
            // only when Tick returns true, so paused and NotTested channels do not advance here.
            if (_sequences == null)
                return;

            // Channels run from 1 to the length of _channelValues, and _sequences is indexed with
            // the same channel-1 offset.
            for (int channel = 1; channel <= _channelValues.Length; channel++)
            {
                if (_channelValues[channel - 1].Sequence == TristateBoolean.True
                    && _sequences[channel - 1] != null)
                {
                    if(_sequences[channel - 1].Tick() == true)
                        ConnectNextSequenceCamera(channel);
                }
            }
        }

        /// <summary>
        /// Connects the next sequence camera of a certain channel
        /// </summary>
        /// <param name="iChannel">the channel whose next camera is to be connected</param>
        /// <exception cref="ArgumentException">If there is no sequence on the desired channel</exception>
        internal void ConnectNextSequenceCamera(int iChannel)
        {
            // A missing sequence throws. A paused sequence (False) returns quietly. NotTested and
            // True both go on, and a successful switch marks the channel True.
            if (_sequences == null || _sequences[iChannel - 1] == null)
                throw new ArgumentException(string.Format("For the channel {0} was no seqeunce defined.", iChannel), 
                    "iChannel");

            if (_channelValues[iChannel - 1].Sequence == TristateBoolean.False)
                return;

            // Advances the sequence's own position. The returned connection may not be connected,
            // in which case the channel is blanked for this step.
            CameraConnection sequenceConnection = _sequences[iChannel - 1].NextCamera;

            Live.VideoOutput output;
            StreamParameters streamParameters;
            try
            {
                output = DeviceProxyObject.VideoOutputs[InOutIndex];

                // Set before ConnectTo or Disconnect so that the device's resulting callback does
                // not reset the channel or clear its sequence.
                this._channelValues[iChannel - 1].JustConnected = true;
                if (sequenceConnection.IsConnected)
                {
                    // The encoder 2 override for quad layouts is written back into the sequence's
                    // connection, so it stays set for later rounds.
                    if (MultiManager.Settings.GetSetting(Setting.switchStreamOnSwitchingSingleQuadView)
                        == "true" && this.CameoCount == 4)
                    {
                        streamParameters = sequenceConnection.StreamParams;
                        streamParameters.Encoder = 2;
                        sequenceConnection.StreamParams = streamParameters;
                    }
                    output.Channels[(short)iChannel].ConnectTo(sequenceConnection.VideoStream,
                        sequenceConnection.StreamParams.AudioChannelFlag);
                }
                else
                    output.Channels[(short)iChannel].Disconnect();
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // A COM failure on a reachable camera is reported with the camera's unique number,
                // or its IP when none is known, and with the stream coding name minus its first
                // two characters.
                if (sequenceConnection.IsConnected)
                {
                    string sCamera = GetCameraUniqueNumber(sequenceConnection.CameraKey) == 0 
                        ? sequenceConnection.IP
                        : GetCameraUniqueNumber(sequenceConnection.CameraKey).ToString();

                    string sCoding = sequenceConnection.VideoStream.Coding.ToString().Substring(2);
                    string sException = string.Format(Resources.resDecoderCameraCannotBeConnected, 
                        sCamera, sCoding);
                    throw new VSDKException(sException);
                }
                else
                    throw new VideoSDKException(e.Message);
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            // Bookkeeping is updated only after the device call succeeded. The earlier connection
            // is not disconnected here, because it belongs to the sequence.
            _channelValues[iChannel - 1].Connection = sequenceConnection;
            _channelValues[iChannel - 1].Sequence = TristateBoolean.True;
        }

        /// <summary>
        /// Disables a sequence on a certain channel
        /// </summary>
        /// <param name="iChannel"></param>
        internal void PauseSequence(int iChannel)
        {
            // Returns silently when the channel has no sequence. That lets ConnectCamera,
            // DisconnectCamera and CreateSequence call this method unconditionally.
            if (_sequences == null || _sequences[iChannel - 1] == null)
                return;

            _channelValues[iChannel - 1].Sequence = TristateBoolean.False;

            CheckRunningSequences();

            DecoderStateChangeEventArgs args = new DecoderStateChangeEventArgs();

            // Listeners receive the paused channel with its camera as a unique number, or as the
            // abbreviation when no number is known, plus the current cameo count read from the
            // device.
            int iUniqueNo = GetCameraUniqueNumber(_channelValues[iChannel - 1].CameraKey);
            if (iUniqueNo != 0)
                args.Camera = iUniqueNo.ToString();
            else
                args.Camera = _channelValues[iChannel - 1].CameraAbbreviation;
            
            args.CameoCount = CameoCount;
            args.Channel = iChannel;
            OnDecoderStateChanged(args);

        }
       
        /// <summary>
        /// (Re)Enables the sequence on a certain channel
        /// </summary>
        /// <param name="iChannel"></param>
        /// <exception cref="ArgumentException">If there is no sequence on the desired channel</exception>
        internal void ResumeSequence(int iChannel)
        {
            // Unlike PauseSequence, resuming a channel without a sequence throws.
            if (_sequences == null || _sequences[iChannel - 1] == null)
                throw new ArgumentException(string.Format("For the channel {0} no sequence was defined.", iChannel), 
                    "iChannel");

            _channelValues[iChannel - 1].Sequence = TristateBoolean.True;

            CheckRunningSequences();

            DecoderStateChangeEventArgs args = new DecoderStateChangeEventArgs();

            int iUniqueNo = GetCameraUniqueNumber(_channelValues[iChannel - 1].CameraKey);
            if (iUniqueNo != 0)
                args.Camera = iUniqueNo.ToString();
            else
                args.Camera = _channelValues[iChannel - 1].CameraAbbreviation;

            args.CameoCount = CameoCount;
            args.Channel = iChannel;
            OnDecoderStateChanged(args);
        }

        /// <summary>
        /// Stops receiving video on the current output
        /// </summary>
        internal void DisconnectAllCameras()
        {
            CheckInOutSet("Video output not specified.");

            try
            {
                // The device is cleared first. If any channel fails to disconnect, the local state
                // is left untouched.
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];

                foreach (Live.VideoOutputChannel channel in output.Channels)
                {
                    channel.Disconnect();
                }

            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            for (int i = 0; i < _channelValues.Length; i++)
            {
                _channelValues[i].Disconnect();
                _channelValues[i].Sequence = TristateBoolean.NotTested;
                _channelValues[i].JustConnected = false;
            }

            // Dropping the whole array, and not only its entries, makes the next CreateSequence
            // allocate it again.
            if (_sequences != null)
            {
                for (int i = 0; i < _sequences.Length; i++)
                {
                    if (_sequences[i] != null)
                    {
                        _sequences[i].Clear();
                        _sequences[i] = null;
                    }
                }
                _sequences = null;
            }

            // Releases PTZ and disables it on the previously active connection, if that connection
            // is still up.
            ActivePTZChannel = 0;

            // JustConnected was cleared above, so each call takes the reset path and raises a
            // DecoderStateChanged with no camera for every channel.
            for (int iChannel = 0; iChannel < _channelValues.Length; iChannel++)
                ChannelConnectionDisconnection(iChannel + 1, null, false);
        }

        /// <summary>
        /// Receives no more video data for a certain channel
        /// </summary>
        /// <param name="iCameo">the cameo where the camera is shown</param>
        internal void DisconnectCamera(int iCameo)
        {
            CheckInOutSet("Video output not specified.");

            //necessary if a sequence is active on this CAMEO
            PauseSequence(iCameo);

            try
            {
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                DisplayConfiguration displayConfig = output.GetDisplayConfiguration();
                int iChannel = displayConfig.get_CameoMapping((short)iCameo);

                // Cleared before Disconnect so that the device's disconnection callback is handled
                // as a real disconnection and not as part of a pending connect.
                _channelValues[iChannel - 1].JustConnected = false;
                output.Channels[(short)iChannel].Disconnect();
                _channelValues[iChannel - 1].Disconnect();
                _channelValues[iChannel - 1].Sequence = TristateBoolean.NotTested;

                if (_sequences != null && _sequences[iChannel - 1] != null)
                {
                    _sequences[iChannel - 1].Clear();
                    _sequences[iChannel - 1] = null;

                    CheckRunningSequences();
                }

                if (iChannel == _iPTZChannel)
                    this.ActivePTZChannel = 0;

                // Reports the now empty channel right away instead of waiting for the device
                // callback. The reset it repeats has no further effect on the cleared bookkeeping.
                ChannelConnectionDisconnection(iChannel, null, false);
                
            }
            catch (ArgumentException)
            {
                throw new ArgumentOutOfRangeException("iCameo", iCameo,
                    string.Format("The device has got no cameo {0}", iCameo));
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }
        }

        /// <summary>
        /// Switch to certain layout 
        /// </summary>
        /// <param name="iLayoutID">ID of the target layout</param>
        /// <param name="iCameo">the cameo whose associated channel is displayed in fullscreen</param>
        internal void SwitchLayout(int iLayoutID, int iCameo)
        {
            CheckInOutSet("Video output not specified.");

            // Switching to the layout that is already active does nothing, even if iCameo differs
            // from the current single-view cameo.
            int iCurrentLayoutID = Layout.LayoutID;
            if (iCurrentLayoutID == iLayoutID)
                return;

            bool bLayoutFound = false;
            int iCameos = 0;

            try
            {
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex]; 
                DisplayConfiguration displayConfig = output.GetDisplayConfiguration();

                // A device with more than two supported layouts is treated as digital. On such a
                // device, any request with iCameo above 1 returns without a change, and no encoder
                // switching is done.
                bool digitalDevice = output.SupportedLayouts.Length > 2 ? true : false;
                if (digitalDevice && iCameo > 1)
                    return;


                foreach (DisplayLayout layout in output.SupportedLayouts)
                {
                    if (layout.LayoutID == iLayoutID)
                    {
                        displayConfig.Layout = layout;
                        bLayoutFound = true;
                        iCameos = layout.CameoCount;
                        break;
                    }
                }

                if (bLayoutFound)
                {
                    int currentchannel = displayConfig.get_CameoMapping((short)1);

                    // Single view moves the requested cameo's channel onto cameo 1. Example: a
                    // quad view has cameo 1 showing channel 1 and cameo 3 showing channel 3.
                    // SwitchLayout(single, 3) stores 1 in _iChannelOn1stCameo, maps cameo 1 to
                    // channel 3, and records 3 as the last single cameo. If cameo 1 already shows
                    // that channel, the stored value is left unchanged.
                    if (iCameos == 1)
                    {
                        int oldchannel = displayConfig.get_CameoMapping((short)iCameo);
                        if (currentchannel != oldchannel)
                        {
                            _iChannelOn1stCameo = currentchannel;

                            displayConfig.set_CameoMapping((short)1, (short)oldchannel);
                        }

                        _iLastSingleCameo = iCameo;

                        if (!digitalDevice)
                            SetEncoderForChannel(oldchannel, 1);
                    }
                    else
                    {
                        // Restores the channel that cameo 1 showed before single view was entered,
                        // if another one was moved onto it (0: none).
                        if (_iChannelOn1stCameo != 0 && _iChannelOn1stCameo != currentchannel)
                            displayConfig.set_CameoMapping((short)1, (short)_iChannelOn1stCameo);

                        // Multiview has no single cameo, and the channel shown in cameo 1 goes
                        // back to encoder 2.
                        _iLastSingleCameo = 0;

                        if (!digitalDevice)
                            SetEncoderForChannel(currentchannel, 2);
                    }
                    // Written only when the layout was found. A failure here comes out as
                    // VideoSDKException.
                    output.SetDisplayConfiguration(displayConfig);
                }

            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            // Thrown after the try block, so the unsupported-layout message is not wrapped as a
            // device error.
            if (!bLayoutFound)
                throw new Exception("Device doesn't support the desired layout.");
            
        }
    
        /// <summary>
        /// Sets a new sequence on a certain chanel.
        /// </summary>
        /// <param name="sConnectionStrings">the connection strings of the following cameras</param>
        /// <param name="sCameras">the corresponding camera indizes</param>
        /// <param name="streamParameters">stream params</param>
        /// <param name="iCameo">desired cameo</param>
        /// <param name="iInterval">delay in milliseconds</param>
        internal void CreateSequence(string[] sConnectionStrings, string[] sCameras,
            StreamParameters[] streamParameters, int iCameo, int iInterval)
        {
            CheckInOutSet("Video output not specified.");

            if (sConnectionStrings == null)
                throw new ArgumentNullException("sConnectionStrings",
                   "The array \"sConnectionStrings\" is not instantiated");

            if (sCameras == null)
                throw new ArgumentNullException("sCameras",
                   "The array \"sCameras\" is not instantiated");

            if (streamParameters == null)
                throw new ArgumentNullException("streamParameters",
                   "The array \"streamParameters\" is not instantiated");

            // All three arrays must be non-null, non-empty and the same length. Element i of each
            // describes the i-th camera of the sequence.
            if (sConnectionStrings.Length == 0)
                throw new ArgumentException("The sequence is empty!", "sConnectionStrings");
            
            if (sConnectionStrings.Length != sCameras.Length || sConnectionStrings.Length != streamParameters.Length)
                throw new ArgumentException("All arrays must have the same length!", 
                    "sConnectionStrings, sCameras, streamParameters");

            //disable sequence if existing
            PauseSequence(iCameo);

            int i, iChannel;

            Live.VideoOutput output;
            DisplayConfiguration displayConfig;            
            try
            {
                output = DeviceProxyObject.VideoOutputs[InOutIndex];
                displayConfig = output.GetDisplayConfiguration();
                int iChannelOld = displayConfig.get_CameoMapping((short)iCameo);

                // The channel is chosen with the same single-view rule used when connecting one
                // camera.
                if (displayConfig.Layout.CameoCount == 1 && iCameo == 1)
                {
                    iChannel = iChannelOld;
                }
                else
                {
                    iChannel = iCameo;
                    if (iChannelOld != iChannel)
                    {
                        displayConfig.set_CameoMapping((short)iCameo, (short)iChannel);
                        output.SetDisplayConfiguration(displayConfig);
                    }
                }
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }
           
            int iChannels = 0;
            try
            {
                iChannels = DeviceProxyObject.VideoOutputs[InOutIndex].Channels.Count;
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }
            // The chosen channel must exist on the output. Otherwise the method throws before any
            // connection objects are built.
            if (iChannel < 1 || iChannel > iChannels)
            {
                throw new VSDKException(string.Format(
                    Resources.resChannelNotAvailable, InOutIndex, iChannel));
            }


            CameraConnection[] listConnections = new CameraConnection[sConnectionStrings.Length];

            for (i = 0; i < sConnectionStrings.Length; i++)
            {
                // Each camera gets its own connection and stream parameters. Its unique number is
                // registered in the pool when it can be derived from the camera string.
                listConnections[i] = new CameraConnection(sConnectionStrings[i], sCameras[i]);
                listConnections[i].StreamParams = streamParameters[i];
                UpdateCameraUniqueNumber(listConnections[i].CameraKey, sCameras[i]);
            }

            Sequence sequence = new Sequence(listConnections, iInterval);

            // Allocated with the output's channel count so that any channel index from 1 to that
            // count is valid.
            if (_sequences == null)
                _sequences = new Sequence[iChannels];

            _sequences[iChannel - 1] = sequence;
            // The channel's single-camera connection is released and the channel is marked
            // running. No stream is started here; the first camera appears when
            // ConnectNextSequenceCamera runs for this channel.
            _channelValues[iChannel - 1].Disconnect();
            _channelValues[iChannel - 1].Sequence = TristateBoolean.True;

            if (iChannel == _iPTZChannel)
                this.ActivePTZChannel = 0;

            CheckRunningSequences();

        }
       
        /// <summary>
        /// Sets the params for PTZ toggling, starts it and record the TimeInterlock for
        /// the set LeaseTime.
        /// </summary>
        /// <param name="iChannel">The channel where the camera is connected to</param>
        /// <param name="ptzValues">All params for toggling PTZ on the camera</param>
        internal void TogglePTZ(int iChannel, PTZValues ptzValues)
        {
            CheckInOutSet("Video output not specified.");

            // Without the PTZ permission the call returns silently. Callers such as
            // ConnectCameraUniqueNo also check the permission themselves.
            if (!MultiManager.Permissions.HasPermission(Permission.permissionForUsingPTZ))
                return;

            int iChannels = 0;
            try
            {
                iChannels = DeviceProxyObject.VideoOutputs[InOutIndex].Channels.Count;
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }
            if (iChannel < 1 || iChannel > iChannels)
            {
                throw new VSDKException(string.Format(
                        Resources.resChannelNotAvailable, InOutIndex, iChannel));
            }

            // Only a channel with a connected camera can be toggled. The channel range is checked
            // against the device first.
            CameraConnection connection = _channelValues[iChannel - 1].Connection;
            if (connection == null || !connection.IsConnected)
                throw new VSDKException("No PTZ camera on the selected channel available.");

            ptzValues.LeaseTime = _iLeaseTime;
            ptzValues.User = _sUser;
            // The OSD flag is taken from the leaseTimeOSDMessage setting only when a lease time is
            // set. Otherwise the flag keeps whatever the caller passed in.
            if (_iLeaseTime > 0)
                ptzValues.DisplayOSDInfo = MultiManager.Settings.GetSetting(Setting.leaseTimeOSDMessage)
                    == "true";

            connection.EnablePTZ(ptzValues);

            // PTZ priority is granted through the base property, which bypasses the event of this
            // class's override. The ActivePTZChannel assignment below then raises ActivePTZChanged
            // with the new channel and priority.
            base.HasPTZPriority = TristateBoolean.True;

            ActivePTZChannel = iChannel;
        }

        /// <summary>
        /// Sends a 'PTZ command' to the actual PTZ channel
        /// </summary>
        /// <param name="ptzCommand">the command</param>
        /// <param name="iSpeed">tvalue between -100 and 100: the more from -100 and 100 the more the actions are apllied
        /// Speed zero creates no action</param>
        /// <param name="iPosition">Position to be restored</param>
        /// Goto: if this value is EXACTLY 0 then the position stored in the camera is taken - otherwise the value provided
        /// Setposition: if this value is EXACTLY 0 the position is NOT stored 
        internal void SendPTZ(PTZCommand ptzCommand, int iSpeed, int iPosition   )
        {
            // Checks run from cheapest to device-dependent: an active channel, an output, the PTZ
            // priority, a live connection with PTZ enabled, then the speed range. Only after all
            // of them pass is the command forwarded.
            if (_iPTZChannel == 0)
                throw new Exception("No active PTZ channel set.");

            CheckInOutSet("Video output not specified.");

            if (HasPTZPriority != TristateBoolean.True)
                throw new Exception("The user does not have the necessary PTZ priority.");

            CameraConnection connection = _channelValues[_iPTZChannel - 1].Connection;
            if (connection == null || !connection.IsConnected)
                throw new VSDKException("No PTZ camera on the active PTZ channel available.");
            
            if (!connection.PTZ)
                throw new Exception("PTZ is not toggled on yet.");

            if (iSpeed < -100 || iSpeed > 100)
                throw new ArgumentOutOfRangeException("iSpeed", iSpeed,
                     "Speed must be between -100 and 100.");
            
            connection.SendPTZ(ptzCommand, iSpeed, iPosition);
        }

        /// <summary>
        /// determines the cameos that are mapped on a certain channel
        /// </summary>
        /// <param name="iChannel"></param>
        /// <returns></returns>
        internal int[] GetCameosMappedToChannel(int iChannel)
        {
            List<int> cameos = new List<int>();

            CheckInOutSet("Video output not specified.");

            try
            {
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                DisplayConfiguration conf = output.GetDisplayConfiguration();

                // Cameo numbers 1 up to the output's channel count are checked. Example: if cameos
                // 1 and 2 both show channel 2, the result is {1, 2}. A channel shown nowhere gives
                // an empty array.
                for (int i = 0; i < output.Channels.Count; i++)
                {
                    int iCameoChannel = conf.get_CameoMapping((short)(i + 1));
                    if (iCameoChannel == iChannel)
                        cameos.Add(i + 1);
                }
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            return cameos.ToArray();
        }
        
        /// <summary>
        /// Get the channel associated to a cameo.
        /// Ignores sequences.
        /// </summary>
        /// <param name="iCameo"></param>
        /// <returns></returns>
        internal int GetChannelMappedToCameo(int iCameo)
        {
            CheckInOutSet("Video output not specified.");

            int channel;
            try
            {
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                DisplayConfiguration conf = output.GetDisplayConfiguration();

                // Returns the raw device mapping. A sequence running on the channel does not
                // change the number returned.
                channel = conf.get_CameoMapping((short)iCameo);
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }
            
            return channel;
        }
        
        protected override void DoReconnect(SharedDeviceProxy deviceProxyOld)
        {
            // After a base reconnect, the output and channel state are set up again with the same
            // output name.
            Initialize(true);
        }

        private void DecoderUniqueNumbersPool_Changed(object sender, UniqueNumberEventArgs e)
        {
            // Skipped while disconnected or before an output is chosen, so no device call is
            // attempted.
            if (!IsConnected || OutputNo == 0)
                return;

            RefreshChannelValues(DeviceProxyObject);

            // Only the first channel whose refreshed key matches gets an update. The update
            // carries the new unique number and the current cameo count.
            for (int channel = 1; channel <= _channelValues.Length; channel++)
            {
                if (_channelValues[channel - 1].CameraKey == e.CameraKey)
                {
                    OnDecoderStateChanged(new DecoderStateChangeEventArgs(e.UniqueNo.ToString(), 
                        channel, this.CameoCount));
                    return;
                }
            }
        }

        private void DeviceProxyObject_ConnectionStateChanged(object EventSource, ConnectResultEnum State)
        {
            // On termination all channel bookkeeping, sequences and PTZ state are reset, because
            // the device no longer shows anything this object set up. The running-sequences event
            // is raised once per channel while the loop clears them.
            if (State == ConnectionStateDisconnected)
            {
                _iChannelOn1stCameo = 0;
                _iLastSingleCameo = 0;
                
                for (int channel = 1; channel <= _channelValues.Length; channel++)
                {
                    _channelValues[channel - 1].JustConnected = false;
                    _channelValues[channel - 1].CameraKey = null;
                    _channelValues[channel - 1].Disconnect();
                    _channelValues[channel - 1].Sequence = TristateBoolean.NotTested;

                    CheckRunningSequences();
                }

                // The entries are cleared and nulled, but the array itself is kept, so later
                // CreateSequence calls reuse its size.
                if (_sequences != null)
                {
                    for (int i = 0; i < _sequences.Length; i++)
                    {
                        if (_sequences[i] != null)
                        {
                            _sequences[i].Clear();
                            _sequences[i] = null;
                        }
                    }
                }
                
                ActivePTZChannel = 0;

                DecoderStateChangeEventArgs args = new DecoderStateChangeEventArgs();

                args.Channel = 0;
                args.Camera = null;
                // CameoCount returns 1 without a device call when the device is not connected.
                args.CameoCount = CameoCount;

                OnDecoderStateChanged(args);
            }
            else if (State == ConnectionStateConnected)
            {
                // This Reconnect is necessary because the SDK does not create valid output and channel
                //  objects until after connecting.
                this.ReleaseChannelObjectReferences();
                this.Initialize(false);
            }
        }
        
        private void output_DisplayConfigurationChanged(DisplayConfiguration pDisplayConfiguration, Live.VideoOutput pVideoOutput)
        {
            DisplayLayout layout = pDisplayConfiguration.Layout;        // ActiveLayoutId only reliable property
            bool bLayoutIdKnown = false;

            // A layout ID missing from the supported layouts triggers a full reconnect wrapped in
            // BeforeReconnect and AfterReconnect events. A known ID only updates state and
            // notifies listeners.
            DisplayLayout[] layouts = SupportedLayouts;

            foreach (DisplayLayout lay in layouts)
            {
                if (lay.LayoutID == layout.LayoutID)
                {
                    bLayoutIdKnown = true;
                    break;
                }
            }

            if (!bLayoutIdKnown)
            {
                OnBeforeReconnect(new EventArgs());
                this.Reconnect(true);
                OnAfterReconnect(new ReconnectEventArgs(null, null, null));
            }
            else
            {
                // A multiview layout is remembered for LastMultiviewLayoutID, and the single-view
                // cameo is cleared. A single-view change keeps the cameo recorded by SwitchLayout.
                if (layout.CameoCount > 1)
                {
                    _iLastSingleCameo = 0;
                    _iLastMultiviewLayoutID = layout.LayoutID;
                }

                DecoderStateChangeEventArgs args = new DecoderStateChangeEventArgs();

                args.Channel = 0;
                args.Camera = null;
                args.CameoCount = layout.CameoCount;

                OnDecoderStateChanged(args);
            }
        }

        private void _channelEventHandlers_ChannelConnectionDisconnection(object sender, 
                                                                    ChannelConnectionDisconnectionEventArgs e)
        {
            // Forwards the device's channel event. The media session and the connection flag go
            // straight to the shared handling below.
            ChannelConnectionDisconnection(e.Channel, e.MS2, e.Connection);
        }
        
        private int RecognizeOutputNo(string sOutput)
        {
            int iOutput = 0;

            try
            {
                string sOutputOrg = sOutput;

                // Matching by device output name is tried first. Only when no name matches is a
                // number searched for in the text.
                iOutput = GetOutputNo(sOutput);

                if (iOutput == 0)
                {
                    // Characters are dropped from the front until the rest parses as an integer.
                    // Example: "Output 2" fails until "2" is left, giving output 2. Text with no
                    // trailing number gives 0, and that is rejected below.
                    for (string s = sOutputOrg.Trim(); s.Length > 0; s = s.Substring(1).Trim())
                    {
                        if (int.TryParse(s, out iOutput))
                            break;
                    }
                }

                if (iOutput == 0)
                {
                    throw new VSDKException(
                        string.Format(Resources.resVideoOutputNotAvailable, sOutput));
                }

                // Indexing the device output checks that the number exists. An ArgumentException
                // from it becomes the "output not available" error.
                Live.VideoOutput output = DeviceProxyObject.VideoOutputs[iOutput];
            }
            catch (ArgumentException)
            {
                throw new VSDKException(
                        string.Format(Resources.resVideoOutputNotAvailable, sOutput));
            }
            catch (VSDKException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }

            return iOutput;
        }
        
        private int GetOutputNo(string sOutput)
        {
            // Outputs are numbered from 1. Names are compared without regard to case, outputs
            // without a name are skipped, and 0 means no match.
            for (int i = 1; i <= DeviceProxyObject.VideoOutputs.Count; i++)
            {
                if (DeviceProxyObject.VideoOutputs[i].Name !=null && 
                        DeviceProxyObject.VideoOutputs[i].Name.ToLower() == sOutput.ToLower())
                    return i;
            }

            return 0;
        }
        
        private void RefreshChannelValues(Ixdalin.VideoSDK.GCALib.IDeviceProxy deviceProxy)
        {
            try
            {
                Live.VideoOutput output = deviceProxy.VideoOutputs[InOutIndex];
                Ixdalin.VideoSDK.GCALib.IVideoOutputChannels channels = output.Channels;

                for (int c = 0; c < channels.Count; c++)
                {
                    // Channels are read by their 1-based number and stored at c. A channel without
                    // a media session gets a null key. Otherwise the key is the session's
                    // SourceID, "@", and the IP taken from its SourceURL.
                    Live.VideoOutputChannel channel = channels[(short)(c + 1)];
                    Ixdalin.VideoSDK.GCALib.IMediaSession2 ms2 = (Ixdalin.VideoSDK.GCALib.IMediaSession2)channel.MediaSession;

                    if (ms2 == null)
                        _channelValues[c].CameraKey = null;
                    else
                        _channelValues[c].CameraKey = string.Format("{0}@{1}",
                             ms2.SourceID, VSDKCommon.GetIPFromConnectionString(ms2.SourceURL, false));
                }
            }
            catch (Exception e)
            {
                throw new VideoSDKException(e.Message);
            }
        }

        private int GetCameraUniqueNumber(string sKey)
        {
            // The pool is consulted first. Only when the key is unknown and a web service URL is
            // set is the service queried.
            if (DecoderUniqueNumbersPool.ContainsKey(sKey))
                return DecoderUniqueNumbersPool.Get(sKey);

            int iUniqueNo = 0;

            if (_sCameraConfigurationUrl != null)
            {
                string sUrl = string.Format("{0}?key={1}", _sCameraConfigurationUrl, sKey);
                WebClient webClient = new WebClient();
                try
                {
                    string sResult = webClient.DownloadString(sUrl);
                    XmlDocument sXmlDoc = new XmlDocument();
                    sXmlDoc.XmlResolver = null;
                    sXmlDoc.LoadXml(sResult);
                    // Reads the first UniqueNo element of the reply. Any failure, including a
                    // missing element or bad number, leaves 0.
                    var node = (XmlElement)sXmlDoc.GetElementsByTagName("UniqueNo")[0];
                    iUniqueNo = Convert.ToInt32(node.InnerText);
                }
                catch (Exception)
                {
                }
                // Only non-zero numbers are cached, so a key the service does not know is queried
                // again on every lookup.
                if (iUniqueNo != 0)
                    DecoderUniqueNumbersPool.Add(sKey, iUniqueNo);
            }
            return iUniqueNo;
        
        }
        
        private void UpdateCameraUniqueNumber(string sKey, string sCamera)
        {
            if (!DecoderUniqueNumbersPool.ContainsKey(sKey))
            {
                // Derives the unique number from the camera string through VSDKCommon. It is
                // stored only when non-zero and only when the key is not yet in the pool.
                int iUniqueNo = VSDKCommon.GetCameraUniqueNo(sCamera);
                if (iUniqueNo != 0)
                    DecoderUniqueNumbersPool.Add(sKey, iUniqueNo);
            }
        }

        private void SetEncoderForChannel(int iChannel, int iEncoder)
        {
            try
            {
                // Runs only with the stream-switch setting enabled and a known camera key for the
                // channel.
                if (MultiManager.Settings.GetSetting(Setting.switchStreamOnSwitchingSingleQuadView)
                    == "true" && _channelValues[iChannel - 1].CameraKey != null)
                {
                    CameraConnection connection = _channelValues[iChannel - 1].Connection;

                    if (connection == null || !connection.IsConnected)
                    {
                        // With no live connection, one is rebuilt from the key. The part after "@"
                        // supplies the IP and the part before it the camera. Example: key "3@host"
                        // gives camera "3" on "host", with the password of the live account.
                        string[] items = _channelValues[iChannel - 1].CameraKey.Split('@');
                        string sConnectionString = string.Format("live:{0}@{1}",
                            MultiManager.Accounts.GetPassword(Account.BVIP_live), items[1]);

                        connection = new CameraConnection(sConnectionString, items[0]);
                        _channelValues[iChannel - 1].Connection = connection;
                    }
                    
                    if (connection.IsConnected)
                    {
                        StreamParameters streamParameters = connection.StreamParams;
                            
                        streamParameters.Encoder = iEncoder;
                        connection.StreamParams = streamParameters;

                        // JustConnected is set before reconnecting with the new encoder, so the
                        // resulting device callback is not taken as an outside change.
                        _channelValues[iChannel - 1].JustConnected = true;
                        Live.VideoOutput output = DeviceProxyObject.VideoOutputs[InOutIndex];
                        output.Channels[(short)iChannel].ConnectTo(connection.VideoStream,
                            connection.StreamParams.AudioChannelFlag);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// MethodImplOptions.Synchronized makes calls on the same instance run one at a time,
        /// whether they come from device callbacks or from the disconnect methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void ChannelConnectionDisconnection(int iChannel, Ixdalin.VideoSDK.GCALib.IMediaSession2 ms2, bool bConnection)
        {
            string sSourceID = null;
            string sSourceURL = null;
            
            if (ms2 != null)
            {
                sSourceID = ms2.SourceID;
                sSourceURL = ms2.SourceURL;
            }
            
            string sCameraKey = null;
            // The key is built from the IP extracted from the SourceURL, as in RefreshChannelValues.
            if (bConnection && ms2 != null)
                sCameraKey = string.Format("{0}@{1}", sSourceID, VSDKCommon.GetIPFromConnectionString(sSourceURL, false));

            // An unexpected event resets the channel: PTZ released, new key stored (null on
            // disconnection), connection dropped and sequence removed. A connection report while
            // JustConnected is set is the answer to this object's own request, so only the flag is
            // cleared. A disconnection report while a connection is pending is ignored without an
            // event.
            if (_channelValues[iChannel - 1].JustConnected == false)
            {
                if (iChannel == _iPTZChannel)
                    this.ActivePTZChannel = 0;
            
                _channelValues[iChannel - 1].CameraKey = sCameraKey;
                _channelValues[iChannel - 1].Disconnect();
                _channelValues[iChannel - 1].Sequence = TristateBoolean.NotTested;
               
                if (_sequences != null && _sequences[iChannel - 1] != null)
                {
                    _sequences[iChannel - 1].Clear();
                    _sequences[iChannel - 1] = null;

                    CheckRunningSequences();
                }
            }
            else if (bConnection)
                _channelValues[iChannel - 1].JustConnected = false;
            else
                return;
            
            DecoderStateChangeEventArgs args = new DecoderStateChangeEventArgs();
           
            args.Channel = iChannel;
            
            // The camera is reported as its unique number when one is known, otherwise as the
            // abbreviation, and as null for a disconnection.
            if (sCameraKey == null)
                args.Camera = null;
            else
            {
                int iUniqueNo = GetCameraUniqueNumber(sCameraKey);
                if (iUniqueNo != 0)
                    args.Camera = iUniqueNo.ToString();
                else
                    args.Camera = _channelValues[iChannel - 1].CameraAbbreviation;
            }

            OnDecoderStateChanged(args);
            
        }

        private void CheckRunningSequences()
        {
            // SequencesRunning is true as soon as any channel has Sequence True. The event is
            // raised on every call, also when the answer is false.
            SequencesRunningEventArgs args = new SequencesRunningEventArgs();

            foreach (var channel in _channelValues)
            {
                if (channel.Sequence == TristateBoolean.True)
                {
                    args.SequencesRunning = true;
                    break;
                }
            }

            OnSequenceRunning(args);
        }

        private void OnDecoderStateChanged(DecoderStateChangeEventArgs e)
        {
            if (DecoderStateChangeEvent != null)
                DecoderStateChangeEvent(this, e);
        }

        private void OnActivePTZChanged(ActivePTZChangeEventArgs e)
        {
            if (ActivePTZChangeEvent != null)
                ActivePTZChangeEvent(this, e);
        }

        private void OnSequenceRunning(SequencesRunningEventArgs e)
        {
            if (SequencesRunningEvent != null)
                SequencesRunningEvent(this, e);
        }

        private void WriteLogLine(string sText)
        {
            StreamWriter oStreamWriter = new StreamWriter(@"c:\DecoderController.log", true);

            oStreamWriter.WriteLine("{0}:\t{1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss fff"), sText);

            oStreamWriter.Close();
        }
    }
}
