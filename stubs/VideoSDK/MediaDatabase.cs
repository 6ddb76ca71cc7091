// Stand-in for the maker's video SDK, media database part (Ixdalin.VideoSDK.MediaDatabase): search
// sessions over the recorded tracks of a simulated device (see DeviceDescription.cs), timelines
// as packed bitmaps, search results and tracks.
using System;
using System.Collections.Generic;
using System.Threading;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.GCALib
{
	/// <summary>
	/// 006's interop files mark their types as embedded copies (TypeIdentifier). Here they are the
	/// SDK's own types, compiled into the SDK's assembly, so this attribute of the same name (found
	/// before System.Runtime.InteropServices') keeps them ordinary, visible types.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class TypeIdentifierAttribute : Attribute
	{
		public TypeIdentifierAttribute() { }
		public TypeIdentifierAttribute(string scope, string identifier) { }
	}

	public delegate void _ISearchSessionEvents_TrackAvailableEventHandler(SearchTypeEnum Type, Track pResult, SearchSession pSearchSession);
}

namespace Ixdalin.VideoSDK.MediaDatabase
{
	/// <summary>
	/// See GCALib.TypeIdentifierAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class TypeIdentifierAttribute : Attribute
	{
		public TypeIdentifierAttribute() { }
		public TypeIdentifierAttribute(string scope, string identifier) { }
	}

	/// <summary>
	/// A point in time, held in UTC.
	/// </summary>
	public class Time64
	{
		private DateTime m_utc = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public DateTime UTC
		{
			get { return m_utc; }
			set { m_utc = DateTime.SpecifyKind(value, DateTimeKind.Utc); }
		}

		internal static Time64 Create(DateTime utc)
		{
			Time64 t = new Time64Class();
			t.UTC = utc;
			return t;
		}
	}

	public class Time64Class : Time64
	{
	}

	/// <summary>
	/// One event or recording found by an event search.
	/// </summary>
	public class SearchResult
	{
		public EventTypeEnum EventType { get; internal set; }
		public Time64 StartTime { get; internal set; }
		public Time64 EndTime { get; internal set; }
		public string Text { get; internal set; }
		public int TrackID { get; internal set; }
	}

	/// <summary>
	/// The event type that one row of a timeline stands for.
	/// </summary>
	public class TimelineRowInfo
	{
		public EventTypeEnum EventType { get; internal set; }
	}

	/// <summary>
	/// A recorded track of the device.
	/// </summary>
	public class Track
	{
		public int TrackID { get; internal set; }
		public string Name { get; internal set; }
		public string SourceURL { get; internal set; }
		public int SourceID { get; internal set; }
		public Time64 StartTime { get; internal set; }
		public Time64 EndTime { get; internal set; }
	}

	/// <summary>
	/// The media database of a connected device: it hands out search sessions over its tracks.
	/// </summary>
	public class MediaDatabase : IMediaDatabase
	{
		internal readonly DeviceDescription m_device;
		internal readonly string m_sUrl;

		internal MediaDatabase(DeviceDescription device, string sUrl)
		{
			m_device = device;
			m_sUrl = sUrl;
		}

		public SearchSession CreateSearchSession(SearchTypeEnum SearchType)
		{
			return new SearchSession(this, SearchType);
		}

		/// <summary>
		/// The replay of a track, added to the playback controller that drives it.
		/// </summary>
		public MediaSession GetMediaSession(int TrackID, PlaybackController PlaybackController)
		{
			TrackDescription track = m_device.Tracks.Find(t => t.ID == TrackID);
			if (track == null) throw new ArgumentException("No track " + TrackID + ".", "TrackID");
			InputDescription input = track.Input >= 1 && track.Input <= m_device.VideoInputs.Count ? m_device.VideoInputs[track.Input - 1] : null;
			DataStream video = new DataStream(m_sUrl, track.Input, track.Name, input, track, PlaybackController);
			DataStream audio = new DataStream(m_sUrl, track.Input, track.Name, null, track, PlaybackController);
			MediaSession session = new MediaSession(video, audio);
			PlaybackController.MediaSessions.m_items.Add(session);
			return session;
		}
	}

	public class MediaDatabaseClass : MediaDatabase
	{
		internal MediaDatabaseClass(DeviceDescription device, string sUrl) : base(device, sUrl) { }
	}

	/// <summary>
	/// A search over the device's tracks. Start answers later (on the caller's synchronization
	/// context when it has one, else on a pool thread), as the device does: the results or the
	/// timeline, then Progress 100. Stop drops a search that has not answered yet.
	/// </summary>
	public class SearchSession : ISearchSession2
	{
		private readonly MediaDatabase m_db;
		private readonly SearchTypeEnum m_type;
		private readonly List<EventTypeEnum> m_eventFilter = new List<EventTypeEnum>();
		private readonly List<int> m_trackFilter = new List<int>();
		private int m_iRun;
		private int m_iStarted;
		private int m_iAnswered;

		public event _ISearchSessionEvents_ProgressEventHandler Progress;
		public event _ISearchSessionEvents_TimelineAvailableEventHandler TimelineAvailable;
		public event _ISearchSessionEvents_ResultAvailableEventHandler ResultAvailable;
		public event _ISearchSessionEvents_TrackAvailableEventHandler TrackAvailable;

		internal SearchSession(MediaDatabase db, SearchTypeEnum type)
		{
			m_db = db;
			m_type = type;
		}

		/// <summary>
		/// Seconds per timeline column.
		/// </summary>
		public int TimelineGranularity { get; set; } = 1;
		public Time64 StartTimeFilter { get; set; }
		public Time64 EndTimeFilter { get; set; }
		public int NumEventLimit { get; set; }

		public void AddEventFilter(EventTypeEnum EventType)
		{
			if (!m_eventFilter.Contains(EventType)) m_eventFilter.Add(EventType);
		}

		public void AddIdentifierFilter(int TrackID)
		{
			if (!m_trackFilter.Contains(TrackID)) m_trackFilter.Add(TrackID);
		}

		public void ClearEventFilter()
		{
			m_eventFilter.Clear();
		}

		public void ClearIdentifierFilter()
		{
			m_trackFilter.Clear();
		}

		public void Start(int Timeout = 0)
		{
			int iRun = Interlocked.Increment(ref m_iRun);
			m_iStarted = iRun;
			DateTime start = StartTimeFilter == null ? DateTime.MinValue : StartTimeFilter.UTC;
			DateTime end = EndTimeFilter == null ? DateTime.MaxValue : EndTimeFilter.UTC;
			List<EventTypeEnum> types = new List<EventTypeEnum>(m_eventFilter);
			List<int> tracks = new List<int>(m_trackFilter);
			int granularity = Math.Max(1, TimelineGranularity);
			int limit = NumEventLimit;
			SendOrPostCallback answer = delegate
			{
				if (iRun == m_iRun)
				{
					m_iAnswered = iRun;
					Answer(start, end, types, tracks, granularity, limit);
				}
			};
			SynchronizationContext context = SynchronizationContext.Current;
			if (context != null) context.Post(answer, null);
			else ThreadPool.QueueUserWorkItem(delegate { answer(null); });
		}

		/// <summary>
		/// Drops the search; one that has not answered yet reports Progress 100 at once, as the
		/// device ends a stopped search.
		/// </summary>
		public void Stop()
		{
			bool bRunning = m_iRun == m_iStarted && m_iAnswered != m_iStarted;
			Interlocked.Increment(ref m_iRun);
			if (bRunning && Progress != null) Progress(100, this);
		}

		private List<TrackDescription> Tracks(List<int> trackFilter)
		{
			List<TrackDescription> tracks = new List<TrackDescription>();
			foreach (TrackDescription t in m_db.m_device.Tracks)
			{
				if (trackFilter.Count == 0 || trackFilter.Contains(t.ID)) tracks.Add(t);
			}
			return tracks;
		}

		private void Answer(DateTime start, DateTime end, List<EventTypeEnum> types, List<int> trackFilter, int granularity, int limit)
		{
			List<TrackDescription> tracks = Tracks(trackFilter);
			switch (m_type)
			{
				case SearchTypeEnum.steTimeline:
				case SearchTypeEnum.steContinuousTimeline:
					if (start == DateTime.MinValue || end == DateTime.MaxValue) break;
					Timeline timeline = new Timeline(tracks, start, end, granularity, types);
					if (TimelineAvailable != null) TimelineAvailable(m_type, timeline, this);
					break;
				case SearchTypeEnum.steTrack:
				case SearchTypeEnum.steTrackWithRecording:
					foreach (TrackDescription t in tracks)
					{
						if (m_type == SearchTypeEnum.steTrackWithRecording && t.Events.Count == 0) continue;
						Track track = new Track { TrackID = t.ID, Name = t.Name, SourceURL = m_db.m_sUrl, SourceID = t.Input };
						if (t.Events.Count > 0)
						{
							track.StartTime = Time64.Create(t.Start);
							track.EndTime = Time64.Create(t.End);
						}
						if (TrackAvailable != null) TrackAvailable(m_type, track, this);
					}
					break;
				default:
					List<SearchResult> results = new List<SearchResult>();
					foreach (TrackDescription t in tracks)
					{
						foreach (EventDescription e in t.Events)
						{
							if (e.End <= start || e.Start >= end) continue;
							if (types.Count > 0 && !types.Contains(e.Type)) continue;
							results.Add(new SearchResult { EventType = e.Type, StartTime = Time64.Create(e.Start), EndTime = Time64.Create(e.End), Text = e.Text ?? "", TrackID = t.ID });
						}
					}
					results.Sort((a, b) => a.StartTime.UTC.CompareTo(b.StartTime.UTC));
					if (limit > 0 && results.Count > limit) results.RemoveRange(limit, results.Count - limit);
					foreach (SearchResult r in results)
					{
						if (ResultAvailable != null) ResultAvailable(m_type, r, this);
					}
					break;
			}
			if (Progress != null) Progress(100, this);
		}
	}

	/// <summary>
	/// A timeline answer: one row per event type, one column per TimelineGranularity seconds. The raw
	/// data holds, for each column, ceil(RowCount/8) bytes with bit (row - 1) set when an event of
	/// that row's type covers part of the column. Rows are numbered 1..RowCount, as the timeline
	/// control's reader (TLDatabaseReader.getTimelineData) asks for them.
	/// </summary>
	internal class Timeline : ITimeline2
	{
		private static readonly EventTypeEnum[] s_allTypes =
		{
			EventTypeEnum.eteVideoRecorded, EventTypeEnum.eteAudioRecorded, EventTypeEnum.eteMotion, EventTypeEnum.eteContact,
			EventTypeEnum.eteNone, EventTypeEnum.eteProtected, EventTypeEnum.eteRelay, EventTypeEnum.eteSystem,
			EventTypeEnum.eteVideoLoss, EventTypeEnum.eteVideoSignal, EventTypeEnum.eteOffline
		};

		private readonly List<EventTypeEnum> m_rows;
		private readonly int m_iCols;
		private readonly byte[] m_data;
		private readonly Time64 m_start;
		private readonly Time64 m_end;

		public Timeline(List<TrackDescription> tracks, DateTime start, DateTime end, int granularity, List<EventTypeEnum> types)
		{
			m_rows = types.Count > 0 ? new List<EventTypeEnum>(types) : new List<EventTypeEnum>(s_allTypes);
			m_iCols = Math.Max(1, (int)Math.Ceiling((end - start).TotalSeconds / granularity));
			m_start = Time64.Create(start);
			m_end = Time64.Create(start.AddSeconds((double)m_iCols * granularity));
			int block = (m_rows.Count + 7) / 8;
			m_data = new byte[block * m_iCols];
			for (int col = 0; col < m_iCols; col++)
			{
				DateTime c1 = start.AddSeconds((double)col * granularity);
				DateTime c2 = c1.AddSeconds(granularity);
				for (int row = 0; row < m_rows.Count; row++)
				{
					if (Covered(tracks, m_rows[row], c1, c2)) m_data[col * block + row / 8] |= (byte)(1 << (row % 8));
				}
			}
		}

		/// <summary>
		/// Whether an event of the type covers part of [c1, c2); eteNone covers what no recording does.
		/// </summary>
		private static bool Covered(List<TrackDescription> tracks, EventTypeEnum type, DateTime c1, DateTime c2)
		{
			bool recorded = false;
			foreach (TrackDescription t in tracks)
			{
				foreach (EventDescription e in t.Events)
				{
					if (e.End <= c1 || e.Start >= c2) continue;
					if (e.Type == type) return true;
					if (e.Type == EventTypeEnum.eteVideoRecorded) recorded = true;
				}
			}
			return type == EventTypeEnum.eteNone && !recorded;
		}

		public int RowCount { get { return m_rows.Count; } }
		public int ColCount { get { return m_iCols; } }

		[System.Runtime.CompilerServices.IndexerName("TimelineInfo")]
		public TimelineRowInfo this[int Row]
		{
			get { return new TimelineRowInfo { EventType = m_rows[Row - 1] }; }
		}

		public Time64 StartTime { get { return m_start; } }
		public Time64 EndTime { get { return m_end; } }

		public byte[] GetRawData2()
		{
			return (byte[])m_data.Clone();
		}
	}
}
