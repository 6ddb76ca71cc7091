// Stand-in for the maker's video SDK (no cameras, recorders or decoders on these machines):
// the simulated devices are read from a description file, named by the environment variable
// IXDALIN_VIDEOSDK_DEVICES, else devices.xml beside this assembly (sample: stubs/VideoSDK/devices.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK
{
	/// <summary>
	/// One device of the description file: what a connection URL answers with.
	/// </summary>
	internal class DeviceDescription
	{
		public string Address;
		public string Type;
		public string ProgID;
		public string User;
		public string Password;
		public List<InputDescription> VideoInputs = new List<InputDescription>();
		public List<string> AudioInputs = new List<string>();
		public List<string> AudioOutputs = new List<string>();
		public List<TrackDescription> Tracks = new List<TrackDescription>();
		public List<OutputDescription> VideoOutputs = new List<OutputDescription>();

		#region Loading

		private static List<DeviceDescription> s_devices;
		private static List<string> s_microphones;

		/// <summary>
		/// The description file's path: the setting, else the sample beside the assembly.
		/// </summary>
		public static string FilePath
		{
			get
			{
				string sPath = Environment.GetEnvironmentVariable("IXDALIN_VIDEOSDK_DEVICES");
				if (!string.IsNullOrEmpty(sPath)) return sPath;
				return Path.Combine(Path.GetDirectoryName(typeof(DeviceDescription).Assembly.Location), "devices.xml");
			}
		}

		/// <summary>
		/// All devices of the file, read once.
		/// </summary>
		public static List<DeviceDescription> All
		{
			get
			{
				lock (typeof(DeviceDescription))
				{
					if (s_devices == null) s_devices = Load(FilePath);
					return s_devices;
				}
			}
		}

		/// <summary>
		/// The audio capture devices of this computer (the file's microphone elements).
		/// </summary>
		public static List<string> Microphones
		{
			get
			{
				lock (typeof(DeviceDescription))
				{
					if (s_devices == null) s_devices = Load(FilePath);
					return s_microphones;
				}
			}
		}

		/// <summary>
		/// The device a connection URL ([scheme://][user[:password]@]host[:port][/path]) names, or null.
		/// The port takes part in the match when the file names one.
		/// </summary>
		public static DeviceDescription Find(string sUrl, out string sUser, out string sPassword)
		{
			sUser = null; sPassword = null;
			string s = sUrl ?? "";
			int i = s.IndexOf("://");
			if (i >= 0) s = s.Substring(i + 3);
			i = s.IndexOf('@');
			if (i >= 0)
			{
				string sInfo = s.Substring(0, i);
				s = s.Substring(i + 1);
				int j = sInfo.IndexOf(':');
				sUser = j < 0 ? sInfo : sInfo.Substring(0, j);
				sPassword = j < 0 ? "" : sInfo.Substring(j + 1);
			}
			i = s.IndexOf('/');
			if (i >= 0) s = s.Substring(0, i);
			string sHost = s.Contains(":") ? s.Substring(0, s.IndexOf(':')) : s;
			foreach (DeviceDescription d in All)
			{
				if (string.Equals(d.Address, s, StringComparison.OrdinalIgnoreCase)) return d;
			}
			foreach (DeviceDescription d in All)
			{
				if (string.Equals(d.Address, sHost, StringComparison.OrdinalIgnoreCase)) return d;
			}
			return null;
		}

		private static List<DeviceDescription> Load(string sPath)
		{
			List<DeviceDescription> devices = new List<DeviceDescription>();
			XmlDocument doc = new XmlDocument();
			doc.Load(sPath);
			DateTime now = DateTime.UtcNow;
			now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Utc);
			s_microphones = new List<string>();
			foreach (XmlElement m in doc.DocumentElement.SelectNodes("microphone")) s_microphones.Add(m.GetAttribute("name"));
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("device"))
			{
				DeviceDescription d = new DeviceDescription();
				d.Address = e.GetAttribute("address");
				d.Type = Attr(e, "type", "BVIP");
				d.ProgID = Attr(e, "progid", "GCA.VIP.DeviceProxy");
				d.User = Attr(e, "user", "");
				d.Password = Attr(e, "password", "");
				foreach (XmlElement v in e.SelectNodes("videoInput"))
				{
					InputDescription inp = new InputDescription();
					inp.Name = v.GetAttribute("name");
					inp.Encoders = int.Parse(Attr(v, "encoders", "1"));
					inp.Coding = Attr(v, "coding", "H264");
					inp.Vca = uint.Parse(Attr(v, "vca", "0"));
					inp.PtzModels = Attr(v, "ptz", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					string[] size = Attr(v, "resolution", "640x480").Split('x');
					inp.Width = int.Parse(size[0]);
					inp.Height = int.Parse(size[1]);
					d.VideoInputs.Add(inp);
				}
				foreach (XmlElement a in e.SelectNodes("audioInput")) d.AudioInputs.Add(a.GetAttribute("name"));
				foreach (XmlElement a in e.SelectNodes("audioOutput")) d.AudioOutputs.Add(a.GetAttribute("name"));
				foreach (XmlElement t in e.SelectNodes("track"))
				{
					TrackDescription track = new TrackDescription();
					track.ID = int.Parse(t.GetAttribute("id"));
					track.Input = int.Parse(Attr(t, "input", t.GetAttribute("id")));
					track.Name = Attr(t, "name", "Track " + track.ID);
					foreach (XmlElement r in t.ChildNodes.OfElements())
					{
						EventDescription ev = new EventDescription();
						ev.Type = r.Name == "recording" ? EventTypeEnum.eteVideoRecorded
							: (EventTypeEnum)Enum.Parse(typeof(EventTypeEnum), r.GetAttribute("type").StartsWith("ete") ? r.GetAttribute("type") : "ete" + r.GetAttribute("type"));
						ev.Start = Time(r.GetAttribute("start"), now);
						ev.End = Time(r.GetAttribute("end"), now);
						ev.Text = r.GetAttribute("text");
						track.Events.Add(ev);
					}
					d.Tracks.Add(track);
				}
				foreach (XmlElement o in e.SelectNodes("videoOutput"))
				{
					OutputDescription output = new OutputDescription();
					output.Name = o.GetAttribute("name");
					output.Channels = int.Parse(Attr(o, "channels", "1"));
					foreach (XmlElement l in o.SelectNodes("layout"))
					{
						output.Layouts.Add(new LayoutDescription { ID = int.Parse(l.GetAttribute("id")), Description = l.GetAttribute("description"), CameoCount = int.Parse(l.GetAttribute("cameos")) });
					}
					d.VideoOutputs.Add(output);
				}
				devices.Add(d);
			}
			return devices;
		}

		private static string Attr(XmlElement e, string sName, string sDefault)
		{
			return e.HasAttribute(sName) ? e.GetAttribute(sName) : sDefault;
		}

		/// <summary>
		/// A point in time: an XML date-time (UTC), or a duration such as -PT2H taken from now
		/// (rounded to the minute), so that a sample file keeps recordings around the present.
		/// </summary>
		private static DateTime Time(string s, DateTime now)
		{
			if (s.StartsWith("P") || s.StartsWith("-P")) return now + XmlConvert.ToTimeSpan(s);
			return XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Utc);
		}

		#endregion
	}

	internal static class XmlExtensions
	{
		public static IEnumerable<XmlElement> OfElements(this XmlNodeList nodes)
		{
			foreach (XmlNode n in nodes) if (n is XmlElement) yield return (XmlElement)n;
		}
	}

	internal class InputDescription
	{
		public string Name;
		public int Encoders;
		public string Coding;
		/// <summary>
		/// The PTZ models the camera's controller knows; none: no PTZ.
		/// </summary>
		public string[] PtzModels;
		public int Width;
		public int Height;
		/// <summary>
		/// The number of the camera's video content analysis processor; 0: none.
		/// </summary>
		public uint Vca;
	}

	/// <summary>
	/// A recorded track: its recordings (eteVideoRecorded) and events in time order or not.
	/// </summary>
	internal class TrackDescription
	{
		public int ID;
		public int Input;
		public string Name;
		public List<EventDescription> Events = new List<EventDescription>();

		public DateTime Start
		{
			get { DateTime t = DateTime.MaxValue; foreach (EventDescription e in Events) if (e.Start < t) t = e.Start; return t; }
		}

		public DateTime End
		{
			get { DateTime t = DateTime.MinValue; foreach (EventDescription e in Events) if (e.End > t) t = e.End; return t; }
		}
	}

	internal class EventDescription
	{
		public EventTypeEnum Type;
		public DateTime Start;
		public DateTime End;
		public string Text;
	}

	internal class OutputDescription
	{
		public string Name;
		public int Channels;
		public List<LayoutDescription> Layouts = new List<LayoutDescription>();
	}

	internal class LayoutDescription
	{
		public int ID;
		public string Description;
		public int CameoCount;
	}
}
