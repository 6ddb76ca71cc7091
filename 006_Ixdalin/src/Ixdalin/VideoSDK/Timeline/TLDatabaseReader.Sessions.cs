using System;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
	/// <summary>
	/// Construction, the event search and cleanup of the database reader.
	/// </summary>
	internal partial class TLDatabaseReader
	{
		 /// <summary>
		 /// Creates the timeline search session of the track, with the filters of a search without
		 /// alarms, and the hop search of the track. The playback controller is asked from the
		 /// control through PlaybackControlRequested.
		 /// </summary>
		 public TLDatabaseReader(IMediaDatabase mdb, int index)
		 {
			  this.mdb = mdb;
			  this.index = index;

			  marksVideoRecorded = new TLMarkCollection();
			  marksMotion = new TLMarkCollection();
			  marksAudioRecorded = new TLMarkCollection();
			  marksContact = new TLMarkCollection();
			  marksNone = new TLMarkCollection();
			  marksProtected = new TLMarkCollection();
			  marksRelay = new TLMarkCollection();
			  marksSystem = new TLMarkCollection();
			  marksVideoLoss = new TLMarkCollection();
			  marksVideoSignal = new TLMarkCollection();
			  marksOffline = new TLMarkCollection();
			  minSearchRange = new TimeInterval();

			  if (mdb != null)
			  {
				   try
				   {
						ssTimeline = mdb.CreateSearchSession(SearchTypeEnum.steTimeline);
						ssTimeline.Progress += new _ISearchSessionEvents_ProgressEventHandler(OnTimelineProgress);
						ssTimeline.TimelineAvailable += new _ISearchSessionEvents_TimelineAvailableEventHandler(ssTimeline_TimelineAvailable);
						AddAllTimelineEventFilterBesideAlarm();
				   }
				   catch (Exception err)
				   {
						ssTimeline = null;
						Logger.LogMessage("TLDatabaseReader", "TLDatabaseReader", err.Message, err.ToString());
				   }
			  }

			  m_hopSearch = new TLHopSearch(this, mdb, index);

			  if (PlaybackControlRequested != null)
			  {
				   m_playbackController = PlaybackControlRequested();
			  }
			  if (m_playbackController != null)
			  {
				   m_playbackController.PlaybackTime += new _IPlaybackControllerEvents_PlaybackTimeEventHandler(PlaybackController_PlaybackTime);
			  }
		 }

		 /// <summary>
		 /// Searches the track for events of the given types inside the interval. Earlier results of
		 /// these types are taken off the line first; new ones are added to the line's marks as they
		 /// arrive, and Progress follows the search.
		 /// </summary>
		 public void startEventSearch(MarkTypes types, TimeInterval interval)
		 {
			  stopEventSearch();
			  if (mdb == null || line == null)
			  {
				   return;
			  }
			  try
			  {
				   line.Marks.Remove(types & ~MarkTypes.Bookmark);
				   if (ess == null)
				   {
						SearchSession session = mdb.CreateSearchSession(SearchTypeEnum.steEvent);
						session.ResultAvailable += new _ISearchSessionEvents_ResultAvailableEventHandler(eventSS_ResultAvailable);
						session.Progress += new _ISearchSessionEvents_ProgressEventHandler(eventSS_Progress);
						ess = session;
				   }
				   ess.ClearEventFilter();
				   ess.ClearIdentifierFilter();
				   ess.AddIdentifierFilter(index);
				   if ((types & MarkTypes.InputAlarmRecording) != MarkTypes.No)
				   {
						ess.AddEventFilter(EventTypeEnum.eteContact);
						ess.AddEventFilter(EventTypeEnum.eteRelay);
				   }
				   if ((types & MarkTypes.MotionRecording) != MarkTypes.No)
				   {
						ess.AddEventFilter(EventTypeEnum.eteMotion);
				   }
				   if ((types & MarkTypes.VideoLossRecording) != MarkTypes.No)
				   {
						ess.AddEventFilter(EventTypeEnum.eteVideoLoss);
						ess.AddEventFilter(EventTypeEnum.eteVideoSignal);
						ess.AddEventFilter(EventTypeEnum.eteSystem);
				   }
				   if ((types & MarkTypes.NormalRecording) != MarkTypes.No)
				   {
						ess.AddEventFilter(EventTypeEnum.eteVideoRecorded);
				   }
				   if ((types & MarkTypes.Audio) != MarkTypes.No)
				   {
						ess.AddEventFilter(EventTypeEnum.eteAudioRecorded);
				   }
				   if ((types & MarkTypes.Protected) != MarkTypes.No)
				   {
						ess.AddEventFilter(EventTypeEnum.eteProtected);
				   }
				   Time64 startTime = Time.CreateInstance();
				   startTime.UTC = interval.begin;
				   ess.StartTimeFilter = startTime;
				   Time64 endTime = Time.CreateInstance();
				   endTime.UTC = interval.end;
				   ess.EndTimeFilter = endTime;
				   essProgress = 0;
				   ess.Start(5000);
			  }
			  catch (Exception err)
			  {
				   essProgress = 100;
				   Logger.LogMessage("TLDatabaseReader", "startEventSearch", err.Message, err.ToString());
			  }
		 }

		 /// <summary>
		 /// Cleanup. With disposing, the searches are stopped and every handler is taken off the
		 /// SDK objects; from the finalizer nothing else is touched.
		 /// </summary>
		 protected virtual void Dispose(bool disposing)
		 {
			  if (m_isDisposed)
			  {
				   return;
			  }
			  m_isDisposed = true;
			  if (disposing)
			  {
				   StopTLSearch();
				   stopEventSearch();
				   if (ssTimeline != null)
				   {
						ssTimeline.Progress -= new _ISearchSessionEvents_ProgressEventHandler(OnTimelineProgress);
						ssTimeline.TimelineAvailable -= new _ISearchSessionEvents_TimelineAvailableEventHandler(ssTimeline_TimelineAvailable);
				   }
				   SearchSession session = ess as SearchSession;
				   if (session != null)
				   {
						session.ResultAvailable -= new _ISearchSessionEvents_ResultAvailableEventHandler(eventSS_ResultAvailable);
						session.Progress -= new _ISearchSessionEvents_ProgressEventHandler(eventSS_Progress);
				   }
				   if (m_playbackController != null)
				   {
						m_playbackController.PlaybackTime -= new _IPlaybackControllerEvents_PlaybackTimeEventHandler(PlaybackController_PlaybackTime);
				   }
				   m_hopSearch.Dispose();
			  }
		 }
	}
}
