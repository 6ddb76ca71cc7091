/*
 * Keeps a buffer of timeline marks around the playback position, filled by media-database search
 * sessions and replaced as a whole when a search finishes. Setting Position (directly, from the
 * playback-time callback, or after a filter or alarm-search change) decides whether to start a new
 * search through DoHopSearch. It does so only after the previous search has been published, and it
 * throttles by distance and by wall-clock time. Results arrive through the ResultAvailable
 * handlers and are turned into marks by AddResult. Once neither required session is running, the
 * new buffers become HopBuffer and HopBufferSorted and HopSearchFinished is raised.
 */
namespace Ixdalin.VideoSDK.Timeline
{
    using Ixdalin.VideoSDK.GCALib;
    using Ixdalin.VideoSDK.MediaDatabase;
    using System;
    using System.Collections.Generic;

    internal partial class TLHopSearch : IDisposable
    {
        /// <summary>
        /// One minute in ticks of 100 ns (600,000,000). Position compares it
        /// against the time elapsed since the last search.
        /// </summary>
        private static long s_minuteTick = TimeSpan.TicksPerMinute;
        private static int s_numEvents = 75;
        private static PlaybackController s_playbackController = null;
        /// <summary>
        /// Ticks of the position at which the last search started; Position measures the distance
        /// from it for the 30-second throttle.
        /// </summary>
        private long m_posmTickLastSearch;
        /// <summary>
        /// The published marks of the last finished search, in arrival order, plus the same marks
        /// keyed by MarkTypes and sorted by start when published.
        /// </summary>
        private TLMarkCollection m_hopBuffer;
        private Dictionary<object, TLMarkCollection> m_hopBufferSorted;
        /// <summary>
        /// Lock of HopBufferSorted: a reader waits until a published set is sorted.
        /// </summary>
        private readonly object m_hopBufferSortedLock = new object();
        /// <summary>
        /// Filled by AddResult while a search runs, then handed over as a whole when both required
        /// sessions stop.
        /// </summary>
        private TLMarkCollection m_hopBufferNew;
        private Dictionary<object, TLMarkCollection> m_hopBufferSortedNew;
        private IMediaDatabase m_mdb;
        private int m_trackIndex;
        /// <summary>
        /// Each session is paired with a LockHelper that serves as its lock, running flag and
        /// result count. The plain sessions feed SliceSearch_ResultAvailable; the required ones
        /// feed SliceSearch_ResultAvailableRequired and decide completion.
        /// </summary>
        private ISearchSession2 m_ssForward;
        private LockHelper m_lhForward;
        private ISearchSession2 m_ssBackward;
        private LockHelper m_lhBackward;
        private ISearchSession2 m_ssForwardRequired;
        private LockHelper m_lhForwardRequired;
        private ISearchSession2 m_ssBackwardRequired;
        private LockHelper m_lhBackwardRequired;
        /// <summary>
        /// Set when a search is published; Position starts no search while it is false.
        /// </summary>
        private bool m_ssTimeSliceFinished;
        private LockHelper m_ssTimeSliceLock;
        private DateTime m_minTime;
        private DateTime m_minTimeInit;
        private DateTime m_maxTime;
        private DateTime m_maxTimeInit;
        private DateTime m_curReplayPos;
        /// <summary>
        /// The earliest and latest marks of the current results, kept by UpdateRange and narrowed
        /// when HopBufferSorted is set; Position treats the span between them as covered.
        /// </summary>
        private TLMark m_lastEvent;
        private TLMark m_firstEvent;
        private bool m_searchAlarms;
        private bool m_ssTimeSliceUpdateFilters;
        private DateTime m_posUtc;
        private ulong m_posMSec2000Utc;
        /// <summary>
        /// Shared by all instances and set through the static HopFilter.
        /// </summary>
        private static MarkTypes s_hopFilter = MarkTypes.No;
        private long m_lastSearch;
        private TLDatabaseReader m_parent;
        private int mycount;
        private static int count = 0;

        private static event HopFilterChangedEvent HopFilterChanged;

        /// <summary>
        /// Rebuilds a session's event filter from scratch. Alarm-type filters are added only when
        /// searchAlarms is set and either the hop filter holds the matching mark type or the parent
        /// already has marks of that kind. The recording, audio, bookmark, protected and
        /// no-recording types are requested in every case. Each add has its own try, so one failing
        /// type does not stop the rest.
        /// </summary>
        private void AddEventFilter(ISearchSession ss, bool searchAlarms)
        {
            ss.ClearEventFilter();
            if (searchAlarms)
            {
                try
                {
                    // Contact, relay and system events all map to InputAlarmRecording, so that one
                    // filter bit enables each of them.
                    if (((s_hopFilter & MarkTypes.InputAlarmRecording) == MarkTypes.InputAlarmRecording) || (m_parent.MarksContact.Count > 0))
                    {
                        ss.AddEventFilter(EventTypeEnum.eteContact);
                    }
                }
                catch (Exception exception)
                {
                    // PrintMessage has an empty body, so these messages go nowhere.
                    this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteContact");
                }
                try
                {
                    if (((s_hopFilter & MarkTypes.InputAlarmRecording) == MarkTypes.InputAlarmRecording) || (m_parent.MarksRelay.Count > 0))
                    {
                        ss.AddEventFilter(EventTypeEnum.eteRelay);
                    }
                }
                catch (Exception exception)
                {
                    this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteRelay");
                }
                try
                {
                    if (((s_hopFilter & MarkTypes.InputAlarmRecording) == MarkTypes.InputAlarmRecording) || (m_parent.MarksSystem.Count > 0))
                    {
                        ss.AddEventFilter(EventTypeEnum.eteSystem);
                    }
                }
                catch (Exception exception)
                {
                    this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteSystem");
                }
                try
                {
                    if (((s_hopFilter & MarkTypes.MotionRecording) == MarkTypes.MotionRecording) || (m_parent.MarksMotion.Count > 0))
                    {
                        ss.AddEventFilter(EventTypeEnum.eteMotion);
                    }
                }
                catch (Exception exception)
                {
                    this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteMotion");
                }
                try
                {
                    if (((s_hopFilter & MarkTypes.VideoLossRecording) == MarkTypes.VideoLossRecording) || (m_parent.MarksVideoLoss.Count > 0))
                    {
                        ss.AddEventFilter(EventTypeEnum.eteVideoLoss);
                    }
                }
                catch (Exception exception)
                {
                    this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteVideoLoss");
                }
                try
                {
                    // Video signal uses the VideoLossRecording bit, matching AddResult, which
                    // files it under VideoLossRecording.
                    if (((s_hopFilter & MarkTypes.VideoLossRecording) == MarkTypes.VideoLossRecording) || (m_parent.MarksVideoSignal.Count > 0))
                    {
                        ss.AddEventFilter(EventTypeEnum.eteVideoSignal);
                    }
                }
                catch (Exception exception)
                {
                    this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteVideoSignal");
                }
            }
            try
            {
                ss.AddEventFilter(EventTypeEnum.eteAudioRecorded);
            }
            catch (Exception exception)
            {
                this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteAudioRecorded");
            }
            try
            {
                ss.AddEventFilter(EventTypeEnum.eteNone);
            }
            catch (Exception exception)
            {
                this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteNone");
            }
            try
            {
                ss.AddEventFilter(EventTypeEnum.eteProtected);
            }
            catch (Exception exception)
            {
                this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteProtected");
            }
            try
            {
                ss.AddEventFilter(EventTypeEnum.eteBookmark);
            }
            catch (Exception exception)
            {
                this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteBookmark");
            }
            try
            {
                ss.AddEventFilter(EventTypeEnum.eteVideoRecorded);
            }
            catch (Exception exception)
            {
                this.PrintMessage(exception.ToString() + ": EventTypeEnum.eteVideoRecorded");
            }
        }

        /// <summary>
        /// Converts one search result into a TLMark and stores it twice: in the flat new buffer and
        /// in the per-type list of the new sorted dictionary, which is created on first use of a
        /// type. Several event types share one mark type: contact, relay and system become
        /// InputAlarmRecording, and video loss and signal become VideoLossRecording.
        /// </summary>
        private void AddResult(SearchResult Result)
        {
            MarkTypes markType = MarkTypes.No;
            switch (Result.EventType)
            {
                case EventTypeEnum.eteAudioRecorded:
                    markType = MarkTypes.Audio;
                    break;

                case EventTypeEnum.eteContact:
                    markType = MarkTypes.InputAlarmRecording;
                    break;

                case EventTypeEnum.eteMotion:
                    markType = MarkTypes.MotionRecording;
                    break;

                case EventTypeEnum.eteNone:
                    markType = MarkTypes.NoRecording;
                    break;

                case EventTypeEnum.eteProtected:
                    markType = MarkTypes.Protected;
                    break;

                case EventTypeEnum.eteRelay:
                    markType = MarkTypes.InputAlarmRecording;
                    break;

                case EventTypeEnum.eteSystem:
                    markType = MarkTypes.InputAlarmRecording;
                    break;

                case EventTypeEnum.eteVideoLoss:
                    markType = MarkTypes.VideoLossRecording;
                    break;

                case EventTypeEnum.eteVideoRecorded:
                    markType = MarkTypes.NormalRecording;
                    break;

                case EventTypeEnum.eteVideoSignal:
                    markType = MarkTypes.VideoLossRecording;
                    break;

                case EventTypeEnum.eteBookmark:
                    markType = MarkTypes.Bookmark;
                    break;
            }
            // Event types not listed above leave markType at No, and the result is dropped.
            if (markType != MarkTypes.No)
            {
                TLMark item = new TLMark(markType, new TimeInterval64(Result.StartTime, Result.EndTime), Result.Text);
                this.UpdateRange(item, ref m_firstEvent, ref m_lastEvent);
                this.m_hopBufferNew.Add(item);
                TLMarkCollection result = null;
                if (!this.m_hopBufferSortedNew.TryGetValue(markType, out result))
                {
                    result = new TLMarkCollection();
                    this.m_hopBufferSortedNew.Add(markType, result);
                }
                result.Add(item);
            }
        }

        /// <summary>
        /// Stores the replay position and starts the slice search, but only when a media database
        /// is set; otherwise the call does nothing.
        /// </summary>
        private void DoHopSearch(DateTime curReplayPos)
        {
            if (this.m_mdb != null)
            {
                this.m_curReplayPos = curReplayPos;
                this.DoSliceSearch();
            }
        }

        private void PrintMessage(string message)
        {
        }

        /// <summary>
        /// Feeds the player's UTC time into Position, which decides whether a new search is due.
        /// </summary>
        private void s_playbackController_PlaybackTime(Time64 CurrentPlaybackTime)
        {
            this.Position = CurrentPlaybackTime.UTC;
        }

        /// <summary>
        /// Completion is tracked only for the required sessions, and progress below 100 is ignored.
        /// Each required session that reaches 100 clears its Running flag; once neither is running,
        /// the new buffers are published, the search is marked finished and the static
        /// HopSearchFinished is raised.
        /// </summary>
        private void SliceSearch_ProgressRequired(int Progress, SearchSession SearchSession)
        {
            if (Progress == 100)
            {
                if (SearchSession == this.m_ssBackwardRequired)
                {
                    this.m_lhBackwardRequired.Running = false;
                }
                else if (SearchSession == this.m_ssForwardRequired)
                {
                    this.m_lhForwardRequired.Running = false;
                }
                if (!this.m_lhBackwardRequired.Running && !this.m_lhForwardRequired.Running)
                {
                    // The HopBufferSorted setter sorts the lists and narrows the first and last
                    // marks before m_ssTimeSliceFinished lets Position search again.
                    this.HopBuffer = this.m_hopBufferNew;
                    this.HopBufferSorted = this.m_hopBufferSortedNew;
                    this.m_ssTimeSliceFinished = true;
                    if (HopSearchFinished != null)
                    {
                        HopSearchFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Results from the plain sessions are counted and kept only while their session is
        /// Running, so a result that arrives after Running clears is dropped. Locking that
        /// session's LockHelper serialises the check, the count and the add for that session.
        /// </summary>
        private void SliceSearch_ResultAvailable(SearchTypeEnum Type, SearchResult Result, SearchSession SearchSession)
        {
            if (SearchSession == this.m_ssBackward)
            {
                lock (this.m_lhBackward)
                {
                    if (this.m_lhBackward.Running)
                    {
                        // Position reads NoResults: zero results in one direction makes that side
                        // count as covered.
                        this.m_lhBackward.NoResults++;
                        this.AddResult(Result);
                    }
                }
            }
            else if (SearchSession == this.m_ssForward)
            {
                lock (this.m_lhForward)
                {
                    if (this.m_lhForward.Running)
                    {
                        this.m_lhForward.NoResults++;
                        this.AddResult(Result);
                    }
                }
            }
        }

        /// <summary>
        /// Works like SliceSearch_ResultAvailable, but for the required sessions, whose completion
        /// is handled in SliceSearch_ProgressRequired.
        /// </summary>
        private void SliceSearch_ResultAvailableRequired(SearchTypeEnum Type, SearchResult Result, SearchSession SearchSession)
        {
            if (SearchSession == this.m_ssBackwardRequired)
            {
                lock (this.m_lhBackwardRequired)
                {
                    if (this.m_lhBackwardRequired.Running)
                    {
                        this.m_lhBackwardRequired.NoResults++;
                        this.AddResult(Result);
                    }
                }
            }
            else if (SearchSession == this.m_ssForwardRequired)
            {
                lock (this.m_lhForwardRequired)
                {
                    if (this.m_lhForwardRequired.Running)
                    {
                        this.m_lhForwardRequired.NoResults++;
                        this.AddResult(Result);
                    }
                }
            }
        }

        /// <summary>
        /// Setting the flag and re-applying the current position makes Position skip its distance
        /// and time checks.
        /// </summary>
        private void TLHopSearch_HopFilterChanged()
        {
            this.m_ssTimeSliceUpdateFilters = true;
            this.Position = this.m_posUtc;
        }

        /// <summary>
        /// Tracks the earliest- and latest-starting marks. The first mark sets both; a later mark
        /// replaces last if it starts after it, otherwise it replaces first if it starts before it.
        /// Example: with first at 100 and last at 500, a mark at 700 becomes last, one at 50
        /// becomes first, and one at 300 changes nothing.
        /// </summary>
        private void UpdateRange(TLMark newVal, ref TLMark first, ref TLMark last)
        {
            if ((first == null) && (last == null))
            {
                first = newVal;
                last = newVal;
            }
            else if (newVal.StartUTCMsec2000Offset > last.StartUTCMsec2000Offset)
            {
                last = newVal;
            }
            else if (newVal.StartUTCMsec2000Offset < first.StartUTCMsec2000Offset)
            {
                first = newVal;
            }
        }

        public static event HopSearchFinishedEvent HopSearchFinished;

        /// <summary>
        /// Write-only and shared by all instances; raises the static HopFilterChanged after storing
        /// the value.
        /// </summary>
        public static MarkTypes HopFilter
        {
            set
            {
                s_hopFilter = value;
                if (HopFilterChanged != null)
                {
                    HopFilterChanged();
                }
            }
        }

        /// <summary>
        /// Only an actual change sets the filter flag and re-applies the current position, which
        /// forces Position past its throttles.
        /// </summary>
        public bool SearchAlarms
        {
            set
            {
                if (this.m_searchAlarms != value)
                {
                    this.m_searchAlarms = value;
                    this.m_ssTimeSliceUpdateFilters = true;
                    this.Position = this.m_posUtc;
                }
            }
        }

        public static PlaybackController PlaybackController
        {
            set
            {
                s_playbackController = value;
            }
        }

        /// <summary>
        /// Records the position and decides whether to start a search, but only once the previous
        /// search has been published. Without a forced update, it needs the position to be at least
        /// 30 seconds from the last searched one. If the position still lies inside the covered
        /// span, it also needs more than a minute of wall-clock time since the last search.
        /// </summary>
        public DateTime Position
        {
            set
            {
                this.m_posUtc = value;
                this.m_posMSec2000Utc = Time.getms2000(value);
                if (this.m_ssTimeSliceFinished)
                {
                    // A published set that lacks motion, input-alarm or video-loss marks while the
                    // parent holds marks of that kind sets the update flag, which bypasses both
                    // throttles.
                    if ((!this.HopBufferSorted.ContainsKey(MarkTypes.MotionRecording) && (this.m_parent.MarksMotion.Count > 0)) || (!this.HopBufferSorted.ContainsKey(MarkTypes.InputAlarmRecording) && (this.m_parent.MarksRelay.Count > 0)))
                    {
                        this.m_ssTimeSliceUpdateFilters = true;
                    }
                    else if ((!this.HopBufferSorted.ContainsKey(MarkTypes.InputAlarmRecording) && (this.m_parent.MarksContact.Count > 0)) || (!this.HopBufferSorted.ContainsKey(MarkTypes.InputAlarmRecording) && (this.m_parent.MarksSystem.Count > 0)))
                    {
                        this.m_ssTimeSliceUpdateFilters = true;
                    }
                    else if (!this.HopBufferSorted.ContainsKey(MarkTypes.VideoLossRecording) && (this.m_parent.MarksVideoLoss.Count > 0))
                    {
                        this.m_ssTimeSliceUpdateFilters = true;
                    }
                    if (!this.m_ssTimeSliceUpdateFilters)
                    {
                        long distance = 0L;
                        if (this.m_posmTickLastSearch > value.Ticks)
                        {
                            distance = this.m_posmTickLastSearch - value.Ticks;
                        }
                        else
                        {
                            distance = value.Ticks - this.m_posmTickLastSearch;
                        }
                        // 300,000,000 ticks is 30 seconds: a move from 12:00:00 to 12:00:20
                        // (200,000,000 ticks) returns without searching.
                        if (distance < 300000000L)
                        {
                            return;
                        }
                    }
                    if (this.m_firstEvent != null)
                    {
                        // The position counts as covered when it is after the first mark's start
                        // (or the backward session found nothing) and before the last mark's end
                        // (or the forward session found nothing); only then does the minute
                        // throttle apply.
                        if (((this.m_firstEvent.StartUTCMsec2000Offset < this.m_posMSec2000Utc) || (this.m_lhBackward.NoResults <= 0)) && ((this.m_lastEvent.EndUTCMsec2000Offset > this.m_posMSec2000Utc) || (this.m_lhForward.NoResults <= 0)))
                        {
                            DateTime now = DateTime.Now;
                            // Measured in wall-clock ticks: a covered position last searched 40
                            // seconds ago is skipped, while after 61 seconds it is searched again.
                            if (((now.Ticks - this.m_lastSearch) <= s_minuteTick) && !this.m_ssTimeSliceUpdateFilters)
                            {
                                return;
                            }
                        }
                    }
                    // Both throttle baselines are reset before the search starts.
                    this.m_lastSearch = DateTime.Now.Ticks;
                    this.m_posmTickLastSearch = value.Ticks;
                    this.DoHopSearch(value);
                }
            }
        }

        public Dictionary<object, TLMarkCollection> HopBufferSorted
        {
            get
            {
                lock (this.m_hopBufferSortedLock)
                {
                    return this.m_hopBufferSorted;
                }
            }
            // Publishing sorts each type's marks by start and pulls m_firstEvent and m_lastEvent
            // inward, so the covered span ends before the edges of the results. With more than 11
            // marks it uses the fifth mark from each end, with 3 to 11 it uses the ends, and with
            // 0 to 2 it uses none. Example: 20 marks give markz[4] and markz[15].
            set
            {
                lock (this.m_hopBufferSortedLock)
                {
                    this.m_hopBufferSorted = value;
                    foreach (MarkTypes types in this.m_hopBufferSorted.Keys)
                    {
                        TLMarkCollection markz = this.m_hopBufferSorted[types];
                        markz.SortByStart();
                        TLMark first = null;
                        TLMark last = null;
                        if (markz.Count > 11)
                        {
                            first = markz[4] as TLMark;
                            last = markz[markz.Count - 5] as TLMark;
                        }
                        else if (markz.Count > 2)
                        {
                            first = markz[0] as TLMark;
                            last = markz[markz.Count - 1] as TLMark;
                        }
                        // Only moves inward: a later-starting first or an earlier-ending last
                        // replaces the stored mark, never the reverse, so across types the
                        // tightest bounds win.
                        if ((first != null) && (first.StartUTCMsec2000Offset > this.m_firstEvent.StartUTCMsec2000Offset))
                        {
                            this.m_firstEvent = first;
                        }
                        if ((last != null) && (last.EndUTCMsec2000Offset < this.m_lastEvent.EndUTCMsec2000Offset))
                        {
                            this.m_lastEvent = last;
                        }
                    }
                }
            }
        }

        public TLMarkCollection HopBuffer
        {
            get
            {
                // The lock is taken on the collection object itself, so the setter locks the
                // collection that is being replaced.
                lock (this.m_hopBuffer)
                {
                    return this.m_hopBuffer;
                }
            }
            set
            {
                lock (this.m_hopBuffer)
                {
                    this.m_hopBuffer = value;
                }
            }
        }

        private delegate void HopFilterChangedEvent();

        public delegate void HopSearchFinishedEvent();

        /// <summary>
        /// Per-session state and lock object. Running decides whether results are kept and, for
        /// required sessions, whether completion is still pending; NoResults counts the kept
        /// results for Position's coverage test.
        /// </summary>
        private class LockHelper
        {
            public bool Running;
            public int NoResults;
        }
    }
}
