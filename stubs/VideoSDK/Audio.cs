// Stand-in for the maker's video SDK, audio part (Ixdalin.VideoSDK.AudioLib): this computer's audio
// receiver (what is played) and audio source (its microphones, the description file's microphone
// elements; see DeviceDescription.cs).
using System;
using System.Collections.Generic;

namespace Ixdalin.VideoSDK.AudioLib
{
	/// <summary>
	/// Plays the audio streams added to it.
	/// </summary>
	public class AudioReceiver
	{
		/// <summary>
		/// The streams being played.
		/// </summary>
		public readonly List<DataStream> Streams = new List<DataStream>();

		public void AddStream(DataStream Stream)
		{
			if (Stream == null) throw new ArgumentNullException("Stream");
			if (!Streams.Contains(Stream)) Streams.Add(Stream);
		}

		public void RemoveStream(DataStream Stream)
		{
			Streams.Remove(Stream);
		}
	}

	public class AudioReceiverClass : AudioReceiver
	{
	}

	/// <summary>
	/// This computer's audio capture: device 0 is "no device", 1.. the microphones.
	/// </summary>
	public class AudioSource
	{
		private DataStream m_stream;

		public int DeviceCount
		{
			get { return DeviceDescription.Microphones.Count + 1; }
		}

		public string get_DeviceName(int Index)
		{
			if (Index < 0 || Index >= DeviceCount) throw new ArgumentException("No audio device " + Index + ".", "Index");
			return Index == 0 ? "" : DeviceDescription.Microphones[Index - 1];
		}

		/// <summary>
		/// The stream of the first microphone; none without one.
		/// </summary>
		public DataStream Stream
		{
			get
			{
				if (DeviceCount < 2) throw new InvalidOperationException("No microphone.");
				return m_stream ?? (m_stream = new DataStream("", 1, get_DeviceName(1), null, null, null));
			}
		}
	}

	public class AudioSourceClass : AudioSource
	{
	}
}
