namespace LORMELIA.Classes
{
	/// <summary>
	/// The kind of virtual matrix a camera frame is shown for.
	/// </summary>
	public enum VirtualMatrixType
	{
		Unknown = 0,
		SSC = 1,
	}

	/// <summary>
	/// How a camera frame is laid out: plain, responsive to the window width, or as an OSD with its own
	/// remove-frame button.
	/// </summary>
	public enum PageLayout
	{
		Standard = 0,
		Responsive = 1,
		OSD = 2,
	}

	/// <summary>
	/// The kind of device behind a camera. Values as in 001's DeviceSubType (4 is skipped).
	/// </summary>
	public enum DeviceSubtype
	{
		Unknown = 0,
		VIP = 1,
		Divar2 = 2,
		Dibos = 3,
		VRM = 5,
		BVMS = 6,
		Vidos = 7,
		Divar600 = 8,
		ONVIF = 9,
		Divar700 = 10,
		RTSP = 11,
		XTC = 12,
	}

	/// <summary>
	/// The licensed features. Values as in 001's FeatureType.
	/// </summary>
	public enum FeatureType
	{
		Unknown = 0,
		VIP = 1001,
		Divar2 = 1002,
		Dibos = 1003,
		DivarXF = 1004,
		VRE = 2001,
		BackupVRM = 3001,
		MediaExport = 3002,
		Decoder = 3003,
		AlarmLayouts = 3004,
		WideScreenLayouts = 3005,
		HikVision = 4001,
		PanasonicHD300 = 4002,
		ONVIF = 4800,
		RTSP = 4850,
		ThirdPartyDevice = 4900,
		Legacy = 5000,
		BVIP = 5001,
		Divar600 = 5004,
		Divar700 = 5005,
		Divar900 = 5006,
		Upcoming = 6001,
		BVMS = 7001,
		CCTVUSBKeyboard = 8000,
	}
}
