using System;
using System.Linq;
using System.Text;
using System.Windows.Interop;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.AudioLib;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal abstract class BaseVideoController : BaseController
    {
        private bool _bMotionDetector  = false;
        private bool _bAudio           = false;

        private DataStream _audioStream = null;

        private MediaFileWriterClass _mfWriter = null;

        /// <summary>
        /// Event handler for telling the external world that we can support motion detector
        /// </summary>
        internal event ToggleEventHandler MotionDetectorSupported;

        /// <summary>
        /// Event handler for telling the external world that motion detector has been set succesfully
        /// </summary>
        internal event ToggleEventHandler MotionDetectorSet;

        /// <summary>
        /// Event handler for talking the external world that
        /// something has happened to the media recording
        /// </summary>
        internal event ProgressEventHandler MediaRecordingProgress;

        /// <summary>
        /// Event handler for telling the external world that recording has stopped and what the reason was
        /// </summary>
        internal event MediaRecordingStopppedEventHandler MediaRecordingStopped;

        /// <summary>
        /// Event handler for completed CGI requests.
        /// </summary>
        internal event CGICompletedEventHandler CGICompleted;

        /// <summary>
        /// Constructor
        /// </summary>
        internal BaseVideoController()
        {
        }

        /// <summary>
        /// Returns true if this is controller is valid to be applied to a cell
        /// </summary>
        /// <returns></returns>
        protected abstract bool IsValid();
        internal virtual bool MotionDetector
        {
            get
            {
                return _bMotionDetector;
            }
            set
            {
                // Check
                CheckValid();

                // If we don't support motion detector, just ignore (this might happen if we do ContainerController.MotionDetector = true)
                if (GetMotionDetectorSupported() != TristateBoolean.True)
                {
                    return;
                }

                // No action needed
                if (value == _bMotionDetector)
                {
                    return;
                }

                // Motion detection is switched on by reconnect only when other controllers share
                // this device proxy; switching it off, or a proxy used by this controller alone,
                // is applied in place without touching the connection.
                bool bReconnect = (value && DeviceProxyObject.RefCount > 1);
                if (bReconnect)
                {
                    // Change parameter
                    CameoState cameoState = GetCameoState();
                    cameoState.MotionDetector = value;

                    // Save information needed for RaiseAfterReconnectEvent
                    string sConnectionString = this.DeviceProxyObject.ConnectionString;
                    string sUniqueID = this.DeviceProxyObject.UniqueID;
                    PlaybackController pbController = this.GetCurrentPlaybackController();

                    // Make the actual change by disconnect and reconnect
                    OnBeforeReconnect(new EventArgs());
                    // The connection string, unique ID and playback controller must be read before
                    // this call, because Reconnect replaces the device proxy and the
                    // after-reconnect event needs the values of the old connection.
                    Reconnect(false);

                    // Create the new video stream
                    DataStream videoStream = GetVideoStream(cameoState, pbController);

                    // The cameo state captured before the reconnect carries the new value, so the
                    // fresh stream is built with it and listeners receive the identity of the
                    // connection that was dropped.
                    OnAfterReconnect(new ReconnectEventArgs(sConnectionString, sUniqueID, videoStream));
                }
                else
                {
                    // Set now
                    ChangeMotionDetector(value);
                }
            }
        }

        internal bool KeyFrameMode
        {
            get
            {
                // If this controller is no valid (to avoid onconnected events before cameolistitem is filled in)
                if (IsValid() == false)
                {
                    return false;
                }

                // Video stream
                DataStream videoStream = null;
                try
                {
                    videoStream = GetVideoStream();
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }
                // Key frame mode
                bool bKeyFrameMode = false;
                try
                {
                    // The stream reports key-frame mode as an integer where 1 means only key
                    // frames are delivered; any other value reads as false.
                    bKeyFrameMode = (videoStream as IDataStream).KeyFrameMode == 1;
                }
                catch (NotImplementedException)
                {
                    // handled as a non-transcoding device
                    bKeyFrameMode = false;
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }

                return bKeyFrameMode;
            }
            set
            {
                // Check
                CheckValid();

                // Video stream
                DataStream videoStream = null;
                try
                {
                    videoStream = GetVideoStream();
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }

                // Key frame mode
                bool bKeyFrameMode = false;
                try
                {
                    // A failure while reading the current mode makes the setter a silent no-op,
                    // while the getter above turns only NotImplementedException into false and
                    // rethrows every other error.
                    bKeyFrameMode = (videoStream as IDataStream).KeyFrameMode == 1;
                }
                catch (Exception)
                {
                    return;
                }

                // Only do something if it changes
                if (value == bKeyFrameMode)
                {
                    return;
                }

                // Check if we should disconnect and reconnect because more than 1 controllers are using the same SharedDeviceProxy
                bool bReconnect = (DeviceProxyObject.RefCount > 1);
                if (bReconnect)
                {
                    // Change parameter
                    CameoState cameoState = GetCameoState();
                    cameoState.KeyFrameMode = value;
                    PlaybackController pbController = this.GetCurrentPlaybackController();

                    // Save information needed for RaiseAfterReconnect
                    string sConnectionString = this.DeviceProxyObject.ConnectionString;
                    string sUniqueID = this.DeviceProxyObject.UniqueID;

                    // Make the actual change by disconnect and reconnect
                    OnBeforeReconnect(new EventArgs());
                    Reconnect(false);

                    // Create the new video stream
                    videoStream = GetVideoStream(cameoState, pbController);

                    OnAfterReconnect(new ReconnectEventArgs(sConnectionString, sUniqueID, videoStream));
                }
                else
                {
                    // Set now
                    ChangeKeyFrameMode(videoStream, value);
                }
            }
        }


        internal StreamingProtocol Protocol
        {
            get
            {
                // If this controller is no valid (to avoid onconnected events before cameolistitem is filled in)
                if (IsValid() == false)
                {
                    return StreamingProtocol.NotSet;
                }

                try
                {
                    // Video stream
                    DataStream videoStream = GetVideoStream();
                    // Protocol
                    StreamingProtocolEnum protocol = (videoStream as IDataStream).Protocol;

                    return (StreamingProtocol)protocol;
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }
            }
            set
            {
                // Check
                CheckValid();

                // Video stream
                DataStream videoStream = null;
                try
                {
                    videoStream = GetVideoStream();
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }
                // Protocol
                StreamingProtocolEnum oldProtocol;
                try
                {
                    oldProtocol = (videoStream as IDataStream).Protocol;
                }
                catch (Exception)
                {
                    return;
                }

                // Only do something if it changes
                if ((int)value == (int)oldProtocol)
                {
                    return;
                }

                // Change parameter
                CameoState cameoState = GetCameoState();
                cameoState.Protocol = value;
                PlaybackController pbController = this.GetCurrentPlaybackController();

                // Save information needed for RaiseAfterReconnect
                string sConnectionString = this.DeviceProxyObject.ConnectionString;
                string sUniqueID = this.DeviceProxyObject.UniqueID;

                // Make the actual change by disconnect and reconnect
                OnBeforeReconnect(new EventArgs());
                Reconnect(false);

                // Create the new video stream
                videoStream = GetVideoStream(cameoState, pbController);

                OnAfterReconnect(new ReconnectEventArgs(sConnectionString, sUniqueID, videoStream));
            }
        }

        internal bool Audio
        {
            get
            {
                return _bAudio;
            }
            set
            {
                DataStream audioStream = null;

                // Check
                if (IsValid() == false)
                {
                    return;
                }

                // No action needed
                if (_bAudio == value)
                {
                    return;
                }

                // We do not support changing the audio of an existing VSDK Component, we need to re-create a new VSDK Component !
                if (SupportsAudio == false)
                {
                    throw new VSDKException(Properties.Resources.resNoAudioInput);
                }

                if (value == true)
                {
                    // Enable
                    // Get new audio stream
                    try
                    {
                        audioStream = GetAudioStream();
                    }
                    catch (Exception ex)
                    {
                        throw new VideoSDKException(ex.Message);
                    }
                    _audioStream = audioStream;

                    // Enabling audio is first tried in place; a COMException from it falls back to
                    // rebuilding the connection with audio set in the cameo state, and any other
                    // error is rethrown as VideoSDKException.
                    try
                    {
                        // Only use 1 audiostreams, reconnect not needed
                        this.ChangeAudio(_audioStream, this.InOutIndex, value);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        // Change parameter
                        CameoState cameoState = GetCameoState();
                        cameoState.Audio = value;

                        PlaybackController pbController = this.GetCurrentPlaybackController();

                        // Save information needed for RaiseAfterReconnect
                        string sConnectionString = this.DeviceProxyObject.ConnectionString;
                        string sUniqueID = this.DeviceProxyObject.UniqueID;

                        // Make the actual change by disconnect and reconnect
                        OnBeforeReconnect(new EventArgs());
                        Reconnect(false);

                        // Create the new video stream
                        DataStream videoStream = GetVideoStream(cameoState, pbController);

                        OnAfterReconnect(new ReconnectEventArgs(sConnectionString, sUniqueID, videoStream));
                    }
                    catch (Exception ex)
                    {
                        throw new VideoSDKException(ex.Message);
                    }
                }
                else
                {
                    // Disable
                    _audioStream = null;

                    this.ChangeAudio(_audioStream, this.InOutIndex, value);
                }
            }
        }
        internal bool SupportsMotionDetector
        {
            get
            {
                // Any exception while probing support is swallowed and leaves NotTested, so this
                // property reports false instead of throwing.
                TristateBoolean motionDetectorSupported = TristateBoolean.NotTested;
                try
                {
                    motionDetectorSupported = GetMotionDetectorSupported();
                }
                catch (Exception)
                {
                }

                return (motionDetectorSupported == TristateBoolean.True);
            }
        }
        internal bool SupportsAudio
        {
            get
            {
                return (GetAudioSupported());
            }
        }

        /// <summary>
        /// Starts writing the video of this controller (with its audio while audio is on) from
        /// dtStart to dtEnd into a media file. Progress and the stop reason arrive through
        /// MediaRecordingProgress and MediaRecordingStopped.
        /// </summary>
        internal void StartMediaRecording(string sFilePath, int iFileSizeLimitKB, DateTime dtStart, DateTime dtEnd)
        {
            // Check
            CheckValid();
            if (_mfWriter != null)
            {
                throw new InvalidOperationException("Media recording is already running.");
            }

            // Fit the range into the recordings (archive) before anything is created
            CheckAndUpdateRecordingTime(ref dtStart, ref dtEnd);

            try
            {
                MediaSession ms = GetMediaSessionRecording();
                DataStream videoStream = GetVideoStreamRecording(ms);
                DataStream audioStream = _bAudio ? GetAudioStreamRecording(ms) : null;

                _mfWriter = new MediaFileWriterClass();
                _mfWriter.RecordingStopped += _mfWriter_RecordingStopped;
                _mfWriter.Progress += _mfWriter_Progress;
                _mfWriter.StartRecording(sFilePath, videoStream, audioStream,
                    VSDKCommon.GetTime64(dtStart), VSDKCommon.GetTime64(dtEnd), iFileSizeLimitKB);
            }
            catch (Exception ex)
            {
                CleanUpRecordingObjects();
                _mfWriter = null;
                throw new VideoSDKException(ex.Message);
            }
        }

        /// <summary>
        /// Tests once per camera or track whether the stream's VCA configuration supports the
        /// motion detector, stores the answer and tells listeners through MotionDetectorSupported.
        /// </summary>
        internal void InitializeVcaConfig(VcaConfig vcaConfig)
        {
            if (vcaConfig == null || IsValid() == false)
            {
                return;
            }

            TristateBoolean support = GetMotionDetectorSupported();
            if (support == TristateBoolean.NotTested)
            {
                bool bSupported = false;
                try
                {
                    bSupported = TestVcaConfig(vcaConfig.ViprocId);
                }
                catch (Exception)
                {
                }
                support = bSupported ? TristateBoolean.True : TristateBoolean.False;
                SetMotionDetectorSupported(support);
            }
            OnMotionDetectorSupported(new ToggleEventArgs(support == TristateBoolean.True));
        }

        /// <summary>
        /// Stops the media recording
        /// </summary>
        internal void StopMediaRecording()
        {
            // Calling this when no recording is running does nothing; the writer is cleared only
            // after StopRecording returns, so a failed stop keeps the reference for a later retry.
            if (_mfWriter != null)
            {
                try
                {
                    _mfWriter.StopRecording();
                    _mfWriter = null;
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends a CGI command to the device asynchronously.
        /// </summary>
        /// <param name="sUrl">The entire url of the CGI command.</param>
        /// <returns>True if the CGI command is sent successfully.</returns>
        internal bool SendCGICommand(string sUrl)
        {
            CheckConnected();
            
            BaseCommunicator communicator = VSDKCommon.GetDeviceSpecificCommunicator(DeviceProxyObject);
            if (communicator == null)
            {
                // False means only that no device-specific communicator exists; true means the
                // request was queued, and its result arrives later through CGICompleted.
                return false;
            }

            // A new handler is attached on every call, so a communicator that is reused across
            // calls raises CGICompleted once per earlier subscription.
            communicator.CGICompleted += new CGICompletedEventHandler(communicator_CGICompleted);
            communicator.SendCGICommandAsync(sUrl, null);

            return true;
        }

        /// <summary>
        /// Creates a cameo state from the current
        /// attributes of this controller
        /// </summary>
        /// <returns></returns>
        protected virtual CameoState GetCameoState()
        {
            // This snapshot reads the current property values, so setters must call it before
            // changing anything and then overwrite the one field they are changing.
            return new CameoState
            {
                Encoder = 0, // 0 implies that that a stream is selected from all encoders available.
                MotionDetector = MotionDetector,
                Audio = Audio,
                Microphone = false,
                IsPTZ = false,
                KeyFrameMode = KeyFrameMode,
                Protocol = Protocol,
                Camera = InOutIndex,
                CameraName = InOutName,
                UsingTimeline = TristateBoolean.NotTested,
                Time64Archive = null,
            };
        }

        /// <summary>
        /// Gets a video stream from the device, depending on the playbackController
        /// it will either get a live video stream or a video stream setup for recording/playback
        /// </summary>
        /// <param name="playbackController"></param>
        /// <returns></returns>
        protected virtual DataStream GetVideoStream(CameoState cameoState, PlaybackController playbackController)
        {
            DataStream videoStream = null;
            DataStream audioStream = null;

            MediaSession ms = GetMediaSession(playbackController);

            try
            {
                videoStream = GetVideoStream(cameoState.Camera, ms);
                // An audio stream is requested only when the state asks for audio, so
                // ChangeStreamProperties receives null audio otherwise.
                if (cameoState.Audio)
                {
                    audioStream = GetAudioStream(ms);
                }
            }
            catch (Exception ex)
            {
                throw new VideoSDKException(ex.Message);
            }

            // Change stream with properties in cameo state
            // Do this before adding to a composite stream ! - otherwise the quality will not be applied
            ChangeStreamProperties(cameoState, videoStream, audioStream);

            // Update variables controllers
            UpdateStateAtributes(cameoState, playbackController, ms);

            return videoStream;
        }

        /// <summary>
        /// changes the properties for the given stream based on this controllers current attributes
        /// this is called BEFORE adding to a composite stream.
        /// </summary>
        /// <param name="stream"></param>
        protected virtual void ChangeStreamProperties(CameoState cameoState, DataStream videoStream, DataStream audioStream)
        {
            // Only settings that differ from a new stream's defaults are applied: motion detection
            // and key-frame mode when true, and the protocol only when it is set and differs from
            // what the stream already uses.
            if (cameoState.MotionDetector == true)
            {
                ChangeMotionDetector(cameoState.MotionDetector);
            }
            if (cameoState.KeyFrameMode == true)
            {
                ChangeKeyFrameMode(videoStream, cameoState.KeyFrameMode);
            }
            // NotSet means keep whatever protocol the freshly created stream chose.
            if ((cameoState.Protocol != StreamingProtocol.NotSet) && ((int)cameoState.Protocol != (int)(videoStream as IDataStream).Protocol))
            {
                ChangeProtocol(videoStream, (StreamingProtocolEnum)cameoState.Protocol);
            }
            if (audioStream != null && cameoState.Audio == true)
            {
                ChangeAudio(audioStream, cameoState.Camera, cameoState.Audio);
            }
        }
        /// <summary>
        /// Changes the MotionDetector, can be called before or after GetVideoStream is called
        /// </summary>
        /// <param name="bMotionDetector"></param>
        protected virtual void ChangeMotionDetector(bool bMotionDetector)
        {
            // Listeners are notified before the field changes, so a handler that reads
            // MotionDetector still sees the previous value.
            OnMotionDetectorSet(new ToggleEventArgs(bMotionDetector));

            _bMotionDetector = bMotionDetector;
        }
        /// <summary>
        /// Changes the key frame mode of the given stream
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="bKeyFrameMode"></param>
        protected virtual void ChangeKeyFrameMode(DataStream stream, bool bKeyFrameMode)
        {
            try
            {
                // The value is written only when it differs; any failure, including a device
                // without key-frame mode, is ignored so stream setup continues.
                if ((stream as IDataStream).KeyFrameMode != (bKeyFrameMode ? 1 : 0))
                {
                    (stream as IDataStream).KeyFrameMode = bKeyFrameMode == true ? 1 : 0;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Changes the streaming protocol of the given stream.
        /// </summary>
        /// <param name="stream">DataStream</param>
        /// <param name="protocol">New streaming protocol</param>
        protected virtual void ChangeProtocol(DataStream stream, StreamingProtocolEnum protocol)
        {
            // Failures are ignored so a device that cannot switch protocol still yields a usable
            // stream on its default protocol.
            try
            {
                (stream as IDataStream).Protocol = protocol;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// changes the audio for the given stream
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="iCamera"></param>
        /// <param name="bAudio"></param>
        protected virtual void ChangeAudio(DataStream stream, int iCamera, bool bAudio)
        {
            // The stream is stored only when enabling; on disabling, the flag drops but the stored
            // stream is left as it is.
            if (bAudio == true)
            {
                _audioStream = stream;
            }
            _bAudio = bAudio;
        }
        /// <summary>
        /// Updates the state attributes for this
        /// controller based on the values in the cameo state
        /// </summary>
        /// <param name="cameoState"></param>
        /// <param name="playbackController"></param>
        /// <param name="ms"></param>
        protected virtual void UpdateStateAtributes(CameoState cameoState, PlaybackController playbackController, MediaSession ms)
        {
            InOutIndex = cameoState.Camera;
            InOutName = cameoState.CameraName;
        }

        /// <summary>
        /// Gets whether the MotionDetector is supported.
        /// </summary>
        /// <returns>'Yes' if controller is valid and supports motion detection, 'No' if controller is
        /// valid and does not support motion detection, 'None' if not valid.</returns>
        protected abstract TristateBoolean GetMotionDetectorSupported();
        /// <summary>
        /// Records in the TristateBooleanResult whether the MotionDetector is supported.
        /// </summary>
        /// <param name="support">'Yes' if controller is valid and supports motion detection, 'No' if controller is
        /// valid and does not support motion detection, 'None' if not valid.</param>
        protected abstract void SetMotionDetectorSupported(TristateBoolean support);

        /// <summary>
        /// Checks that this is valid to be applied to a cell
        /// Throws an exception if it is not valid
        /// </summary>
        protected abstract void CheckValid();

        /// <summary>
        /// Returns whether audio is supported in this controller.
        /// </summary>
        /// <returns></returns>
        protected abstract bool GetAudioSupported();

        /// <summary>
        /// Gets the playback controller in use, or null for live video.
        /// </summary>
        protected abstract PlaybackController GetCurrentPlaybackController();

        /// <summary>
        /// Gets the media session for the given playback controller, or null for live video.
        /// </summary>
        protected abstract MediaSession GetMediaSession(PlaybackController playbackController);

        /// <summary>
        /// Gets the media session used for recording.
        /// </summary>
        /// <returns></returns>
        protected abstract MediaSession GetMediaSessionRecording();

        /// <summary>
        /// Gets the current video stream.
        /// </summary>
        /// <returns></returns>
        protected abstract DataStream GetVideoStream();

        /// <summary>
        /// Gets a video stream for the given camera from the given media session.
        /// </summary>
        /// <param name="iCamera"></param>
        /// <param name="ms"></param>
        /// <returns></returns>
        protected abstract DataStream GetVideoStream(int iCamera, MediaSession ms);

        /// <summary>
        /// Gets a video stream used for recording from the given media session.
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        protected abstract DataStream GetVideoStreamRecording(MediaSession ms);

        /// <summary>
        /// Gets the current audio stream.
        /// </summary>
        /// <returns></returns>
        protected abstract DataStream GetAudioStream();

        /// <summary>
        /// Gets an audio stream from the given media session.
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        protected abstract DataStream GetAudioStream(MediaSession ms);

        /// <summary>
        /// Gets an audio stream used for recording from the given media session.
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        protected abstract DataStream GetAudioStreamRecording(MediaSession ms);

        /// <summary>
        /// Gets the source id of this controller.
        /// </summary>
        /// <returns></returns>
        protected abstract int GetSourceId();

        /// <summary>
        /// Releases the objects used for recording.
        /// </summary>
        protected abstract void CleanUpRecordingObjects();

        /// <summary>
        /// Tests the VCA configuration for the given video processor.
        /// </summary>
        /// <param name="viprocId"></param>
        /// <returns></returns>
        protected abstract bool TestVcaConfig(uint viprocId);

        protected override void DoDisconnect()
        {
            // On a live connection the full Audio setter runs; on a dropped one only local state
            // is reset, because the setter could try to reach the device.
            if (VSDKCommon.IsConnected(DeviceProxyObject))
            {
                // If audio is on, we need to switch it off
                if (Audio == true)
                {
                    Audio = false;
                }
            }
            else
            {
                // If audio is on, we need to switch it off
                if (Audio == true)
                {
                    ChangeAudio(_audioStream, InOutIndex, false);
                }
            }
        }
        protected override void DoReconnect(SharedDeviceProxy deviceProxyOld)
        {
            // After reconnecting, any audio stream belonged to the old proxy, so audio is marked
            // off without calling the device.
            _bAudio = false;
            _audioStream = null;
        }

        /// <summary>
        /// Events occur when recording is stopped.
        /// </summary>
        /// <param name="Reason"></param>
        private void _mfWriter_RecordingStopped(RecordingStoppedEnum Reason)
        {
            // Recording objects are released and the writer is cleared even when the stop came
            // from the writer, so a later StopMediaRecording does nothing.
            CleanUpRecordingObjects();
            MediaRecordingStopppedEventArgs args = new MediaRecordingStopppedEventArgs();
            args.Reason = Reason;
            args.ReasonString = GetRecordingStoppedString(Reason);
            args.Stream = null;
            // Progress is forced to 100 before the stop event so listeners see the bar completed
            // for any stop reason, including errors.
            OnMediaRecordingProgress(new ProgressEventArgs(100, false));
            OnMediaRecordingStopped(args);
            _mfWriter = null;
        }

        /// <summary>
        /// Event occurs everytime the _mfWriter checks the archive, because writer progress
        /// is based on writing into the archive.
        /// </summary>
        /// <param name="TotalEstSec"></param>
        /// <param name="ElapsedSec"></param>
        /// <param name="KBytesWritten"></param>
        /// <param name="CurrentRecTime"></param>
        /// <param name="ErrorCount"></param>
        private void _mfWriter_Progress(int TotalEstSec, int ElapsedSec, int KBytesWritten, Time64 CurrentRecTime, int ErrorCount)
        {
            // First % is based on time passed
            int percentComplete = (TotalEstSec > 0) ? (ElapsedSec * 100) / TotalEstSec : 0;

            OnMediaRecordingProgress(new ProgressEventArgs(percentComplete, false));
        }

        /// <summary>
        /// Provides general impl checks the start/end recording times are valid.
        /// the current code in recording requires the timeline but doesn't reset it properly
        /// sometimes.
        /// </summary>
        /// <param name="dtStart"></param>
        /// <param name="dtEnd"></param>
        protected abstract void CheckAndUpdateRecordingTime(ref DateTime dtStart, ref DateTime dtEnd);

        private void communicator_CGICompleted(object sender, CGICompletedEventArgs e)
        {
            OnCGICompleted(e);
        }

        private string GetRecordingStoppedString(RecordingStoppedEnum reason)
        {
            switch (reason)
            {
                case RecordingStoppedEnum.STOPPEDREASON_CLIENT_DISCONNECTED_DEVICE:
                    return Properties.Resources.resRecordingStoppedClientDisconnectedDevice;
                case RecordingStoppedEnum.STOPPEDREASON_CLIENT_STOPPED_RECORDING:
                    return Properties.Resources.resRecordingStoppedClientStoppedRecording;
                case RecordingStoppedEnum.STOPPEDREASON_ENDTIME_REACHED:
                    return Properties.Resources.resRecordingStoppedEndTimeReached;
                case RecordingStoppedEnum.STOPPEDREASON_RESUMERECORDING_NOTALLOWED:
                    return Properties.Resources.resRecordingStoppedResumeNotAllowed;
                case RecordingStoppedEnum.STOPPEDREASON_SIZE_LIMIT_REACHED:
                    return Properties.Resources.resRecordingStoppedSizeLimitReached;
                case RecordingStoppedEnum.STOPPEDREASON_STREAM_DISCONNECTED:
                    return Properties.Resources.resRecordingStoppedStreamDisconnected;
                case RecordingStoppedEnum.STOPPEDREASON_WRITER_RELEASED_OR_DESTROYED:
                    return Properties.Resources.resRecordingStoppedWriterReleased;
                case RecordingStoppedEnum.STOPPEDREASON_WRITING_ERROR:
                    return Properties.Resources.resRecordingStoppedWritingError;
                default:
                    // Reasons without a dedicated resource string are still reported, with the
                    // enum name put into a generic message.
                    return string.Format(Properties.Resources.resRecordingStoppedUnknownReason, reason.ToString());
            }
        }

        /// <summary>
        /// Protected virtual method to raise the MotionDetectorSupported event
        /// </summary>
        /// <param name="e"></param>
        private void OnMotionDetectorSupported(ToggleEventArgs e)
        {
            if (this.MotionDetectorSupported != null)
            {
                this.MotionDetectorSupported(this, e);
            }
        }
        /// <summary>
        /// Protected virtual method to raise the MotionDetectorSet event
        /// </summary>
        /// <param name="e"></param>
        private void OnMotionDetectorSet(ToggleEventArgs e)
        {
            if (this.MotionDetectorSet != null)
            {
                this.MotionDetectorSet(this, e);
            }
        }

        /// <summary>
        /// Raises the MediaRecordingProgress event
        /// </summary>
        /// <param name="e"></param>
        private void OnMediaRecordingProgress(ProgressEventArgs e)
        {
            if (this.MediaRecordingProgress != null)
            {
                this.MediaRecordingProgress(this, e);
            }
        }

        /// <summary>
        /// Raises the MediaRecordingStopped event
        /// </summary>
        /// <param name="e"></param>
        private void OnMediaRecordingStopped(MediaRecordingStopppedEventArgs e)
        {
            if (this.MediaRecordingStopped != null)
            {
                this.MediaRecordingStopped(this, e);
            }
        }

        /// <summary>
        /// Raised when a CGI operation is completed.
        /// </summary>
        /// <param name="e">Contains the result of the CGI operation.</param>
        private void OnCGICompleted(CGICompletedEventArgs e)
        {
            if (this.CGICompleted != null)
            {
                this.CGICompleted(this, e);
            }
        }
    }
}
