using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows;
using System.Windows.Markup;

using System.IO;

using Ixdalin.VideoEngine.VSDKPTZModels;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// This is the central class of a VideoSDK application.
    /// A <strong>CameoController</strong> object creates and initializes objects to handle live video,
    /// archive video, and some more aspects.
    /// </summary>
    internal class CameoController : IBaseController
    {
        #region fields

        // child controllers
        private LiveController _liveController;
        private ArchiveController _archiveController;

        // playing mode
        private PlayingMode _playingMode;

        // digital zoom
        private Rectangle _rectDigitalZoom;

        private FeatureType _featureType;

        #endregion

        #region events

        public event ConnectEventHandler Connected;		// one step closer to Ixdalin.VideoSDK.CameoLib.CameoController.Connected

        public event System.EventHandler BeforeReconnect;	// this events tells you, that your VSDK application
        // should stop media processing on the current connection
        // BEFORE the new connection is being established

        public event ReconnectEventHandler AfterReconnect;	// this events tells you, that your VSDK application
        // should resume media processing AFTER a new connection
        // has been established

        internal event ToggleEventHandler MotionDetectorSupported;
        internal event ToggleEventHandler MotionDetectorSet;

        internal event ProgressEventHandler MediaRecordingProgress;
        internal event MediaRecordingStopppedEventHandler MediaRecordingStopped;

        internal event CGICompletedEventHandler CGICompleted;

        internal event LicenseCheckedEventHandler LicenseCheckFailed;

        #endregion

        #region constructor

        internal CameoController()
        {
            // create objects
            _liveController = new LiveController();
            _archiveController = new ArchiveController();
            _liveController.BeforeReconnect += new EventHandler(_liveController_BeforeReconnect);
            _liveController.AfterReconnect += new ReconnectEventHandler(_liveController_AfterReconnect);
            _liveController.MotionDetectorSupported += new ToggleEventHandler(_liveController_MotioDetectorSupported);
            _liveController.MotionDetectorSet += new ToggleEventHandler(_liveController_MotionDetectorSet);
            _archiveController.BeforeReconnect += new EventHandler(_archiveController_BeforeReconnect);
            _archiveController.AfterReconnect += new ReconnectEventHandler(_archiveController_AfterReconnect);
            _archiveController.MotionDetectorSupported += new ToggleEventHandler(_archiveController_MotioDetectorSupported);
            _archiveController.MotionDetectorSet += new ToggleEventHandler(_archiveController_MotionDetectorSet);
            _playingMode = PlayingMode.NotSet;
            // The digital zoom window is kept on a 0..1000 scale in both axes, so the full frame
            // (0, 0, 1000, 1000) means no zoom.
            _rectDigitalZoom = new Rectangle(0, 0, 1000, 1000);
            _featureType = FeatureType.Unknown;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets device proxy object for connection.
        /// </summary>
        public SharedDeviceProxy DeviceProxyObject
        {
            get
            {
                if (CurrentController == null)
                {
                    return null;
                }

                return CurrentController.DeviceProxyObject;
            }
        }

        public DeviceSubType SubType
        {
            get
            {
                if (CurrentController == null)
                {
                    return DeviceSubType.Unknown;
                }

                return CurrentController.SubType;
            }
        }

        /// <summary>
        /// Gets used Connection String.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (CurrentController == null)
                {
                    return null;
                }

                return CurrentController.ConnectionString;
            }
        }

        /// <summary>
        /// Gets used Camera IP.
        /// </summary>
        public string IP
        {
            get
            {
                if (CurrentController == null)
                {
                    return null;
                }

                return CurrentController.IP;
            }
        }

        /// <summary>
        /// Indicates whether a camera connection is open.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (CurrentController == null)
                {
                    return false;
                }

                return CurrentController.IsConnected;
            }
        }

		/// <summary>
		/// Defines who has PTZ priority.
		/// </summary>
        public TristateBoolean HasPTZPriority
		{
			get
			{
                if (_playingMode != PlayingMode.Live)
                {
                    return TristateBoolean.NotTested;
                }

                return _liveController.HasPTZPriority;
            }
            set
            {
                if (_playingMode == PlayingMode.Live)
                {
                    _liveController.HasPTZPriority = value;
                }
            }
        }

        internal int CameraNo
        {
            get
            {
                if (_playingMode != PlayingMode.Live)
                    return 0;

                return _liveController.CameraNo;
            }
        }

        internal int TrackId
        {
            get
            {
                if (_playingMode != PlayingMode.Archive)
                    return -1;

                return _archiveController.TrackId;
            }
        }

        internal string TrackName
        {
            get
            {
                if (_playingMode != PlayingMode.Archive)
                    return null;

                return _archiveController.TrackName;
            }
        }

        /// <summary>
        /// Gets or sets the selected encoder (1-based).
        /// </summary>
        internal int Encoder
        {
            get
            {
                if (_playingMode != PlayingMode.Live)
                    return 0;

                return _liveController.Encoder;
            }
            set
            {
                if (_playingMode != PlayingMode.Live)
                    return;

                _liveController.Encoder = value;
            }
        }

        /// <summary>
        /// Indicates whether VCA is turned on or off.
        /// </summary>
        internal bool MotionDetector
        {
            get
            {
                if (_playingMode == PlayingMode.NotSet)
                    return false;

                return CurrentController.MotionDetector;
            }
            set
            {
                if (_playingMode == PlayingMode.NotSet)
                    throw new Exception("No playing mode (live / archive) set.");

                CurrentController.MotionDetector = value;
            }
        }

        /// <summary>
        /// Indicates whether key frame mode is turned on or off.
        /// </summary>
        internal bool KeyFrameMode
        {
            get
            {
                if (_playingMode == PlayingMode.NotSet)
                    return false;

                return CurrentController.KeyFrameMode;
            }
            set
            {
                if (_playingMode == PlayingMode.NotSet)
                    throw new Exception("No playing mode (live / archive) set.");

                CurrentController.KeyFrameMode = value;
            }
        }

        /// <summary>
        /// Indicates to preferred data streaming protocol.
        /// </summary>
        /// <remarks>
        /// Streaming over WebSocket is only available when using Configuration Manager 6.2
        /// or a newer application.
        /// </remarks>
        internal StreamingProtocol Protocol
        {
            get
            {
                if (_playingMode == PlayingMode.NotSet)
                    return StreamingProtocol.NotSet;

                return CurrentController.Protocol;
            }
            set
            {
                if (_playingMode == PlayingMode.NotSet)
                    throw new Exception("No playing mode (live / archive) set.");

                CurrentController.Protocol = value;
            }
        }

        internal PTZValues PTZParams
        {
            get
            {
                if (_playingMode != PlayingMode.Live)
                    return new PTZValues();

                return _liveController.PTZParams;
            }
        }

        internal PlayingMode CurrentPlayingMode
        {
            get
            {
                return _playingMode;
            }
        }

        /// <summary>
        /// Indicates whether timeline is used.
        /// </summary>
        internal bool IsTimelineSynchronized
        {
            get
            {
                return _playingMode == PlayingMode.Archive &&
                    _archiveController.UsingTimeline == TristateBoolean.True;
            }
        }

        /// <summary>
        /// Indicates whether archive data is ready.
        /// </summary>
        internal bool ArchiveReady
        {
            get
            {
                if (_playingMode != PlayingMode.Archive)
                    return false;

                return _archiveController.ArchiveReady;
            }
        }

        /// <summary>
        /// Indicates whether audio is supported.
        /// </summary>
        internal bool SupportsAudio
        {
            get
            {
                if (_playingMode == PlayingMode.NotSet)
                    return false;

                return CurrentController.SupportsAudio;
            }
        }

        /// <summary>
        /// Indicates whether two-way-audio is supported.
        /// </summary>
        internal bool SupportsMicrophone
        {
            get
            {
                if (_playingMode != PlayingMode.Live)
                    return false;

                return _liveController.SupportsMicrophone;
            }
        }

        /// <summary>
        /// Indicates whether VCA is supported.
        /// </summary>
        internal bool SupportsMotionDetector
        {
            get
            {
                if (_playingMode == PlayingMode.NotSet)
                    return false;

                return CurrentController.SupportsMotionDetector;
            }
        }

        internal bool Audio
        {
            get
            {
                if (_playingMode == PlayingMode.NotSet)
                    return false;

                return CurrentController.Audio;
            }
            set
            {
                if (_playingMode == PlayingMode.NotSet)
                    return;

                CurrentController.Audio = value;
            }
        }

        internal bool Microphone
        {
            get
            {
                if (_playingMode != PlayingMode.Live)
                    return false;

                return _liveController.Microphone;
            }
            set
            {
                if (_playingMode != PlayingMode.Live)
                    return;

                _liveController.Microphone = value;
            }
        }

        internal bool IsPTZ
        {
            get
            {
                if (_playingMode != PlayingMode.Live)
                    return false;

                return _liveController.IsPTZ;
            }
        }

        internal StringCollection StreamsFormatted
        {
            get
            {
                if (_playingMode != PlayingMode.Live)
                    return new StringCollection();

                return _liveController.StreamsFormatted;
            }
        }

        internal StringCollection RecordsFormatted
        {
            get
            {
                if (_playingMode != PlayingMode.Archive)
                    return new StringCollection();

                return _archiveController.RecordsFormatted;
            }
        }

        internal StringCollection TracksFormatted
        {
            get
            {
                if (_playingMode != PlayingMode.Archive)
                    return new StringCollection();

                return _archiveController.TracksFormatted;
            }
        }

        internal DateTime PlaybackTime
        {
            get
            {
                if (_playingMode != PlayingMode.Archive)
                    return DateTime.MinValue;

                return _archiveController.PlaybackTime;
            }
        }

        internal int DigitalZoom
        {
            get
            {
                // 1000 / rectWindow.Width = iZoom
                return Convert.ToInt32(1000 / _rectDigitalZoom.Width);
            }
        }

        internal Rectangle DigitalZoomParameters
        {
            get
            {
                return _rectDigitalZoom;
            }
        }

        internal FeatureType DistinctFeatureType
        {
            get
            {
                return _featureType;
            }

            set
            {
                _featureType = value;
            }
        }

        /// <summary>
        /// Live and Archive modes pick their controller directly; with no mode set, whichever child
        /// already holds a device proxy is used, live first, so queries still work between Connect
        /// and the first stream request. Returns null when neither has a proxy or after Disconnect
        /// has nulled both children.
        /// </summary>
        private BaseVideoController CurrentController
        {
            get
            {
                switch (_playingMode)
                {
                    case PlayingMode.Live:
                        return _liveController;

                    case PlayingMode.Archive:
                        return _archiveController;

                    default:
                        if (_liveController != null && _liveController.DeviceProxyObject != null)
                        {
                            return _liveController;
                        }
                        if (_archiveController != null && _archiveController.DeviceProxyObject != null)
                        {
                            return _archiveController;
                        }

                        return null;
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Connects synchronously to an IP device for live or archive use.
        /// </summary>
        /// <remarks>
        /// Make sure that FORCESHUT is properly set in the connection string.
        /// Each IP device offers a limited amount of MPEG-4 streams for concurrent connections.
        /// If the limit is reached during a connection attempt, the connection to the oldest
        /// of those concurrent connections being used by VideoSDK is terminated.
        /// With FORCESHUT=false, the current connection is not terminated and an UNAVAILABLE-error
        /// is returned.
        /// In contrast, the Server Package can not handle FORCESHUT=false. On the other hand,
        /// a CameoController object will force a server to terminate connections.
        /// </remarks>
        /// <param name="sConnectionString">The connectoin string for the connection.</param>
        /// <param name="sProgID">The user's == program's ID.</param>
        public void Connect(string sConnectionString, string sProgID)
        {
			_liveController.Connect(sConnectionString, sProgID);
        }

        public void Connect(SharedDeviceProxy deviceProxy)
        {
            _liveController.Connect(deviceProxy);
        }

        /// <summary>
        /// Connects asynchronously to an IP device for live or archive use, populating certain device metadata.
        /// The <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Connected"/> event is fired when the camera
        /// has been succesfully connected, one can then utilize <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.SubType"/>
        /// and <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.DeviceProxyObject.DeviceInfo"/> respectively.
        /// </summary>
        /// <param name="sConnectionString">The connection string for the connection</param>
        /// <param name="sProgID">The user's program name identifier</param>
        public void ConnectAsync(string sConnectionString, string sProgID)
        {
            // The handler is attached before the call so that a Connected event raised during
            // ConnectAsync is not lost. It detaches itself when the event fires.
            _liveController.Connected += new ConnectEventHandler(_liveController_Connected);
            try
            {
                _liveController.ConnectAsync(sConnectionString, sProgID);
            }
            catch (Exception e)
            {
                // Detaching on failure keeps a later ConnectAsync from adding a second
                // subscription, which would raise Connected twice.
                _liveController.Connected -= new ConnectEventHandler(_liveController_Connected);
                // Rethrowing the caught variable resets the exception's stack trace to this
                // method.
                throw e;
            }
        }

        /// <summary>
        /// Disconnects live or archive connection.
        /// </summary>
        public void Disconnect()
        {
            // Teardown runs once a playing mode has been set or a child holds a device proxy, so
            // a connection that never requested a stream is closed too. A controller that never
            // connected keeps both children and their subscriptions.
            if (_playingMode != PlayingMode.NotSet || CurrentController != null)
            {
                // The mode is cleared first so that properties read during the disconnects below
                // take their NotSet fallbacks and do not route to a controller being torn down.
                _playingMode = PlayingMode.NotSet;
                _archiveController.Disconnect();
                _liveController.Disconnect();

                _liveController.BeforeReconnect -= new System.EventHandler(_liveController_BeforeReconnect);
                _liveController.AfterReconnect -= new ReconnectEventHandler(_liveController_AfterReconnect);
                _liveController.MotionDetectorSupported -= new ToggleEventHandler(_liveController_MotioDetectorSupported);
                _liveController.MotionDetectorSet -= new ToggleEventHandler(_liveController_MotionDetectorSet);
                _archiveController.BeforeReconnect -= new System.EventHandler(_archiveController_BeforeReconnect);
                _archiveController.AfterReconnect -= new ReconnectEventHandler(_archiveController_AfterReconnect);
                _archiveController.MotionDetectorSupported -= new ToggleEventHandler(_archiveController_MotioDetectorSupported);
                _archiveController.MotionDetectorSet -= new ToggleEventHandler(_archiveController_MotionDetectorSet);

                // After this both children are null and nothing recreates them, so the instance
                // cannot connect again. Live-only members such as Connect or CreateArchive will
                // throw NullReferenceException, while guarded members return their NotSet
                // defaults.
                _archiveController = null;
                _liveController = null;
            }
        }
        
		#region live

        /// <summary>
        /// Creates archive object.
        /// </summary>
        /// <param name="sCamera">Camera name.</param>
        /// <param name="sArchiveSourceUrl">"Device Monitor" name.    </param>
        internal void CreateArchive(string sCamera, string sArchiveSourceUrl)
        {
            // The archive side takes over the live connection's device proxy before the live side
            // disconnects; reversing the order would hand over a proxy that may no longer be
            // connected.
            _archiveController.Connect(_liveController.DeviceProxyObject);
            _liveController.Disconnect();
            // The mode switches before CreateArchive so that CurrentController and the
            // archive-only guards already resolve to the archive controller.
            _playingMode = PlayingMode.Archive;
            _archiveController.CreateArchive(sCamera, sArchiveSourceUrl);
        }

		/// <summary>
		/// Fills the list of records for built-in timeline playback.
		/// </summary>
		/// <param name="iYearsAgo">Search for Records in the last n years. Specify 0 for no search restrictions.</param>
		internal void SearchRecords(int iYearsAgo)
		{
			if (_playingMode != PlayingMode.Archive)
				return;

			_archiveController.SearchRecords(iYearsAgo);
        }

        /// <summary>
        /// The DataStreas is started and returned.
        /// </summary>
        /// <param name="sCamera"></param>
        /// <returns>Started Data Stream</returns>
        internal DataStream GetLiveVideoStream(string sCamera)
        {
            // Requesting a live stream is what sets Live mode. Until then the Live-only members
            // below return their defaults.
            _playingMode = PlayingMode.Live;
            return _liveController.GetLiveVideoStream(sCamera);
        }

        #endregion

        #region archive

        /// <summary>
        ///  The datastream is returned but not started.
        ///  It has to be started manually by calling Start().
        ///  The timeline object is used (playback-random accessed).
        /// </summary>
        /// <param name="playbackController"></param>
        /// <returns>The Datastream</returns>
        internal DataStream GetArchiveVideoStreamTimeline(PlaybackController playbackController)
        {
            if (_playingMode != PlayingMode.Archive)
                return null;

            return _archiveController.GetArchiveVideoStreamTimeline(playbackController);
        }
        
        /// <summary>
        /// The Datastream is returned but not started.
        /// It has to be started manually by calling Start().
        /// The start date is calculated by the specified seconds back.
        /// </summary>
        /// <param name="iSecondsBack"></param>
        /// <returns></returns>
        internal DataStream GetArchiveVideoStreamBack(int iSecondsBack)
        {
            if (_playingMode != PlayingMode.Archive)
                return null;

            return _archiveController.GetArchiveVideoStreamBack(iSecondsBack);
        }

        /// <summary>
        /// The Datastream is returned but not started.
        /// It has to be started manually by calling Start().
        /// The specified Date/Time is used a start date.
        /// </summary>
        /// <param name="dtStart"></param>
        /// <returns></returns>
        internal DataStream GetArchiveVideoStreamDateTime(DateTime dtStart)
        {
            if (_playingMode != PlayingMode.Archive)
                return null;

            return _archiveController.GetArchiveVideoStreamDateTime(dtStart);
        }

        /// <summary>
        /// The DataStream is returned but not started.
        /// It has to be started manually by calling Start().
        /// The specified record number is used as start.
        /// </summary>
        /// <param name="iRecord"></param>
        /// <returns></returns>
        internal DataStream GetArchiveVideoStreamRecord(int iRecord)
        {
            if (_playingMode != PlayingMode.Archive)
                return null;

            return _archiveController.GetArchiveVideoStreamRecord(iRecord);
        }

		/// <summary>
		/// Starts archve playback after
		/// <see cref="Ixdalin.VideoSDK.Live.DataStream.ArchiveReady" />.
		/// </summary>
        /// <returns></returns>
        internal DataStream GetArchiveVideoStreamAsync()
        {
            if (_playingMode != PlayingMode.Archive)
                return null;

            return _archiveController.GetArchiveVideoStreamAsync();
        }

        internal DateTime GetPreviousArchiveMark(DateTime dtSearch)
        {
            if (_playingMode != PlayingMode.Archive)
                return DateTime.MinValue;

            return _archiveController.GetPreviousArchiveMark(dtSearch);
        }

        internal DateTime GetNextArchiveMark(DateTime dtSearch)
        {
            if (_playingMode != PlayingMode.Archive)
                return DateTime.MinValue;

            return _archiveController.GetNextArchiveMark(dtSearch);
        }

        internal DateTime GetRecordStart(int iRecord)
        {
            if (_playingMode != PlayingMode.Archive)
                return DateTime.MinValue;

            return _archiveController.GetRecordStart(iRecord);
        }

        #endregion

        internal void StartMediaRecording(String sFilePath, int iFileSizeLimitKB, DateTime dtStart, DateTime dtEnd)
		{
            if (_playingMode == PlayingMode.NotSet)
                throw new Exception("No playing mode (live / archive) set.");
            
            // Progress and stop events are forwarded only for archive recordings. A live recording
            // raises no MediaRecordingProgress or MediaRecordingStopped through this class.
            if (_playingMode == PlayingMode.Archive)
            {
                CurrentController.MediaRecordingProgress += new ProgressEventHandler(_archiveController_MediaRecordingProgress);
                CurrentController.MediaRecordingStopped += new MediaRecordingStopppedEventHandler(_archiveController_MediaRecordingStopped);
            }

            try
            {
                CurrentController.StartMediaRecording(sFilePath, iFileSizeLimitKB, dtStart, dtEnd);
            }
            catch (Exception e)
            {
                // Detaching on failure keeps a later recording attempt from forwarding each event
                // twice.
                if (_playingMode == PlayingMode.Archive)
                {
                    CurrentController.MediaRecordingProgress -= new ProgressEventHandler(_archiveController_MediaRecordingProgress);
                    CurrentController.MediaRecordingStopped -= new MediaRecordingStopppedEventHandler(_archiveController_MediaRecordingStopped);
                }
                throw (e);
            }
		}

        internal void StopMediaRecording()
		{
            // This throws NullReferenceException if no controller resolves, for example after
            // Disconnect.
            CurrentController.StopMediaRecording();
		}

		/// <summary>
		/// Sends a new PTZ command to a live controller.
		/// </summary>
		/// <param name="ptzValues">PTZ settings.</param>
        internal void TogglePTZ(PTZValues ptzValues)
        {
            if (_playingMode != PlayingMode.Live)
                throw new Exception("PTZ is only possible in live mode.");

            _liveController.TogglePTZ(ptzValues);
        }

        /// <summary>
        /// Sends a new PTZ command to a live controller.
        /// </summary>
        /// <param name="ptzCommand">PTZ command.</param>
        /// <param name="iSpeed">PTZ speed.</param>
        /// <param name="iPosition">Preset position.</param>
        internal void SendPTZ(PTZCommand ptzCommand, int iSpeed, int iPosition)
        {
            if (_playingMode != PlayingMode.Live)
                throw new Exception("PTZ is only possible in live mode.");

            _liveController.SendPTZ(ptzCommand, iSpeed, iPosition);
        }

        internal void SetPendingLeaseTime()
        {
            if (_playingMode != PlayingMode.Live)
                throw new Exception("PTZ is only possible in live mode.");

            _liveController.SetPendingLeaseTime();
        }

        /// <summary>
        /// Pass a VcaConfig object to configure the next VCA session.
        /// </summary>
        /// <param name="vcaConfig">Object containing VCA configuration.</param>
        internal void InitializeVcaConfig(VcaConfig vcaConfig)
        {
            if (_playingMode == PlayingMode.NotSet)
                return;

            CurrentController.InitializeVcaConfig(vcaConfig);
        }

		/// <summary>
		/// Set parameters for calculation of digital zoom.
		/// </summary>
		/// <param name="iX">X-value of upper left corner.</param>
		/// <param name="iY">Y-value of upper left corner.</param>
		/// <param name="iWidth">Width of zoomed area.</param>
		/// <param name="iHeight">Height of zommed area.</param>
		internal void SetDigitalZoomParameters(int iX, int iY, int iWidth, int iHeight)
		{
			// No range check is made here; a zero width passed in makes DigitalZoom throw on its
			// next read.
			_rectDigitalZoom = new Rectangle(iX, iY, iWidth, iHeight);
        }

		#region data transfer

		#region cgi

		/// <summary>
		/// This method transmits a CGI command to the device.
        /// If transfer is not successfull, exception is thrown.
		/// </summary>
		/// <param name="sUrl">CGI URL.</param>
		internal void SendCGICommand(string sUrl)
		{
            if (_playingMode == PlayingMode.NotSet)
                return;

            // The completion handler is attached before sending, since the reply may arrive before
            // SendCGICommand returns. It is removed when the command is refused or throws;
            // otherwise it detaches itself on completion.
            CurrentController.CGICompleted += new CGICompletedEventHandler(_controller_CGICompleted);
            try
            {
                bool isAllowed = CurrentController.SendCGICommand(sUrl);
                // A refused command raises no CGICompleted, so the handler would otherwise stay
                // attached and double up on the next command.
                if (!isAllowed)
                {
                    CurrentController.CGICompleted -= new CGICompletedEventHandler(_controller_CGICompleted);
                }
            }
            catch (Exception e)
            {
                CurrentController.CGICompleted -= new CGICompletedEventHandler(_controller_CGICompleted);
                throw (e);
            }
		}

		#endregion

		#endregion

        internal void CheckLicenseForAdditionalFeatures(CodingEnum coding)
        {
            if (_playingMode == PlayingMode.Live)
            {
                // A new subscription is added on every call and removed only when a check result
                // arrives, so overlapping checks forward the same result more than once.
                _liveController.LicenseChecked += new LicenseCheckedEventHandler(_liveController_LicenseChecked);
                // The check uses the feature type set through DistinctFeatureType, which is
                // Unknown by default.
                _liveController.CheckLicenseForAdditionalFeatures(coding, _featureType);
            }
        }

        /// <summary>
        /// Updates the stream descriptions of the live connection for the given coding and resolution.
        /// </summary>
        internal void UpdateStreamText(CodingEnum coding, int[] iVideoResolution)
        {
            if (_playingMode != PlayingMode.Live)
                return;

            _liveController.UpdateStreamText(coding, iVideoResolution);
        }

        #endregion

        #region event handling

        private void _liveController_Connected(object sender, ConnectEventArgs e)
        {
            _liveController.Connected -= new ConnectEventHandler(_liveController_Connected);
            OnConnected(e);
        }

        private void _liveController_BeforeReconnect(object sender, EventArgs e)
        {
            OnBeforeReconnect(e);
        }

        private void _liveController_AfterReconnect(object sender, ReconnectEventArgs e)
        {
            OnAfterReconnect(e);
        }

        private void _archiveController_BeforeReconnect(object sender, EventArgs e)
        {
            OnBeforeReconnect(e);
        }

        private void _archiveController_AfterReconnect(object sender, ReconnectEventArgs e)
        {
            OnAfterReconnect(e);
        }

        private void _archiveController_MotioDetectorSupported(object sender, ToggleEventArgs e)
        {
            OnMotionDetectorSupported(e);
        }

        private void _liveController_MotioDetectorSupported(object sender, ToggleEventArgs e)
        {
            OnMotionDetectorSupported(e);
        }

        private void _liveController_MotionDetectorSet(object sender, ToggleEventArgs e)
        {
            OnMotionDetectorSet(e);
        }

        private void _archiveController_MotionDetectorSet(object sender, ToggleEventArgs e)
        {
            OnMotionDetectorSet(e);
        }

        private void _archiveController_MediaRecordingProgress(object sender, ProgressEventArgs e)
        {
            // The handler stays attached through progress updates and detaches on completion (100)
            // or failure; the final event is still forwarded.
            if (e.Progress == 100 || e.Failed)
            {
                // The controller may already have been nulled by Disconnect; in that case the
                // final progress event is dropped, not forwarded.
                if (_archiveController == null)
                {
                    return;
                }

                _archiveController.MediaRecordingProgress -= new ProgressEventHandler(_archiveController_MediaRecordingProgress);
            }

            OnMediaRecordingProgress(e);
        }

        private void _archiveController_MediaRecordingStopped(object sender, MediaRecordingStopppedEventArgs e)
        {
            // After Disconnect the stop notification is dropped and not forwarded.
            if (_archiveController == null)
            {
                return;
            }

            _archiveController.MediaRecordingStopped -= new MediaRecordingStopppedEventHandler(_archiveController_MediaRecordingStopped);
            OnMediaRecordingStopped(e);
        }

        private void _controller_CGICompleted(object sender, CGICompletedEventArgs e)
        {
            // The handler is removed from whichever controller is current now. If the mode changed
            // while the command was in flight, this is not the controller it was attached to.
            if (CurrentController == null)
            {
                return;
            }

            CurrentController.CGICompleted -= new CGICompletedEventHandler(_controller_CGICompleted);
            OnCGICompleted(e);
        }

        private void _liveController_LicenseChecked(object sender, LicenseCheckedEventArgs e)
        {
            if (_liveController == null)
            {
                return;
            }

            _liveController.LicenseChecked -= new LicenseCheckedEventHandler(_liveController_LicenseChecked);

            if (!e.OK)
            {
                OnLicenseCheckFailed(e);
            }
        }

        private void OnConnected(ConnectEventArgs e)
        {
            // The null check and the raise read the event field separately, so an unsubscribe on
            // another thread between them can cause a NullReferenceException.
            if (Connected != null)
                // raise event
                Connected(this, e);
        }

        private void OnBeforeReconnect(EventArgs e)
        {
            if (BeforeReconnect != null)
                // raise event
                BeforeReconnect(this, e);
        }
        
        private void OnAfterReconnect(ReconnectEventArgs e)
        {
            if (AfterReconnect != null)
                // raise event
                AfterReconnect(this, e);
        }

        private void OnMotionDetectorSupported(ToggleEventArgs e)
        {
            if (MotionDetectorSupported != null)
                // raise event
                MotionDetectorSupported(this, e);
        }

        private void OnMotionDetectorSet(ToggleEventArgs e)
        {
            if (MotionDetectorSet != null)
                // raise event
                MotionDetectorSet(this, e);
        }

        private void OnMediaRecordingProgress(ProgressEventArgs e)
        {
            if (MediaRecordingProgress != null)
                // raise event
                MediaRecordingProgress(this, e);
        }

        private void OnMediaRecordingStopped(MediaRecordingStopppedEventArgs e)
        {
            if (MediaRecordingStopped != null)
                // raise event
                MediaRecordingStopped(this, e);
        }

        private void OnCGICompleted(CGICompletedEventArgs e)
        {
            if (CGICompleted != null)
                // raise event
                CGICompleted(this, e);
        }

        private void OnLicenseCheckFailed(LicenseCheckedEventArgs e)
        {
            if (LicenseCheckFailed != null)
                // raise event
                LicenseCheckFailed(this, e);
        }

        #endregion

        #region log

        /// <summary>
        /// Write a string to a log file.
        /// </summary>
        /// <param name="sText"></param>
        private void WriteLogLine(string sText)
        {
            try
            {
                // The writer opens in append mode, and only IOException is swallowed. Other
                // failures, such as missing access rights, propagate to the caller.
                StreamWriter swLog = new StreamWriter(@"c:\S3K_Logging\VideoEngine\CameoController.log", true);
                try
                {
                    swLog.WriteLine(string.Format("{0}:\t{1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss fff"), sText));
                }
                finally
                {
                    // Closed also when WriteLine throws, so the file handle is not left open.
                    swLog.Close();
                }
            }
            catch (IOException)
            {
            }
        }

        #endregion
    }
}
