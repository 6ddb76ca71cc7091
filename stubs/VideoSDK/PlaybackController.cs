// Stand-in for the maker's video SDK, playback controller (Ixdalin.VideoSDK.MediaDatabase): a
// playback clock that Seek, Play and Step move; it raises PlaybackTime and PlaybackSpeed.
using System;
using System.Threading;
using Ixdalin.VideoSDK.GCALib;

namespace Ixdalin.VideoSDK.MediaDatabase
{
	public interface IPlaybackController
	{
		Time64 GetCurrentDisplayTime();
		void Seek(Time64 pTime);
		void Play(int Rate);
		void Step(object pMediaSession, int Frames);
	}

	/// <summary>
	/// The display time runs at Rate percent of real time (100 is normal play, 0 pause, negative
	/// backwards). While playing, a timer raises PlaybackTime every half second, through the
	/// synchronization context of the thread that created the controller when it has one.
	/// </summary>
	public class PlaybackController : IPlaybackController
	{
		/// <summary>
		/// One frame at 25 frames per second.
		/// </summary>
		private const int FrameMilliseconds = 40;

		private DateTime m_baseTime = DateTime.UtcNow;
		private DateTime m_baseClock = DateTime.UtcNow;
		private int m_iRate;
		private readonly Timer m_timer;
		private readonly SynchronizationContext m_context = SynchronizationContext.Current;

		/// <summary>
		/// The sessions this controller drives.
		/// </summary>
		public MediaSessions MediaSessions { get; } = new MediaSessions();

		public event _IPlaybackControllerEvents_PlaybackTimeEventHandler PlaybackTime;
		public event _IPlaybackControllerEvents_PlaybackSpeedEventHandler PlaybackSpeed;

		public PlaybackController()
		{
			m_timer = new Timer(delegate
			{
				if (m_context != null) m_context.Post(delegate { if (m_iRate != 0) OnPlaybackTime(); }, null);
				else if (m_iRate != 0) OnPlaybackTime();
			});
		}

		/// <summary>
		/// The current playback rate in percent.
		/// </summary>
		public int Rate
		{
			get { return m_iRate; }
		}

		public Time64 GetCurrentDisplayTime()
		{
			return Time64.Create(CurrentUtc);
		}

		private DateTime CurrentUtc
		{
			get { return m_baseTime.AddTicks((long)((DateTime.UtcNow - m_baseClock).Ticks * (m_iRate / 100.0))); }
		}

		public void Seek(Time64 pTime)
		{
			m_baseTime = pTime.UTC;
			m_baseClock = DateTime.UtcNow;
			OnPlaybackTime();
		}

		public void Play(int Rate)
		{
			m_baseTime = CurrentUtc;
			m_baseClock = DateTime.UtcNow;
			m_iRate = Rate;
			m_timer.Change(Rate != 0 ? 500 : Timeout.Infinite, 500);
			if (PlaybackSpeed != null) PlaybackSpeed(Rate);
			OnPlaybackTime();
		}

		/// <summary>
		/// Pauses, then moves the display time by the given number of frames.
		/// </summary>
		public void Step(object pMediaSession, int Frames)
		{
			if (m_iRate != 0) Play(0);
			m_baseTime = m_baseTime.AddMilliseconds(Frames * FrameMilliseconds);
			m_baseClock = DateTime.UtcNow;
			OnPlaybackTime();
		}

		private void OnPlaybackTime()
		{
			if (PlaybackTime != null) PlaybackTime(GetCurrentDisplayTime());
		}
	}

	public class PlaybackControllerClass : PlaybackController
	{
	}

	public class MediaSessions : Live.SdkCollection<MediaSession>
	{
		public void Remove(MediaSession Session)
		{
			m_items.Remove(Session);
		}
	}
}
