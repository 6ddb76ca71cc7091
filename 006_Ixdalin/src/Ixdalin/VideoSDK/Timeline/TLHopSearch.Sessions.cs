/*
 * Runs four event searches of one track around the replay position: two required sessions next to
 * the position and two outer sessions beyond them. The constructor builds the sessions once;
 * required and outer sessions get different result handlers. DoSliceSearch stops all four, resets
 * the new buffers and time bounds under m_ssTimeSliceLock and starts them again. StopSessions
 * stops them and marks the slice finished. Each session has its own LockHelper, whose Running and
 * NoResults are reset under its lock before each start.
 */
namespace Ixdalin.VideoSDK.Timeline
{
    using Ixdalin.VideoSDK.GCALib;
    using Ixdalin.VideoSDK.MediaDatabase;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Construction, the slice search and cleanup of the hop search.
    /// </summary>
    internal partial class TLHopSearch
    {
        /// <summary>
        /// The required sessions search this far on each side of the position, without an event
        /// limit; the other two search on from there up to s_outerSpan, s_numEvents events each.
        /// </summary>
        private static TimeSpan s_requiredSpan = TimeSpan.FromHours(1.0);
        private static TimeSpan s_outerSpan = TimeSpan.FromDays(1.0);

        /// <summary>
        /// The controller whose playback time this instance follows.
        /// </summary>
        private PlaybackController m_playbackController;

        public TLHopSearch(TLDatabaseReader parent, IMediaDatabase mdb, int trackIndex)
        {
            this.m_parent = parent;
            this.m_mdb = mdb;
            this.m_trackIndex = trackIndex;
            // Takes the next value of the shared counter as this instance's number.
            this.mycount = ++count;
            this.m_hopBuffer = new TLMarkCollection();
            this.m_hopBufferSorted = new Dictionary<object, TLMarkCollection>();
            // The new and published fields start as the same empty collections. DoSliceSearch
            // later points only the New fields at fresh ones.
            this.m_hopBufferNew = this.m_hopBuffer;
            this.m_hopBufferSortedNew = this.m_hopBufferSorted;
            this.m_lhForward = new LockHelper();
            this.m_lhBackward = new LockHelper();
            this.m_lhForwardRequired = new LockHelper();
            this.m_lhBackwardRequired = new LockHelper();
            this.m_ssTimeSliceLock = new LockHelper();
            this.m_ssTimeSliceFinished = true;
            if (mdb != null)
            {
                try
                {
                    // If any creation throws, m_mdb becomes null. Sessions created before the
                    // failure stay assigned and the rest stay null, which StopSession skips.
                    this.m_ssForward = this.CreateSession(false);
                    this.m_ssBackward = this.CreateSession(false);
                    this.m_ssForwardRequired = this.CreateSession(true);
                    this.m_ssBackwardRequired = this.CreateSession(true);
                }
                catch (Exception exception)
                {
                    this.m_mdb = null;
                    Logger.LogMessage("TLHopSearch", "TLHopSearch", exception.Message, exception.ToString());
                }
            }
            // Removed again in Dispose, so the event source stops calling into a disposed
            // instance.
            HopFilterChanged += new HopFilterChangedEvent(this.TLHopSearch_HopFilterChanged);
            // The controller current now is kept, so Dispose unhooks from this same object even if
            // s_playbackController changes later.
            this.m_playbackController = s_playbackController;
            if (this.m_playbackController != null)
            {
                this.m_playbackController.PlaybackTime += new _IPlaybackControllerEvents_PlaybackTimeEventHandler(this.s_playbackController_PlaybackTime);
            }
        }

        private ISearchSession2 CreateSession(bool required)
        {
            // Every session is an event search; only required sessions report Progress to this
            // class.
            SearchSession session = this.m_mdb.CreateSearchSession(SearchTypeEnum.steEvent);
            if (required)
            {
                session.ResultAvailable += new _ISearchSessionEvents_ResultAvailableEventHandler(this.SliceSearch_ResultAvailableRequired);
                session.Progress += new _ISearchSessionEvents_ProgressEventHandler(this.SliceSearch_ProgressRequired);
            }
            else
            {
                session.ResultAvailable += new _ISearchSessionEvents_ResultAvailableEventHandler(this.SliceSearch_ResultAvailable);
            }
            return session;
        }

        /// <summary>
        /// Starts the four sessions around m_curReplayPos into fresh buffers, which are published
        /// when both required sessions are done; until then position changes start no search.
        /// Before a position is known there is nothing to search around.
        /// </summary>
        private void DoSliceSearch()
        {
            lock (this.m_ssTimeSliceLock)
            {
                // A position still at DateTime.MinValue gives zero, which is less than a day, so
                // nothing starts. The check also keeps m_curReplayPos - s_outerSpan from going
                // below DateTime.MinValue, which would throw.
                if (this.m_curReplayPos - DateTime.MinValue < s_outerSpan)
                {
                    return;
                }
                this.StopSessions();
                this.m_hopBufferNew = new TLMarkCollection();
                this.m_hopBufferSortedNew = new Dictionary<object, TLMarkCollection>();
                this.m_firstEvent = null;
                this.m_lastEvent = null;
                // Example: position 12:00 gives required windows 11:00–12:00 and 12:00–13:00. The
                // outer windows run from 12:00 the day before to 11:00, and from 13:00 to 12:00
                // the next day.
                this.m_minTime = this.m_curReplayPos - s_requiredSpan;
                this.m_maxTime = this.m_curReplayPos + s_requiredSpan;
                this.m_minTimeInit = this.m_curReplayPos - s_outerSpan;
                this.m_maxTimeInit = this.m_curReplayPos + s_outerSpan;
                this.m_ssTimeSliceUpdateFilters = false;
                try
                {
                    this.StartSession(this.m_ssBackwardRequired, this.m_lhBackwardRequired, this.m_minTime, this.m_curReplayPos, 0);
                    this.StartSession(this.m_ssForwardRequired, this.m_lhForwardRequired, this.m_curReplayPos, this.m_maxTime, 0);
                    this.StartSession(this.m_ssBackward, this.m_lhBackward, this.m_minTimeInit, this.m_minTime, s_numEvents);
                    this.StartSession(this.m_ssForward, this.m_lhForward, this.m_maxTime, this.m_maxTimeInit, s_numEvents);
                    // This stays true unless all four Start calls succeed.
                    this.m_ssTimeSliceFinished = false;
                }
                catch (Exception exception)
                {
                    // A failed start stops every session again, and StopSessions sets
                    // m_ssTimeSliceFinished back to true.
                    this.StopSessions();
                    Logger.LogMessage("TLHopSearch", "DoSliceSearch", exception.Message, exception.ToString());
                }
            }
        }

        private void StartSession(ISearchSession2 ss, LockHelper lh, DateTime start, DateTime end, int numEvents)
        {
            // The event filter is rebuilt from m_searchAlarms on every start, so a filter change
            // applies from the next slice search.
            this.AddEventFilter(ss, this.m_searchAlarms);
            ss.ClearIdentifierFilter();
            ss.AddIdentifierFilter(this.m_trackIndex);
            Time64 startTime = Time.CreateInstance();
            startTime.UTC = start;
            ss.StartTimeFilter = startTime;
            Time64 endTime = Time.CreateInstance();
            endTime.UTC = end;
            ss.EndTimeFilter = endTime;
            ss.NumEventLimit = numEvents;
            // The flags are reset under the helper's lock before Start, so a reader taking the
            // same lock sees a running session with no results yet.
            lock (lh)
            {
                lh.Running = true;
                lh.NoResults = 0;
            }
            ss.Start(0);
        }

        private void StopSessions()
        {
            this.StopSession(this.m_ssForward, this.m_lhForward);
            this.StopSession(this.m_ssBackward, this.m_lhBackward);
            this.StopSession(this.m_ssForwardRequired, this.m_lhForwardRequired);
            this.StopSession(this.m_ssBackwardRequired, this.m_lhBackwardRequired);
            // This is set even when a Stop call failed.
            this.m_ssTimeSliceFinished = true;
        }

        private void StopSession(ISearchSession2 ss, LockHelper lh)
        {
            // A session is null when it was never created in the constructor.
            if (ss == null)
            {
                return;
            }
            // Running is cleared before Stop, so the session counts as stopped even if Stop
            // throws; that exception is only printed.
            lock (lh)
            {
                lh.Running = false;
            }
            try
            {
                ss.Stop();
            }
            catch (Exception exception)
            {
                this.PrintMessage(exception.ToString());
            }
        }

        public void Dispose()
        {
            HopFilterChanged -= new HopFilterChangedEvent(this.TLHopSearch_HopFilterChanged);
            if (this.m_playbackController != null)
            {
                this.m_playbackController.PlaybackTime -= new _IPlaybackControllerEvents_PlaybackTimeEventHandler(this.s_playbackController_PlaybackTime);
            }
            this.StopSessions();
        }
    }
}
