/*
 * Runs a background timeline search for one channel of a media database and decodes its packed
 * bitmap result into one mark collection per event type, which the getters hand out under a lock.
 * StartTLSearch records the requested range and pixel width and stops the current session. It then
 * either marks the request pending while a search still runs, or calls StartTLSearchImpl, which
 * widens the window, sets the filters and granularity, and starts the session. OnTimelineProgress
 * clears the running flag when that session reaches 100 and launches any pending request. Each
 * timeline result is decoded type by type, swapped into the fields, and followed by the static
 * DataChanged event. Separate event-search results are appended straight to the assigned line, and
 * playback-time callbacks store the current replay position.
 */
using System;
using System.Collections.Generic;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
	internal partial class TLDatabaseReader : IDisposable
	{
		 /// <summary>
		 /// Static, so it is shared by every reader; it is raised after all eleven collections from
		 /// one timeline result have been swapped in.
		 /// </summary>
		 public delegate void DataChangedEvent();
		 public static event DataChangedEvent DataChanged;

		 public delegate PlaybackController PlaybackControlRequestedEvent();
		 public static event PlaybackControlRequestedEvent PlaybackControlRequested;

		 private IMediaDatabase mdb;                    // Media database object
		 private int index;                             // Channel/device index

		 /// <summary>
		 /// When this is null, StopTLSearch and StartTLSearchImpl do nothing, so no search ever
		 /// runs.
		 /// </summary>
		 private SearchSession ssTimeline = null;       // Background search for timeline

		 private TLMarkCollection marksVideoRecorded;
		 private TLMarkCollection marksMotion;
		 private TLMarkCollection marksAudioRecorded;
		 private TLMarkCollection marksContact;
		 private TLMarkCollection marksNone;
		 private TLMarkCollection marksProtected;
		 private TLMarkCollection marksRelay;
		 private TLMarkCollection marksSystem;
		 private TLMarkCollection marksVideoLoss;
		 private TLMarkCollection marksVideoSignal;
		 private TLMarkCollection marksOffline;
		 private readonly object m_marksLock = new object(); // Guards swapping the collections above

		 /// <summary>
		 /// Inner part of the last searched window, trimmed by 10% of its length at each end;
		 /// rangeIncluded tests requests against it.
		 /// </summary>
		 private TimeInterval minSearchRange;

		 private ISearchSession ess;                    // Background search for events
		 private int essProgress;                       // Event search progress
		 /// <summary>
		 /// Target of eventSS_ResultAvailable; it must be set through Line before event results
		 /// arrive, because the handler dereferences it without a check.
		 /// </summary>
		 private TLLine line;

		 /// <summary>
		 /// Cleared at each search start and set once a timeline result has been decoded.
		 /// </summary>
		 private bool m_firstResultReceived = false;
		 private TLHopSearch m_hopSearch = null;

		 private DateTime m_curReplayPos = new DateTime();

		 private PlaybackController m_playbackController = null;

		 /// <summary>
		 /// The visible range last requested; the actual search covers this range plus its own
		 /// length on each side.
		 /// </summary>
		 private TimeInterval m_range = new TimeInterval();

		 private bool m_isDisposed;

		 public TimeInterval Range
		 {
			  get { return m_range; }
		 }
		 /// <summary>
		 /// Pixel width of the timeline, used with m_range to derive the search granularity.
		 /// </summary>
		 private int m_tlWidth = 0;

		 public TLHopSearch HopSearch { get { return m_hopSearch; } }
		 public TLMarkCollection HopBuffer { get { return m_hopSearch == null ? null : m_hopSearch.HopBuffer; } }
		 public Dictionary<object, TLMarkCollection> HopBufferSorted { get { return m_hopSearch == null ? null : m_hopSearch.HopBufferSorted;} }

		 /// <summary>
		 /// Set only after a session starts without throwing, and cleared only when this reader's
		 /// session reports 100.
		 /// </summary>
		 private bool m_searchRunning = false;
		 /// <summary>
		 /// Set when a request arrives while a search runs; the next successful start clears it.
		 /// </summary>
		 private bool m_searchPending = false;

		 /// <summary>
		 /// TimelineLine object which will receive event data.
		 /// </summary>
		 public TLLine Line { set { line = value; } }

		 private void OnTimelineProgress(Int32 Progress, SearchSession pSearchSession)
		 {
			  // Only completion of this reader's timeline session clears the running flag, and
			  // only then does a pending search start.
			  if (Progress == 100 && pSearchSession == ssTimeline)
			  {
				  m_searchRunning = false;
			  }


			  // Checked on every progress callback, including those from other sessions, but it
			  // starts only once nothing is running.
			  if (m_searchPending && !m_searchRunning)
				  StartTLSearchImpl();
		 }

		 /// <summary>
		 /// Progress of event search.
		 /// </summary>
		 public int Progress { get { return essProgress; } }

		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type VideoRecorded
		 /// </summary>
		 public TLMarkCollection MarksVideoRecorded
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksVideoRecorded;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type Motion
		 /// </summary>
		 public TLMarkCollection MarksMotion 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksMotion;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type Audio
		 /// </summary>
		 public TLMarkCollection MarksAudioRecorded 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksAudioRecorded;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type Contact
		 /// </summary>
		 public TLMarkCollection MarksContact 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksContact;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type None
		 /// </summary>
		 public TLMarkCollection MarksNone 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksNone;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type Protected
		 /// </summary>
		 public TLMarkCollection MarksProtected 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksProtected;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type Relay
		 /// </summary>
		 public TLMarkCollection MarksRelay 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksRelay;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type System
		 /// </summary>
		 public TLMarkCollection MarksSystem 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksSystem;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type VideoLoss
		 /// </summary>
		 public TLMarkCollection MarksVideoLoss 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksVideoLoss;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type VideoSignal
		 /// </summary>
		 public TLMarkCollection MarksVideoSignal 
		 {
			 get
			 {
				 lock (m_marksLock)
				 {
					 return marksVideoSignal;
				 }
			 }
		 }
		 /// <summary>
		 /// Get TimelineMarkCollection object containing all marks of type Offline
		 /// </summary>
		 public TLMarkCollection MarksOffline 
		 {
			 get 
			 {
				 lock (m_marksLock)
				 {
					 return marksOffline;
				 }
			 }
		 }

		 /// <summary>
		 /// Finalizer.
		 /// </summary>
		 ~TLDatabaseReader()
		 {
			  // Call Dispose with false to tell the object that managed
			  // objects should not be disposed.
			  Dispose(false);
		 }

		 #region IDisposable Members

		 /// <summary>
		 /// Primary cleanup method. Public, callable by client.
		 /// </summary>
		 public void Dispose()
		 {
			  Dispose(true);
			  // Tell the garbage collector not to run the finalizer,
			  // because we cleaned up everything.
			  GC.SuppressFinalize(this);
		 }

		 #endregion

		 /// <summary>
		 /// Seconds per pixel minus 0.5, truncated toward zero, with a floor of 1. For example,
		 /// 3600 s over 600 px gives 6 − 0.5 = 5.5, then 5. For 100 s over 600 px, 0.167 − 0.5 =
		 /// −0.33 truncates to 0, so 1 is returned.
		 /// </summary>
		 private int Granularity(TimeInterval interval, int timelineWidth)
		 {
			  double gran = interval.Length.TotalSeconds / timelineWidth - 0.5;
			  if ((int)gran == 0) return 1;
			  return (int)gran;
		 }

		 /// <summary>
		 /// Test if a search for the given range has already been run
		 /// </summary>
		 /// <param name="range"></param>
		 /// <returns></returns>
		 public bool rangeIncluded(TimeInterval range)
		 {
			  return minSearchRange.Includes(range);
		 }

		 /// <summary>
		 /// Cancel TL searches
		 /// </summary>
		 public void StopTLSearch()
		 {
			  // Failures are logged and swallowed. m_searchRunning is not touched here, so it
			  // stays set until the session reports 100.
			  if (ssTimeline != null)
			  {
			   try
			   {
			    ssTimeline.Stop();
			   }
			   catch (Exception err)
			   {
				Logger.LogMessage("TLDatabaseReader", "StopTLSearch", err.Message, err.ToString());
			   }
			  }
		 }
		 /// <summary>
		 /// Range and width are stored before any early return, so a deferred start uses the latest
		 /// request. Several calls during one running search collapse into a single pending start.
		 /// </summary>
		 public void StartTLSearch(TimeInterval interval, TimeInterval hopSearch, int timelineWidth)
		 {

			  m_range = interval;
			  m_tlWidth = timelineWidth;

			  
			  // The current session is stopped before the running check. Any request made while it
			  // is still running is then launched from OnTimelineProgress once that session
			  // reports 100.
			  StopTLSearch();

			  if (m_searchRunning)
			  {
					m_searchPending = true;
					return;
			  }


			  StartTLSearchImpl();
			  
			  
		 }
		 
		 /// <summary>
		 /// Run TL search in the background.
		 /// </summary>
		 public void StartTLSearchImpl()
		 {
			  if (ssTimeline != null)
			  {
			   try
			   {
				Time64 startTime;
				Time64 endTime;
				double mult_fac = 0.1;

				startTime = Time.CreateInstance();
				// The window runs from begin − L to end + L, where L is the range length. For
				// example, 10:00–11:00 is searched as 09:00–12:00.
				startTime.UTC = m_range.begin.AddSeconds(-1 * m_range.Length.TotalSeconds);
				ssTimeline.StartTimeFilter = startTime;

				endTime = Time.CreateInstance();
				endTime.UTC = m_range.end.AddSeconds(m_range.Length.TotalSeconds);
				ssTimeline.EndTimeFilter = endTime;

				// d is 10% of the window. For the 3 h window above, d = 1080 s, so minSearchRange
				// is 09:18–11:42.
				double d = ((endTime.UTC - startTime.UTC).TotalSeconds * mult_fac);
				minSearchRange = new TimeInterval(startTime.UTC.AddSeconds(d), endTime.UTC.AddSeconds(-1 * d));

				// Granularity comes from the visible range, not the tripled window.
				ssTimeline.TimelineGranularity = Granularity(m_range, m_tlWidth);
				ssTimeline.AddIdentifierFilter(index);

				// The window is three times the range, so alarm filters are added only when the
				// visible range is at most 1 hour.
				if ((endTime.UTC - startTime.UTC).TotalHours <= 3)
				 SearchAlarms = true;
				else
				{
				 SearchAlarms = false;
				}

				m_firstResultReceived = false;

				// The running and pending flags change only if Start returns. If it throws, both
				// keep their values and the error is logged.
				ssTimeline.Start(5000);
                m_searchRunning = true;
                m_searchPending = false;
			   }
			   catch (Exception err)
			   {
				Logger.LogMessage("TLDatabaseReader", "StartTLSearch", err.Message, err.ToString());
			   }
			  }
		 }

		 /// <summary>
		 /// The hop search receives every assignment. The session filters change only when the
		 /// value differs from the stored one. True adds motion, video loss and contact on top of
		 /// the current filters. False clears all filters and re-adds the eight non-alarm types.
		 /// </summary>
		 private bool SearchAlarms
		 {
			 get { return m_searchAlarms; }
			 set
			 {
				 if (m_hopSearch != null)
				 {
					 m_hopSearch.SearchAlarms = value;
				 }


				 if (value != m_searchAlarms)
				 {
					 m_searchAlarms = value;
					 if (value)
					 {
						 // Each filter is added in its own try, so one rejected type does not stop
						 // the others from being added.
						 try
						 {
							 ssTimeline.AddEventFilter(EventTypeEnum.eteMotion);
						 }
						 catch (Exception err)
						 {
							 PrintMessage(err.ToString() + ": EventTypeEnum.eteMotion");
						 }

						 try
						 {
							 ssTimeline.AddEventFilter(EventTypeEnum.eteVideoLoss);
						 }
						 catch (Exception err)
						 {
							 PrintMessage(err.ToString() + ": EventTypeEnum.eteVideoLoss");
						 }

						 try
						 {
							 ssTimeline.AddEventFilter(EventTypeEnum.eteContact);
						 }
						 catch (Exception err)
						 {
							 PrintMessage(err.ToString() + ": EventTypeEnum.eteContact");
						 }
					 }
					 else
					 {
						 ssTimeline.ClearEventFilter();
						 AddAllTimelineEventFilterBesideAlarm();
					 }
				 }
			 }
		 }
		 /// <summary>
		 /// Starts false, so a first assignment of false on a fresh reader leaves the session
		 /// filters untouched.
		 /// </summary>
		 private bool m_searchAlarms = false;

		 /// <summary>
		 /// Adds eight types and leaves out motion, video loss and contact. A failure on one type
		 /// is passed to PrintMessage and the remaining types are still tried.
		 /// </summary>
		 private void AddAllTimelineEventFilterBesideAlarm()
		 {
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteAudioRecorded);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteAudioRecorded");
			  }
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteNone);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteNone");
			  }
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteProtected);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteProtected");
			  }
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteRelay);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteRelay");
			  }
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteSystem);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteSystem");
			  }
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteVideoRecorded);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteVideoRecorded");
			  }
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteVideoSignal);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteVideoSignal");
			  }
			  try
			  {
			   ssTimeline.AddEventFilter(EventTypeEnum.eteOffline);
			  }
			  catch (Exception err)
			  {
				PrintMessage(err.ToString() + ": EventTypeEnum.eteOffline");
			  }
		 }

		 /// <summary>
		 /// The body is empty, so filter failures passed here are discarded.
		 /// </summary>
		 private void PrintMessage(string message)
		 {
		 }

		 /// <summary>
		 /// The raw bitmap and the result's times and sizes are read once and shared by all eleven
		 /// decodes. Each collection is published as soon as it is built, so a reader in between
		 /// may see new collections for some types and old ones for others, until DataChanged fires
		 /// at the end.
		 /// </summary>
		 private void ssTimeline_TimelineAvailable(SearchTypeEnum Type, ITimeline Result, SearchSession SearchSession)
		 {
			  byte[] arr = ((ITimeline2)Result).GetRawData2();

			  DateTime resEndTime = Result.EndTime.UTC;
			  DateTime resStartTime = Result.StartTime.UTC;
			  int resColCount = Result.ColCount;
			  int resRowCount = Result.RowCount;

			  TLMarkCollection tlcVRK, tlcMT, tlcAR, tlcCT, tlcNone, tlcP, tlcRL, tlcSys, tlcVL, tlcVSG, tlcOffline;

			  tlcVRK = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteVideoRecorded);

			  // Each collection is built outside the lock and then swapped inside it. The old
			  // collection is left as it is, so callers still holding it from a getter keep its marks.
			  lock (m_marksLock)
			  {
				  marksVideoRecorded = tlcVRK;
			  }

			  tlcMT = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteMotion);

			  lock (m_marksLock)
			  {
				  marksMotion = tlcMT;
			  }

			  tlcAR = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteAudioRecorded);

			  lock (m_marksLock)
			  {
				  marksAudioRecorded = tlcAR;
			  }

			  tlcCT = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteContact);

			  lock (m_marksLock)
			  {
				  marksContact = tlcCT;
			  }

			  tlcNone = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteNone);

			  lock (m_marksLock)
			  {
				  marksNone = tlcNone;
			  }

			  tlcP = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteProtected);

			  lock (m_marksLock)
			  {
				  marksProtected = tlcP;
			  }

			  tlcRL = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteRelay);

			  lock (m_marksLock)
			  {
				  marksRelay = tlcRL;
			  }

			  tlcSys = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteSystem);

			  lock (m_marksLock)
			  {
				  marksSystem = tlcSys;
			  }

			  tlcVL = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteVideoLoss);

			  lock (m_marksLock)
			  {
				  marksVideoLoss = tlcVL;
			  }

			  tlcVSG = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteVideoSignal);

			  lock (m_marksLock)
			  {
				  marksVideoSignal = tlcVSG;
			  }

			  tlcOffline = getTimelineData(Result, resStartTime, resEndTime, resColCount, resRowCount, arr, EventTypeEnum.eteOffline);

			  lock (m_marksLock)
			  {
				  marksOffline = tlcOffline;
			  }

			  if (DataChanged != null) DataChanged();
			  m_firstResultReceived = true;
		 }



		 /// <summary>
		 /// Each column takes block bytes holding one bit per row, with row r (1-based) at byte
		 /// (r−1)/8, bit (r−1)%8. Only the first row whose event type matches is decoded. If no row
		 /// matches, an empty collection is returned.
		 /// </summary>
		 private TLMarkCollection getTimelineData(ITimeline Result,
  DateTime resStartTime,
  DateTime resEndTime,
  int resColCount,
  int resRowCount,
  byte[] array,
  EventTypeEnum type)
		 {
			  // For example, a 3 h result over 600 columns gives 18 s per pixel.
			  double secondsPerPixel = (resEndTime - resStartTime).TotalSeconds / resColCount;

			  TLMarkCollection tlc = new TLMarkCollection();

			  // Placeholder only; t1 is always assigned at a No Event -> Event transition before
			  // any mark uses it.
			  DateTime t1 = new DateTime(2000, 1, 1); DateTime t2;

			  bool eventData; int pos; int m; bool currentIEventData = false;

			  int xoffset = 0;
			  bool typeMissing = true;

			  for (int row = 1; row <= resRowCount; row++)
			  {
				   TimelineRowInfo ei = Result[row];
				   if (ei.EventType == type)
				   {
					    xoffset = row - 1;
					    typeMissing = false;
					    break;
				   }
			  }

			  if (typeMissing)
				   return tlc;

			  // Bytes per column, rounded up. For 10 rows, block = 2, and row 10 (xoffset 9) sits
			  // in byte 1, bit 1; at pixel 3 that is array index 3*2+1 = 7.
			  int block = resRowCount / 8 + (resRowCount % 8 > 0 ? 1 : 0);
			  int offBlock = xoffset / 8;
			  currentIEventData = false;
			  for (int pixel = 0; pixel < resColCount; pixel++)
			  {
					pos = pixel * block + offBlock;
					m = xoffset % 8;
				   int shiftMask = 1 << m;
				   eventData = (array[pos] & shiftMask) != 0;

				   if (eventData)
				   {
					    if (!currentIEventData)
					    {
						     // Transition: No Event -> Event
						     currentIEventData = true;
						     // A run starts at the left edge of its first set pixel. It ends at
						     // the left edge of the first clear pixel, so a single set pixel gives
						     // one pixel's worth of seconds.
						     t1 = resStartTime.AddSeconds(pixel * secondsPerPixel);
					    }
				   }
				   else
				   {
					    if (currentIEventData)
					    {
						     // Transition: Event -> No Event
						     currentIEventData = false;
						     t2 = resStartTime.AddSeconds(pixel * secondsPerPixel);
						     // Every mark is tagged NormalRecording whatever the event type; the
						     // collection it is added to is what carries the type.
						     tlc.Add(new TLMark(MarkTypes.NormalRecording, new TimeInterval64(t1, t2)));
					    }
				   }
			  }

			  // A run still open at the last column is closed at resEndTime rather than at a pixel
			  // boundary.
			  if (currentIEventData)
			  {
				   // Event lasts until the end: Create one more mark
				   currentIEventData = false;
				   tlc.Add(new TLMark(MarkTypes.NormalRecording, new TimeInterval64(t1, resEndTime)));
			  }

			  return tlc;
		 }

		 /// <summary>
		 /// Stop event search.
		 /// </summary>
		 public void stopEventSearch()
		 {
			 try
			 {
				 if (ess != null)
				 {
					 ess.Stop();
				 }
				 essProgress = 100;
			 }
			 catch (Exception err)
			 {
				 Logger.LogMessage("TLDatabaseReader", "stopEventSearch", err.Message, err.ToString());
			 }
		 }

		 /// <summary>
		 /// Results from other sessions or of other search types are ignored. Contact and Relay map
		 /// to InputAlarmRecording. VideoSignal, System and VideoLoss map to VideoLossRecording.
		 /// The rest map one to one, and types not listed, such as None and Offline, add no mark.
		 /// </summary>
		 private void eventSS_ResultAvailable(SearchTypeEnum Type, SearchResult Result, SearchSession SearchSession)
		 {
			  if (SearchSession == ess && Type == SearchTypeEnum.steEvent)
			  {
				   if (Result.EventType == EventTypeEnum.eteContact)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.InputAlarmRecording, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteRelay)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.InputAlarmRecording, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteVideoSignal)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.VideoLossRecording, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteMotion)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.MotionRecording, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteSystem)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.VideoLossRecording, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteVideoRecorded)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.NormalRecording, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteAudioRecorded)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.Audio, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteVideoLoss)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.VideoLossRecording, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
				   else if (Result.EventType == EventTypeEnum.eteProtected)
				   {
					    line.Marks.Add(new TLMark(MarkTypes.Protected, new TimeInterval64(Result.StartTime, Result.EndTime)));
				   }
			  }
		 }

		 /// <summary>
		 /// Only progress from the current event session is recorded, so a stale session cannot
		 /// overwrite it.
		 /// </summary>
		 private void eventSS_Progress(int Progress, SearchSession SearchSession)
		 {
			  if (SearchSession == ess) essProgress = Progress;
		 }

		 /// <summary>
		 /// Keeps the UTC form of the latest playback time reported by the playback controller.
		 /// </summary>
		 private void PlaybackController_PlaybackTime(Time64 CurrentPlaybackTime)
		 {
			  m_curReplayPos = CurrentPlaybackTime.UTC;
		 }
	}
}
