using System.Runtime.CompilerServices;


namespace Ixdalin.VideoEngine.VSDKControls
{
    #region Enumerations

    //// alphabetically

    internal enum Account
    {
        BVIP_live = 1,
        BVIP_user = 2,
        BVIP_service = 3,
    }

    internal enum ArchiveState
    {
        None = 0,
        SearchingTracks = 1,
        Error = 2,
        Ready = 3,
        SearchingRecords = 4,
        Complete = 5,
    }

    internal enum ClipboardDataFormat
    {
        Unknown = 0,
        BvmsClipboardDataFormat = 1,
        BisClipboardDataFormat = 2,
    }

    /// <summary>
    /// Values are explicit and not contiguous (4 is skipped), so they cannot be treated as a dense
    /// range.
    /// </summary>
    internal enum DeviceSubType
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
    /// Values are explicit and widely spaced, so casting arbitrary integers can give unnamed
    /// values.
    /// </summary>
    internal enum FeatureType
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

    #endregion

    #region Delegates

    internal delegate void ActivePTZChangeEventHandler(object sender, ActivePTZChangeEventArgs e);

    internal delegate void CGICompletedEventHandler(object sender, CGICompletedEventArgs e);

    internal delegate void ChannelConnectionDisconnectionEventHandler(object sender, ChannelConnectionDisconnectionEventArgs e);

    internal delegate void ConnectEventHandler(object sender, ConnectEventArgs e);

    internal delegate void DecoderCameoEventHandler(object sender, DecoderCameoEventArgs e);

    internal delegate void DecoderStateChangeEventHandler(object sender, DecoderStateChangeEventArgs e);

    #endregion


    /// <summary>
    /// The common interface for controllers.
    /// </summary>
    internal interface IBaseController
    {
        #region Public Events

        event ConnectEventHandler Connected;

        /// <summary>
        /// DecoderViewModel shows a wait cursor between BeforeReconnect and AfterReconnect, and
        /// rebuilds its layouts after AfterReconnect.
        /// </summary>
        event System.EventHandler BeforeReconnect;

        event ReconnectEventHandler AfterReconnect;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the generic <see cref="DeviceProxy"/> object.
        /// </summary>
        /// <value>The <see cref="DeviceProxy"/> object or <see langword="null"/> if no connection exists yet.</value>
        SharedDeviceProxy DeviceProxyObject { get; }

        /// <summary>
        /// Gets the <see cref="T:Ixdalin.VideoEngine.VSDKControls.DeviceSubType"/> the current controller is associated with.
        /// </summary>
        /// <value>A <see cref="T:Ixdalin.VideoEngine.VSDKControls.DeviceSubType"/> value.</value>
        DeviceSubType SubType { get; }

        /// <summary>
        /// Gets the connection (proxy) string of the connected device.
        /// </summary>
        /// <value>The connection string</value>
        string ConnectionString { get; }

        /// <summary>
        /// Gets the IP address of the connected device.
        /// </summary>
        /// <value>The current IP address or an empty string if not connected.</value>
        string IP { get; }

        bool IsConnected { get; }

        /// <summary>
        /// Tristate value. DecoderViewModel marks PTZ cameos only when this is True.
        /// </summary>
        TristateBoolean HasPTZPriority { get; set; }

        #endregion

        #region Public Methods

        void Connect(string sConnectionString, string sProgID);
        void Connect(SharedDeviceProxy deviceProxy);
        /// <summary>
        /// Returns before the connection completes. The result is seen through Connected or
        /// IsConnected.
        /// </summary>
        void ConnectAsync(string sConnectionString, string sProgID);
        /// <summary>
        /// MethodImpl flags are not inherited: an implementation is synchronized only if it carries
        /// the attribute itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void Disconnect();

        #endregion
    }
}
