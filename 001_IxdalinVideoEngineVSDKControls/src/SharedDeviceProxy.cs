using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.VideoSDK;
using System.Windows;
using Device = Ixdalin.VideoSDK.Device;
using AudioLib = Ixdalin.VideoSDK.AudioLib;
using GCALib = Ixdalin.VideoSDK.GCALib;
using Live = Ixdalin.VideoSDK.Live;
using MediaDatabase = Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// To make the instance of the SharedDeviceProxy shareable among multiple controls, the connected DeviceProxy needs to
    /// dispatch events from controls in a serial manner, thus we need the SharedDeviceProxy to accomplish some classical 
    /// reentrance lock algorithms.
    /// </summary>
    [System.Runtime.InteropServices.ComSourceInterfaces("Ixdalin.VideoEngine.VSDKControls.ISharedDeviceProxy")]
    public class SharedDeviceProxy : Ixdalin.VideoSDK.GCALib.IDeviceProxy
    {
        // the DeviceProxy which is shared
        private Device.DeviceProxy _deviceProxy = new Device.DeviceProxy();
        // the default audio receiver
        private AudioLib.AudioReceiver _audioReceiver = new AudioLib.AudioReceiver();

        private DeviceSubType _subtype = DeviceSubType.Unknown;
        private string _sConnectionString = "";
        private int _iRefCount = 0;
        private bool _bShareable = false;
        private string _sUniqueID = "";

        private Streams _streams = null;
        private Hashtable _htMotionDetectorSupported = null;

        private int[] _arrAudioReferences = null;
        private DataStream[] _streamsLiveAudio = null;
        private int _iMicrophoneReferences = 0;

        private int[] _arrPTZReferences = null;

        private bool[] _arrLeaseTimeSet = null;

        private ArchiveState _archiveState = ArchiveState.None;
        private int _iProgress = 0;

        private Archive _archive = null;

        private Hashtable _tracksUsed = null;
        private bool _bReconnectOnConnectionReinitialized = false;

        private MediaDatabase.SearchSession _ssTracks = null;
        private MediaDatabase.SearchSession _ssEvents = null;
        private List<TrackInfo> _tracks = null;
        private ArrayList _records = null;
        private bool _bRecordsSupported = false;

        private Device.ConnectResultEnum _lastConectionState = Device.ConnectResultEnum.UnknownError;

        #region Constructor

        /// <summary>
        /// Wraps a connected device proxy: sizes the per-input tables from the device and passes
        /// the device's events on with this instance as their source.
        /// </summary>
        internal SharedDeviceProxy(Device.DeviceProxy deviceProxy, DeviceSubType subtype, string sConnectionString)
        {
            _deviceProxy = deviceProxy;
            _subtype = subtype;
            _sConnectionString = sConnectionString;
            _sUniqueID = Guid.NewGuid().ToString();
            _bShareable = true;

            int iVideoInputs = 0;
            int iAudioInputs = 0;
            try
            {
                iVideoInputs = _deviceProxy.VideoInputs.Count;
            }
            catch (Exception)
            {
                // decoders and recorders may have no video inputs
            }
            try
            {
                iAudioInputs = _deviceProxy.AudioInputs.Count;
            }
            catch (Exception)
            {
            }
            try
            {
                _bRecordsSupported = (_deviceProxy.MediaDatabase != null);
            }
            catch (Exception)
            {
            }

            _streams = new Streams(iVideoInputs);
            _htMotionDetectorSupported = new Hashtable();
            _arrAudioReferences = new int[iAudioInputs];
            _streamsLiveAudio = new DataStream[iAudioInputs];
            _arrPTZReferences = new int[iVideoInputs];
            _arrLeaseTimeSet = new bool[iVideoInputs];
            _tracksUsed = new Hashtable();
            _tracks = new List<TrackInfo>();
            _records = new ArrayList();
            _lastConectionState = _deviceProxy.ConnectionState;

            _deviceProxy.AlarmStateChanged += _deviceProxy_AlarmStateChanged;
            _deviceProxy.ConfigurationChanged += _deviceProxy_ConfigurationChanged;
            _deviceProxy.ConnectionStateChanged += _deviceProxy_ConnectionStateChanged;
            _deviceProxy.DeviceEventReceived += _deviceProxy_DeviceEventReceived;
        }

        #endregion

        #region IDeviceProxy Members

        /// <summary>
        /// The associated DeviceProxy ProgID of this instance
        /// </summary>
        public string ProgID
        {
            get { return VSDKCommon.GetProgID(SubType); }
        }

        /// <summary>
        /// The connection string used when calling IDeviceProxy.Connect()
        /// </summary>
        public string ConnectionString
        {
            get { return _sConnectionString; }
        }

        /// <summary>
        /// The device's IP address extracted from the connection string
        /// </summary>
        public string IP
        {
            get { return VSDKCommon.GetIPFromConnectionString(_sConnectionString, false); }
        }

        /// <summary>
        /// The device's IP address extracted from the connection string append with port
        /// </summary>
        public string IP_Port
        {
            get { return VSDKCommon.GetIPFromConnectionString(_sConnectionString, true); }
        }

        /// <summary>
        /// Indicates if the Shared instance is shareable among other controls when connecting.
        /// </summary>
        public bool IsShareable
        {
            get { return _bShareable; }
            set { _bShareable = value; }
        }

        /// <summary>
        /// The string used to uniquely identify this shared instance
        /// </summary>
        public string UniqueID
        {
            get { return _sUniqueID; }
        }

        /// <summary>
        /// returns the current reference count, that is the number of VSDKControls using it
        /// </summary>
        public int RefCount
        {
            get { return _iRefCount; }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Event that is raised during long-lasting operations when new progress
        /// information is available.
        /// </summary>
        internal event ProgressEventHandler ArchiveCreationProgress;

        #endregion

        #region Internal Properties

        /// <summary>
        /// Returns the device subtype
        /// </summary>
        internal DeviceSubType SubType
        {
            get { return _subtype; }
        }

        /// <summary>
        /// Gets or set the current state of the archive creation
        /// </summary>
        internal ArchiveState ArchiveCreationState
        {
            get { return _archiveState; }
            set { _archiveState = value; }
        }
        /// <summary>
        /// Gets or sets the Archive object containing the created archive
        /// </summary>
        internal Archive ArchiveObject
        {
            get { return _archive; }
            set { _archive = value; }
        }
        /// <summary>
        /// Indicates if the device has a MediaDatabase
        /// </summary>
        internal bool RecordsSupported
        {
            get { return _bRecordsSupported; }
        }

        /// <summary>
        /// Gets or sets a flag that indicates if during connection lost and reinitialization the control should silently call connect
        /// </summary>
        internal bool ReconnectOnConnectionReinitialized
        {
            get { return _bReconnectOnConnectionReinitialized; }
            set { _bReconnectOnConnectionReinitialized = value; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Closes the device connection once no control uses it any more; running archive
        /// searches are stopped first.
        /// </summary>
        internal void Disconnect()
        {
            StopSearch(ref _ssTracks);
            StopSearch(ref _ssEvents);

            _deviceProxy.AlarmStateChanged -= _deviceProxy_AlarmStateChanged;
            _deviceProxy.ConfigurationChanged -= _deviceProxy_ConfigurationChanged;
            _deviceProxy.ConnectionStateChanged -= _deviceProxy_ConnectionStateChanged;
            _deviceProxy.DeviceEventReceived -= _deviceProxy_DeviceEventReceived;

            _deviceProxy.Disconnect();
        }

        /// <summary>
        /// Starts the search for the device's tracks (first half of the progress). A device whose
        /// tracks are already found or being searched only reports its current state, so every
        /// control sharing it gets its progress events.
        /// </summary>
        internal void CreateArchive()
        {
            if (_archiveState != ArchiveState.None && _archiveState != ArchiveState.Error)
            {
                if (_archiveState == ArchiveState.Ready || _archiveState == ArchiveState.Complete)
                {
                    ReportProgress(100);
                }
                return;
            }

            _archive = null;
            _tracks = new List<TrackInfo>();
            if (!_bRecordsSupported)
            {
                _archiveState = ArchiveState.Error;
                ReportProgress(0);
                return;
            }

            _archiveState = ArchiveState.SearchingTracks;
            ReportProgress(0);
            try
            {
                _ssTracks = _deviceProxy.MediaDatabase.CreateSearchSession(global::Ixdalin.VideoSDK.MediaDatabase.SearchTypeEnum.steTrack);
                _ssTracks.TrackAvailable += ssTracks_TrackAvailable;
                _ssTracks.Progress += ssTracks_Progress;
                _ssTracks.Start();
            }
            catch (Exception)
            {
                StopSearch(ref _ssTracks);
                _archiveState = ArchiveState.Error;
                ReportProgress(0);
            }
        }

        /// <summary>
        /// Searches the recordings of all tracks from iYearsAgo years back until now (second half
        /// of the progress). Runs once the tracks are ready; a complete archive only reports its
        /// state again.
        /// </summary>
        internal void SearchRecords(int iYearsAgo)
        {
            if (_archiveState == ArchiveState.Complete)
            {
                ReportProgress(100);
                return;
            }
            if (_archiveState != ArchiveState.Ready)
            {
                return;
            }

            _records = new ArrayList();
            _archiveState = ArchiveState.SearchingRecords;
            ReportProgress(0);
            try
            {
                _ssEvents = _deviceProxy.MediaDatabase.CreateSearchSession(global::Ixdalin.VideoSDK.MediaDatabase.SearchTypeEnum.steEvent);
                _ssEvents.StartTimeFilter = VSDKCommon.GetTime64(DateTime.Now.AddYears(-iYearsAgo));
                _ssEvents.EndTimeFilter = VSDKCommon.GetTime64(DateTime.Now);
                _ssEvents.AddEventFilter(global::Ixdalin.VideoSDK.MediaDatabase.EventTypeEnum.eteVideoRecorded);
                _ssEvents.ResultAvailable += ssEvents_ResultAvailable;
                _ssEvents.Progress += ssEvents_Progress;
                _ssEvents.Start();
            }
            catch (Exception)
            {
                // The tracks stay usable; the archive is completed without records.
                StopSearch(ref _ssEvents);
                UpdateArchive();
                ReportProgress(100);
            }
        }

        /// <summary>
        /// Adds a reference for a VSDKControls
        /// </summary>
        internal void AddRef()
        {
            _iRefCount++;
        }

        /// <summary>
        /// Removes a reference for a VSDKControls
        /// </summary>
        internal void RemoveRef()
        {
            _iRefCount--;
        }

        /// <summary>
        /// Returns the available streams for a video input
        /// </summary>
        /// <param name="iVideoInput">the video input to get the available streams for;
        /// pass -1 for encoders</param>
        /// <returns>the available streams for the specified video input</returns>
        internal List<string> GetAvailableStreams(int iVideoInput)
        {
            try
            {
                // Any lookup failure (unknown input, or _streams not yet set) yields a one-element
                // list holding an empty string instead of throwing, so callers always get at least
                // one entry.
                return _streams[iVideoInput];
            }
            catch(Exception)
            {
                return new List<string> { "" };
            }
        }

        /// <summary>
        /// Sets the available streams for a video input
        /// </summary>
        internal void SetAvailableStreams(int iVideoInput, List<string> streams)
        {
            // Any failure, including a null list argument or an unset _streams, is swallowed and
            // leaves whatever was stored before the failing step.
            try
            {
                // Clears the stream list for this input from position 1 before refilling it;
                // stream positions are 1-based, so streams[0] is stored at position 1.
                _streams.RemoveStream(iVideoInput, 1);
                for (int i = 0; i < streams.Count; i++)
                {
                    _streams.AddStream(iVideoInput, i + 1, streams[i]);
                }
            }
            catch(Exception)
            {
            }
        }

        internal void ChangeAvailableStreams(int iVideoInput, int iStream, string sStream)
        {
            try
            {
                // Failures are swallowed, so a bad input or stream index leaves the stored streams
                // unchanged without telling the caller.
                _streams.ChangeStream(iVideoInput, iStream, sStream);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the tristate bool, if the motion detector is supported for the passed int iVideoInput
        /// </summary>
        /// <param name="iVideoInput">index of the video input to check for</param>
        /// <returns>the tristate bool result</returns>
        internal TristateBoolean GetMotionDetectorSupported(int iVideoInput, int iTrackId)
        {
            TristateBoolean result = TristateBoolean.NotTested;

            string sKey;
            // A non-negative video input takes precedence and the track id is ignored; only a
            // negative input (such as -1) falls back to a per-track key, e.g. input 2 gives
            // "camera_2" and input -1 with track 7 gives "track_7".
            if (iVideoInput > -1)
            {
                sKey = string.Format("camera_{0}", iVideoInput);
            }
            else
            {
                sKey = string.Format("track_{0}", iTrackId);
            }

            // An absent key means the support was never tested; stored values are always plain
            // bools, so the cast cannot fail for entries written by SetMotionDetectorSupported.
            if (_htMotionDetectorSupported.Contains(sKey))
            {
                result = ((bool)_htMotionDetectorSupported[sKey] == true) ? TristateBoolean.True : TristateBoolean.False;
            }

            return result;
        }

        /// <summary>
        /// Sets if the motion detector is supported for the passed int iVideoInput
        /// </summary>
        /// <param name="iVideoInput">the index of the video input to set</param>
        /// <param name="support">the tristate bool result</param>
        internal void SetMotionDetectorSupported(int iVideoInput, int iTrackId, TristateBoolean support)
        {
            string sKey;
            if (iVideoInput > -1)
            {
                sKey = string.Format("camera_{0}", iVideoInput);
            }
            else
            {
                sKey = string.Format("track_{0}", iTrackId);
            }

            // NotTested is represented by the key's absence, so setting NotTested removes an
            // existing entry and never adds one.
            if (_htMotionDetectorSupported.Contains(sKey) == true)
            {
                if (support == TristateBoolean.NotTested)
                {
                    _htMotionDetectorSupported.Remove(sKey);
                }
                else
                {
                    _htMotionDetectorSupported[sKey] = (support == TristateBoolean.True) ? true : false;
                }
            }
            else
            {
                if (support != TristateBoolean.NotTested)
                {
                    _htMotionDetectorSupported.Add(sKey, (support == TristateBoolean.True) ? true : false);
                }
            }
        }

        /// <summary>
        /// Adds a reference for an audio input. If needed it toggles the audio on.
        /// </summary>
        /// <param name="iAudioInput">the audio input index</param>
        /// <param name="stream">the data stream associated to the audio input index</param>
        internal void AddAudioRef(int iAudioInput, DataStream stream)
        {
            try
            {
                // Audio inputs are 1-based, so input 1 uses slot 0; an out-of-range input is
                // silently ignored and then reads back as a count of 0.
                _arrAudioReferences[iAudioInput - 1]++;
            }
            catch (Exception)
            {
            }

            // Only the transition from 0 to 1 reference turns audio on, so further controls
            // sharing the same input do not add the stream to the receiver twice.
            if (GetAudioRefCount(iAudioInput) == 1)
            {
                ToggleAudioOnOff(iAudioInput, stream, true);
            }
        }

        /// <summary>
        /// Removes a reference for an audio input. If there are no references left it finally toggles the audio off.
        /// </summary>
        /// <param name="iAudioInput"></param>
        internal void RemoveAudioRef(int iAudioInput)
        {
            try
            {
                // The count never goes below zero, so an unmatched remove cannot leave a negative
                // count that would block the next AddAudioRef from reaching 1.
                if (_arrAudioReferences[iAudioInput - 1] > 0)
                {
                    _arrAudioReferences[iAudioInput - 1]--;
                }
            }
            catch (Exception)
            {
            }

            // Runs whenever the count reads 0, including after an unmatched remove or an
            // out-of-range input; the stream passed is the one stored when audio was switched on,
            // which may be null at that point.
            if (GetAudioRefCount(iAudioInput) == 0)
            {
                ToggleAudioOnOff(iAudioInput, _streamsLiveAudio[iAudioInput - 1], false);
            }
        }

        /// <summary>
        /// Returns the audio reference counter for a specific video input
        /// </summary>
        /// <param name="iAudioInput">the audio input index to get the counter for</param>
        /// <returns>the current audio reference counter</returns>
        internal int GetAudioRefCount(int iAudioInput)
        {
            int retVal = 0;

            try
            {
                // Out-of-range or 0 inputs read as 0 references rather than throwing.
                retVal = _arrAudioReferences[iAudioInput - 1];
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Adds a microphone reference
        /// </summary>
        internal void AddMicrophoneRef()
        {
            _iMicrophoneReferences++;
        }

        /// <summary>
        /// Removes a microphone reference
        /// </summary>
        internal void RemoveMicrophoneRef()
        {
            // Clamped at zero so extra removes do not make the counter negative.
            if (_iMicrophoneReferences > 0)
            {
                _iMicrophoneReferences--;
            }
        }

        /// <summary>
        /// Returns the microphone reference counter
        /// </summary>
        /// <returns>the microphone reference counter</returns>
        internal int GetMicrophoneRefCount()
        {
            return _iMicrophoneReferences;
        }

        /// <summary>
        /// Adds a ptz reference
        /// </summary>
        /// <param name="iVideoInput">the ptz index</param>
        internal void AddPTZRef(int iVideoInput)
        {
            try
            {
                // PTZ inputs are 1-based like audio inputs; out-of-range indexes are silently
                // ignored.
                _arrPTZReferences[iVideoInput - 1]++;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes a ptz reference
        /// </summary>
        /// <param name="iVideoInput">the ptz index</param>
        internal void RemovePTZRef(int iVideoInput)
        {
            try
            {
                // Clamped at zero so extra removes do not make the counter negative.
                if (_arrPTZReferences[iVideoInput - 1] > 0)
                {
                    _arrPTZReferences[iVideoInput - 1]--;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// returns the ptz reference counter
        /// </summary>
        /// <param name="iVideoInput">the ptz index</param>
        /// <returns>the ptz reference counter</returns>
        internal int GetPTZRefCount(int iVideoInput)
        {
            int retVal = 0;

            try
            {
                // Out-of-range inputs report 0 references.
                retVal = _arrPTZReferences[iVideoInput - 1];
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Indicates if the ptz lease time has been set
        /// </summary>
        internal bool GetLeaseTimeSet(int iVideoInput)
        {
            bool retval = false;

            try
            {
                // Out-of-range inputs report false, the same as a lease time that was never set.
                retval = _arrLeaseTimeSet[iVideoInput - 1];
            }
            catch (Exception)
            {
            }

            return retval;
        }

        /// <summary>
        /// Sets if the ptz lease time has been set
        /// </summary>
        internal void SetLeaseTimeSet(int iVideoInput, bool bLeaseTimeSet)
        {
            try
            {
                // Out-of-range inputs are silently ignored, so the flag stays unset for them.
                _arrLeaseTimeSet[iVideoInput - 1] = bLeaseTimeSet;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Indicates if a track has been set to use by whom
        /// </summary>
        internal bool IsTrackUsedByOthers(int iTrackID, int iID)
        {
            // A track counts as used by others only when it is claimed by a different id; an
            // unclaimed track or one held by the caller returns false.
            return _tracksUsed.Contains(iTrackID) && ((int)_tracksUsed[iTrackID] != iID);
        }

        /// <summary>
        /// Sets if a track is set to use
        /// </summary>
        internal void SetTrackUsed(int iTrackID, int iID, bool bUsed)
        {
            // Keys are boxed ints, so callers must pass the same track id as an int for lookups to
            // match.
            bool bContains = _tracksUsed.Contains(iTrackID);
            bool bCaller = bContains && (((int)_tracksUsed[iTrackID]) == iID);

            if (bUsed)
            {
                // The first claimant keeps the track; a second claim by another id is silently
                // ignored and does not take it over.
                if (!bContains)
                {
                    _tracksUsed.Add(iTrackID, iID);
                }

                return;
            }

            // Only the id that claimed the track can release it; a release by another id has no
            // effect.
            if (bCaller)
            {
                _tracksUsed.Remove(iTrackID);
            }
        }

        #endregion

        #region IDeviceProxy members

        public void AcknowledgeAlarm()
        {
            _deviceProxy.AcknowledgeAlarm();
        }

        public Live.AlarmInputs AlarmInputs
        {
            get { return _deviceProxy.AlarmInputs; }
        }

        public GCALib.AlarmStateEnum AlarmState
        {
            get { return _deviceProxy.AlarmState; }
        }

        public Live.AudioInputs AudioInputs
        {
            get { return _deviceProxy.AudioInputs; }
        }

        public Live.AudioOutputs AudioOutputs
        {
            get { return _deviceProxy.AudioOutputs; }
        }

        public object CommandProcessor
        {
            // Always null; the command processor of the wrapped proxy is not passed through.
            get { return null; }
        }

        public Device.ConnectResultEnum ConnectionState
        {
            get { return _deviceProxy.ConnectionState; }
        }

        public int DefaultTimeout
        {
            set { _deviceProxy.DefaultTimeout = value; }
        }

        public object GetInterface(string UUID)
        {
            return _deviceProxy.GetInterface(UUID);
        }

        public Device.DeviceInfo Info
        {
            get { return _deviceProxy.Info; }
        }

        public MediaDatabase.MediaDatabase MediaDatabase
        {
            get { return _deviceProxy.MediaDatabase; }
        }

        public Live.Relays Relays
        {
            get { return _deviceProxy.Relays; }
        }

        public Live.VideoInputs VideoInputs
        {
            get { return _deviceProxy.VideoInputs; }
        }

        public Live.VideoOutputs VideoOutputs
        {
            get { return _deviceProxy.VideoOutputs; }
        }

        public event GCALib._IDeviceProxyEvents_AlarmStateChangedEventHandler AlarmStateChanged;

        public event GCALib._IDeviceProxyEvents_ConfigurationChangedEventHandler ConfigurationChanged;

        public event GCALib._IDeviceProxyEvents_ConnectionStateChangedEventHandler ConnectionStateChanged;

        public event GCALib._IDeviceProxyEvents_DeviceEventReceivedEventHandler DeviceEventReceived;

        #endregion

        #region Private Callback Methods

        private void ssTracks_TrackAvailable(MediaDatabase.SearchTypeEnum Type, MediaDatabase.Track Result, MediaDatabase.SearchSession ss)
        {
            // track
            TrackInfo ti = new TrackInfo(Result);
            _tracks.Add(ti);
        }

        private void ssEvents_ResultAvailable(MediaDatabase.SearchTypeEnum Type, MediaDatabase.SearchResult Result, MediaDatabase.SearchSession ss)
        {
            // combines the records
            int i;
            int index = -1;
            for (i = 0; i < _records.Count; i++)
            {
                // Scans from the end so the most recently added record of the same track is the
                // one considered for merging.
                if (((Record)_records[_records.Count - 1 - i]).TrackId == Result.TrackID)
                {
                    index = _records.Count - 1 - i;
                    break;
                }
            }

            if (index != -1)
            {
                Record r = (Record)_records[index];
                // Results that continue exactly where the latest record of the track ends are
                // merged into it, e.g. 10:00-10:05 followed by 10:05-10:10 becomes one record
                // 10:00-10:10; any gap or overlap starts a new record.
                if (r.End == Result.StartTime.UTC)
                {
                    // combine records
                    r.End = Result.EndTime.UTC;
                    // Record is reassigned into the list after changing End, which is needed if
                    // Record is a value type, since r holds a copy in that case.
                    _records[index] = r;
                }
                else
                {
                    // different start and end time; add sinle record
                    _records.Add(new Record(Result.TrackID, Result.StartTime.UTC, Result.EndTime.UTC));
                }
            }
            else
            {
                // add single record
                _records.Add(new Record(Result.TrackID, Result.StartTime.UTC, Result.EndTime.UTC));
            }
        }

        private void ssTracks_Progress(int Progress, MediaDatabase.SearchSession ss)
        {
            if (Progress < 100)
            {
                ReportProgress(Progress);
                return;
            }
            StopSearch(ref _ssTracks);
            // Error is reported by PrepareArchive itself.
            PrepareArchive();
            if (_archiveState == ArchiveState.Ready)
            {
                ReportProgress(100);
            }
        }

        private void ssEvents_Progress(int Progress, MediaDatabase.SearchSession ss)
        {
            if (Progress < 100)
            {
                ReportProgress(Progress);
                return;
            }
            StopSearch(ref _ssEvents);
            UpdateArchive();
            ReportProgress(100);
        }

        private void _deviceProxy_ConnectionStateChanged(object EventSource, Device.ConnectResultEnum State)
        {
            _lastConectionState = State;
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(this, State);
            }
        }

        private void _deviceProxy_AlarmStateChanged(object EventSource, GCALib.AlarmStateEnum AlarmState)
        {
            if (AlarmStateChanged != null)
            {
                // Re-raised with this wrapper as the sender so subscribers see the shared proxy
                // rather than the inner device proxy.
                AlarmStateChanged(this, AlarmState);
            }
        }

        private void _deviceProxy_ConfigurationChanged(object EventSource, GCALib.ConfigurationActionEnum Action)
        {
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, Action);
            }
        }

        private void _deviceProxy_DeviceEventReceived(object EventSource, GCALib.IEvent Event)
        {
            if (DeviceEventReceived != null)
            {
                DeviceEventReceived(this, Event);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// convenience method to check if the DeviceProxy is connected
        /// </summary>
        private bool IsConnected()
        {
            // A connection restored from cache counts as connected, the same as a live OK.
            return ((_deviceProxy.ConnectionState == Device.ConnectResultEnum.OK) ||
                    (_deviceProxy.ConnectionState == Device.ConnectResultEnum.OkFromCache));
        }

        /// <summary>
        /// Convenience method to check if the passed device proxy is connected
        /// </summary>
        /// <param name="deviceProxy">the device proxy</param>
        private bool IsConnected(Device.DeviceProxy deviceProxy)
        {
            return ((deviceProxy.ConnectionState == Device.ConnectResultEnum.OK) ||
                    (deviceProxy.ConnectionState == Device.ConnectResultEnum.OkFromCache));
        }

        /// <summary>
        /// Stops a running search and detaches from it; errors of a session that already ended
        /// are ignored.
        /// </summary>
        private void StopSearch(ref MediaDatabase.SearchSession ss)
        {
            if (ss == null)
            {
                return;
            }
            ss.TrackAvailable -= ssTracks_TrackAvailable;
            ss.ResultAvailable -= ssEvents_ResultAvailable;
            ss.Progress -= ssTracks_Progress;
            ss.Progress -= ssEvents_Progress;
            try
            {
                ss.Stop();
            }
            catch (Exception)
            {
            }
            ss = null;
        }

        private void PrepareArchive()
        {
            // check whether any archive creation can be executed at all
            if (_tracks.Count == 0)
            {
                _archiveState = ArchiveState.Error;
                ReportProgress(0);
                return;
            }

            _archive = new Archive(_tracks);
            _archiveState = ArchiveState.Ready;
        }

        private void UpdateArchive()
        {
            // The records gathered by the event search are added to the archive built in
            // PrepareArchive, so PrepareArchive must have succeeded first or _archive is null
            // here.
            _archive.AddRecords(_records);

            _archiveState = ArchiveState.Complete;
        }

        private void ReportProgress(int iProgress)
        {
            int progress = 0;
            bool bError = false;

            // Progress is split in two halves: the track search maps 0-100 onto 0-49 and the
            // record search onto 50-99, so for example 60 percent of the record search reports 50
            // + 30 = 80; only Ready reports exactly 50 and only Complete reports 100.
            switch (_archiveState)
            {
                case ArchiveState.SearchingTracks:
                    progress = iProgress / 2;
                    // Capped at 49 so the track search never claims the 50 that marks the Ready
                    // state.
                    if (progress == 50)
                    {
                        progress = 49;
                    }
                    bError = false;
                    break;
                case ArchiveState.Error:
                    progress = 0;
                    bError = true;
                    break;
                case ArchiveState.Ready:
                    progress = 50;
                    bError = false;
                    break;
                case ArchiveState.SearchingRecords:
                    progress = 50 + iProgress / 2;
                    // Capped at 99 so only the Complete state reports 100.
                    if (progress == 100)
                    {
                        progress = 99;
                    }
                    bError = false;
                    break;
                case ArchiveState.Complete:
                    progress = 100;
                    bError = false;
                    break;
                // The None state still raises an event, with progress 0 and no error; any unlisted
                // state returns without raising one.
                case ArchiveState.None:
                    break;
                default:
                    return;
            }

            if (bError)
            {
                _iProgress = 0;
            }
            else
            {
                _iProgress = progress;
            }

            OnArchiveCreationProgress(new ProgressEventArgs(progress, bError));
        }

        private void ToggleAudioOnOff(int iAudioInput, DataStream stream, bool bAudio)
        {
            if (bAudio)
            {
                try
                {
                    // Volume is set to full before the stream is added to the receiver.
                    stream.Volume = 100;
                }
                catch (Exception)
                {
                    // old devices don't support this, so ignore silently
                }

                try
                {
                    // The live-audio slot is recorded only after the receiver accepted the stream,
                    // so a failed add leaves the slot unchanged; the failure is rethrown as a
                    // VideoSDKException carrying only the original message.
                    _audioReceiver.AddStream(stream);
                    _streamsLiveAudio[iAudioInput - 1] = stream;
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }
            }
            else
            {
                try
                {
                    _audioReceiver.RemoveStream(stream);
                    // The slot is cleared only once the receiver has removed the stream; on
                    // failure it keeps the old stream and the error is rethrown.
                    _streamsLiveAudio[iAudioInput - 1] = null;
                }
                catch (Exception ex)
                {
                    throw new VideoSDKException(ex.Message);
                }
            }
        }

        private void OnArchiveCreationProgress(ProgressEventArgs e)
        {
            // Copies the delegate to a local so a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            ProgressEventHandler progressEvent = ArchiveCreationProgress;
            if (progressEvent != null)
            {
                progressEvent(this, e);
            }
        }

        #endregion
    }
}
