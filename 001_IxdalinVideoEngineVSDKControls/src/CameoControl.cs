/*
 * Hosts a video renderer (AxCameoEx) in a COM-visible Windows Forms control and hands connecting,
 * stream selection, archive, recording, PTZ and CGI work to a CameoController. Public methods
 * parse string arguments (times as "dd.MM.yyyy HH:mm:ss", enum names) and forward them to the
 * controller. Any DataStream the controller returns goes to the renderer through SetVideoStream.
 * Controller and renderer events become the control's own events with plain-typed arguments;
 * several are marshalled with Invoke when raised off the UI thread. Labels for warnings, CGI
 * status and custom text, privacy-zone panels and a progress bar sit above the renderer, and each
 * Resize lays them out again. Two timers bound the waits: 10 s between archive-creation progress
 * reports, and 30 s for a CGI reply followed by a 10 s result display.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.AxCameoLib;
using Ixdalin.VideoSDK.CameoLib;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoEngine.VSDKControls.Properties;
using Ixdalin.VideoEngine.VSDKPTZModels;
using System.ComponentModel;


namespace Ixdalin.VideoEngine.VSDKControls {
/// <summary>
/// Cameo Control for the Video SDK.
/// </summary>
[Guid("12EDBA54-086D-41BD-A432-1E9C8793E50C")]
[ProgId("Ixdalin.VideoEngine.VSDKControls.CameoControl")]
[ComSourceInterfaces(typeof(ICameoControl))]
[ComVisible(true)]
public class CameoControl : UserControl {
    /// <summary>
    /// Container that owns the two timers, so Dispose(true) releases them with it.
    /// </summary>
    private IContainer components;

    private ProgressBar pbBottom;
    private Timer timerArchive;
    private Label lblWarning;
    private Label lblCGI;
    private Timer timerCGI;
    private Label lblCustom;
    /// <summary>
    /// The renderer. It is null until OnLoad runs CreateCameo, so members that touch it directly
    /// (EnableOverlay, KeepAspectRatio, CreateSnapshot, Disconnect) need the control to have been
    /// loaded.
    /// </summary>
    private AxCameoEx cameo;
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        // Managed components are released only on an explicit Dispose, not from a finalizer.
        if(disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #region Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameoControl));
        this.pbBottom = new System.Windows.Forms.ProgressBar();
        this.timerArchive = new System.Windows.Forms.Timer(this.components);
        this.lblWarning = new System.Windows.Forms.Label();
        this.lblCGI = new System.Windows.Forms.Label();
        this.timerCGI = new System.Windows.Forms.Timer(this.components);
        this.lblCustom = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // pbBottom
        // 
        this.pbBottom.BackColor = System.Drawing.Color.Black;
        resources.ApplyResources(this.pbBottom, "pbBottom");
        this.pbBottom.ForeColor = System.Drawing.Color.LightGray;
        this.pbBottom.Name = "pbBottom";
        // 
        // timerArchive
        // 
        this.timerArchive.Interval = 10000;
        this.timerArchive.Tick += new System.EventHandler(this.timerArchive_Tick);
        // 
        // lblWarning
        // 
        resources.ApplyResources(this.lblWarning, "lblWarning");
        this.lblWarning.BackColor = System.Drawing.Color.Transparent;
        this.lblWarning.ForeColor = System.Drawing.Color.Red;
        this.lblWarning.Name = "lblWarning";
        this.lblWarning.UseMnemonic = false;
        // 
        // lblCGI
        // 
        resources.ApplyResources(this.lblCGI, "lblCGI");
        this.lblCGI.BackColor = System.Drawing.Color.Transparent;
        this.lblCGI.ForeColor = System.Drawing.Color.Green;
        this.lblCGI.Name = "lblCGI";
        this.lblCGI.UseMnemonic = false;
        // 
        // timerCGI
        // 
        this.timerCGI.Interval = 30000;
        this.timerCGI.Tick += new System.EventHandler(this.timerCGI_Tick);
        // 
        // lblCustom
        // 
        this.lblCustom.AutoEllipsis = true;
        resources.ApplyResources(this.lblCustom, "lblCustom");
        this.lblCustom.BackColor = System.Drawing.Color.Transparent;
        this.lblCustom.ForeColor = System.Drawing.Color.LightBlue;
        this.lblCustom.Name = "lblCustom";
        this.lblCustom.UseMnemonic = false;
        // 
        // $this
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.lblCustom);
        this.Controls.Add(this.lblCGI);
        this.Controls.Add(this.lblWarning);
        this.Controls.Add(this.pbBottom);
        this.Name = "CameoControl";
        this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.CameoControl_PreviewKeyDown);
        this.Resize += new System.EventHandler(this.CameoControl_Resize);
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Assigned only in the constructor and set to null by Disconnect, so after a Disconnect the
    /// control cannot connect again. Only the members that test for null (DeviceProxy, IsConnected,
    /// timerArchive_Tick, OnHandleDestroyed) keep working after that.
    /// </summary>
    private CameoController _controller;
    /// <summary>
    /// Message of an exception caught in the constructor. When set, OnLoad creates no renderer and
    /// the DigitalZoom getter throws it as a VideoSDKException.
    /// </summary>
    private string _sConstructorError;
    /// <summary>
    /// True while a non-null stream is on the renderer. SetMotionDetector does nothing while it is
    /// false.
    /// </summary>
    private bool _bVideoStreamSet;
    /// <summary>
    /// Kept from CreateArchive and passed to SearchRecords once archive creation reaches the Ready
    /// state.
    /// </summary>
    private int _iYearsAgo;
    /// <summary>
    /// Records whether ArchiveReady has already been raised for the current CreateArchive. The
    /// SearchingRecords, Complete and timeout paths raise it only when this is still false.
    /// </summary>
    private bool _bArchiveReadyFired;

    /// <summary>
    /// Number of columns and rows in the privacy grid, 0 to 9. Each zone is Width/size by
    /// Height/size pixels.
    /// </summary>
    private int _iPrivacyZonesMatrixSize;
    /// <summary>
    /// One panel per accepted coordinate. Each Tag holds the 1-based column and row as an int[2].
    /// </summary>
    private Panel[] _privacyZones;
    /// <summary>
    /// Set when the renderer reports a reference image and cleared whenever the stream is set to
    /// null. The FirstFrame property exposes it.
    /// </summary>
    private bool _bFirstFrame;
    /// <summary>
    /// Last coding seen by cameo_InformationChanged. It starts as JPEG, so a first report of JPEG
    /// triggers no stream-text update.
    /// </summary>
    private CodingEnum _codingLast;
    /// <summary>
    /// Last aspect ratio passed to AspectRatioChanged. It starts at 4:3, so the event fires only
    /// when the renderer reports a non-zero ratio other than 4:3.
    /// </summary>
    private int[] _iVideoResolutionAspects;
    /// <summary>
    /// True while this control is subscribed to DeviceProxyObject.ArchiveCreationProgress.
    /// Disconnect and the archive timer check it so that they unsubscribe only an active
    /// subscription.
    /// </summary>
    private bool _bArchiveCreationProgress;

    /// <summary>
    /// Initializes the CameoControl class.
    /// </summary>
    public CameoControl() {
        // Every exception in construction is stored in _sConstructorError instead of propagating,
        // so the control still constructs and OnLoad later skips the renderer.
        try {
            GlobalSettings globalSettings = new GlobalSettings();
            int iTurkish = 1055;
            // Thread cultures change only when GlobalSettings names a language and it differs from
            // the current UI culture.
            if(globalSettings.Language!=null && globalSettings.Language!=System.Threading.Thread.CurrentThread.CurrentUICulture.Name) {
                // An unknown culture name is ignored and both thread cultures stay unchanged.
                try {
                    CultureInfo cultureInfo = new CultureInfo(globalSettings.Language);
                    // For LCID 1055 only the UI culture is switched, so number and date formatting
                    // stay on the previous CurrentCulture.
                    if(cultureInfo.LCID!=iTurkish) System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;   // workaround .NET 2.0 bug with Turkish culture
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                }
                catch(Exception) {}
            }
            VDSDKCore core = new Common.VDSDKCore();
            InitializeComponent();
            // The five controller handlers subscribed here are exactly the ones Disconnect
            // removes.
            _controller = new CameoController();
            _controller.BeforeReconnect += new EventHandler(_controller_BeforeReconnect);
            _controller.AfterReconnect += new ReconnectEventHandler(_controller_AfterReconnect);
            _controller.MotionDetectorSupported += new ToggleEventHandler(_controller_MotionDetectorSupported);
            _controller.MotionDetectorSet += new ToggleEventHandler(_controller_MotionDetectorSet);
            _controller.LicenseCheckFailed += new LicenseCheckedEventHandler(_controller_LicenseCheckFailed);
            _bVideoStreamSet = false;
            _bArchiveReadyFired = false;
            _bFirstFrame = false;
            _codingLast = CodingEnum.JPEG;
            _iVideoResolutionAspects = new int[] { 4, 3 };
            _bArchiveCreationProgress = false;
            // Clears any designer text so the warning label starts empty.
            lblWarning.Text = "";
        }
        catch(Exception ex) {
            _sConstructorError = ex.Message;
        }
    }

    /// <delegate/>
    public delegate void ComPreviewKeyDownEventHandler(int iKey, int iMode);
    /// <delegate/>
    public delegate void ArchiveReadyEventHandler(bool bTimeout, bool bFailed, bool bTrackNotFound);
    /// <delegate/>
    public delegate void ArchiveCompleteEventHandler(bool bTimeout, bool bFailed);
    /// <delegate/>
    public delegate void ReconnectedEventHandler(string sOldConnectionString, string sOldUniqueID);
    /// <delegate/>
    public delegate void AspectRatioChangedEventHandler(int iVideoResolutionAspectX, int iVideoResolutionAspectY);
    /// <delegate/>
    public delegate void MediaRecordingStoppedEventHandler(bool bOk, int iReason, string sReasonString);
    /// <delegate/>
    public delegate void CapabilitySupportedEventHandler(bool bSupported);
    /// <delegate/>
    private delegate void CGIMessageDelegate(CGICompletedEventArgs e);
    /// <delegate/>
    private delegate void LicenseWarningDelegate(LicenseCheckedEventArgs e);

    //
    // Events exposed to host application
    //
    /// <event/>
    public event ComPreviewKeyDownEventHandler ComPreviewKeyDown;
    /// <event/>
    public event ArchiveReadyEventHandler ArchiveReady;
    /// <event/>
    public event ArchiveCompleteEventHandler ArchiveComplete;
    /// <event/>
    public event Ixdalin.VideoEngine.VSDKControls.Common.ConnectedEventHandler Connected;
    /// <event/>
    public event ReconnectedEventHandler Reconnected;
    /// <event/>
    public event AspectRatioChangedEventHandler AspectRatioChanged;
    /// <event/>
    public event MediaRecordingStoppedEventHandler MediaRecordingStopped;
    /// <event/>
    public event CapabilitySupportedEventHandler MotionDetectorSupported;
    /// <event/>
    public event Ixdalin.VideoEngine.VSDKControls.Common.ErrorEventHandler Error;

    #region Properties

    /// <property/>
    public object DeviceProxy {
        get {
            // After Disconnect the controller is null and this returns null instead of throwing.
            if(_controller==null)      return null;
            return _controller.DeviceProxyObject;
        }
    }

    /// <property/>
    [Browsable(false)]
    public int CameraNo { get { return _controller.CameraNo; } }

    /// <property/>
    [Browsable(false)]
    public int TrackId { get { return _controller.TrackId; } }

    /// <property/>
    [Browsable(false)]
    public String TrackName { get { return _controller.TrackName; } }

    /// <property/>
    [Browsable(false)]
    public int Encoder {
        get  {
            // In the designer, constant values are returned so the designer never touches the
            // controller.
            if(this.DesignMode) return 1;
            return Convert.ToInt32(_controller.Encoder);
        }
        set {
            // The encoder is changed only in live mode; in any other playing mode the value is
            // silently ignored.
            if(_controller.CurrentPlayingMode==PlayingMode.Live)  _controller.Encoder = value;
        }
    }

    /// <property/>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool MotionDetector {
        get {
            if(this.DesignMode) return false;
            return _controller.MotionDetector;
        }
        set {
            _controller.MotionDetector = value;
        }
    }

    /// <property/>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool KeyFrameMode {
        get {
            if(this.DesignMode) return false;
            return _controller.KeyFrameMode;
        }
        set {
            _controller.KeyFrameMode = value;
        }
    }

    /// <property/>
    [Browsable(false)]
    public String Protocol {
        get {
            if(this.DesignMode) return "";
            return _controller.Protocol.ToString();
        }
        set {
            // A null or empty string leaves the protocol unchanged.
            if(value==null || value==String.Empty)  return;
            StreamingProtocol protocol;

            try {
                // The name is matched case-insensitively, and Enum.Parse also accepts a numeric
                // string. Any parse failure is reported as ArgumentOutOfRangeException.
                protocol = (StreamingProtocol)Enum.Parse(typeof(StreamingProtocol), value, true);
            }
            catch(System.Exception) {
                throw new ArgumentOutOfRangeException("Protocol", value, "Not supported streaming protocol.");
            }
            _controller.Protocol = protocol;
        }
    }

    /// <property/>
    [Browsable(false)]
    public int DigitalZoom {
        get {
            // A failure during construction surfaces here as an exception.
            if(_sConstructorError!=null) throw new VideoSDKException(_sConstructorError);
            return _controller.DigitalZoom;
        }
    }

    /// <property/>
    public StringComArray Streams {
        get {
            // Each read wraps the controller's current formatted list in a new COM array.
            return new StringComArray(_controller.StreamsFormatted);
        }
    }

    /// <property/>
    public StringComArray Records {
        get {
            return new StringComArray(_controller.RecordsFormatted);
        }
    }

    /// <property/>
    public StringComArray Tracks {
        get {
            return new StringComArray(_controller.TracksFormatted);
        }
    }

    /// <property/>
    public bool SupportsAudio { get { return _controller.SupportsAudio; } }
    /// <property/>
    public bool SupportsMicrophone { get { return _controller.SupportsMicrophone; } }
    /// <property/>
    public bool SupportsMotionDetector { get { return _controller.SupportsMotionDetector; } }
    /// <property/>
    public bool IsTimelineSynchronized { get { return _controller.IsTimelineSynchronized; } }

    /// <property/>
    public String PlaybackTime { get { return _controller.PlaybackTime.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture); } }

    /// <property/>
    public bool FirstFrame { get { return _bFirstFrame; } }

    /// <property/>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool EnableOverlay {
        get {
            // The renderer must exist, that is, OnLoad must have run.
            return cameo.EnableOverlay;
        }
        set {
            cameo.EnableOverlay = value;
        }
    }

    /// <property/>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool EnableInWinPTZ {
        get {
            return cameo.EnableInWinPTZ;
        }
        set {
            // Enabling requires the controller to report PTZ. Disabling first sends a Stop command
            // and ignores any failure before the renderer's in-window PTZ is switched off.
            if(value && !_controller.IsPTZ) throw new System.Exception("PTZ is not enabled yet.");
            if(!value) {
                try {
                    _controller.SendPTZ(PTZCommand.Stop, 0, 0);
                }
                catch(System.Exception) {}
            }
            cameo.EnableInWinPTZ = value;
        }
    }

    /// <property/>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool KeepAspectRatio {
        get {
            return cameo.KeepAspectRatio;
        }
        set {
            cameo.KeepAspectRatio = value;
        }
    }

    /// <property/>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool HasPTZPriority {
        // Only TristateBoolean.True reads as true; any other state reads as false.
        get { return _controller.HasPTZPriority==TristateBoolean.True; }
        // Writing always sets a definite True or False.
        set { _controller.HasPTZPriority = value ? TristateBoolean.True : TristateBoolean.False; }
    }

    /// <property/>
    public String LicenseWarning {
        get { return lblWarning.Text; }
        set {
            // A null value clears the text but leaves any earlier Tag in place.
            DisplayWarning(value);
            // Tag "EXTERN" marks the warning as set by the host rather than by a license check.
            if(value!=null)  lblWarning.Tag = "EXTERN";
        }
    }

    /// <property/>
    public String CustomText {
        get { return lblCustom.Text; }
        set {
            // Null is treated as empty, and the label is visible only while it has text. Its font
            // is fitted to the text length only on the next Resize.
            if(value==null)  lblCustom.Text = "";
            else  lblCustom.Text = value;
            lblCustom.Visible = lblCustom.Text.Length > 0;
        }
    }

    /// <property/>
    public String LicenseCheckerUrl {
        // Goes to the MultiManager.Licenses settings, not to this control's controller.
        get { return MultiManager.Licenses.LicenseCheckerUrl; }
        set { MultiManager.Licenses.LicenseCheckerUrl = value; }
    }
    /// <property/>
    public String DistinctFeatureType {
        // The getter returns the feature type's numeric value as text; the setter accepts either a
        // name or a number.
        get { return ((int)_controller.DistinctFeatureType).ToString(); }
        set {
            if(value==null || value==String.Empty)  return;
            FeatureType type;
            try {
                type = (FeatureType)Enum.Parse(typeof(FeatureType), value, true);
            }
            catch(System.Exception) {
                throw new ArgumentOutOfRangeException("DistinctFeatureType", value, "Not supported feature type.");
            }
            _controller.DistinctFeatureType = type;
        }
    }
    #endregion
    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.IsConnected"/>
    public bool IsConnected {
        get {
            // False both before any connection and after Disconnect has dropped the controller.
            if(_controller==null)  return false;
            return _controller.IsConnected;
        }
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Connect(string, string)"/>
    public void Connect(String sConnectionString, String sProgID) {
        _controller.Connect(sConnectionString, sProgID);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Connect(object)"/>
    public void ConnectShared(object deviceProxy) {
        // Only a SharedDeviceProxy, typically obtained from another control's DeviceProxy, is
        // accepted.
        if(!(deviceProxy is SharedDeviceProxy)) throw new System.Exception("Playback controller is not a valid object.");
        _controller.Connect((SharedDeviceProxy)deviceProxy);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.ConnectAsync(string, string)"/>
    public void ConnectAsync(String sUrl, String sProgID) {
        // Only a Disconnect made while this connect is pending cancels it.
        this.disconnectRequestedBeforeConnect = false;
        ((IBaseController)_controller).Connected += new ConnectEventHandler(_controller_Connected);
        // _controller_Connected is subscribed for each call and removes itself when the result
        // arrives, so each ConnectAsync raises Connected once.
        _controller.ConnectAsync(sUrl, sProgID);
    }

    /// <summary>
    /// Set by Disconnect while no connection exists yet. OnConnected then disconnects as soon as
    /// the pending connect finishes.
    /// </summary>
    private bool disconnectRequestedBeforeConnect;
    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Disconnect()"/>
    public void Disconnect() {
        // The whole teardown is skipped once the renderer is disposing or disposed; only the
        // garbage collection below still runs.
        if(!cameo.IsDisposed && !cameo.Disposing) {
            // A disconnect before the connection is established is only recorded and returns at
            // once, without collecting garbage.
            if(!IsConnected) {
                this.disconnectRequestedBeforeConnect = true;
                return;
            }
            // The stream is taken off the renderer before the controller disconnects, so the
            // renderer no longer reads from it.
            SetVideoStream(null);
            // Removes the five renderer handlers that CreateCameo added.
            cameo.PreviewKeyUp -= new KeyEventHandler(this.cameo_PreviewKeyUp);
            cameo.PreviewKeyDown -= new PreviewKeyDownEventHandler(this.cameo_PreviewKeyDown);
            cameo.VideoStatus -= new _ICameoEvents_VideoStatusEventHandler(this.cameo_VideoStatus);
            cameo.InformationChanged -= new _ICameoEvents_InformationChangedEventHandler(this.cameo_InformationChanged);
            cameo.MouseAction -= new _ICameoEvents_MouseActionEventHandler(this.cameo_MouseAction);
            // The archive progress subscription exists only between CreateArchive and its
            // completion, error or timeout.
            if(_bArchiveCreationProgress) {
                if(_controller!=null)  _controller.DeviceProxyObject.ArchiveCreationProgress -= new ProgressEventHandler(DeviceProxyObject_ArchiveCreationProgress);
                _bArchiveCreationProgress = false;
            }
            // A CGI command still awaiting its reply is dropped with the connection.
            timerCGI.Stop();
            // Hides the CGI status label, since the stopped timer would otherwise never hide it.
            lblCGI.Visible = false;
            if(_controller!=null) {
                _controller.CGICompleted -= new CGICompletedEventHandler(_controller_CGICompleted);
                // CGICompleted is removed before disconnecting, so a late reply cannot update the
                // label.
                _controller.Disconnect();
                
                // remove event subsriptions from the controller to release 
                // the reference to the cameo control as well
                _controller.BeforeReconnect -= new EventHandler(_controller_BeforeReconnect);
                _controller.AfterReconnect -= new ReconnectEventHandler(_controller_AfterReconnect);
                _controller.MotionDetectorSupported -= new ToggleEventHandler(_controller_MotionDetectorSupported);
                _controller.MotionDetectorSet -= new ToggleEventHandler(_controller_MotionDetectorSet);
                _controller.LicenseCheckFailed -= new LicenseCheckedEventHandler(_controller_LicenseCheckFailed);
            }
            _controller = null;
        }

        // The second Collect reclaims objects released by the finalizers the first pass queued.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.CreateArchive(string, string)"/>
    public void CreateArchive(String sCamera, String sCameraIpForVRM, int iYearsAgo) {
        // Resets the per-archive state so the ready and complete events of an earlier archive do
        // not influence this one.
        _iYearsAgo = iYearsAgo;
        _bArchiveReadyFired = false;
        pbBottom.Value = 0;
        pbBottom.ForeColor = Color.LightGray;
        pbBottom.Visible = true;
        // Progress is subscribed and the 10 s timer started before the archive is requested, so an
        // immediate first report is not missed and the timeout covers the wait for it.
        _controller.DeviceProxyObject.ArchiveCreationProgress += new ProgressEventHandler(this.DeviceProxyObject_ArchiveCreationProgress);
        _bArchiveCreationProgress = true;
        timerArchive.Start();

        _controller.CreateArchive(sCamera, sCameraIpForVRM);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetLiveVideoStream(string)"/>
    public void ShowLive(String sCamera) {
        DataStream stream = null;
        try {
            stream = _controller.GetLiveVideoStream(sCamera);
        }
        catch(VSDKException exc) {
            throw exc;
        }
        SetVideoStream(stream);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetArchiveVideoStreamTimeline"/>
    public void ShowArchiveTimeline(object playbackController) {
        DataStream stream = null;

        if(!(playbackController is PlaybackController)) throw new System.Exception("Playback controller is not a valid object.");
        // Without timeline synchronization the old stream is removed and the thread sleeps for one
        // second before the timeline stream is requested. ShowArchiveAsync does this under the
        // opposite condition.
        if(!_controller.IsTimelineSynchronized) {
            SetVideoStream(null);
            System.Threading.Thread.Sleep(1000);    // Camo control needs it
        }
        stream = _controller.GetArchiveVideoStreamTimeline((PlaybackController)playbackController);

        SetVideoStream(stream);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetArchiveVideoStreamBack"/>
    public void ShowArchiveBack(int iSecondsBack) {
        DataStream stream = null;
        stream = _controller.GetArchiveVideoStreamBack(iSecondsBack);

        // When the timeline is synchronized, the stream is cleared first, without the pause the
        // timeline methods use.
        if(_controller.IsTimelineSynchronized)  SetVideoStream(null);
        SetVideoStream(stream);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetArchiveVideoStreamDateTime"/>
    public void ShowArchiveDateTime(String sDateTime) {
        DateTime dateTime;
        DataStream stream = null;

        try {
            // Needs two-digit day and month, four-digit year and 24-hour time separated by dots, a
            // space and colons. Any other form raises ArgumentException.
            dateTime = DateTime.ParseExact(sDateTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
        catch(System.Exception) {
            throw new ArgumentException("sDateTime must be a valid time in the format 'dd.MM.yyyy HH:mm:ss'.", "sDateTime");
        }
        stream = _controller.GetArchiveVideoStreamDateTime(dateTime);

        if(_controller.IsTimelineSynchronized)  SetVideoStream(null);
        SetVideoStream(stream);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetArchiveVideoStreamRecord"/>
    public void ShowArchiveRecord(int iRecord) {
        // The record stream replaces the current one directly, with no clearing step.
        DataStream stream = _controller.GetArchiveVideoStreamRecord(iRecord);
        SetVideoStream(stream);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetArchiveVideoStreamAsync"/>
    public void ShowArchiveAsync() {
        // Clears and pauses only when the timeline is synchronized, the reverse of
        // ShowArchiveTimeline.
        if(_controller.IsTimelineSynchronized) {
            SetVideoStream(null);
            System.Threading.Thread.Sleep(1000);    // Camo control needs it
        }
        DataStream stream = _controller.GetArchiveVideoStreamAsync();
        SetVideoStream(stream);
    }

    /// <summary>
    /// Converts a connection string as coded in the videosdk.ini to the expected format for the Connect methods.
    /// </summary>
    /// <param name="sUrl">Connection string '[&lt;Name&gt;,] &lt;IP Address&gt;['[:]&lt;Port&gt;] [AS &lt;User Name&gt;]'<br></br>
    /// Connection string format: '[MyCenter,] 203.0.113.10:35000 AS MMI'. The ':' between IP address and port is optional. All other characters are case-sensitive.</param>
    public String ConvertConnectionString(String sUrl) {
        return VSDKCommon.ConvertConnectionString(sUrl);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetPreviousArchiveMark(DateTime)"/>
    public String GetPreviousArchiveMark(String sDateTime) {
        DateTime dateTime;

        try {
            dateTime = DateTime.ParseExact(sDateTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
        catch(System.Exception) {
            throw new ArgumentException("sDateTime must be a valid time in the format 'dd.MM.yyyy HH:mm:ss'.", "sDateTime");
        }
        // The mark found is returned in the same invariant format as the input.
        return _controller.GetPreviousArchiveMark(dateTime).ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetNextArchiveMark(DateTime)"/>
    public String GetNextArchiveMark(String sDateTime) {
        DateTime dateTime;

        try {
            dateTime = DateTime.ParseExact(sDateTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
        catch(System.Exception) {
            throw new ArgumentException("sDateTime must be a valid time in the format 'dd.MM.yyyy HH:mm:ss'.", "sDateTime");
        }
        return _controller.GetNextArchiveMark(dateTime).ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.GetRecordStart"/>
    public String GetRecordStart(int iRecord) {
        return _controller.GetRecordStart(iRecord).ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Audio"/>
    public void AudioPlay() {
        _controller.Audio = true;
    }
    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Audio"/>
    public void AudioStop() {
        _controller.Audio = false;
    }
    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Microphone"/>
    public void MicrophoneOn() {
        _controller.Microphone = true;
    }
    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.Microphone"/>
    public void MicrophoneOff() {
        _controller.Microphone = false;
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.StartMediaRecording"/>
    public void StartMediaRecording(String sFilePath, int iFileSizeLimitKB, String sStartTime, String sEndTime) {
        DateTime startTime, endTime;

        try {
            startTime = DateTime.ParseExact(sStartTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            endTime = DateTime.ParseExact(sEndTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
        catch(System.Exception) {
            throw new ArgumentException("sStartTime and sEndTime must be valid times in the format 'dd.MM.yyyy HH:mm:ss'.", "sStartTime and sEndTime");
        }
        // The progress bar and the recording events are hooked only for a set, non-live playing
        // mode, so live recordings show no progress and raise no MediaRecordingStopped from this
        // control.
        if(_controller.CurrentPlayingMode!=PlayingMode.NotSet && _controller.CurrentPlayingMode!=PlayingMode.Live) {
            pbBottom.Value = 0;
            pbBottom.ForeColor = Color.Red;
            pbBottom.Visible = true;
            // The handlers are subscribed before the recording starts so that the earliest
            // progress and stop reports reach them.
            _controller.MediaRecordingProgress += new ProgressEventHandler(_controller_MediaRecordingProgress);
            _controller.MediaRecordingStopped += new MediaRecordingStopppedEventHandler(_controller_MediaRecordingStopped);
        }
        try {
            _controller.StartMediaRecording(sFilePath, iFileSizeLimitKB, startTime, endTime);
        }
        catch(Exception ex) {
            // If starting fails, the handlers are removed again and the bar hidden before
            // rethrowing. This also runs in live mode, where nothing was subscribed.
            _controller.MediaRecordingProgress -= new ProgressEventHandler(_controller_MediaRecordingProgress);
            _controller.MediaRecordingStopped -= new MediaRecordingStopppedEventHandler(_controller_MediaRecordingStopped);
            pbBottom.Visible = false;
            throw ex;
        }
    }
    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.StopMediaRecording"/>
    public void StopMediaRecording() {
        _controller.StopMediaRecording();
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoControl.CreateSnapshot"/>
    public void CreateSnapshot(String sFilePath) {
        try {
            // Renderer exceptions are rethrown as VideoSDKException carrying only the message.
            cameo.CaptureSingleFrame(sFilePath);
        }
        catch(System.Exception exc) {
            throw new VideoSDKException(exc.Message);
        }
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.TogglePTZ"/>
    public void EnablePTZ(int iModelNameId, int iComPortNr, int iAddress, int iLeaseTime, string sUser) {
        PTZValues values = new PTZValues();
        // The integer is cast to ModelName without a range check.
        values.ModelNameId = (ModelName)iModelNameId;
        values.ComPortNr = iComPortNr;
        values.Address = iAddress;
        values.LeaseTime = iLeaseTime;
        values.User = sUser;
        _controller.TogglePTZ(values);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.TogglePTZ"/>
    public void SendPTZ(int iPTZCommand, int iSpeed, int iPosition) {
        _controller.SendPTZ((PTZCommand)iPTZCommand, iSpeed, iPosition);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoControl.SetDigitalZoomParameters(int, int, int, int)"/>
    public void SetDigitalZoomParameters(int iX, int iY, int iWidth, int iHeight) {
        // The controller keeps the zoom rectangle so cameo_VideoStatus can reapply it whenever a
        // stream starts running. The renderer then applies it immediately.
        _controller.SetDigitalZoomParameters(iX, iY, iWidth, iHeight);
        try {
            cameo.DigitalZoom((short)iX, (short)iY, (short)iWidth, (short)iHeight);
        }
        catch(System.Exception exc) {
            throw new VideoSDKException(exc.Message);
        }
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.SetPrivacyZones"/>
    public void SetPrivacyZones(int iMatrixSize, String sCoordinates) {
        // The matrix is limited to 9 because each coordinate gives column and row as one digit
        // each.
        if(iMatrixSize<0 || iMatrixSize>9)  throw new VSDKException(Resources.resPrivacyZonesBadMatrix);
        _iPrivacyZonesMatrixSize = iMatrixSize;
        string[] coordinates;

        // The zones of an earlier call are removed first; a call refused for bad coordinates
        // leaves the zones after the bad one unset.
        if(_privacyZones!=null) {
            foreach(Panel panel in _privacyZones) {
                if(panel==null)  continue;
                this.Controls.Remove(panel);
                panel.Dispose();
            }
        }
        _privacyZones = null;
        // A size of 0 only removes the existing zones.
        if(iMatrixSize==0)  return;
        // Create privacy zones from sCoordinates
        try {
            // Empty entries from repeated commas are dropped. A null string throws inside the try
            // and is reported as bad coordinates.
            coordinates = sCoordinates.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
        catch(System.Exception) {
            throw new VSDKException(Resources.resPrivacyZonesBadCoordinates);
        }
        _privacyZones = new Panel[coordinates.Length];

        for(int iZone=0; iZone<coordinates.Length; iZone++) {
            String sCoordinate = coordinates[iZone].Trim();
            // Each entry must be exactly two characters after trimming. For example, "23" is
            // column 2, row 3.
            if(sCoordinate.Length != 2)  throw new VSDKException(Resources.resPrivacyZonesBadCoordinates);
            int iX, iY;
            try {
                iX = Convert.ToInt32(sCoordinate.Substring(0, 1));
                iY = Convert.ToInt32(sCoordinate.Substring(1, 1));
            }
            catch(System.Exception) {
                throw new VSDKException(Resources.resPrivacyZonesBadCoordinates);
            }
            // Coordinates are 1-based. With matrix size 3, "11,33" covers the top-left and
            // bottom-right cells, while "04" or "41" is rejected.
            if(iX==0 || iY==0 || iX>_iPrivacyZonesMatrixSize || iY>_iPrivacyZonesMatrixSize)  throw new VSDKException(Resources.resPrivacyZonesBadCoordinates);
            Panel panel = new Panel();
            panel.Tag = new int[] { iX, iY };
            panel.BackColor = Color.Black;
            this._privacyZones[iZone] = panel;
            this.Controls.Add(panel);
            // Zone panels go in front of the renderer; a visible warning is then brought in front
            // of the zones so it stays readable.
            panel.BringToFront();
        }
        if(lblWarning.Visible)  lblWarning.BringToFront();
        ResizePrivacyZones();
    }

    /// <section><param name="sUrl"><see cref="Ixdalin.VideoEngine.VSDKControls.CameoController.SendCGICommand"/></param></section>
    public void SendCGICommand(String sUrl) {
        lblCGI.ForeColor = Color.Green;
        lblCGI.Text = Resources.resCGISendingCommand;
        lblCGI.Visible = true;
        // Refresh paints the sending text immediately, before the command is sent.
        lblCGI.Refresh();
        // The display of an earlier result left the timer at 10 s; each command waits 30 s for
        // its reply.
        timerCGI.Interval = 30000;
        timerCGI.Start();
        // Subscribed per command and removed again on reply, on timeout or by Disconnect.
        _controller.CGICompleted += new CGICompletedEventHandler(_controller_CGICompleted);
        _controller.SendCGICommand(sUrl);
    }

    /// <section><param name="sSetting"><see cref="MultiManager.Settings"/></param><param name="sValue"></param></section>
    public void SetSetting(String sSetting, String sValue) {
        Setting setting;
        try {
            // Setting names are matched case-insensitively; a name that does not parse raises an
            // Exception naming it.
            setting = (Setting)Enum.Parse(typeof(Setting), sSetting, true);
        }
        catch(System.Exception) {
            throw new System.Exception(String.Format("Unknown setting: {0}", sSetting));
        }
        MultiManager.Settings.SetSetting(setting, sValue);
    }

    /// <section><param name="sUser"><see cref="MultiManager.Accounts"/></param><param name="sPassword"></param></section>
    public void SetPassword(String sUser, String sPassword) {
        Account account;
        try {
            // Account names are matched case-insensitively like setting names.
            account = (Account)Enum.Parse(typeof(Account), sUser, true);
        }
        catch(System.Exception) {
            throw new System.Exception(String.Format("Unknown account: {0}", sUser));
        }
        MultiManager.Accounts.SetPassword(account, sPassword);
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.VSDKCommon.Diagnostic"/>
    public void Diagnostic() {
    }

    /// <see cref="Ixdalin.VideoEngine.VSDKControls.VSDKCommon.WriteLogLine"/>
    public void WriteLogLine(String sText) {
    }

    private void CameoControl_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e) {
        if(this.DesignMode) return;
        // Keys pressed while the control itself has focus reach the host the same way as keys from
        // the renderer.
        OnComPreviewKeyDown(e);
    }

    private void CameoControl_Resize(object sender, System.EventArgs e) {
        if(this.DesignMode) return;
        // A Resize can arrive before OnLoad has created the renderer; layout then waits for the
        // next resize.
        if(cameo==null) return;
        ResizePrivacyZones();
        SetOptimalMessageFonts();
    }

    #region cameo_ event handling

    private void cameo_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
        if(this.DesignMode) return;
        OnComPreviewKeyDown(e);
    }

    // Workaround: With preferred VSDK renderer on Vista (Display Driver non-WDDM) arrow keys are swallowed
    private void cameo_PreviewKeyUp(object sender, KeyEventArgs e) {
        if(this.DesignMode) return;
        // Left, Up, Right and Down are the contiguous Keys values 37 to 40, so only arrow keys are
        // re-raised from key-up as a key-down event.
        if(e.KeyCode>=Keys.Left && e.KeyCode<=Keys.Down) OnComPreviewKeyDown(new PreviewKeyDownEventArgs(e.KeyData));
    }

    private void cameo_VideoStatus(object sender, _ICameoEvents_VideoStatusEvent e) {
        if(e.status == VideoStatusEnum.VideoStatusRunning) {
            // Each time a stream starts running, a digital zoom above 1 is reapplied from the
            // controller's stored rectangle. Failures are ignored.
            if(_controller.DigitalZoom>1) {
                Rectangle rect = _controller.DigitalZoomParameters;
                try {
                    cameo.DigitalZoom((short)rect.Left, (short)rect.Top, (short)rect.Width, (short)rect.Height);
                }
                catch(System.Exception) {}
            }
            // For example, a reported 16:9 differs from the stored 4:3, so AspectRatioChanged(16,
            // 9) fires and 16:9 is stored; later 16:9 reports do not fire again. A zero component
            // is treated as unknown and ignored.
            if(cameo.VideoResolutionAspectX!=_iVideoResolutionAspects[0] || cameo.VideoResolutionAspectY!=_iVideoResolutionAspects[1]) {
                if(cameo.VideoResolutionAspectX!=0 && cameo.VideoResolutionAspectY!=0) {
                    OnAspectRatioChanged(cameo.VideoResolutionAspectX, cameo.VideoResolutionAspectY);
                    _iVideoResolutionAspects[0] = cameo.VideoResolutionAspectX;
                    _iVideoResolutionAspects[1] = cameo.VideoResolutionAspectY;
                }
            }
        }
        else if(e.status == VideoStatusEnum.VideoStatusReferenceImageAvailable) {
            // On the first reference image, the coding and the array [aspectX, aspectY, width,
            // height] drive the license check, the stream text and the VCA setup.
            _bFirstFrame = true;
            CodingEnum codingCurrent = (Ixdalin.VideoSDK.CodingEnum)cameo.CameoInformation.Coding;
            int[] iVideoResolutionAspects = new int[] { cameo.VideoResolutionAspectX, cameo.VideoResolutionAspectY, cameo.VideoResolutionWidth, cameo.VideoResolutionHeight };
            _controller.CheckLicenseForAdditionalFeatures(codingCurrent);
            _controller.UpdateStreamText(codingCurrent, iVideoResolutionAspects);
            _controller.InitializeVcaConfig(cameo.VcaConfig);
        }
    }

    private void cameo_InformationChanged(object sender, _ICameoEvents_InformationChangedEvent e) {
        CodingEnum coding = (CodingEnum)e.info.Coding;
        // Only a change in coding updates the stream text.
        if(coding==_codingLast)  return;
        _codingLast = coding;
        int[] iVideoResolutionAspects = new int[] { cameo.VideoResolutionAspectX, cameo.VideoResolutionAspectY, cameo.VideoResolutionWidth, cameo.VideoResolutionHeight };
        _controller.UpdateStreamText(coding, iVideoResolutionAspects);
    }

    private void cameo_MouseAction(object sender, _ICameoEvents_MouseActionEvent e) {
        if(e.evt==MouseEventEnum.MouseDoubleClick || e.evt==MouseEventEnum.MouseDown || e.evt==MouseEventEnum.MouseWheel) {
            // A double click, press or wheel on the video calls SetPendingLeaseTime on the
            // controller.
            _controller.SetPendingLeaseTime();
        }
    }
    #endregion
    #region _controller event handling

    private void _controller_Connected(object sender, ConnectEventArgs e) {
        ((IBaseController)_controller).Connected -= new ConnectEventHandler(this._controller_Connected);
        OnConnected(e);
    }

    private void _controller_BeforeReconnect(object sender, System.EventArgs e) {
        // Clearing the stream before a reconnect keeps the renderer off the stream that is being
        // replaced.
        SetVideoStream(null);
    }

    private void _controller_AfterReconnect(object sender, ReconnectEventArgs e) {
        // The stream is replaced only if the reconnect produced one; Reconnected is raised either
        // way.
        if(e.Stream!=null)  SetVideoStream(e.Stream);
        OnReconnected(e);
    }

    private void _controller_MotionDetectorSupported(object sender, ToggleEventArgs e) {
        OnMotionDetectorSupported(e);
    }

    private void _controller_MotionDetectorSet(object sender, ToggleEventArgs e) {
        SetMotionDetector(e.On);
    }

    private void _controller_MediaRecordingProgress(object sender, ProgressEventArgs e) {
        pbBottom.Value = e.Progress;
        // The bar hides on 100 percent or on failure. A stop report hides it as well.
        if(e.Progress==100 || e.Failed) pbBottom.Visible = false;
    }
    private void _controller_MediaRecordingStopped(object sender, MediaRecordingStopppedEventArgs e) {
        // Both recording handlers are removed here, so every StartMediaRecording in a non-live
        // mode subscribes anew.
        _controller.MediaRecordingProgress -= new ProgressEventHandler(_controller_MediaRecordingProgress);
        _controller.MediaRecordingStopped -= new MediaRecordingStopppedEventHandler(_controller_MediaRecordingStopped);
        pbBottom.Visible = false;
        if(e.Stream!=null) {
            try {
                // If the stream delivered after recording cannot be set, an asynchronously
                // requested archive stream is tried instead.
                SetVideoStream(e.Stream);
            }
            catch(System.Exception) {
                SetVideoStream(_controller.GetArchiveVideoStreamAsync());
            }
        }
        OnMediaRecordingStopped(e);
    }

    private void _controller_CGICompleted(object sender, CGICompletedEventArgs e) {
        // One-shot per command. Invoke runs DisplayCGIMessage on the control's UI thread and
        // blocks until it returns.
        _controller.CGICompleted -= new CGICompletedEventHandler(_controller_CGICompleted);
        CGIMessageDelegate method = new CGIMessageDelegate(DisplayCGIMessage);
        this.Invoke(method, new object[] { e });
    }

    private void _controller_LicenseCheckFailed(object sender, LicenseCheckedEventArgs e) {
        // The warning label is updated on the UI thread through Invoke.
        LicenseWarningDelegate method = new LicenseWarningDelegate(DisplayLicenseWarning);
        this.Invoke(method, new object[] { e });
    }
    #endregion
    #region Event handling DeviceProxyObject_ archiv creation progress

    private void DeviceProxyObject_ArchiveCreationProgress(object sender, ProgressEventArgs e) {
        // Progress value is meaningless
        pbBottom.Value = e.Progress;
        // The timer is stopped on every report and restarted only for in-progress states, so the
        // 10 s timeout counts from the latest report.
        timerArchive.Stop();

        // The state is read from the sending device proxy, not from the event arguments.
        switch(((SharedDeviceProxy)sender).ArchiveCreationState) {
        // In state None the timer stays stopped, so no timeout follows.
        case ArchiveState.None:
            return;
        case ArchiveState.SearchingTracks:
            timerArchive.Start();
            return;
        case ArchiveState.Error:
            pbBottom.Visible = false;
            _controller.DeviceProxyObject.ArchiveCreationProgress -= new ProgressEventHandler(DeviceProxyObject_ArchiveCreationProgress);
            _bArchiveCreationProgress = false;
            // On error, ArchiveReady reports failed with trackNotFound set (value 1), and
            // ArchiveComplete reports failed.
            OnArchiveReady(new ReadyEventArgs(false, true, 1));
            OnArchiveComplete(new ReadyEventArgs(false, true, 0));
            return;
        case ArchiveState.Ready:
            // A TrackId of -1 maps to trackNotFound = true in ArchiveReady.
            int iReported = _controller.TrackId==-1 ? 1 : 0;
            _bArchiveReadyFired = true;
            OnArchiveReady(new ReadyEventArgs(false, e.Failed, iReported));
            // Once tracks are ready, the record search starts over the span given to
            // CreateArchive, and the timer guards it.
            _controller.SearchRecords(_iYearsAgo);
            timerArchive.Start();
            return;
        case ArchiveState.SearchingRecords:
            // If progress jumps straight to searching records, ArchiveReady is raised here
            // instead.
            if(!_bArchiveReadyFired) {
                iReported = _controller.TrackId==-1 ? 1 : 0;
                _bArchiveReadyFired = true;
                OnArchiveReady(new ReadyEventArgs(false, e.Failed, iReported));
            }
            timerArchive.Start();
            return;
        case ArchiveState.Complete:
            pbBottom.Visible = false;
            // Completion ends the subscription. ArchiveReady is still raised if no earlier state
            // raised it, then ArchiveComplete reports success.
            _controller.DeviceProxyObject.ArchiveCreationProgress -= new ProgressEventHandler(DeviceProxyObject_ArchiveCreationProgress);
            _bArchiveCreationProgress = false;
            if(!_bArchiveReadyFired) {
                iReported = _controller.TrackId==-1 ? 1 : 0;
                _bArchiveReadyFired = true;
                OnArchiveReady(new ReadyEventArgs(false, e.Failed, iReported));
            }
            OnArchiveComplete(new ReadyEventArgs(false, false, 0));
            return;
        }
    }
    #endregion

    private void timerArchive_Tick(object sender, EventArgs e) {
        timerArchive.Stop();
        // A tick after completion, error or Disconnect finds no subscription and does nothing
        // more.
        if(!_bArchiveCreationProgress || _controller==null || _controller.DeviceProxyObject==null)  return;
        // timeout
        pbBottom.Visible = false;
        _controller.DeviceProxyObject.ArchiveCreationProgress -= new ProgressEventHandler(DeviceProxyObject_ArchiveCreationProgress);
        _bArchiveCreationProgress = false;
        ReadyEventArgs args = new ReadyEventArgs(true, false, 0);
        // This depends on ArchiveState's numeric order. From Ready onward, a timeout raises any
        // missing ArchiveReady normally and ArchiveComplete with the timeout flag; before Ready,
        // only ArchiveReady reports the timeout.
        if(_controller.DeviceProxyObject.ArchiveCreationState >= ArchiveState.Ready) {
            if(!_bArchiveReadyFired) {
                int reported = _controller.TrackId==-1 ? 1 : 0;
                _bArchiveReadyFired = true;
                OnArchiveReady(new ReadyEventArgs(false, false, reported));
            }
            OnArchiveComplete(args);
        }
        else  OnArchiveReady(args);
    }

    private void timerCGI_Tick(object sender, EventArgs e) {
        timerCGI.Stop();
        // The interval tells the two phases apart. At 30000 the reply is overdue, so the label
        // turns red and stays 10 s more; at 10000 the display time is over and the label is
        // hidden.
        if(timerCGI.Interval==30000) {      // No response was received within the first 30 seconds
            _controller.CGICompleted -= new CGICompletedEventHandler(_controller_CGICompleted);
            lblCGI.ForeColor = Color.Red;
            lblCGI.Text = Resources.resCGITimedOut;
            timerCGI.Interval = 10000;
            timerCGI.Start();
        }
        else  lblCGI.Visible = false;
    }
    protected override void OnLoad(EventArgs e) {
        // After a constructor failure, base.OnLoad is skipped, so the Load event is not raised and
        // no renderer is created.
        if(_sConstructorError!=null)  return;
        base.OnLoad(e);

        try {
            CreateCameo();
        }
        catch(System.Exception ex) {
            // Renderer creation failures reach the host only through the Error event.
            OnError(ex);
        }
    }

    protected override void OnHandleDestroyed(EventArgs e) {
        try {
            // Disconnects the controller when the window handle goes away, ignoring failures.
            // Unlike Disconnect, it keeps the controller reference.
            if(_controller!=null)  _controller.Disconnect();
        }
        catch(System.Exception) {}
        base.OnHandleDestroyed(e);
    }

    private void CreateCameo() {
        cameo = new AxCameoEx();
        cameo.Dock = DockStyle.Fill;
        cameo.Location = new Point(0, 0);
        cameo.Margin = new Padding(0);
        cameo.Name = "cameo";
        // The fixed size is replaced by Dock.Fill once the control lays out.
        cameo.Size = new Size(536, 402);
        cameo.TabIndex = 1;
        try {
            cameo.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
        }
        catch(System.Exception) {
            // Font may not exist in Arabic language packs
        }
        // Added after the overlay controls from InitializeComponent, so it sits at the back of the
        // z-order and the labels and bar stay in front.
        this.Controls.Add(cameo);

        cameo.PreviewKeyUp += new KeyEventHandler(this.cameo_PreviewKeyUp);
        cameo.PreviewKeyDown += new PreviewKeyDownEventHandler(this.cameo_PreviewKeyDown);
        cameo.VideoStatus += new _ICameoEvents_VideoStatusEventHandler(this.cameo_VideoStatus);
        cameo.InformationChanged += new _ICameoEvents_InformationChangedEventHandler(this.cameo_InformationChanged);
        cameo.MouseAction += new _ICameoEvents_MouseActionEventHandler(this.cameo_MouseAction);
        // The renderer's properties are set only after its handlers are attached.
        InitCameo();
    }

    private void InitCameo() {
        cameo.Active = true;
        cameo.ActiveBorderColor = Color.Black;
        cameo.BorderColor = Color.Black;
        cameo.BorderWidth = (short)2;
        cameo.CaptureDetails = true;
        cameo.CaptureFormat = ImageFormatEnum.Jpeg;
        cameo.DateFormat = DateFormatEnum.DisplayDDMMYYYY;
        cameo.DisplayPlayback = false;
        cameo.EnableContextMenu = true;
        // Set directly on the renderer, without the IsPTZ check that the EnableInWinPTZ property
        // makes.
        cameo.EnableInWinPTZ = true;
        cameo.EnableOverlay = false;
        cameo.EnableRendererFallback = true;
        cameo.InactiveBorderColor = Color.Black;
        cameo.InfoBackColor = SystemColors.ActiveCaption;
        cameo.InfoForeColor = SystemColors.ActiveCaptionText;
        cameo.KeepAspectRatio = true;
        cameo.MouseEventsEnabled = true;
        cameo.OverlayMode = OverlayModeEnum.CameraOverlayModeAll;
        cameo.PreferredRenderer = RendererEnum.RendererAutomatic;
        cameo.SnapVideoToWindow = false;
        cameo.TextBackColor = SystemColors.Window;
        cameo.TextBackStyle = 0;
        cameo.TimeFormat = TimeFormatEnum.DisplayHHMMSS24H;
        // The overlay time is shown in UTC.
        cameo.TimeZoneDisplay = TimeZoneDisplayEnum.TimeZoneDisplayUtc;
        cameo.Use24HourTimeFormat = true;
        cameo.ClickMode = ClickModeEnum.ClickSelection;

        try {
            cameo.InfoFont = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
        }
        catch(System.Exception) {
            // Font may not exist in Arabic language packs
        }
    }

    private void OnComPreviewKeyDown(PreviewKeyDownEventArgs e) {
        ComPreviewKeyDownEventHandler handler = ComPreviewKeyDown;
        if(handler!=null) {
        // Modifiers are packed as bit flags: Shift 1, Control 2, Alt 4. For example, Ctrl+Alt
        // gives mode 6.
        int mode = 0;
            if(e.Shift)  mode++;
            if(e.Control)  mode += 2;
            if(e.Alt)  mode += 4;
            handler(e.KeyValue, mode);
        }
    }

    private void OnArchiveReady(ReadyEventArgs e) {
        ArchiveReadyEventHandler handler = ArchiveReady;
        // A Value of 1 becomes trackNotFound = true.
        if(handler!=null)  handler(e.Timeout, e.Failed, e.Value==1);
    }

    private void OnArchiveComplete(ReadyEventArgs e) {
        ArchiveCompleteEventHandler handler = ArchiveComplete;
        if(handler!=null)  handler(e.Timeout, e.Failed);
    }

    private void OnConnected(ConnectEventArgs e) {
        // Both an ordinary and a forced connection count as success.
        bool bOk = e.ConnectResult==ConnectResultEnum.ConnectResultOk || e.ConnectResult==ConnectResultEnum.ConnectResultForced;
        if(disconnectRequestedBeforeConnect) {
            // A disconnect requested while connecting is carried out now; Connected is still
            // raised afterwards with the original result.
            this.Disconnect();
        }
        Common.ConnectedEventHandler handler = Connected;
        if(handler!=null) {
            // Invoke blocks until the host's handler has run on the UI thread.
            if(this.InvokeRequired)  this.Invoke(handler, new object[] { bOk, e.ConnectResultString, e.ConnectionString });
            else  handler(bOk, e.ConnectResultString, e.ConnectionString);
        }
    }

    private void OnReconnected(ReconnectEventArgs e) {
        ReconnectedEventHandler handler = Reconnected;
        if(handler!=null)  handler(e.OldConnectionString, e.OldUniqueID);
    }

    private void OnAspectRatioChanged(int iVideoResolutionAspectX, int iVideoResolutionAspectY) {
        AspectRatioChangedEventHandler handler = AspectRatioChanged;
        if(handler!=null) {
            if(this.InvokeRequired)  this.Invoke(handler, new object[] { iVideoResolutionAspectX, iVideoResolutionAspectY });
            else  handler(iVideoResolutionAspectX, iVideoResolutionAspectY);
        }
    }

    private void OnMotionDetectorSupported(ToggleEventArgs e) {
        CapabilitySupportedEventHandler handler = MotionDetectorSupported;
        if(handler!=null) {
            if(this.InvokeRequired)  this.Invoke(handler, new object[] { e.On });
            else  handler(e.On);
        }
    }

    private void OnError(System.Exception ex) {
        Common.ErrorEventHandler handler = Error;
        // The host receives the message and the full type name, not the exception object.
        if(handler!=null)  handler(ex.Message, ex.GetType().ToString());
    }

    private void OnMediaRecordingStopped(MediaRecordingStopppedEventArgs e) {
        // A disconnect, a normal end and a user request all count as success; any other reason
        // reports failure with its code and text.
        bool bOk = e.Reason==RecordingStoppedEnum.RecordingStoppedDisconnect || e.Reason==RecordingStoppedEnum.RecordingStoppedOk || e.Reason==RecordingStoppedEnum.RecordingStoppedRequestedByUser;
        MediaRecordingStoppedEventHandler handler = MediaRecordingStopped;
        if(handler!=null) {
            if(this.InvokeRequired)  this.Invoke(handler, new object[] { bOk, (int)e.Reason, e.ReasonString });
            else  handler(bOk, (int)e.Reason, e.ReasonString);
        }
    }

    private float GetOptimalFontSizeWarning() {
        float fontsize;
        // Thresholds are checked from the widest down. For example, a 400 px renderer gives 21 pt
        // and anything up to 210 px gives 8 pt.
        if(cameo.Width>520) fontsize = 36F;
        else if(cameo.Width>470) fontsize = 28F;
        else if(cameo.Width>430) fontsize = 24F;
        else if(cameo.Width>370) fontsize = 21F;
        else if(cameo.Width>310) fontsize = 18F;
        else if(cameo.Width>280) fontsize = 14F;
        else if(cameo.Width>210) fontsize = 12F;
        else fontsize = 8F;
        return fontsize;
    }

    private float GetOptimalFontSizeCGI(int iTextLength) {
        float fontsize;
        if(cameo.Width>520) fontsize = 20F;
        else if(cameo.Width>470) fontsize = 18F;
        else if(cameo.Width>430) fontsize = 16F;
        else if(cameo.Width>370) fontsize = 14F;
        else if(cameo.Width>310) fontsize = 12F;
        else if(cameo.Width>280) fontsize = 10F;
        else if(cameo.Width>210) fontsize = 8F;
        else fontsize = 6F;
        // Longer texts shrink the font, with the second and third steps applied only while it is
        // still 12 pt or more. At 500 px and 40 characters: 18 → 16 → 14. At 250 px and 70
        // characters: 8 → 6.
        if(iTextLength>15)  fontsize -= 2F;
        if(iTextLength>30 && fontsize>=12)  fontsize -= 2F;
        if(iTextLength>60 && fontsize>=12)  fontsize -= 2F;
        return fontsize;
    }

    private float GetOptimalFontSizeCustom(int iTextLength) {
        float fontsize;
        if(cameo.Width>520) fontsize = 20F;
        else if(cameo.Width>470) fontsize = 18F;
        else if(cameo.Width>430) fontsize = 16F;
        else if(cameo.Width>370) fontsize = 14F;
        else if(cameo.Width>310) fontsize = 12F;
        else if(cameo.Width>280) fontsize = 10F;
        else if(cameo.Width>210) fontsize = 8F;
        else fontsize = 6F;
        // Same table and length reductions as the CGI label, applied to the custom text.
        if(iTextLength>15)  fontsize -= 2F;
        if(iTextLength>30 && fontsize>=12)  fontsize -= 2F;
        if(iTextLength>60 && fontsize>=12)  fontsize -= 2F;
        return fontsize;
    }

    private void SetMotionDetector(bool bOn) {
        // Without a stream this does nothing; SetVideoStream calls it again once a stream is set.
        if(!_bVideoStreamSet)  return;
        try {
            VcaConfig vcaConfig = cameo.VcaConfig;
            // The VCA configuration is initialized lazily on first use. Any failure comes back as
            // VideoSDKException.
            if(vcaConfig.State==VcaConfigStates.VcaUninitialized)  vcaConfig.Initialize();
            if(bOn)  vcaConfig.DisplayMode = VcaDisplayModes.VcaAll;
            else  vcaConfig.DisplayMode = VcaDisplayModes.VcaDisplayNone;
        }
        catch(System.Exception exc) {
            throw new VideoSDKException(exc.Message);
        }
    }

    private void SetVideoStream(DataStream stream) {
        // Workaround VSDK CameoControl SetVideosStream(null) crashes if Video Motion Detection is enabled
        try {
            // The VCA configuration is uninitialized before the stream is removed, and only while
            // motion detection is on.
            if(stream==null && _controller.MotionDetector)  cameo.VcaConfig.Uninitialize();
            cameo.SetVideoStream(stream);
            _bVideoStreamSet = stream==null ? false : true;
            // The motion overlay is re-enabled for each new stream, because the previous stream's
            // configuration was uninitialized.
            if(stream!=null && _controller.MotionDetector)  SetMotionDetector(true);
            if(stream==null)  _bFirstFrame = false;
        }
        catch(System.Exception exc) {
            throw new VideoSDKException(exc.Message);
        }
    }

    private void ResizePrivacyZones() {
        if(_privacyZones==null)  return;
        // Integer division; the last column and row absorb the remainder. At 640 px and size 3,
        // zones are 213 px wide and the third is 214. _privacyZones is null whenever the size is
        // 0, so no division by zero is reached.
        int width = this.Width / _iPrivacyZonesMatrixSize;
        int height = this.Height / _iPrivacyZonesMatrixSize;
        int widthN = width + (this.Width - width * _iPrivacyZonesMatrixSize);
        int heightN = height + (this.Height - height * _iPrivacyZonesMatrixSize);
        foreach(Panel zone in _privacyZones) {
            if(zone==null)  continue;
            int[] xy = (int[])zone.Tag;
            zone.Left = (xy[0] - 1) * width;
            zone.Top = (xy[1] - 1) * height;
            zone.Width = xy[0] == _iPrivacyZonesMatrixSize ? widthN : width;
            zone.Height = xy[1] == _iPrivacyZonesMatrixSize ? heightN : height;
        }
    }

    private void SetOptimalMessageFonts() {
        float size = lblWarning.Font.Size;
        float newSize = GetOptimalFontSizeWarning();
        // A new Font is built only when the size actually changes.
        if(size!=newSize) {
            Font font = new Font(lblWarning.Font.FontFamily, newSize, lblWarning.Font.Style, lblWarning.Font.Unit);
            lblWarning.Font = font;
        }
        // Centers the warning over the renderer using its current, possibly resized, dimensions.
        int iLeft = Convert.ToInt32((cameo.Width-lblWarning.Width)/2);
        int iTop = Convert.ToInt32((cameo.Height-lblWarning.Height)/2);
        lblWarning.Location = new Point(iLeft, iTop);
        
        float sizeCGI = lblCGI.Font.Size;
        // The CGI font depends on the current text length, so a new message calls this again after
        // its text is set.
        float newSizeCGI = GetOptimalFontSizeCGI(lblCGI.Text.Length);
        if(sizeCGI!=newSizeCGI) {
            Font fontCGI = new Font(lblCGI.Font.FontFamily, newSizeCGI, lblCGI.Font.Style, lblCGI.Font.Unit);
            lblCGI.Font = fontCGI;
        }
        float sizeCustom = lblCustom.Font.Size;
        float newSizeCustom = GetOptimalFontSizeCustom(lblCustom.Text.Length);
        if(sizeCustom!=newSizeCustom) {
            Font fontCustom = new Font(lblCustom.Font.FontFamily, newSizeCustom, lblCustom.Font.Style, lblCustom.Font.Unit);
            lblCustom.Font = fontCustom;
        }
    }

    private void DisplayCGIMessage(CGICompletedEventArgs e) {
        // Stopping the reply timer keeps a timeout from overwriting the result.
        timerCGI.Stop();
        if(e.OK) {
            lblCGI.ForeColor = Color.Green;
            // An empty successful response shows the generic OK text.
            if(e.Response=="")  lblCGI.Text = Resources.resCGIOK;
            else  lblCGI.Text = e.Response;
        }
        else {
            lblCGI.ForeColor = Color.Red;
            lblCGI.Text = String.Format(Resources.resCGIError, e.Response);
        }
        SetOptimalMessageFonts();
        // At 10000 the next tick hides the label instead of reporting a timeout.
        timerCGI.Interval = 10000;
        timerCGI.Start();
    }

    private void DisplayLicenseWarning(LicenseCheckedEventArgs e) {
        try {
            // Errors while showing the warning are swallowed, so a failed license-check display
            // never reaches the controller.
            DisplayWarning(e.LicenseWarning);
            SetOptimalMessageFonts();
        }
        catch(System.Exception) {}
    }

    private void DisplayWarning(String sWarning) {
        if(sWarning==null)  lblWarning.Text = "";
        else  lblWarning.Text = sWarning;
        // The warning label is shown only while it has text.
        lblWarning.Visible = lblWarning.Text.Length > 0;
    }
}
}
