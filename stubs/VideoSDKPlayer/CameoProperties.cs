// Stand-in for the data classes of the video SDK's browser player (not in this tree): the settings that
// 007's imageVSDK serializes into the page as the CameoObject JSON. The property names are the JSON
// contract with the player; only the members the page sets are here.
namespace Ixdalin.VideoSDK
{
	/// <summary>
	/// The stream type the player starts with.
	/// </summary>
	public enum DefaultStreamType
	{
		eStreamDefault = 0,
		eStreamTargetH264 = 1,
		eStreamTargetMJPEG = 2,
		eStreamTargetMSE = 3,
	}

	/// <summary>
	/// How the player reconnects a lost MJPEG stream.
	/// </summary>
	public class VideoEngineMJPEGReconnectProperties
	{
		public int ReconnectTimeoutInSeconds { get; set; }
		public int ReconnectRetries { get; set; }
		public int ReconnectDelayInSeconds { get; set; }
	}

	/// <summary>
	/// The recording shown in the player; the page leaves it empty.
	/// </summary>
	public class VideoDetail
	{
	}

	/// <summary>
	/// Which tracking metadata tokens the player shows; the page leaves it empty.
	/// </summary>
	public class TrackingInfoMetadataTokenVisibility
	{
	}

	/// <summary>
	/// The on-screen texts of the player; the page leaves it empty.
	/// </summary>
	public class OsdItem
	{
	}

	/// <summary>
	/// Everything the player needs to show one camera.
	/// </summary>
	public class CameoProperties
	{
		public string DeviceID { get; set; }
		public bool ShowDeviceStatus { get; set; }
		public bool ShowTimeIndicator { get; set; }
		public bool ShowStreamTypeSwitchErrorSign { get; set; }
		public VideoEngineMJPEGReconnectProperties MJPEGReconnectProperties { get; set; }
		public string VMURL { get; set; }
		public string DeviceURL { get; set; }
		public string VideoURL { get; set; }
		public string LibraryLocation { get; set; }
		public int StreamQualityLevel { get; set; }
		public DefaultStreamType DefaultStreamType { get; set; }
		public VideoDetail RecordingDetail { get; set; }
		public TrackingInfoMetadataTokenVisibility MetadataTokenVisibility { get; set; }
		public OsdItem OsdTextItems { get; set; }
		public string Metadata_id_list { get; set; }
	}
}
