using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Security;
using System.Runtime.InteropServices;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.AudioLib;
using Ixdalin.VideoSDK.CameoLib;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

using Ixdalin.VideoEngine.VSDKControls.Properties;
using Ixdalin.VideoEngine.VSDKPTZModels;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Controls the playback of recorded video from a device archive.
	/// </summary>
	internal class ArchiveController : BaseVideoController
	{
		#region methods and attributes

		#region attributes

		/// <summary>
		/// Stays null when CreateArchive gets a null or blank URL. FindTrack uses null to choose
		/// camera-number recognition and to skip URL filtering.
		/// </summary>
		private string				 _sArchiveSourceUrl	= null;
		private TrackInfo			 _track				= new TrackInfo();
		/// <summary>
		/// NotTested until UpdateStateAtributes stores a state. While NotTested, IsValid is false
		/// and GetCurrentPlaybackController returns null.
		/// </summary>
		private TristateBoolean		 _tbUsingTimeline	= TristateBoolean.NotTested;
		/// <summary>
		/// Playback controllers of the tile's own playback, of a timeline it is synchronized
		/// with, and of a media export.
		/// </summary>
		private PlaybackController	 _playbackOwn		= null;
		private PlaybackController	 _playbackTimeline	= null;
		private PlaybackController	 _playbackRecording	= null;
		private MediaSession		 _msOwn				= null;
		private MediaSession		 _msTimeline		= null;
		private MediaSession		 _msRecording		= null;

		private AudioReceiver        _audioReceiver     = null;
		private AudioSourceClass     _audioSource       = null;


		#endregion

		#region public functions

		internal ArchiveController()
		{
			// set up member variables
			this._playbackTimeline	= null;
			this._playbackRecording	= null;
			this._msOwn				= null;
			this._msTimeline		= null;
			this._msRecording		= null;

			// initialize audio objects
			this._audioReceiver = new AudioReceiverClass();
            // If the audio source cannot be created, the failure is ignored and _audioSource stays
            // null, so the controller is still built.
            try
            {
                this._audioSource   = new AudioSourceClass();
            }
            catch (Exception)
            {
            }
			
		}

		#endregion

		#region private functions

		#region base class overrides

		protected override void DoDisconnect()
		{
			// do normal things
			base.DoDisconnect ();

			// unset connection bit for playback connection
			if ( this.ArchiveReady )
			{
                // The track was marked used under this instance's hash code by the
                // GetArchiveVideoStream methods. Clearing it here lets other instances play it
                // without reconnecting.
                DeviceProxyObject.SetTrackUsed(_track.TrackID, this.GetHashCode(), false);
			}

			// now clean up the other playing objects
			this.CleanUpPlaybackControllers();
		}

		protected override void DoReconnect( SharedDeviceProxy deviceProxyOld )
		{
			// take over archive caching objects
            if (deviceProxyOld.ArchiveCreationState >= ArchiveState.SearchingTracks)
			{
				// Once the old proxy has reached track discovery, its archive, state and
				// motion-detector flag are carried over, so the track list is not searched again.
				this.DeviceProxyObject.ArchiveObject		= deviceProxyOld.ArchiveObject;
                this.DeviceProxyObject.ArchiveCreationState = deviceProxyOld.ArchiveCreationState;
                this.DeviceProxyObject.SetMotionDetectorSupported(-1, this.TrackId,
                          deviceProxyOld.GetMotionDetectorSupported(-1, this.TrackId));
			}
            // Nulled so the next GetArchiveVideoStream call creates a fresh own controller instead
            // of reusing one bound to the old connection.
            this._playbackOwn = null;
            this._playbackTimeline = null;

			// do normal things
			base.DoReconnect( deviceProxyOld );
		}


		/// <summary>
		/// A selected track alone is not enough; the timeline mode must also have been set by
		/// UpdateStateAtributes.
		/// </summary>
		protected override bool IsValid()
		{
			// check if we can connected
			return this._track.IsValid && ( this._tbUsingTimeline != TristateBoolean.NotTested );
		}

		protected override void CheckValid()
		{
			// check to connect
			if ( !this._track.IsValid )
			{
				throw new Exception( "No track selected." );
			}
		}

		protected override bool GetAudioSupported()
		{
			// find out if archive supports audio
			return true;
		}

		protected override TristateBoolean GetMotionDetectorSupported()
		{
			// find out if archive supports motion detection
			return DeviceProxyObject.GetMotionDetectorSupported(-1,this._track.TrackID);
		}

		protected override void SetMotionDetectorSupported(TristateBoolean support)
		{
			// store if archive supports motion detection
			DeviceProxyObject.SetMotionDetectorSupported(-1, this._track.TrackID, support );
		}

		protected override CameoState GetCameoState()
		{
			// get base state and add specific attributes
			CameoState state		= base.GetCameoState();
			// Taken from the controller, not the base, so a reconnect keeps the timeline or own
			// mode.
			state.UsingTimeline		= this._tbUsingTimeline;
			
			PlaybackController pc = this.GetCurrentPlaybackController();

			if ( pc != null )
			{
				try
				{
					// The current display time lets GetVideoStream seek back to the same position
					// after a reconnect.
					state.Time64Archive	  = pc.GetCurrentDisplayTime();
				}
				catch ( Exception e )
				{
					throw new VideoSDKException( e.Message );
				}
			}
			else
			{
				state.Time64Archive	  = null;
			}

			// return it
			return state;
		}

		#endregion

		#region MediaSession related

		/// <summary>
		/// Returns null while no track is selected or the mode is NotTested. Callers must handle
		/// that.
		/// </summary>
		protected override PlaybackController GetCurrentPlaybackController()
		{
			PlaybackController pc = null;
			// track selected ?
			if ( _track.IsValid && ( this._tbUsingTimeline != TristateBoolean.NotTested ) )
			{
				switch ( this._tbUsingTimeline )
				{
					// Depends: use own
					case TristateBoolean.False: 
						pc = this._playbackOwn;
						break;

					// Yes: use timeline
					case TristateBoolean.True: 
						pc = this._playbackTimeline;
						break;
				}
			}

			// return it
			return pc;
		}

		private MediaSession GetMediaSession()
		{
			MediaSession ms = null;
			// For NotTested the result is null, and GetVideoStream() and GetAudioStream() would
			// then fail on it.
			switch ( this._tbUsingTimeline )
			{
				// Depends: use own
				case TristateBoolean.False: 
					ms = this._msOwn;
					break;

				// Always: use timeline
				case TristateBoolean.True: 
					ms = this._msTimeline;
					break;
			}

			return ms;
		}

		protected override MediaSession GetMediaSession( PlaybackController playbackController )
		{
			// create session
			MediaSession ms = null;

			// check database
			MediaDatabase db = this.DeviceProxyObject.MediaDatabase;
			if( db == null )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			// get session
			ms = db.GetMediaSession( this._track.TrackID, playbackController );
			return ms;
		}

		protected override MediaSession GetMediaSessionRecording()
		{
			// create playback controller for recording
			this._playbackRecording = new Ixdalin.VideoSDK.MediaDatabase.PlaybackControllerClass();
			
			// create ms
			MediaDatabase db = this.DeviceProxyObject.MediaDatabase;
			// Each call replaces the recording controller and session. CleanUpRecordingObjects and
			// CleanUpPlaybackControllers release them.
			this._msRecording   = db.GetMediaSession( this._track.TrackID, this._playbackRecording );
			return this._msRecording;
		}


		#endregion

		#region video
		protected override DataStream GetVideoStream()
		{
			// create data stream
			DataStream vs = null;
			
			// get current ms
			MediaSession ms = this.GetMediaSession();
			vs = ms.GetVideoStream();
			return vs;
		}

		protected override DataStream GetVideoStream( int iCamera, MediaSession ms )
		{
			return ms.GetVideoStream();
		}

		protected override DataStream GetVideoStream( CameoState cameoState,
                                                      PlaybackController playbackController )
		{
			// get videostream
			DataStream ds = base.GetVideoStream( cameoState, playbackController );

			// seek to the time, which was set
			if( cameoState.Time64Archive != null )
			{
				// Seek comes before Play, so playback starts at the stored archive time, not at
				// the session's default position. Play(100) is the same argument used for normal
				// playback.
				playbackController.Seek( cameoState.Time64Archive );
				playbackController.Play( 100 );
			}

			return ds;
		}

		protected override DataStream GetVideoStreamRecording( MediaSession ms )
		{
			// create data stream
			return ms.GetVideoStream();
		}

		#endregion

		#region audio

		protected override DataStream GetAudioStream()
		{
			MediaSession ms = this.GetMediaSession();
			return GetAudioStream( ms );
		}

		protected override DataStream GetAudioStream( MediaSession ms )
		{
			return ms.GetAudioStream();
		}

		protected override DataStream GetAudioStreamRecording( MediaSession ms )
		{
            return GetAudioStream( ms );
		}
		#endregion

		protected override int GetSourceId()
		{
			// get source id
			return _track.SourceID;
		}

		#endregion

		#region Records

		/// <summary>
		/// Fits an export range into the first usable record; records are scanned in list order.
		/// Times are compared in local time because records hold UTC. Example: record 10:00–11:00
		/// and request 09:30–12:00 give a range of 10:00–10:59:55.
		/// </summary>
		protected override void CheckAndUpdateRecordingTime( ref DateTime dtStart, ref DateTime dtEnd )
		{
			// Devices without record support leave the range as it is.
			if ( ! this.DeviceProxyObject.RecordsSupported ) //Code review -  without need to check if there is no records
                return;

            int iRecords;
            bool bPossible = false;

			ArrayList alRecords = DeviceProxyObject.ArchiveObject[this.TrackId];

            // An empty record list means nothing can be exported.
            if (alRecords.Count == 0)
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resMediaExportNoRecording);

            for (iRecords = 0; iRecords < alRecords.Count; iRecords++)
            {
                Record r = (Record)alRecords[iRecords];
                // A record whose start equals its end carries no duration. The range is accepted
                // unchanged when such a record is reached.
                if (r.Start != r.End)
                {
                    // The request starts before this record, so the start moves forward to the
                    // record start. A record that begins at or after the requested end cannot be
                    // used.
                    if (r.Start.ToLocalTime() > dtStart)
                    {
                        // record starts after requested start, but must start before requested end
                        if (r.Start.ToLocalTime() >= dtEnd)
                            throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resMediaExportNoRecording);

                        dtStart = r.Start.ToLocalTime();
                        // Stops 5 seconds before the record end, or at the requested end if that
                        // is earlier.
                        dtEnd = GetSmallerDateTime(r.End.ToLocalTime().AddSeconds(-5), dtEnd);
                        bPossible = true;
                        break;
                    }
                    else
                    {
                        // Records that end at or before the requested start are skipped.
                        if (r.End.ToLocalTime() <= dtStart)
                            continue; // too early

                        // start lays in this record!
                        dtEnd = GetSmallerDateTime(r.End.ToLocalTime().AddSeconds(-5), dtEnd);
                        bPossible = true;
                        break;
                    }
                }
                else
                {
                    bPossible = true;
                    break;
                }
            } 


            // No record overlapped the requested start or followed it.
            if (!bPossible)
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resMediaExportNoRecording);
		}

		protected override void CleanUpRecordingObjects()
		{
			// Stop the playback for this export.
            if (_playbackRecording != null && _playbackRecording.MediaSessions.Count > 0)
                _playbackRecording.MediaSessions.Remove(_playbackRecording.MediaSessions[1]);

			// Set the source attribute for this export = null
			_msRecording = null;
		}

		#endregion

        protected override bool TestVcaConfig(uint viprocId)
        {
            bool ret;
            // VCA counts as configured when a nonzero VIPROC id is given, or when the device
            // ProgID contains ".VIP.".
            ret = (viprocId != 0);
            ret = ret || this.DeviceProxyObject.Info.ProgID.Contains(".VIP.");
            return ret;
        }

		#region Methods that get the track information using a name or ID.

		/// <summary>
		/// Resolves InOutName to a track. The strategies run in a fixed order, from exact to loose,
		/// and the first match wins: Track_&lt;id&gt;, BVIP direct index, exact name, camera number
		/// via source id, name suffix, name suffix with '_' read as '.', name ending with the
		/// camera number, and finally position in the list. On success _track and InOutIndex are
		/// set. InOutIndex is 1-based, and FindTrackNr returns 0 if the id is not found.
		/// </summary>
		private bool FindTrack()
		{
            int iCamera = -1;

            // find trackinformation from internal list
            if(this.DeviceProxyObject == null || this.DeviceProxyObject.ArchiveObject == null)
                return false;

            List<TrackInfo> alTracks = this.DeviceProxyObject.ArchiveObject.Tracks;
			if ( alTracks == null || alTracks.Count == 0 || this.InOutName == null )
			{
                // Without tracks or an input name, nothing can match, and _track is left as it
                // was.
                return false;
			}

            if (this._sArchiveSourceUrl == null)
            {
                try
                {
                    // Without a source URL, the camera number comes from device-specific
                    // recognition. A failure leaves iCamera at -1, which disables every
                    // camera-number strategy.
                    iCamera = this.RecognizeCameraNo(this.InOutName.Trim());
                }
                catch (Exception)
                {
                    /* nothing to do */
                }
            }
            else
            {
                string sArchiveName = this.InOutName.Trim();
                // With a source URL, a trailing "(...)" is cut off, then leading characters are
                // dropped until the rest parses as an integer. Example: "Camera 3 (front)" becomes
                // "Camera 3" and then "3", so iCamera is 3. If nothing parses, iCamera ends as the
                // last value TryParse wrote, which is 0.
                if ( (sArchiveName.Contains("(") == true) && (sArchiveName.EndsWith(")") == true) )
                    sArchiveName = sArchiveName.Substring(0, sArchiveName.IndexOf('(')).Trim();

                while (sArchiveName.Length > 0)
                {
                    if (Int32.TryParse(sArchiveName, out iCamera) == true)
                        break;

                    sArchiveName = sArchiveName.Substring(1).Trim();
                }
            }

            // set to invalid
            this._track.Invalidate();

			// check for special track indicator: "Track_<id>"
			if ( this.InOutName.ToLower().StartsWith( "track_" ) )
			{
				int iTrackID;
				// 6 is the length of "track_". With this prefix only an exact TrackID match
				// counts; no other strategy is tried.
				if ( Int32.TryParse( this.InOutName.Substring( 6 ), out iTrackID ) )
				{
    				for ( int i = 0; i < alTracks.Count; i++ )
    				{
                        TrackInfo t = alTracks[i];
                        if (t.TrackID == iTrackID)
                        {
                            this._track = t;
                            this.InOutIndex = i + 1;
                            return true;
                        }
                    }
                }

                return false;
			}


            // if source url given, use it to filter track list beforehand
            List<TrackInfo> alTracksFiltered = new List<TrackInfo>();
			if ( this._sArchiveSourceUrl == null )
			{
                alTracksFiltered = alTracks;
            }
            else
            {
                for (int i = 0; i < alTracks.Count; i++)
			    {
                    TrackInfo t = alTracks[i];
                    // A track passes the filter if its URL ends with the given source URL or its
                    // name contains it. No match at all ends the search.
                    if ((t.SourceURL != null) && t.SourceURL.EndsWith(this._sArchiveSourceUrl))
                    {
                        alTracksFiltered.Add(t);
                    }
                    else if ((t.Name != null) && t.Name.Contains(this._sArchiveSourceUrl))
                    {
                        alTracksFiltered.Add(t);
                    }
                }

                if (alTracksFiltered.Count == 0)
                    return false;
            }


            // check if device supports direct track indexing
            if (( this.DeviceProxyObject.Info.Type == DeviceTypeEnum.DEVICE_TYPE_BVIP ) &&
				( iCamera > 0))
			{
				// use it --> TrackId = (iCamera - 1) | MOUNTED_STORAGE_MEDIA
                // parse TrackIDs
                // Code review - use only action of possible camera
                for (int i = 0; i < alTracksFiltered.Count; i++)
			    {
                    TrackInfo track = alTracksFiltered[i];
                    // Per the BVIP note above, the low 16 bits hold the camera number and bit
                    // 0x20000 marks mounted storage. Only tracks without that bit are taken here.
                    int iCameraFromTrackId = track.TrackID & 0xFFFF;
                    bool bMountedStorageFromTrackId = (track.TrackID & 0x20000) == 0x20000;
                    if (iCameraFromTrackId == iCamera && !bMountedStorageFromTrackId)
                    {
                        this._track = track;
                        this.InOutIndex = this.FindTrackNr(this._track.TrackID);
                        return true;
                    }
                }
            }

            // lookup track name that matches input name
            for (int i = 0; i < alTracksFiltered.Count; i++)
			{
                TrackInfo track = alTracksFiltered[i];
                if (track.Name != null)
                {
                    // Exact match, ignoring case. '_' in the input may stand for '.' in the track
                    // name.
                    if (track.Name.ToLower() == this.InOutName.ToLower() ||
                        track.Name.ToLower() == this.InOutName.Replace('_', '.').ToLower())
                    {
                        this._track = track;
                        this.InOutIndex = this.FindTrackNr(this._track.TrackID);
                        return true;
                    }
                }
            }

            // lookup track from camera nr & source id
            if (iCamera > 0)
            {
                // zero based source ids have to be shifted by one
                int iSourceIdAdd = 0;
                for (int i = 0; i < alTracksFiltered.Count; i++)
                {
                    TrackInfo track = alTracksFiltered[i];
                    // If any track has SourceID 0, source ids are taken as zero-based. Camera 1
                    // then matches SourceID 0.
                    if (track.SourceID == 0)
                    {
                        iSourceIdAdd = 1;
                        break;
                    }
                }

                TrackInfo tiTemp = new TrackInfo();
                for (int i = 0; i < alTracksFiltered.Count; i++)
                {
                    TrackInfo track = alTracksFiltered[i];
                    if (iCamera == (track.SourceID + iSourceIdAdd))
                    {
                        // When several tracks share the source, the one with the lowest TrackID
                        // wins.
                        if (! tiTemp.IsValid)
                            tiTemp = track;
                        else if (track.TrackID < tiTemp.TrackID)
                            tiTemp = track;
                    }
                }
                if (tiTemp.IsValid)
                {
                    this._track = tiTemp;
                    this.InOutIndex = this.FindTrackNr(this._track.TrackID);
                    return true;
                }
            }

            // lookup track name that ends with input name
            for (int i = 0; i < alTracksFiltered.Count; i++)
			{
                TrackInfo track = alTracksFiltered[i];
                if (track.Name != null)
                {
                    // The name must end with the input, or contain it followed by a space or '/',
                    // so that e.g. "cam1" does not match inside "cam10".
                    if (track.Name.ToLower().EndsWith(this.InOutName.ToLower()) ||
                        track.Name.ToLower().Contains(this.InOutName.ToLower() + " ") ||
                        track.Name.ToLower().Contains(this.InOutName.ToLower() + "/"))
                    {
                        this._track = track;
                        this.InOutIndex = this.FindTrackNr(this._track.TrackID);
                        return true;
                    }
                }
            }

            // lookup track name that ends with input name (with replace _ by .)
            for (int i = 0; i < alTracksFiltered.Count; i++)
			{
                TrackInfo track = alTracksFiltered[i];
                if (track.Name != null)
                {
                    if (track.Name.ToLower().EndsWith(this.InOutName.Replace('_', '.').ToLower()) || 
                        track.Name.ToLower().Contains(this.InOutName.Replace('_', '.').ToLower() + "/"))
                    {
                        this._track = track;
                        this.InOutIndex = this.FindTrackNr(this._track.TrackID);
                        return true;
                    }
                }
            }

            // lookup track name that ends with camera number
            if (iCamera > 0)
            {
                for (int i = 0; i < alTracksFiltered.Count; i++)
                {
                    TrackInfo track = alTracksFiltered[i];
                    if (track.Name != null)
                    {
                        // The trailing " " + number check, and the "camera N " check, keep camera
                        // 1 from matching camera 10 or 11.
                        if (track.Name.EndsWith(" " + iCamera.ToString())
                            || track.Name.ToLower().Contains("camera " + iCamera.ToString() + " "))
                        {
                            this._track = track;
                            this.InOutIndex = this.FindTrackNr(this._track.TrackID);
                            return true;
                        }
                    }
                }
            }
            // Last resort: position in the unfiltered list. This is used only when the track count
            // equals the video input count, so iCamera - 1 maps input N to track N. A camera
            // number above the track count has no track there.
            if (iCamera > 0 && iCamera <= alTracks.Count &&
                alTracks.Count == this.DeviceProxyObject.VideoInputs.Count)
            {
                this._track = alTracks[iCamera - 1];
                this.InOutIndex = iCamera;
                return true;
            }

            return false;
		}


		/// <summary>
		/// Returns the 1-based position of the id in the full track list, or 0 if it is not there.
		/// </summary>
		private int FindTrackNr(int iTrackID)
		{
			int iCount, i;

            List<TrackInfo> alTracks = this.DeviceProxyObject.ArchiveObject.Tracks;
			iCount = 0;
            for (i = 0; i < alTracks.Count; i++)
			{
				TrackInfo t = alTracks[i];
				if ( t.TrackID == iTrackID )
				{
					iCount = i + 1;
					break;
				}
			}

			return iCount;
		}


        private int GetCameraNo(string sCamera)
        {
            return VSDKCommon.GetCameraNo(this.DeviceProxyObject, sCamera);
        }

        private int RecognizeCameraNo(string sCamera)
        {
            return VSDKCommon.RecognizeCameraNo(this.DeviceProxyObject, sCamera);
        }

		/// <summary>
		/// Finds a start time iSecondsBack before now. If that instant lies in a record, the exact
		/// time is used. Otherwise, if records exist, the time is 10 seconds before the end of the
		/// last record. If there are no records, the unchecked time is used. Example: the last
		/// record ends 09:00:00 UTC, so playback starts 08:59:50 local equivalent.
		/// </summary>
		private Time64 GetTime64Back( int iSecondsBack )
		{
			Time64 t64 = null;

			ArrayList				alRecords = this.DeviceProxyObject.ArchiveObject[this.TrackId];

			//
			// get timestamp
			//
			try
			{
				// try to find (accurate) time before the last "iSecondsBack" seconds
				DateTime dtImportMinStartTime = DateTime.Now.AddSeconds( -iSecondsBack ).ToUniversalTime();

				// find record for this time
				for ( int i = 0; i < alRecords.Count; i++ )
				{
					Record record = (Record)alRecords[i];
					if ( ( dtImportMinStartTime >= record.Start ) && ( dtImportMinStartTime <= record.End ) )
					{
						// found record
						t64 = VSDKCommon.GetTime64( dtImportMinStartTime.ToLocalTime() );
						break;
					}
				}

				// did we find a record?
				if ( t64 == null )
				{
					// try to find (inaccurate) time
					if ( alRecords.Count > 0 )
					{
                        // If the first record has no duration, t64 stays null and playback is not
                        // positioned.
                        if (((Record)alRecords[0]).Start != ((Record)alRecords[0]).End)
                        {
					        dtImportMinStartTime = ((Record)alRecords[alRecords.Count - 1]).End;
						    dtImportMinStartTime	= dtImportMinStartTime.AddSeconds( -10 );
						    t64 = VSDKCommon.GetTime64( dtImportMinStartTime.ToLocalTime() );
                        }
					}
					else
					{
						// just try to go back
						t64 = VSDKCommon.GetTime64( dtImportMinStartTime.ToLocalTime() );
					}
				}
			}
			catch ( Exception e )
			{
				throw new VideoSDKException( e.Message );
			}

			// return 
			return t64;
		}


		private Time64 GetTime64DateTime( DateTime dtStart )
		{
			Time64 t64 = null;

			try
			{
				t64 = VSDKCommon.GetTime64( dtStart );
			}
			catch ( Exception e )
			{
				throw new VideoSDKException( e.Message );
			}

			// return 
			return t64;
		}

		/// <summary>
		/// iRecord is not range-checked here. An index out of range is rethrown as
		/// VideoSDKException.
		/// </summary>
		private Time64 GetTime64Record( int iRecord )
		{
			Time64 t64 = null;

			ArrayList				alRecords = this.DeviceProxyObject.ArchiveObject[this.TrackId];

			//
			// get timestamp
			//
			try
			{
				t64	= VSDKCommon.GetTime64( ( (Record)alRecords[iRecord] ).Start.ToLocalTime() );
			}
			catch ( Exception e )
			{
				throw new VideoSDKException( e.Message );
			}

			// return 
			return t64;
		}

		#endregion

        #region update object states

        protected override void UpdateStateAtributes( CameoState cameoState,
                                                      PlaybackController playbackController,
                                                      MediaSession ms )
        {
            // set things
            this._tbUsingTimeline = cameoState.UsingTimeline;
            // The controller and session are stored in the slot matching the mode. NotTested
            // stores neither.
            if( this._tbUsingTimeline == TristateBoolean.True )
            {
                this._playbackTimeline  = playbackController;
                this._msTimeline        = ms;
            }
            else if ( this._tbUsingTimeline == TristateBoolean.False )
            {
                this._playbackOwn  = playbackController;
                this._msOwn        = ms;
            }

            base.UpdateStateAtributes(cameoState, playbackController, ms);
        }
		
        #endregion
        
        #region control actions

        /// <summary>
        /// Does nothing if the audio state already matches. A volume that cannot be set is ignored,
        /// but a failure to add or remove the stream is rethrown.
        /// </summary>
        protected override void ChangeAudio( DataStream stream, int iCamera, bool bAudio )
		{
            // change audio
            if(bAudio == this.Audio)
                return;

			if ( bAudio )
			{
                try
                {
			        // set volume
				    stream.Volume = 100;
                }
                catch (Exception)
                {
                }
				try
				{
					// add data stream for audio
					this._audioReceiver.AddStream( stream );
				}
				catch ( Exception e )
				{
					// throw vsdk exception
					throw new VideoSDKException( e.Message );
				}
			}
			else
			{
				try
				{
                    if( stream != null )
                        this._audioReceiver.RemoveStream( stream );
				}
				catch ( Exception e )
				{
					// throw vsdk exception
					throw new VideoSDKException( e.Message );
				}
			}
			
			base.ChangeAudio (stream, iCamera, bAudio);
		}


        #endregion
        #endregion
 
        #region private methods
		
		private DateTime GetSmallerDateTime(DateTime dt1, DateTime dt2)
        {
            // On equal values, dt2 is returned.
            return dt2 > dt1 ? dt1 : dt2;
        }
        #endregion
        #region getter/setter

		/// <summary>
		/// Resolves the track lazily on first use. Returns -1 while the archive has not reached
		/// track discovery or no track matches. Reading it can change _track and InOutIndex through
		/// FindTrack.
		/// </summary>
		internal int TrackId
        {
            get
            {
                // do we track internally?
                if(! this._track.IsValid)
                {
                    // start of track retrieval?
                    if(this.DeviceProxyObject == null || 
                       this.DeviceProxyObject.ArchiveCreationState < ArchiveState.SearchingTracks)
                        return -1;

                    // retrieve track
                    if(! this.FindTrack())
                        return -1;
                }

                return this._track.TrackID;
            }
        }

        internal string TrackName
        {
            get
            {
                if(! this._track.IsValid)
                {
                    // start of track retrieval?
                    if(this.DeviceProxyObject == null || 
                        this.DeviceProxyObject.ArchiveCreationState < ArchiveState.SearchingTracks)
                        return null;

                    // retrieve track
                    if(! this.FindTrack())
                        return null;
                }

                return this._track.Name;
            }
        }

		internal bool ArchiveReady
        {
            get
            {
                // not connected on device?
                return (this.DeviceProxyObject != null) && 
                       (this.DeviceProxyObject.ArchiveCreationState >= ArchiveState.SearchingTracks) && 
                        (this.TrackId != -1);
            }
        }

		internal StringCollection RecordsFormatted
		{
			get
			{
                // init helper
                ArrayList alRecords = this.DeviceProxyObject.ArchiveObject[this.TrackId];

				// create list to return
				StringCollection sl = new StringCollection();

                for (int i = 0; i < alRecords.Count; i++)
				{
                    Record r = (Record)alRecords[i];
                    if (r.Start != r.End)
                    {
						TimeSpan ts = ( r.End - r.Start );
                        // Hours are taken from TotalHours, so durations over a day still show,
                        // e.g. 26:05:00.
                        sl.Add(String.Format("{0} - {1} .... {2:00}:{3:00}:{4:00}",
                            r.Start.ToLocalTime().ToString(), r.End.ToLocalTime().ToString(), Math.Floor(ts.TotalHours), ts.Minutes, ts.Seconds));
                    }
                    else
                    {
                        sl.Add(r.Start.ToLocalTime().ToString());
                    } 
				}

				// return it
				return sl;
			}
		}

		internal StringCollection TracksFormatted
		{
			get
			{
				// create list to return
				StringCollection sl = new StringCollection();

                List<TrackInfo> alTracks;
                Archive archive = this.DeviceProxyObject.ArchiveObject;
                if (archive != null)
                    alTracks = archive.Tracks;
                else
                    return sl;

				for ( int i = 0; i < alTracks.Count; i++ )
				{
					TrackInfo track = alTracks[i];

					// have to replace # by something else, because the formatted entries are separated by # chars
					string sCorrectedTrackName = ( track.Name == null ) ? "<no name>" : track.Name.Replace( '#', ' ' );

					// use a track location identifier which ends with @ <n>
					string sTrackLocation = (track.SourceURL == null) ? "<no url>" : track.SourceURL;
					// Only the part after the first '@' is kept as the location.
					if ( sTrackLocation.Contains("@") == true )
						sTrackLocation = sTrackLocation.Substring( sTrackLocation.IndexOf( '@' ) + 1 );

					sl.Add( String.Format( "{0}#{1}#{2}", sCorrectedTrackName, sTrackLocation, track.TrackID ) );
				}

				// return it
				return sl;
			}
		}

		internal DateTime PlaybackTime
		{
			get
			{
				DateTime dtArchivePlaybackTime = DateTime.MinValue;

				// is timeline prepared?
				if ( this._tbUsingTimeline != TristateBoolean.NotTested && this._playbackOwn != null )
				{
					// get current playbacktime
					try
					{
						Time64 t64 = this._playbackOwn.GetCurrentDisplayTime();

						// convert to DateTime local
						dtArchivePlaybackTime = VSDKCommon.GetLocalDateTime( t64 );
					}
					catch ( Exception )
					{
					}
				}

				// return it
				return dtArchivePlaybackTime;
			}
		}

		internal TristateBoolean UsingTimeline
		{
			get
			{
				return this._tbUsingTimeline;
			}
		}

        #endregion
		#region public
		
		internal void CreateArchive( string sCamera,
                                     string sArchiveSourceUrl)
		{
			// init connect data
			if ( sCamera == null || sCamera.Trim() == String.Empty )
			{
				throw new ArgumentException( String.Format( "Invalid camera name '{0}'.", sCamera ), "sCamera" );
			}
			this.InOutName			= sCamera;
			// A blank URL is stored as null, which switches FindTrack to camera-number recognition
			// without URL filtering.
			this._sArchiveSourceUrl = ( sArchiveSourceUrl == null ||
										sArchiveSourceUrl.Trim().Length == 0 ) ? null : sArchiveSourceUrl;
		

			// create archive
			this.DeviceProxyObject.CreateArchive();
		}

        internal void SearchRecords( int iYearsAgo)
		{
			//
			// update archive records
			//
			// check connection first
			this.CheckConnected();

			// update archive
            DeviceProxyObject.SearchRecords(iYearsAgo);
		}

		internal DataStream GetArchiveVideoStreamTimeline( PlaybackController playbackController )
		{
			// create data stream
			DataStream ds = null;

			if ( playbackController == null )
			{
				throw new ArgumentNullException( "playbackController", "Playback controller object is null" );
			}

			if ( !this.ArchiveReady )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			// prepare cameostate
			CameoState cameoState	= this.GetCameoState();
			cameoState.Encoder	= 0;
			cameoState.Microphone	= false;
            cameoState.IsPTZ = false;
            cameoState.UsingTimeline = TristateBoolean.True;
			cameoState.Camera			= 0;
			cameoState.Time64Archive	= null;

			// get connection data for reconnection later
			string sConReconnectString	= this.DeviceProxyObject.ConnectionString;
			string sConReconnectUID		= this.DeviceProxyObject.UniqueID;

			// check if track is used by others for playback
			bool bReconnect = this.DeviceProxyObject.IsTrackUsedByOthers(this.TrackId, this.GetHashCode());
			// If another instance uses the track, this one reconnects to get its own playback.
			// Otherwise only the local controllers are cleared.
			if( bReconnect == true )
			{
				// reconnect to device
				this.OnBeforeReconnect( new EventArgs() );
				this.Reconnect( false );
			}
			else
			{
				// playback is free, clean up playback controllers
				this.CleanUpPlaybackControllers();
			}

			// create datastream
			ds = GetVideoStream( cameoState, playbackController );

			// just inform potential other cameo's about operation
			if ( bReconnect == true )
			{
			    // Raised only after the stream exists, so listeners see the new connection already
			    // working.
			    this.OnAfterReconnect( new ReconnectEventArgs( sConReconnectString, sConReconnectUID, null ) );
			}

			// set track as used
            this.DeviceProxyObject.SetTrackUsed(this.TrackId, this.GetHashCode(), true);

			// return datastream
			return ds;
		}

		internal DataStream GetArchiveVideoStreamBack( int iSecondsBack )
		{
			// create data stream
			DataStream ds = null;

			if ( iSecondsBack <= 0 )
			{
				throw new ArgumentOutOfRangeException( "iSecondsBack", iSecondsBack, "iSecondsBack must be greater than 0." );
			}

			if ( !this.ArchiveReady )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			// prepare cameostate
			CameoState cameoState	= this.GetCameoState();
			cameoState.Encoder		= 0;
			cameoState.Microphone	= false;
            cameoState.IsPTZ = false;
            cameoState.UsingTimeline = TristateBoolean.False;
			cameoState.Camera			= 0;
			// Computed before the reconnect, because GetVideoStream seeks to this time after the
			// session is built.
			cameoState.Time64Archive	= this.GetTime64Back( iSecondsBack );

			// get connection data for reconnection later
			string sConReconnectString	= this.ConnectionString;
			string sConReconnectUID		= this.DeviceProxyObject.UniqueID;

			// check if track is used by others for playback
			bool bReconnect = this.DeviceProxyObject.IsTrackUsedByOthers(this.TrackId, this.GetHashCode());
			if( bReconnect == true )
			{
				// reconnect to device
				this.OnBeforeReconnect( new EventArgs() );
				this.Reconnect( false );
			}
			else
			{
				// playback is free, clean up playback controllers
				this.CleanUpPlaybackControllers();
			}

			// create playback controller object because it was nulled out.
			if ( this._playbackOwn == null )
			{
				// get playbackcontroller for this data stream
				this._playbackOwn	= new Ixdalin.VideoSDK.MediaDatabase.PlaybackControllerClass();
			}

			// create datastream
			ds = GetVideoStream( cameoState, this._playbackOwn );

			// just inform potential other cameo's about operation
			if ( bReconnect == true )
			{
			    this.OnAfterReconnect( new ReconnectEventArgs( sConReconnectString, sConReconnectUID, null ) );
			}

			// set track as used
            this.DeviceProxyObject.SetTrackUsed(this.TrackId, this.GetHashCode(), true);

			// return datastream
			return ds;
		}

		internal DataStream GetArchiveVideoStreamDateTime( DateTime dtStart )
		{
			// create data stream
			DataStream ds = null;

			if ( !this.ArchiveReady )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			// prepare cameostate
			CameoState cameoState	= this.GetCameoState();
			cameoState.Encoder		= 0;
			cameoState.Microphone	= false;
            cameoState.IsPTZ = false;
            cameoState.UsingTimeline = TristateBoolean.False;
			cameoState.Camera			= 0;
			cameoState.Time64Archive	= this.GetTime64DateTime( dtStart );

			// get connection data for reconnection later
			string sConReconnectString	= this.ConnectionString;
			string sConReconnectUID		= this.DeviceProxyObject.UniqueID;

			// check if track is used by others for playback
			bool bReconnect = this.DeviceProxyObject.IsTrackUsedByOthers(this.TrackId, this.GetHashCode());
			if( bReconnect == true )
			{
				// reconnect to device
				this.OnBeforeReconnect( new EventArgs() );
				this.Reconnect( false );
			}
			else
			{
				// playback is free, clean up playback controllers
				this.CleanUpPlaybackControllers();
			}

			// create playback controller object because it was nulled out.
			if ( this._playbackOwn == null )
			{
				// get playbackcontroller for this data stream
				this._playbackOwn	= new Ixdalin.VideoSDK.MediaDatabase.PlaybackControllerClass();
			}

			// create datastream
			ds = GetVideoStream( cameoState, this._playbackOwn );

			// just inform potential other cameo's about operation
			if ( bReconnect == true )
			{
			    this.OnAfterReconnect( new ReconnectEventArgs( sConReconnectString, sConReconnectUID, null ) );
			}

			// set track as used
            this.DeviceProxyObject.SetTrackUsed(this.TrackId, this.GetHashCode(), true);

			// return datastream
			return ds;
		}

		internal DataStream GetArchiveVideoStreamRecord( int iRecord )
		{
			// create data stream
			DataStream ds = null;

			if ( iRecord < 0 )
			{
				throw new ArgumentOutOfRangeException( "iRecord", iRecord, "iRecord must be greater or equal 0." );
			}

			if ( !this.ArchiveReady )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			// prepare cameostate
			CameoState cameoState	= this.GetCameoState();
			cameoState.Encoder		= 0;
			cameoState.Microphone	= false;
            cameoState.IsPTZ = false;
            cameoState.UsingTimeline = TristateBoolean.False;
			cameoState.Camera			= 0;
			cameoState.Time64Archive	= this.GetTime64Record( iRecord );

			// get connection data for reconnection later
			string sConReconnectString	= this.ConnectionString;
			string sConReconnectUID		= this.DeviceProxyObject.UniqueID;

			// check if track is used by others for playback
			bool bReconnect = ( (this._tbUsingTimeline == TristateBoolean.True ) || 
                                (this.DeviceProxyObject.IsTrackUsedByOthers(this.TrackId, this.GetHashCode()) == true ) );
			if( bReconnect == true )
			{
				// reconnect to device
				this.OnBeforeReconnect( new EventArgs() );
				this.Reconnect( false );
			}
			else
			{
				// playback is free, clean up playback controllers
				this.CleanUpPlaybackControllers();
			}

			// create playback controller object because it was nulled out.
			if ( this._playbackOwn == null )
			{
				// get playbackcontroller for this data stream
				this._playbackOwn	= new Ixdalin.VideoSDK.MediaDatabase.PlaybackControllerClass();
			}

			// create datastream
			ds = GetVideoStream( cameoState, this._playbackOwn );

			// just inform potential other cameo's about operation
			if ( bReconnect == true )
			{
			    this.OnAfterReconnect( new ReconnectEventArgs( sConReconnectString, sConReconnectUID, null ) );
			}

			// set track as used
            this.DeviceProxyObject.SetTrackUsed(this.TrackId, this.GetHashCode(), true);

			// return datastream
			return ds;
		}

		internal DataStream GetArchiveVideoStreamAsync()
		{
			// create data stream
			DataStream ds = null;

			if ( !this.ArchiveReady )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			// prepare cameostate
			CameoState cameoState	= this.GetCameoState();
			cameoState.Encoder		= 0;
			cameoState.Microphone	= false;
            cameoState.IsPTZ = false;
            cameoState.UsingTimeline = TristateBoolean.False;
			cameoState.Camera			= 0;

			// get connection data for reconnection later
			string sConReconnectString	= this.ConnectionString;
			string sConReconnectUID		= this.DeviceProxyObject.UniqueID;

			// check if track is used by others for playback
			bool bReconnect = this.DeviceProxyObject.IsTrackUsedByOthers(this.TrackId, this.GetHashCode());
			if( bReconnect == true )
			{
				// reconnect to device
				this.OnBeforeReconnect( new EventArgs() );
				this.Reconnect( false );
			}
			else
			{
				// playback is free, clean up playback controllers
				this.CleanUpPlaybackControllers();
			}

			// create playback controller object because it was nulled out.
			if ( this._playbackOwn == null )
			{
				// get playbackcontroller for this data stream
				this._playbackOwn	= new Ixdalin.VideoSDK.MediaDatabase.PlaybackControllerClass();
			}

			// create datastream
			ds = GetVideoStream( cameoState, this._playbackOwn );

			// just inform potential other cameo's about operation
			if ( bReconnect == true )
			{
			    this.OnAfterReconnect( new ReconnectEventArgs( sConReconnectString, sConReconnectUID, null ) );
			}

			// set track as used
            this.DeviceProxyObject.SetTrackUsed(this.TrackId, this.GetHashCode(), true);

			// return datastream
			return ds;
		}

		internal DateTime GetPreviousArchiveMark( DateTime dtSearch )
		{
			DateTime dtResult = DateTime.MinValue;

			if ( !this.ArchiveReady )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			ArrayList alRecords = this.DeviceProxyObject.ArchiveObject[this.TrackId];

			// try to find a record around the searched time
			dtSearch = dtSearch.AddSeconds( -2.0 ).ToUniversalTime();
			foreach ( Record r in alRecords )
			{
				if ( dtSearch <= r.Start )
				{
					break;
				}

				dtResult = r.Start;
				if ( dtSearch <= r.End )
				{
					break;
				}

				dtResult = r.End;
			}

			// convert to local time
			if ( dtResult != DateTime.MinValue )
			{
				dtResult = dtResult.ToLocalTime();
			}

			return dtResult;
		}

		internal DateTime GetNextArchiveMark( DateTime dtSearch )
		{
			// Returns the first record start or end after the search time. Example: with the
			// records above, 11:30 gives 12:00 and 12:30 gives 13:00. After the last record, the
			// result is MaxValue.
			DateTime			dtResult = DateTime.MaxValue;

			if ( !this.ArchiveReady )
			{
                throw new VSDKException(Ixdalin.VideoEngine.VSDKControls.Properties.Resources.resArchiveNotAvailable);
			}

			ArrayList alRecords = this.DeviceProxyObject.ArchiveObject[this.TrackId];

			// try to find a record around the searched time
			dtSearch = dtSearch.ToUniversalTime();
			foreach ( Record r in alRecords )
			{
				if ( dtSearch < r.Start )
				{
					dtResult = r.Start;
					break;
				}

				if ( dtSearch < r.End )
				{
					dtResult = r.End;
					break;
				}
			}

			// convert to local time
			if ( dtResult != DateTime.MaxValue )
			{
				dtResult = dtResult.ToLocalTime();
			}

			return dtResult;
		}

		internal DateTime GetRecordStart( int iRecord )
		{
			if ( iRecord < 0 )
			{
				throw new ArgumentOutOfRangeException( "iRecord", iRecord, "iRecord must be greater or equal 0." );
			}

			if ( !this.ArchiveReady )
			{
				throw new VSDKException( Resources.resArchiveNotAvailable );
			}

		    ArrayList alRecords = this.DeviceProxyObject.ArchiveObject[this.TrackId];
			// Checks the index here, so callers get a clear range error instead of an ArrayList
			// one.
			if ( alRecords.Count <= iRecord )
			{
				throw new ArgumentOutOfRangeException( "iRecord", iRecord, String.Format( "There are only {0} records in the archive.", alRecords.Count ) );
			}

            return ((Record)alRecords[iRecord]).Start.ToLocalTime();
		}

		// Call this function before a new playbackcontroller is attached to a new datastream.
		internal void CleanUpPlaybackControllers()
		{
			try
			{
				// clean up playback controllers
				if ( this._playbackOwn != null )
				{
					// stop playback for ensuring recovery for our archive queries (which use this controller)
                    if(this._msOwn != null)
                    {
					    // stop playing
					    this._playbackOwn.Play( 0 );
    					
					    // clean things up
					    if ( this._playbackOwn.MediaSessions.Count > 0 )
					    {
						    // Audio is switched off before a session is removed, so the audio
						    // receiver drops its stream first.
						    if (this.Audio == true)
						    {
							    this.Audio			= false;
						    }

						    // clean up media session
						    try
						    {
							    this._playbackOwn.MediaSessions.Remove( this._msOwn );
						    }
						    catch ( Exception )
						    {
							    /* nothing to do */
						    }
					    }
					    // clear ourselfes
					    this._msOwn			= null;
					    // The own controller is released only when a session was attached. A
					    // controller without a session is kept for reuse.
					    this._playbackOwn	= null;				    
                    }
				}

				// clean up timeline
				if ( this._playbackTimeline != null )
				{
					// clean things up
					if ( this._msTimeline != null )
					{
						try
						{
							// clean up media session
						    if (this.Audio == true)
						    {
							    this.Audio			= false;
						    }
						    this._playbackTimeline.MediaSessions.Remove( this._msTimeline );
						}
						catch ( Exception )
						{
						    /* nothing to do */
						}

						this._msTimeline	= null;
					}
					// clear ourselfes
					this._playbackTimeline	= null;
				}

				// clean up recording
				if ( this._playbackRecording != null &&
					 this._msRecording != null )
				{
					// clean things up
					if ( this._playbackRecording.MediaSessions.Count > 0 )
					{
						try
						{
							// clean up media session
							this._playbackRecording.MediaSessions.Remove( this._msRecording );
						}
						catch ( Exception )
						{
						    /* nothing to do */
						}
					}

					// clear ourselfes
					this._msRecording	 = null;
					this._playbackRecording	 = null;
				}
			}
			catch ( Exception e )
			{
				// Any failure outside the guarded removals is rethrown as VideoSDKException and
				// may leave some fields set.
				throw new VideoSDKException( e.Message );
			}
		}
		#endregion
	}
}
