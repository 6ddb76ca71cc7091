using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;

namespace LORMELIA.Classes
{
	/// <summary>
	/// The camera a frame shows, filled from the request's parameters: each public field from the parameter
	/// of the same name (any case). A field whose parameter is missing or unreadable keeps its initial value.
	/// </summary>
	public class DeviceConfiguration
	{
		#region Parameters
		public string deviceId;
		public string displayName;
		public string titleText = "";
		public DeviceSubtype deviceSubtype;
		public VirtualMatrixType typeId;
		public string EngineVersion = "";
		public bool isMobile;
		public string userName;

		/// <summary>
		/// The video server ("http://host"); vsdkPort is the port of its video SDK.
		/// </summary>
		public string videoUrl;
		public string vsdkPort;
		public bool requestCert;
		public string matrixUrl;
		public string deviceUrl;
		public string cameraOutput = "";

		/// <summary>
		/// The stream type the player starts with: 0 default, 1 H.264, 2 MJPEG, 3 MSE.
		/// </summary>
		public string introStreamType;
		public int requestedStreamQuality;
		public bool deactivateStreamSwitch;
		public bool showCameraStatus;
		public bool showTimeIndicator;

		/// <summary>
		/// MJPEG reconnect: timeout and delay in seconds, and the number of retries.
		/// </summary>
		public int timeout;
		public int retries;
		public int delay;

		/// <summary>
		/// Who renders the video: "VSDK" (the video SDK's player) or another renderer.
		/// </summary>
		public string videoRender = "VSDK";
		public bool metadata;
		public string metadataID;

		/// <summary>
		/// Further options of the device, separated by commas (e.g. hasVideoVolumeControl).
		/// </summary>
		public string options = "";
		#endregion

		public DeviceConfiguration(NameValueCollection parameters)
		{
			foreach (FieldInfo field in GetType().GetFields())
				field.SetValue(this, getParameter(parameters, field.Name, field.FieldType, field.GetValue(this)));
		}

		/// <summary>
		/// Reads one parameter as the given type (bool: 1, true or on; enums by name or number); a missing or
		/// unreadable value gives defaultValue.
		/// </summary>
		public static object getParameter(NameValueCollection parameters, string name, Type type, object defaultValue)
		{
			string value = parameters[name];
			if (value == null)
				return defaultValue;
			try
			{
				if (type == typeof(bool))
					return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
				if (type.IsEnum)
					return Enum.Parse(type, value, true);
				return Convert.ChangeType(value, type);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Sets the device URL to url (with overwrite, or when none was given) and the matrix URL when none was
		/// given.
		/// </summary>
		public void setUrls(string url, bool overwrite)
		{
			if (overwrite || string.IsNullOrEmpty(deviceUrl))
				deviceUrl = url;
			if (string.IsNullOrEmpty(matrixUrl))
				matrixUrl = url;
		}

		public bool isVSDKVideoRender()
		{
			return string.Equals(videoRender, "VSDK", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Metadata is shown only when asked for and rendered by the video SDK's player.
		/// </summary>
		public bool isVSDKMetadataEnabled()
		{
			return metadata && isVSDKVideoRender();
		}

		public bool hasOption(string option)
		{
			return Array.IndexOf(options.Split(','), option) >= 0;
		}

		/// <summary>
		/// Every field as name=value, one a line with multiLine, else on one line.
		/// </summary>
		public string dump(bool multiLine)
		{
			StringBuilder builder = new StringBuilder("DeviceConfiguration:");
			foreach (FieldInfo field in GetType().GetFields())
				builder.Append(multiLine ? Environment.NewLine : " ").Append(field.Name).Append('=').Append(field.GetValue(this));
			return builder.ToString();
		}
	}
}
