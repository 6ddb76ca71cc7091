// Stand-in for the maker's video SDK, streams (Ixdalin.VideoSDK): live and archive data streams of
// the simulated devices (see DeviceDescription.cs), media sessions, the media file writer and the
// SDK core object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.GCALib
{
	public interface IDataStream
	{
		CodingEnum Coding { get; }
		int Encoder { get; set; }
		int KeyFrameMode { get; set; }
		StreamingProtocolEnum Protocol { get; set; }
	}

	public interface IMediaSession2
	{
		string SourceID { get; }
		string SourceURL { get; }
	}

	public interface ISecurityProperties
	{
		int SecurityProperties { get; set; }
	}

	public delegate void _IMediaFileWriterEvents_ProgressEventHandler(int TotalEstSec, int ElapsedSec, int KBytesWritten, Time64 CurrentRecTime, int ErrorCount);
	public delegate void _IMediaFileWriterEvents_RecordingStoppedEventHandler(RecordingStoppedEnum Reason);
}

namespace Ixdalin.VideoSDK
{
	public enum CodingEnum
	{
		JPEG = 1,
		H264 = 2,
	}

	/// <summary>
	/// Same values as the controls' StreamingProtocol.
	/// </summary>
	public enum StreamingProtocolEnum
	{
		UDP = 0,
		TCP = 1,
		Direct = 2,
	}

	/// <summary>
	/// Why a media file writer stopped. The callers name one reason in two ways; those names share
	/// its value.
	/// </summary>
	public enum RecordingStoppedEnum
	{
		Unknown = 0,
		STOPPEDREASON_ENDTIME_REACHED = 1,
		RecordingStoppedOk = 1,
		STOPPEDREASON_CLIENT_STOPPED_RECORDING = 2,
		RecordingStoppedRequestedByUser = 2,
		STOPPEDREASON_CLIENT_DISCONNECTED_DEVICE = 3,
		RecordingStoppedDisconnect = 3,
		STOPPEDREASON_STREAM_DISCONNECTED = 4,
		STOPPEDREASON_SIZE_LIMIT_REACHED = 5,
		STOPPEDREASON_WRITING_ERROR = 6,
		STOPPEDREASON_RESUMERECORDING_NOTALLOWED = 7,
		STOPPEDREASON_WRITER_RELEASED_OR_DESTROYED = 8,
	}

	/// <summary>
	/// A video or audio stream of a device input, live or, with a playback controller, from a
	/// recorded track. Its picture is the input's name and the stream's time (see AxCameo).
	/// </summary>
	public class DataStream : IDataStream
	{
		private int m_iEncoder = 1;
		internal readonly string m_sUrl;
		internal readonly int m_iInput;
		internal readonly string m_sName;
		internal readonly InputDescription m_input;
		internal readonly TrackDescription m_track;
		internal readonly PlaybackController m_playback;

		internal DataStream(string sUrl, int iInput, string sName, InputDescription input, TrackDescription track, PlaybackController playback)
		{
			m_sUrl = sUrl;
			m_iInput = iInput;
			m_sName = sName;
			m_input = input;
			m_track = track;
			m_playback = playback;
			Volume = 100;
		}

		public CodingEnum Coding
		{
			get { return m_input == null ? CodingEnum.JPEG : (CodingEnum)Enum.Parse(typeof(CodingEnum), m_input.Coding); }
		}

		/// <summary>
		/// The encoder (stream 1, 2...) of the input; one the input lacks is not taken.
		/// </summary>
		public int Encoder
		{
			get { return m_iEncoder; }
			set { if (m_input != null && value >= 1 && value <= m_input.Encoders) m_iEncoder = value; }
		}

		public int Volume { get; set; }
		public int KeyFrameMode { get; set; }
		public StreamingProtocolEnum Protocol { get; set; }

		/// <summary>
		/// The name of the input the stream comes from.
		/// </summary>
		public string InputName
		{
			get { return m_sName; }
		}

		/// <summary>
		/// The stream's current time: the playback controller's for a recorded track, else now.
		/// </summary>
		public DateTime CurrentTimeUtc
		{
			get { return m_playback == null ? DateTime.UtcNow : m_playback.GetCurrentDisplayTime().UTC; }
		}

		/// <summary>
		/// Whether the stream has a picture at the time: always live, within a recording for a track.
		/// </summary>
		internal bool HasPicture(DateTime utc)
		{
			if (m_track == null) return true;
			foreach (EventDescription e in m_track.Events)
			{
				if (e.Type == EventTypeEnum.eteVideoRecorded && e.Start <= utc && utc < e.End) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// The replay of one recorded track, driven by a playback controller.
	/// </summary>
	public class MediaSession : IMediaSession2
	{
		internal readonly DataStream m_video;
		internal readonly DataStream m_audio;

		internal MediaSession(DataStream video, DataStream audio)
		{
			m_video = video;
			m_audio = audio;
		}

		public DataStream GetVideoStream()
		{
			return m_video;
		}

		public DataStream GetAudioStream()
		{
			return m_audio;
		}

		/// <summary>
		/// The number of the source's video input.
		/// </summary>
		public string SourceID
		{
			get { return m_video.m_iInput.ToString(); }
		}

		public string SourceURL
		{
			get { return m_video.m_sUrl; }
		}
	}

	/// <summary>
	/// Writes the time span of a stream to a file: a header line, then one line per second that has
	/// a picture ("time input coding"). It raises Progress while writing and RecordingStopped with
	/// the reason at the end, through the starting thread's synchronization context when it has one.
	/// </summary>
	public class MediaFileWriter
	{
		private volatile bool m_bStop;
		private Thread m_thread;

		public event _IMediaFileWriterEvents_ProgressEventHandler Progress;
		public event _IMediaFileWriterEvents_RecordingStoppedEventHandler RecordingStopped;

		/// <summary>
		/// Starts writing [StartTime, EndTime) of VideoStream (and AudioStream, which may be null) to
		/// FileName; FileSizeLimitKB 0 means no limit.
		/// </summary>
		public void StartRecording(string FileName, DataStream VideoStream, DataStream AudioStream, Time64 StartTime, Time64 EndTime, int FileSizeLimitKB)
		{
			SynchronizationContext context = SynchronizationContext.Current;
			DateTime start = StartTime.UTC, end = EndTime.UTC;
			m_bStop = false;
			m_thread = new Thread(delegate () { Write(context, FileName, VideoStream, AudioStream, start, end, FileSizeLimitKB); });
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		public void StopRecording()
		{
			m_bStop = true;
		}

		private void Write(SynchronizationContext context, string sFile, DataStream video, DataStream audio, DateTime start, DateTime end, int iLimitKB)
		{
			RecordingStoppedEnum reason = RecordingStoppedEnum.STOPPEDREASON_ENDTIME_REACHED;
			int iTotal = Math.Max(1, (int)(end - start).TotalSeconds);
			try
			{
				using (StreamWriter writer = new StreamWriter(sFile, false))
				{
					writer.WriteLine("Ixdalin.VideoSDK stand-in recording: {0} {1:o} {2:o}{3}", video.InputName, start, end, audio == null ? "" : " audio " + audio.InputName);
					// Twenty steps, so that progress is seen and a stop request is heard.
					int iStep = Math.Max(1, iTotal / 20);
					for (int s = 0; s < iTotal && reason == RecordingStoppedEnum.STOPPEDREASON_ENDTIME_REACHED; s += iStep)
					{
						if (m_bStop) { reason = RecordingStoppedEnum.STOPPEDREASON_CLIENT_STOPPED_RECORDING; break; }
						for (int i = s; i < Math.Min(iTotal, s + iStep); i++)
						{
							DateTime t = start.AddSeconds(i);
							if (video.HasPicture(t)) writer.WriteLine("{0:o} {1} {2}", t, video.InputName, video.Coding);
						}
						writer.Flush();
						int iKB = (int)(writer.BaseStream.Length / 1024);
						if (iLimitKB > 0 && iKB >= iLimitKB) reason = RecordingStoppedEnum.STOPPEDREASON_SIZE_LIMIT_REACHED;
						int iElapsed = Math.Min(iTotal, s + iStep);
						Raise(context, delegate { if (Progress != null) Progress(iTotal, iElapsed, iKB, Time64.Create(start.AddSeconds(iElapsed)), 0); });
						Thread.Sleep(50);
					}
				}
			}
			catch (IOException)
			{
				reason = RecordingStoppedEnum.STOPPEDREASON_WRITING_ERROR;
			}
			catch (UnauthorizedAccessException)
			{
				reason = RecordingStoppedEnum.STOPPEDREASON_WRITING_ERROR;
			}
			Raise(context, delegate { if (RecordingStopped != null) RecordingStopped(reason); });
		}

		private static void Raise(SynchronizationContext context, SendOrPostCallback callback)
		{
			if (context != null) context.Post(callback, null);
			else callback(null);
		}
	}

	public class MediaFileWriterClass : MediaFileWriter
	{
	}

	/// <summary>
	/// The SDK's core object; its security properties are only kept.
	/// </summary>
	public class Core : ISecurityProperties
	{
		public int SecurityProperties { get; set; }
	}

	public class CoreClass : Core
	{
	}
}
