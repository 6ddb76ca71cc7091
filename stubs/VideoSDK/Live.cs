// Stand-in for the maker's video SDK, live part (Ixdalin.VideoSDK.Live): the inputs and outputs of a
// simulated device (see DeviceDescription.cs): video inputs with their streams and camera
// controllers, audio inputs and outputs, and decoder video outputs with layouts and channels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Live;

namespace Ixdalin.VideoSDK.GCALib
{
	public interface IVideoInput
	{
		DataStream Stream { get; }
	}

	public interface IVideoInputs
	{
		IVideoInput this[int Index] { get; }
	}

	public interface IVideoOutputChannels
	{
		int Count { get; }
		VideoOutputChannel this[short Index] { get; }
	}

	public enum PTZModeEnum
	{
		Continuous = 0,
	}

	/// <summary>
	/// A camera's pan/tilt/zoom, focus, iris and preset control.
	/// </summary>
	public interface ICameraController
	{
		bool IsControllable { get; }
		string[] ModelNames { get; }
		NameValuePairs Parameters { get; }
		void SetController(string ModelName, string Parameters, int ComPort);
		void PTZ(int Pan, int Tilt, int Zoom, PTZModeEnum Mode);
		void Focus(int Speed);
		void Iris(int Speed);
		void GotoPreset(int Preset);
		void SetPreset(int Preset);
	}

	public class NameValuePair
	{
		public string Name { get; internal set; }
		public string Value { get; set; }
	}

	public class NameValuePairs : List<NameValuePair>
	{
	}

	public delegate void _IVideoOutputChannelEvents_ConnectionEventHandler(MediaSession MediaSession);
	public delegate void _IVideoOutputChannelEvents_DisconnectionEventHandler(MediaSession MediaSession, short Status);
}

namespace Ixdalin.VideoSDK.Live
{
	/// <summary>
	/// A 1-based list, as the SDK's collections are; an index out of range throws ArgumentException.
	/// </summary>
	public class SdkCollection<T> : IEnumerable<T>
	{
		internal readonly List<T> m_items = new List<T>();

		public int Count
		{
			get { return m_items.Count; }
		}

		public T this[int Index]
		{
			get
			{
				if (Index < 1 || Index > m_items.Count) throw new ArgumentException("No item " + Index + ".", "Index");
				return m_items[Index - 1];
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_items.GetEnumerator();
		}
	}

	public delegate void _IVideoOutputEvents_DisplayConfigurationChangedEventHandler(DisplayConfiguration pDisplayConfiguration, VideoOutput pVideoOutput);

	public enum AudioChannelFlags
	{
		NoChannels = 0,
	}

	public class VideoInput : IVideoInput
	{
		private readonly string m_sUrl;
		private readonly int m_iIndex;
		private readonly InputDescription m_input;
		private DataStream m_stream;
		private readonly CameraController m_controller;

		internal VideoInput(string sUrl, int iIndex, InputDescription input)
		{
			m_sUrl = sUrl;
			m_iIndex = iIndex;
			m_input = input;
			if (input.PtzModels.Length > 0) m_controller = new CameraController(input.PtzModels);
		}

		public string Name
		{
			get { return m_input.Name; }
		}

		/// <summary>
		/// The input's live stream, shared by its users.
		/// </summary>
		public DataStream Stream
		{
			get { return m_stream ?? (m_stream = new DataStream(m_sUrl, m_iIndex, m_input.Name, m_input, null, null)); }
		}

		/// <summary>
		/// The input's live stream of this connection: its encoder, key-frame mode and protocol are
		/// the input's, whoever set them (the controls read them back through Stream).
		/// </summary>
		public DataStream CreateStream()
		{
			return Stream;
		}

		/// <summary>
		/// Null when the camera has no PTZ.
		/// </summary>
		public ICameraController CameraController
		{
			get { return m_controller; }
		}
	}

	public class VideoInputs : SdkCollection<VideoInput>, IVideoInputs
	{
		IVideoInput IVideoInputs.this[int Index]
		{
			get { return this[Index]; }
		}
	}

	/// <summary>
	/// Keeps the model, parameters and every call it was given, in Calls.
	/// </summary>
	public class CameraController : ICameraController
	{
		private readonly string[] m_models;
		private string m_sModel;
		private readonly NameValuePairs m_parameters = new NameValuePairs();

		/// <summary>
		/// The calls made on the controller, each as "Name arg arg...".
		/// </summary>
		public readonly List<string> Calls = new List<string>();

		internal CameraController(string[] models)
		{
			m_models = models;
		}

		public bool IsControllable
		{
			get { return m_sModel != null; }
		}

		public string[] ModelNames
		{
			get { return m_models; }
		}

		/// <summary>
		/// The bus address and the parameters given to SetController.
		/// </summary>
		public NameValuePairs Parameters
		{
			get { return m_parameters; }
		}

		/// <summary>
		/// Takes a model of ModelNames, and the parameters of a config document
		/// (&lt;config&gt;&lt;parameter name='x'&gt;value&lt;/parameter&gt;...&lt;/config&gt;).
		/// </summary>
		public void SetController(string ModelName, string Parameters, int ComPort)
		{
			if (Array.IndexOf(m_models, ModelName) < 0) throw new ArgumentException("Unknown camera model " + ModelName + ".", "ModelName");
			m_sModel = ModelName;
			m_parameters.Clear();
			m_parameters.Add(new NameValuePair { Name = "address", Value = "1" });
			if (!string.IsNullOrEmpty(Parameters))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(Parameters);
				foreach (XmlElement p in doc.DocumentElement.SelectNodes("parameter"))
				{
					m_parameters.Add(new NameValuePair { Name = p.GetAttribute("name"), Value = p.InnerText });
				}
			}
			Record("SetController", ModelName, Parameters, ComPort);
		}

		public void PTZ(int Pan, int Tilt, int Zoom, PTZModeEnum Mode)
		{
			Record("PTZ", Pan, Tilt, Zoom, Mode);
		}

		public void Focus(int Speed)
		{
			Record("Focus", Speed);
		}

		public void Iris(int Speed)
		{
			Record("Iris", Speed);
		}

		public void GotoPreset(int Preset)
		{
			Record("GotoPreset", Preset);
		}

		public void SetPreset(int Preset)
		{
			Record("SetPreset", Preset);
		}

		private void Record(string sName, params object[] args)
		{
			if (m_sModel == null) throw new InvalidOperationException("The camera controller has no model set.");
			lock (Calls) Calls.Add(sName + " " + string.Join(" ", Array.ConvertAll(args, a => Convert.ToString(a))));
		}
	}

	public class AudioInput
	{
		internal AudioInput(string sUrl, int iIndex, string sName)
		{
			Stream = new DataStream(sUrl, iIndex, sName, null, null, null);
		}

		public DataStream Stream { get; private set; }
	}

	public class AudioInputs : SdkCollection<AudioInput>
	{
	}

	/// <summary>
	/// A loudspeaker of the device: it plays the stream it is given (null stops it).
	/// </summary>
	public class AudioOutput
	{
		public string Name { get; internal set; }

		/// <summary>
		/// The stream being played.
		/// </summary>
		public DataStream Stream { get; private set; }

		public void SetStream(DataStream Stream)
		{
			this.Stream = Stream;
		}
	}

	public class AudioOutputs : SdkCollection<AudioOutput>
	{
	}

	public class AlarmInputs : SdkCollection<object>
	{
	}

	public class Relays : SdkCollection<object>
	{
	}

	public class DisplayLayout
	{
		public int LayoutID { get; internal set; }
		public string Description { get; internal set; }
		public int CameoCount { get; internal set; }
	}

	public class DisplayLayoutClass : DisplayLayout
	{
	}

	/// <summary>
	/// A decoder output's layout and which channel each cameo (1-based) shows.
	/// </summary>
	public class DisplayConfiguration
	{
		internal readonly Dictionary<short, short> m_mapping = new Dictionary<short, short>();

		public DisplayLayout Layout { get; set; }

		public short get_CameoMapping(short Cameo)
		{
			short iChannel;
			return m_mapping.TryGetValue(Cameo, out iChannel) ? iChannel : (short)0;
		}

		public void set_CameoMapping(short Cameo, short Channel)
		{
			m_mapping[Cameo] = Channel;
		}

		internal DisplayConfiguration Copy()
		{
			DisplayConfiguration copy = new DisplayConfiguration { Layout = Layout };
			foreach (KeyValuePair<short, short> p in m_mapping) copy.m_mapping[p.Key] = p.Value;
			return copy;
		}
	}

	/// <summary>
	/// A decoder output (monitor). GetDisplayConfiguration gives a copy, which SetDisplayConfiguration
	/// takes back when its layout is supported and its channels exist, raising
	/// DisplayConfigurationChanged.
	/// </summary>
	public class VideoOutput
	{
		private readonly DisplayLayout[] m_layouts;
		private DisplayConfiguration m_config;

		public event _IVideoOutputEvents_DisplayConfigurationChangedEventHandler DisplayConfigurationChanged;

		internal VideoOutput(string sUrl, OutputDescription output)
		{
			Name = output.Name;
			List<DisplayLayout> layouts = new List<DisplayLayout>();
			foreach (LayoutDescription l in output.Layouts) layouts.Add(new DisplayLayoutClass { LayoutID = l.ID, Description = l.Description, CameoCount = l.CameoCount });
			m_layouts = layouts.ToArray();
			Channels = new VideoOutputChannels();
			for (int i = 1; i <= output.Channels; i++) Channels.m_items.Add(new VideoOutputChannel());
			m_config = new DisplayConfiguration { Layout = m_layouts.Length > 0 ? m_layouts[0] : null };
			for (short c = 1; c <= output.Channels; c++) m_config.set_CameoMapping(c, c);
		}

		public string Name { get; private set; }

		public VideoOutputChannels Channels { get; private set; }

		public DisplayLayout[] SupportedLayouts
		{
			get { return (DisplayLayout[])m_layouts.Clone(); }
		}

		public DisplayConfiguration GetDisplayConfiguration()
		{
			return m_config.Copy();
		}

		public void SetDisplayConfiguration(DisplayConfiguration Configuration)
		{
			DisplayLayout layout = Array.Find(m_layouts, l => Configuration.Layout != null && l.LayoutID == Configuration.Layout.LayoutID);
			if (layout == null) throw new ArgumentException("The layout is not supported.", "Configuration");
			foreach (short iChannel in Configuration.m_mapping.Values)
			{
				if (iChannel < 0 || iChannel > Channels.Count) throw new ArgumentException("No channel " + iChannel + ".", "Configuration");
			}
			m_config = Configuration.Copy();
			m_config.Layout = layout;
			if (DisplayConfigurationChanged != null) DisplayConfigurationChanged(GetDisplayConfiguration(), this);
		}
	}

	public class VideoOutputClass : VideoOutput
	{
		internal VideoOutputClass(string sUrl, OutputDescription output) : base(sUrl, output) { }
	}

	public class VideoOutputs : SdkCollection<VideoOutput>
	{
	}

	public class VideoOutputChannels : SdkCollection<VideoOutputChannel>, IVideoOutputChannels
	{
		public VideoOutputChannel this[short Index]
		{
			get { return this[(int)Index]; }
		}
	}

	/// <summary>
	/// A decoder channel: ConnectTo shows a stream on it, Disconnect ends that; each raises its event
	/// with the channel's media session, as a device does: later, through the calling thread's
	/// synchronization context when it has one (else at once).
	/// </summary>
	public class VideoOutputChannel
	{
		private MediaSession m_session;

		public event _IVideoOutputChannelEvents_ConnectionEventHandler Connection;
		public event _IVideoOutputChannelEvents_DisconnectionEventHandler Disconnection;

		/// <summary>
		/// The session shown, or null.
		/// </summary>
		public MediaSession MediaSession
		{
			get { return m_session; }
		}

		public void ConnectTo(IDataStream Stream, AudioChannelFlags AudioChannels)
		{
			DataStream stream = Stream as DataStream;
			if (stream == null) throw new ArgumentException("No stream of this SDK.", "Stream");
			if (m_session != null) Disconnect();
			MediaSession session = m_session = new MediaSession(stream, null);
			Raise(delegate { if (Connection != null) Connection(session); });
		}

		public void Disconnect()
		{
			MediaSession session = m_session;
			if (session == null) return;
			m_session = null;
			Raise(delegate { if (Disconnection != null) Disconnection(session, 0); });
		}

		private static void Raise(SendOrPostCallback callback)
		{
			SynchronizationContext context = SynchronizationContext.Current;
			if (context != null) context.Post(callback, null);
			else callback(null);
		}
	}
}
