using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Threading;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoEngine.VSDKPTZModels;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// COM-visible Windows Forms control that hosts the WPF DecoderView through an ElementHost. The
    /// event names and signatures here are matched against the methods of the IDecoderControl
    /// source interface. Renaming an event or changing its delegate breaks COM clients that sink
    /// those events.
    /// </summary>
    [Guid("CC4A1BE6-D700-4D74-9D2A-75E31E1B92C1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Ixdalin.VideoEngine.VSDKControls.DecoderControlHost")]
    [ComSourceInterfaces("Ixdalin.VideoEngine.VSDKControls.IDecoderControl")]
    [ComVisible(true)]

    public class DecoderControlHost : UserControl
    {
        #region private stuff
        private DecoderController _controller;
        private DecoderViewModel _viewModel;

        string _sConstructorError;

        private IContainer components;
        private ElementHost elementHost;
        private DecoderView decoderControl;

        #endregion // private stuff

        #region event defintion
        //add delegate which we handle externally
        public delegate void ActivePTZChangedEventHandler(	int iActivePTZChannel, 
			                                                bool bPTZPriority,
			                                                string sIP,
			                                                int iCamera,
			                                                int iZoomSpeed, 
			                                                int iFocusSpeed, 
			                                                int iIrisSpeed,
			                                                int iPosition);	

        public event ConnectedEventHandler Connected;
        public event DropEventHandler Drop;
        public event ActivePTZChangedEventHandler ActivePTZChanged;
        public event ErrorEventHandler Error;
        #endregion // Event Definitions

        #region Constructor / Destructor
        /// <summary>
        /// Construction never throws, so that COM clients and the designer can always create the
        /// control. Any failure while building the WPF view or wiring its events is stored in
        /// _sConstructorError and reported later through Initialized. If it fails, _viewModel and
        /// _controller may stay null, so callers should read Initialized before using any other
        /// member.
        /// </summary>
        public DecoderControlHost()
        {
            _sConstructorError = null;
            VDSDKCore core = new VDSDKCore();

            try
            {
                // Must run first, because decoderControl is created here and the view model and
                // controller are taken from it.
                InitializeComponent();       
   
                _viewModel = decoderControl.ViewModel;
                _viewModel.Drop += new DropEventHandler(_viewModel_Drop);
                _viewModel.Error += new ErrorEventHandler(_viewModel_Error);
                _controller = _viewModel.Controller;
                _controller.Connected += new ConnectEventHandler(_controller_Connected);
                _controller.ActivePTZChanged += new ActivePTZChangeEventHandler(_controller_ActivePTZChanged);
            }
            catch (Exception ex)
            {
                // Only the message is kept; the original exception type and stack are lost, and
                // Initialized rethrows the message as VideoSDKException.
                _sConstructorError = ex.Message;
            }
        }


        #endregion //Constructor

        #region public interfaces

        //@prop [read-only] Gets or the Device Proxy Interface 
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DeviceProxy
        {
            get { return _controller.DeviceProxyObject; }
        }

        //@prop Initialized
        //@descr boolean if initialized successfully
        //@remark \n Throw an exception if the decoder control failed to initialize.
        public bool Initialized
        {
            get
            {
                // A failed construction is reported by throwing. This getter never returns false.
                if (_sConstructorError != null)
                    throw new Ixdalin.VideoEngine.VSDKControls.VideoSDKException(_sConstructorError);

                return true;
            }
        }

        //@prop [read/write] Output
        //@descr the output mode
        //@remark \n
        //\n The Output property specifies the Multimonitor or Maximized mode and thus 
        //\n determines which monitor(s) the connected cameras are rendered to.
        //\n Its value is specified as string with a syntax similar to IP URLs. 
        //\n For example the following string defines a three monitor maximized 
        //\n wall monitor output. It starts with the mode, \n maximized in our examples and afterwards the monitor specification.
        //\n Each monitor specifies the adapter-monitor-combination it refers to. The keyword control lets you define the arrangement, 
        //\n size and decorations of the output window.
        //\n The grid definitions allow you to define the layout of the monitors. For example, a a virtual 3x3 grid, using only two cells in the first row and cell ids 4 and 5 in the second.
        //\n Examples for output strings:\n
        //\n maximized:adapter=0, monitor=0, grid=3x3 columns=2, ids=4,5, control=0x0:100x100:decorations
        //\n maximized:adapter=0, monitor=0, grid=3x3, ids=4,5, control=0x0:100x100:decorations
        //\n maximized:adapter=0, monitor=0, control=0x0:100x100:decorations
        //\n maximized:adapter=0,monitor=0
        //\n multimonitor:\n adapter=0,\n monitor=0,control=0x0:600x300;\
        //\n adapter=0,\n monitor=1,control=0x300:600x472,grid=3x3;\
        //\n adapter=0,\n monitor=2,control=0x772:600x300
        //\n Using multimonitor mode the windows can be positioned and sized using the _Control parameter. The integer pairs specify the offset and size of the window accordingly. \n
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Output
        {
            get { return _controller.Output; }
            set { _controller.Output = value; }
        }

        //@prop [read/write] FirstMonitor
        //@descr if Output prop is not set, then the number of the first monitor to be used in maximized mode can be set to this prop
        //@remark \n This property is used, only if Output property is not set:\n Multimonitor mode starting with a certain monitor if Output property is not used. Other Monitors are set accordingly. For this the the Monitors of the current video card are numbered consecutively beginning with the the number set in this property.\n
        //\n E.g. if FirstMonitor is set to a value of 1, the second monitor is used in display mode maximized.
        //\n The default value is 0.
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int FirstMonitor
        {
            // Only used when Output is not set. Monitors are numbered from this value, so 1 starts
            // maximized output on the second monitor.
            get { return _controller.FirstMonitor; }
            set { _controller.FirstMonitor = value; }
        }

        //@prop [read/write] DropCursor
        //@descr Indicates, if a standard or no cursor is shown
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DropCursor
        {
            get { return _viewModel.LayoutDropCursor; }
            set { _viewModel.LayoutDropCursor=value; }
        }

        //@prop [read/write] CameoCount 
        //@descr The Number Of Cameos
        public int CameoCount
        {
            get { return _controller.CameoCount; }
        }

        //@prop [read/write] ActivePTZChannel 
        //@descr The Current Active PTZ Channel
        public int ActivePTZChannel
        {
            get { return _controller.ActivePTZChannel; }
            set { _controller.ActivePTZChannel = value; }
        }

        //@prop [read/write] HasPTZPriority 
        //@descr boolean if the decoder  has priority on ptz
        public bool HasPTZPriority
        {
            // Only TristateBoolean.True reads as true, so the third state also reads as false. The
            // setter only ever writes True or False.
            get { return _controller.HasPTZPriority == TristateBoolean.True; }
            set { _controller.HasPTZPriority=value?TristateBoolean.True:TristateBoolean.False; }
        }

        //@prop [read/write] LeaseTime 
        //@descr LeaseTime
        public int LeaseTime
        {
            get { return _controller.LeaseTime; }
            set { _controller.LeaseTime = value; }
        }

        //@prop [read/write] User 
        //@descr User logged in
        public string User
        {
            get { return _controller.User;}
            set { _controller.User = value; }
        }

        //@prop [read/write] CameraConfigurationUrl 
        //@descr Url to a informations file which associates cameo number to camera name
        //@remark Providing this property can overwrite camera name on cameo.\nCameo loaded with camera URL are always overwriten.\n
        //Cameo loaded out of a favorite reader which store uses another source of camera name are NOT involved.\n
        public string CameraConfigurationUrl
        {
            get { return _controller.CameraConfigurationUrl; }
            set { _controller.CameraConfigurationUrl = value; }
        }

        private const int DEFAULT_PTZ_MODEL = (int)ModelName.Ixdalin_AutoDome;
        //@prop [read-only] DefaultPTZModel 
        //@descr The default PTZ model id
        public int DefaultPTZModel
        {
            // Always returns the DEFAULT_PTZ_MODEL constant, whatever device or cameo is connected.
            get { return DEFAULT_PTZ_MODEL; }
        }

        #endregion // public interfaces

        #region public methods


        //@sub Connect
        //@brief Prepares the output sdk for communication with the Video SDK device.
        //@descr args
        //@arg sConnectionsString @dt String @desc the connection string containing the URL and protocol
        //@ast public void Connect(String sConnectionString);
        //@dnt
        //@remark \n Call this function, before the device can be connected. 
        //\n During connect the output window is created.
        //\n If it fails, the Connected event will return the failed with a failing ConnectResult. In most cases exceptions will be returned in the event.
        //\n In a Web browser the decoder control installs its own grabber device instance, using the given WebBrowserConnectionString. Editing the control is not possible if the grabber device is used. The grabber device instance is a local copy of the device. No events of the ONVIF interface are supported.
        //\n Using multimonitor mode the windows can be positioned and sized using the _Control parameter. The integer pairs specify the offset and size of the window accordingly.\n
        //\n If a grabber device is used (rtspGrabberDevice or webBrowser connection), it will connect without credentials. To avoid that, the applications must use an instance of rtspNetDevice or the DeviceFactory in the first place.
        //@sea 
        public void Connect(string sConnectionString,  string sProgID)
        {
            _controller.Connect(sConnectionString, sProgID);
        }

        //@sub Disconnect
        //@brief Disconnects the output sdk from the Video SDK device and free all output sdk objects.
        //@descr args
        //@ast public void Disconnect();
        //@dnt
        //@remark Call this function, when you want to release and disconnect the decoder device. \n  
        //\n Note: The decoder control has a destructor which does not release all instances.
        //@sea 
        public void Disconnect()
        {
            // Call at most once. Handlers are removed before the references are dropped, so that
            // no Connected or ActivePTZChanged event reaches this control during or after
            // teardown. Removal works with a new delegate because delegates compare equal when
            // their target and method match. Afterwards _controller and _viewModel are null, and
            // every member that uses them, including this one, throws NullReferenceException.
            _controller.Connected -= new ConnectEventHandler(_controller_Connected);
            _controller.ActivePTZChanged -= new ActivePTZChangeEventHandler(_controller_ActivePTZChanged);
	        _controller = null;

            _viewModel.Drop -= new DropEventHandler(_viewModel_Drop);
			_viewModel.Error -= new ErrorEventHandler(_viewModel_Error);
            // The view model is disconnected only after its Drop and Error handlers are removed,
            // so errors raised during its shutdown are not forwarded to clients.
            _viewModel.Disconnect();
            _viewModel = null;
            decoderControl = null;
            GC.Collect();
        }

        //@sub ConnectCamera 
        //@brief Connects a camera with the VSDK Output.
        //@descr args
        //@arg sConnectionsString @dt String @desc the connection string containing the URL and protocol
        //@arg sCamera @dt String @desc  the Camera (Channel) that needs to be connected
        //@arg sAdditionalParameters @dt String @desc decoder stream parameters
        //@arg Cameo @dt int @desc the cameo number 
        //@ast public void ConnectCamera(sConnectionsString, sCamera, sAdditionalParameters, Cameo);
        //@dnt
        //@remark     
        //
        //Connects a camera identified by connection string with the stream; specified by connectionString;
        //with the cameo position specified in cameo.
        //
        //The avaible parameters are se_h264_decoder_stream_mode for multicast settings only and se_position for relative positioning within cameo. These parameters are specified as comma seperated list: <key>=<value>. If the parameter does not apply, it will be ignored by default while the stream is connected.
        //
        //In a Web browser the international version of the Decoder Control will allow displaying authentication requests. 
        //On Client events, the invocation of the corresponding event of the mediaConnection and communicationObject stream.
        //@sea IMediaConnection
        public void ConnectCamera(string sConnectionString, string sCamera, string sAdditionalParameters, int iCameo)
        {
            // Parameters are a comma-separated key=value list. Keys that do not apply to the
            // stream are ignored when it connects.
            var parameters  = StreamParameters.FromCSV(sAdditionalParameters);

            _viewModel.ConnectCamera(sConnectionString, sCamera, parameters, iCameo);
        }

        //@sub ConnectCameraUniqueNo 
        //@brief Connects a camera with the VSDK Output using unique number.
        //@descr args
        //@arg iCameraUniqueNo @dt int @desc the decoder uniques number for the Camera (Channel) that needs to be connected
        //@arg Cameo @dt int @desc the cameo number 
        //@ast public void ConnectCameraUniqueNo(iCameraUniqueNo, Cameo);
        //@dnt
        //@remark     
        public void ConnectCameraUniqueNo(int iCameraUniqueNo, int iCameo)
        {
            _viewModel.ConnectCameraUniqueNo(iCameraUniqueNo, iCameo);
        }

        //@sub StartSequence 
        //@brief Connects a list of cameos repeatedly with time interval.
        //@descr args
        //@arg sConnectionStrings @dt String @desc the list of connection strings (separated by ;) containing the URLs and protocols
        //@arg sCameras @dt String @desc  the list of Cameras (separated by ;) that needs to be connected (each must match with the connection string on the same position)
        //@arg sAdditionalParameters @dt String @desc  the list of decoder stream parameters (separated by ;, each must match with the connection string on the same position)
        //@arg Cameo @dt int @desc the cameo number 
        //@arg Interval @dt int @desc the interval between changing sequence of cameo
        //@ast public void StartSequence(sConnectionStrings, sCameras, sAdditionalParameters, Cameo, Interval);
        //@dnt
        //@remark     
        //
        //Connects a list of cameos repeatedly with time interval.
        // The function expects list of 
        //cameras or stream urls as a semi-colon separated string in sCameras
        //parameter. Similarly a list of CSV strings (containing stream parameters) separated by
        //semi-colon in sAdditionalParameters parameter.
        //First camera (stream url) from sCameras is considered to be connected with first
        //CSV string from the list of streams and so on.
        public void StartSequence(string sConnectionStrings, string sCameras, string sAdditionalParameters, int iCameo, int iInterval)
        {
            // All three lists are required; null is rejected before any splitting.
            if (sConnectionStrings == null)
            {
                throw new System.ArgumentNullException("sConnectionStrings", "The parameter sConnectionStrings is null.");
            }

            if (sCameras == null)
            {
                throw new System.ArgumentNullException("sCameras", "The parameter sCameras is null.");
            }

            if (sAdditionalParameters == null)
            {
                throw new System.ArgumentNullException("sAdditionalParameters", "The parameter sAdditionalParameters is null.");
            }

            // The three lists are paired by index: the i-th connection string, camera and
            // parameter set form one sequence entry. Their lengths are not compared here. Split
            // keeps empty entries, so "A;B;" gives three elements.
            string[] connectionStrings = sConnectionStrings.Split(';');
            string[] cameras = sCameras.Split(';');
            string[] additionalParameters = sAdditionalParameters.Split(';');

            // Parameter sets are separated by ';' and each one is a comma-separated key=value
            // list. For example "k=1,m=2;k=3" gives two StreamParameters.
            StreamParameters[] parameters = new StreamParameters[additionalParameters.Length];

            for (int i = 0; i < additionalParameters.Length; i++)
            {
                parameters[i] = StreamParameters.FromCSV(additionalParameters[i]);
            }

            _viewModel.StartSequence(connectionStrings, cameras, parameters, iCameo, iInterval);
        }

        /// <summary>
        /// Calls EnablePTZ using parameters read from the favorite.
        /// </summary>
        /// <param name="iCameo">Cameo which will be connected to the stream. </param>
        /// <param name="iModelNameId">The PTZ protocol which will be used. See <see cref="ModelName"/> for valid values.</param>
        /// <param name="iComPortNr">The number of the COM port associated with the PTZ protocol.</param>
        /// <param name="iAddress">The address of the PTZ camera (used by some PTZ protocols only).</param>
        //@sub EnablePTZ
        //@brief Switches the PTZ device to true. 
        //@descr args
        //@arg iCameo @dt int @desc the cameo number
        //@arg iModelNameId @dt int @desc the PTZ protocol which will be used. See  VSDKPTZModels.VSDKPTZModels.ModelName for valid values.
        //@arg iComPortNr @dt int @desc the number of the COM port associated with the PTZ protocol.
        //@arg iAddress @dt int @desc the address of the PTZ camera (used by some PTZ protocols only).
        //@ast public void EnablePTZ(iCameo, iModelNameId, iComPortNr, iAddress);
        //@dnt
        //@remark     
        //
        //Calls EnablePTZ using parameters read from the favorite.
        // The cameo which will be connected to the stream.
        //
        // The PTZ protocol which will be used. See VSDKPTZModels.VSDKPTZModels.ModelName for valid values.
        // The number of the COM port associated with the PTZ protocol.
        //  The address of the PTZ camera (used by some PTZ protocols only).
        public void EnablePTZ(int iCameo, int iModelNameId, int iComPortNr, int iAddress)
        {
            PTZValues PTZLoaded;
            PTZLoaded = new PTZValues();
            // Defaults are loaded first so that every PTZ value not set from the arguments keeps
            // its default. Only model, COM port and address come from the caller.
            PTZLoaded.InitDefault();
            // An enum cast does not validate, so any integer passes through as a ModelName.
            PTZLoaded.ModelNameId = (ModelName)iModelNameId;
            PTZLoaded.ComPortNr = iComPortNr;
            PTZLoaded.Address = iAddress;

            // The controller works with channels rather than cameos, so the cameo is mapped to its
            // channel first.
            int iChannel = _controller.GetChannelMappedToCameo(iCameo);

            _controller.TogglePTZ(iChannel,PTZLoaded);
        }

        /// <summary>
        /// Callback for PTZ commands. Used by widget.
        /// </summary>
        /// <param name="iPTZCommand">The command to be sent.</param>
        /// <param name="iSpeed">The speed of the command.</param>
        /// <param name="iPosition">The number of the preset position.</param>
        //@sub SendPTZ
        //@brief Callback for PTZ commands. Used by widget. 
        //@descr args
        //@arg iPTZCommand @dt int @desc the command to be sent.
        //@arg iSpeed @dt int @desc the speed of the command.
        //@arg iPosition @dt int @desc the number of the preset position.
        //@ast public void SendPTZ(iPTZCommand, iSpeed, iPosition);
        //@dnt
        //@remark     
        //
        //Callback for PTZ commands. Used by widget.
        // The command to be sent.
        // The speed of the command.
        // The number of the preset position.
        public void SendPTZ(int iPTZCommand, int iSpeed, int iPosition)
        {
            // The cast to PTZCommand is unchecked; any integer is passed on as a command.
            _controller.SendPTZ((PTZCommand)iPTZCommand, iSpeed, iPosition);
        }

        public void SetCameraUniqueNumbers(string sUniqueNumbers)
        {
            // Stored through DecoderUniqueNumbersPool rather than this control's controller, so it
            // is not tied to this instance.
            DecoderUniqueNumbersPool.SetCameraUniqueNumbers(sUniqueNumbers);
        }

        /// <summary>
        /// Sets the permission to grant to execute enhanced features for potential Enhanced Security feature.
        /// </summary>
        /// <param name="sPermission">Permission name.</param>
        /// <param name="bGrant">True, if permission shall be set as granted, False, if permission shall be set as denied.</param>
        /// <exception cref="Exception">Unknown permission.</exception>
        public void SetPermission(string sPermission, bool bGrant)
        {
            Permission permission;
            try
            {
                // Matching ignores case. Enum.Parse also accepts numeric strings, including values
                // with no named member, and comma-separated names. A null, empty or unmatched name
                // surfaces only as the generic "Unknown permission" exception, and the inner
                // exception is discarded.
                permission = (Permission)Enum.Parse(typeof(Permission), sPermission, true);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Unknown permission: {0}", sPermission));
            }
            // Applied through the MultiManager type rather than this control's controller, so it
            // is not tied to this instance.
            MultiManager.Permissions.SetPermission(permission, bGrant);
        }

        /// <summary>
        /// Sets the provided setting.
        /// </summary>
        /// <param name="sSetting">Setting name.</param>
        /// <param name="sValue">Setting value.</param>
        /// <exception cref="Exception">Unknown setting.</exception>
        public void SetSetting(string sSetting, string sValue)
        {
            Setting setting;
            try
            {
                // Same parsing rules as SetPermission: case-insensitive, numeric strings accepted,
                // and any parse failure is rethrown as "Unknown setting".
                setting = (Setting)Enum.Parse(typeof(Setting), sSetting, true);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Unknown setting: {0}", sSetting));
            }
            // Applied through the MultiManager type rather than this control's controller. The
            // value is passed on as the raw string.
            MultiManager.Settings.SetSetting(setting, sValue);
        }

        /// <summary>
        /// Sets the password for a specified user account.
        /// </summary>
        /// <param name="sUser">User account for which password shall be set.</param>
        /// <param name="sPassword">Password or password of the hash.</param>
        /// <exception cref="Exception">Unknown account.</exception>
        public void SetPassword(string sUser, string sPassword)
        {
            Account user;
            try
            {
                // Same parsing rules as SetPermission: case-insensitive, numeric strings accepted,
                // and any parse failure is rethrown as "Unknown account".
                user = (Account)Enum.Parse(typeof(Account), sUser, true);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Unknown account: {0}", sUser));
            }
            // Applied through the MultiManager type rather than this control's controller.
            MultiManager.Accounts.SetPassword(user, sPassword);
        }

        /// <summary>
        /// Returns key used to connect to camera at specified cameo. Throws ArgumentOutOfRangeException if the output does not have the cameo.
        /// </summary>
        /// <param name="iCameo">Cameo id.</param>
        /// <returns>Camera key.</returns>
        public string GetCameraKeyOnCameo(int iCameo)
        {
            string[] cameraKeys = _controller.ConnectedCameraKeys;

            // Cameo numbers are 1-based and map to index iCameo - 1. With 4 connected keys, cameos
            // 1 to 4 are valid, and 0 or 5 throws.
            if (iCameo < 1 || cameraKeys.Length < iCameo)
            {
                throw new ArgumentOutOfRangeException("iCameo", String.Format("The decoder output does not have cameo {0}.", iCameo));
            }

            return cameraKeys[iCameo - 1];
        }

        /// <summary>
        /// Translates the given decoder PTZ model ID of an AutoDome to the corresponding decoder PTZ model ID of AutoDomeV2. 
        /// If the given ID does not belong to an AutoDome, the ID itself will be returned.
        /// </summary>
        /// <param name="iDome">Dome ID to be translated.</param>
        /// <returns>Translated dome ID.</returns>
        public int Dome2DomeV2(int iDome)
        {
            // The model enum is converted back to int for COM callers. An ID that is not an
            // AutoDome comes back unchanged.
            return (int)VSDKPTZModels.VSDKPTZModels.Dome2DomeV2(iDome);
        }

        #endregion //public methods


        #region event delegation
        void _viewModel_Drop(int iCameo)
        {
            OnDrop(iCameo);
        }

        /// <summary>
        /// Forwards straight to the public Error event, the same way OnError does.
        /// </summary>
        void _viewModel_Error(String sMessage, String sType)
        {
            if (Error != null)
                Error(sMessage, sType);
        }

        void _controller_Connected(object sender, ConnectEventArgs e)
        {
            OnConnected(e);
        }

        void _controller_ActivePTZChanged(object sender, ActivePTZChangeEventArgs e)
        {
            OnActivePTZChanged(e);
        }

        void decoderControl_Error(string sMessage, string sType)
        {
            OnError(sMessage, sType);
        }
        #endregion // event delegation

        #region private methods
        /// <summary>
        /// The event is fired, when the process (when connected) started or stopped.
        /// </summary>
        /// <param name="e"></param>
        private void OnConnected(ConnectEventArgs e)
        {
            // GotCredentials counts as success along with Success. Every other ConnectResult is
            // reported as false, and ConnectResultString carries the detail.
            bool success = (e.ConnectResult == Ixdalin.VideoSDK.Device.ConnectResultEnum.Success ||
                e.ConnectResult == Ixdalin.VideoSDK.Device.ConnectResultEnum.GotCredentials);

			// The event is raised only when at least one handler is attached.
			if(Connected != null)
				Connected(success, e.ConnectResultString, e.ConnectionString);
        }


		private void OnDrop(int iCameo)
		{
			if(Drop != null)
				Drop(iCameo);
		}

        private void OnActivePTZChanged(ActivePTZChangeEventArgs e)
        {
            // The event arguments are flattened into plain values so that COM clients receive
            // simple types rather than the event args object.
            if (ActivePTZChanged != null)
                ActivePTZChanged(e.ActivePTZChannel,
                                 e.HasPTZPriority,
                                 e.IP,
                                 e.CameraNo,
                                 e.PTZParams.ZoomSpeed,
                                 e.PTZParams.FocusSpeed,
                                 e.PTZParams.IrisSpeed,
                                 e.PTZParams.Position);
        }


        private void OnError(string sMessage, string sType)
        {
            if (Error != null)
                Error(sMessage, sType);
        }

        #endregion //private methods

        #region component designer
        protected override void Dispose(bool disposing)
        {
            // Child controls, including elementHost, are disposed by the base Control.Dispose
            // through the Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ElementHost is docked to fill, so the WPF view always resizes with this control.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost = new ElementHost();
            this.decoderControl = new DecoderView();
            this.SuspendLayout();
            // 
            // elementHost
            // 
            this.elementHost.Dock = DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(536, 402);
            this.elementHost.TabIndex = 0;
            this.elementHost.TabStop = false;
            this.elementHost.Child = this.decoderControl;
            // 
            // DecoderControlHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.elementHost);
            this.Margin = new Padding(0);
            this.Name = "DecoderControlHost";
            this.Size = new System.Drawing.Size(536, 402);
            this.ResumeLayout(false);
        }
        #endregion // component designer
    }
}
