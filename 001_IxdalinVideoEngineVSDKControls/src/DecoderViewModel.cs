/*
 * Binds a decoder view to a DecoderController: it listens to controller events, exposes layout,
 * cursor, command and cameo state as notifying properties, and turns cameo clicks, drops and menu
 * choices into controller calls. Refresh rebuilds the view in three steps: command and button
 * state, then the layout menu, then the cameo collection, whose grid positions are computed from
 * the controller's current LayoutInfo. The cameo and layout menu view models are owned here, so
 * their events are hooked when they are created and unhooked before their collections are cleared
 * or replaced. A one-second dispatcher timer advances camera sequences while the controller
 * reports them running. Disconnect tears all of this down and leaves the object unusable.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoEngine.VSDKControls.Properties;


namespace Ixdalin.VideoEngine.VSDKControls
{
    #region class DecoderViewModel

    /// <summary>
    /// Collaboration class between controller and decoder view.
    /// This class holds all ViewModels of DecoderView.
    /// </summary>
    internal class DecoderViewModel : INotifyPropertyChanged
    {
        #region Constructor

        public DecoderViewModel()
        {
            // The controller is created and its events hooked before Refresh runs, because Refresh
            // reads the controller's layout and connection state.
            _controller = new DecoderController();
            _controller.Connected += new ConnectEventHandler(_controller_Connected);
            _controller.BeforeReconnect += new EventHandler(_controller_BeforeReconnect);
            _controller.AfterReconnect += new ReconnectEventHandler(_controller_AfterReconnect);
            _controller.DecoderStateChanged += new DecoderStateChangeEventHandler(_controller_DecoderStateChanged);
            _controller.ActivePTZChanged += new ActivePTZChangeEventHandler(_controller_ActivePTZChanged);
            _controller.SequencesRunning += new SequencesRunningEventHandler(_controller_SequencesRunning);
            // Ticks once a second while the controller reports running sequences; each tick asks
            // the controller to switch sequence cameras.
            _timerSequences = new DispatcherTimer();
            _timerSequences.Interval = new TimeSpan(0, 0, 1);
            _timerSequences.Tick += new EventHandler(_timerSequences_Tick);
            _bWaitCursor = false;
            _bDropCursor = false;
            _bShowContextMenu = false;
            // NotTested makes CheckSupportIrregularLayouts query the supported layouts on first
            // use rather than here.
            _bSupportsIrregularLayouts = TristateBoolean.NotTested;
            _layouts = new ObservableCollection<DecoderLayoutMenuItemViewModel>();
            _cameos = new ObservableCollection<DecoderCameoViewModel>();

            // The commands must exist before the Refresh call below, because RefreshStateView
            // calls RaiseCanExecuteChanged on both.
            ClearAllCommand = new DelegateCommand(OnClearAll, CanClearAll);
            ChangeLayoutCommand = new DelegateCommand(OnChangeLayout, CanChangeLayout);

            this.Refresh();
        }

        #endregion

        #region Members

        /// <summary>
        /// Base path for the change-layout button images; the ChangeLayoutImage properties append a
        /// file name to it.
        /// </summary>
        public static string csImageResourceUri = "/Ixdalin.VideoEngine.VSDKControls;component/Resources/Decoder/";

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event DropEventHandler Drop;

        public event ErrorEventHandler Error;

        #endregion

        #region Properties, Indexers

        #region Properties, CursorName

        public string CursorName
        {
            // Returns the name of a cursor: "Wait" while a connect or reconnect is in progress,
            // otherwise "Arrow".
            get { return _bWaitCursor ? "Wait" : "Arrow"; }
        }

        #endregion

        #region Properties, ClearAllCommand

        public bool ClearAllShowTT
        {
            // Shares its condition with the clear-all command, so the tooltip shows exactly when
            // the command can run.
            get { return this.CanClearAll(null); }
        }

        public DelegateCommand ClearAllCommand { get; private set; }

        #endregion

        #region Properties, ChangeLayoutImage

        public string ChangeLayoutImage
        {
            get
            {
                CheckSupportIrregularLayouts();

                string sUriLayout = csImageResourceUri;

                // More than two supported layouts selects the general image; one, two or an
                // untested state selects the 2x2 image. The two properties below follow the same
                // rule.
                sUriLayout += _bSupportsIrregularLayouts == TristateBoolean.True ?
                    "ChangeLayout.png" : "ChangeLayout2x2.png";

                return sUriLayout;
            }
        }

        public string ChangeLayoutImageHover
        {
            get
            {
                CheckSupportIrregularLayouts();

                string sUriLayout = csImageResourceUri;

                sUriLayout += _bSupportsIrregularLayouts == TristateBoolean.True ?
                    "ChangeLayoutHover.png" : "ChangeLayout2x2Hover.png";

                return sUriLayout;
            }
        }

        public string ChangeLayoutImageDisabled
        {
            get
            {
                CheckSupportIrregularLayouts();

                string sUriLayout = csImageResourceUri;

                sUriLayout += _bSupportsIrregularLayouts == TristateBoolean.True ?
                    "ChangeLayoutDisabled.png" : "ChangeLayout2x2Disabled.png";

                return sUriLayout;
            }
        }

        public bool ChangeLayoutShowTT
        {
            // Unlike CanChangeLayout, this does not require more than one supported layout, so the
            // tooltip also appears for a single-view-only decoder, where ChangeLayoutTT picks the
            // single-view text.
            get { return (_controller.IsConnected && (_controller.OutputNo > 0)); }
        }

        public string ChangeLayoutTT
        {
            get
            {
                return this.CanChangeLayout(null)
                    ? Resources.resTTDecoderChangeLayout
                    : Resources.resTTDecoderChangeLayoutSingleview;
            }
        }

        #endregion

        #region Properties, ChangeLayoutCommand

        public DelegateCommand ChangeLayoutCommand { get; private set; }

        public bool ChangeLayoutShowContextMenu
        {
            get { return _bShowContextMenu; }
        }

        public ObservableCollection<DecoderLayoutMenuItemViewModel> AvailableLayouts
        {
            get { return _layouts; }
        }

        #endregion

        #region Properties, LayoutNotSupportedText

        public string LayoutNotSupportedText
        {
            get
            {
                string sNotSupportedText = Resources.resLblNotSupportedLayout;
                LayoutInfo li = _controller.Layout;

                // A LayoutID of 0 means no layout is known, so the plain text is used; otherwise
                // the layout description is added on a second line.
                if (li.LayoutID != 0)
                {
                    sNotSupportedText = String.Format("{0}\r\n{1}",
                        sNotSupportedText, li.Description);
                }

                return sNotSupportedText;
            }
        }

        #endregion

        #region Properties, LayoutNotSupportedVisibility

        public Visibility LayoutNotSupportedVisibility
        {
            get
            {
                Visibility notSupportedVisibility = Visibility.Collapsed;
                LayoutInfo li = _controller.Layout;

                if (li.LayoutID != 0)
                {
                    // This matches the arrangements RefreshLayout can position: a single cameo, no
                    // thumbnails, or thumbnails at the bottom right. Any other multi-cameo layout
                    // shows the not-supported text instead of the grid.
                    if ((li.CameoCount != 1) && (li.Thumbnails != 0) && (li.Orientation != ThumbnailsOrientation.BottomRight))
                    {
                        notSupportedVisibility = Visibility.Visible;
                    }
                }

                return notSupportedVisibility;
            }
        }

        #endregion

        #region Properties, LayoutGridVisibility

        public Visibility LayoutGridVisibility
        {
            get
            {
                // Always the opposite of LayoutNotSupportedVisibility, so exactly one of the grid
                // and the not-supported text is visible.
                return (LayoutNotSupportedVisibility == Visibility.Collapsed) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Properties, LayoutRows, LayoutColumns

        public int LayoutRows
        {
            get
            {
                // Defaults to one row, and LayoutColumns to one column, when no layout is known,
                // matching the single placeholder cameo RefreshLayout creates in that case.
                int iRows = 1;
                LayoutInfo li = _controller.Layout;
                if (li.LayoutID != 0)
                {
                    iRows = li.RowsTotal;
                }

                return iRows;
            }
        }

        public int LayoutColumns
        {
            get
            {
                int iColumns = 1;
                LayoutInfo li = _controller.Layout;
                if (li.LayoutID != 0)
                {
                    iColumns = li.ColumnsTotal;
                }

                return iColumns;
            }
        }

        #endregion

        #region Properties, DecoderViewModels

        public ObservableCollection<DecoderCameoViewModel> DecoderCameos
        {
            get { return _cameos; }
        }

        #endregion

        #region Internal

        internal DecoderController Controller
        {
            get { return _controller; }
        }

        internal bool WaitCursor
        {
            // Write-only; each change raises a notification for CursorName, which derives from
            // this flag.
            set { _bWaitCursor = value; OnPropertyChanged("CursorName"); }
        }

        internal bool LayoutDropCursor
        {
            get { return _bDropCursor; }
            // Pushes the flag into every current cameo; cameos created later pick it up in
            // RefreshAllCameos.
            set
            {
                _bDropCursor = value;
                foreach (DecoderCameoViewModel da in _cameos)
                {
                    da.DropCursor = value;
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Tears down in order: stop the sequence timer, unhook and drop the cameo and layout view
        /// models, then disconnect the controller and unhook it. The fields are set to null, so
        /// nothing else may be called on this object afterwards.
        /// </summary>
        internal void Disconnect()
        {
            // disconnect sequence from live
            _timerSequences.Stop();
            _timerSequences.Tick -= _timerSequences_Tick;
            _timerSequences = null;

            ClearAllCameos();
            _cameos = null;

            ClearLayouts();
            _layouts = null;

            ClearAllCommand = null;
            ChangeLayoutCommand = null;

            _controller.Disconnect();
            _controller.Connected -= _controller_Connected;
            _controller.BeforeReconnect -= _controller_BeforeReconnect;
            _controller.AfterReconnect -= _controller_AfterReconnect;
            _controller.DecoderStateChanged -= _controller_DecoderStateChanged;
            _controller.ActivePTZChanged -= _controller_ActivePTZChanged;
            _controller.SequencesRunning -= _controller_SequencesRunning;
            _controller = null;

            GC.Collect();
        }

        /// <summary>
        /// Shows the wait cursor while the controller connects; the finally block restores the
        /// arrow cursor even when the connect fails, and the exception still reaches the caller.
        /// </summary>
        internal void ConnectCamera(string sConnectionString, string sCamera, StreamParameters streamParameters, int iCameo)
        {
            this.WaitCursor = true;
            try
            {
                _controller.ConnectCamera(sConnectionString, sCamera, streamParameters, iCameo);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.WaitCursor = false;
            }
        }

        internal void ConnectCameraUniqueNo(int iCameraUniqueNo, int iCameo)
        {
            this.WaitCursor = true;
            try
            {
                _controller.ConnectCameraUniqueNo(iCameraUniqueNo, iCameo);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.WaitCursor = false;
            }
        }

        /// <summary>
        /// Creates the sequence under the wait cursor, then connects its first camera. If
        /// CreateSequence throws, the first camera is never connected.
        /// </summary>
        internal void StartSequence(string[] sConnectionStrings, string[] sCameras, StreamParameters[] streamParameters,
            int iCameo, int iInterval)
        {
            this.WaitCursor = true;
            try
            {
                _controller.CreateSequence(sConnectionStrings, sCameras, streamParameters, iCameo, iInterval);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.WaitCursor = false;
            }

            int iStartPosition;
            // In single view the sequence starts on the channel currently shown; in a multiview it
            // starts on the cameo the sequence was dropped on.
            if (_controller.CameoCount == 1)
            {
                iStartPosition = _controller.ChannelInSingleView;
            }
            else
            {
                iStartPosition = iCameo;
            }

            // connect sequence camera
            _controller.ConnectNextSequenceCamera(iStartPosition);
        }

        #endregion

        #region private events

        void _controller_Connected(object sender, ConnectEventArgs e)
        {
            this.RefreshStateView();
        }

        /// <summary>
        /// Sets the field directly instead of using WaitCursor, then raises the CursorName
        /// notification by hand.
        /// </summary>
        void _controller_BeforeReconnect(object sender, EventArgs e)
        {
            _bWaitCursor = true;
            OnPropertyChanged("CursorName");
        }

        void _controller_AfterReconnect(object sender, ReconnectEventArgs e)
        {
            _bWaitCursor = false;
            // Empties the layout menu so the following Refresh rebuilds it from the supported
            // layouts of the reconnected decoder rather than only marking the current entry.
            this.ClearLayouts();
            OnPropertyChanged("CursorName");
            this.Refresh();
        }

        void _controller_DecoderStateChanged(object sender, DecoderStateChangeEventArgs e)
        {
            // Channel 0 stands for a change that is not tied to a single channel, so the whole
            // view is rebuilt.
            if (e.Channel == 0)
            {
                this.Refresh();
                return;
            }

            int[] aiCameos = _controller.GetCameosMappedToChannel(e.Channel);
            TristateBoolean[] bRunning = _controller.RunningSequences;

            foreach (int iCameoNo in aiCameos)
            {
                // Cameo numbers are 1-based, so cameo n is at index n-1; numbers beyond the
                // current cameo count are skipped. The channel is also 1-based when indexing
                // RunningSequences.
                if (iCameoNo <= _cameos.Count)
                {
                    _cameos[iCameoNo - 1].CameraText = e.Camera;
                    _cameos[iCameoNo - 1].SequenceRunning = bRunning[e.Channel - 1];
                }
            }
        }

        void _controller_ActivePTZChanged(object sender, ActivePTZChangeEventArgs e)
        {
            List<int> ptzChannels = new List<int>();
            // Without PTZ priority the list stays empty, so every cameo has its PTZ marker
            // cleared.
            if (_controller.HasPTZPriority == TristateBoolean.True)
            {
                ptzChannels.AddRange(_controller.GetCameosMappedToChannel(_controller.ActivePTZChannel));
            }

            for (int i = 0; i < _cameos.Count; ++i)
            {
                // Cameo numbers are 1-based: if the active PTZ channel maps to cameos {2, 4}, the
                // entries at indexes 1 and 3 are marked.
                _cameos[i].Ptz = ptzChannels.Contains(i + 1);
            }
        }

        private void _controller_SequencesRunning(object sender, SequencesRunningEventArgs e)
        {
            if (e.SequencesRunning)
            {
                // Starts the timer only when it is not already enabled; a running timer keeps its
                // schedule.
                if (!_timerSequences.IsEnabled)
                {
                    _timerSequences.Start();
                }
            }
            else
            {
                _timerSequences.Stop();
            }
        }

        void _timerSequences_Tick(object sender, EventArgs e)
        {
            // The tick runs on the dispatcher with no caller to catch a failure, so any exception
            // is reported through the Error event.
            try
            {
                _controller.ConnectNextSequenceCameras();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        void decoderLayoutmenuItem_LayoutSelected(object sender, LayoutSelectedEventArgs e)
        {
            // A layout picked from the menu is switched to with cameo 1 as the second argument.
            _controller.SwitchLayout(e.LayoutID, 1);
        }

        void decoderCameo_CameoClick(object sender, DecoderCameoEventArgs e)
        {
            // A click on a cameo raises Drop with that cameo's number, then ends drop mode for all
            // cameos.
            this.OnDrop(e.CameoNo);

            this.LayoutDropCursor = false;
        }

        void decoderCameo_CameoDoubleClick(object sender, DecoderCameoEventArgs e)
        {

            int iLayout = _controller.Layout.LayoutID;
            int iSwitchTo;
            // Toggles the layout. From single view it goes to the last multiview layout, or to the
            // quad layout if the last one was also single view; from any multiview it goes to
            // single view. The clicked cameo number is passed along.
            if (iLayout == _controller.SingleviewLayoutID)
            {
                iSwitchTo = _controller.LastMultiviewLayoutID;
                if (iSwitchTo == _controller.SingleviewLayoutID)
                {
                    iSwitchTo = _controller.QuadviewLayoutID;
                }
            }
            else
            {
                iSwitchTo = _controller.SingleviewLayoutID;
            }

            _controller.SwitchLayout(iSwitchTo, e.CameoNo);
        }

        void decoderCameo_Disconnect(object sender, DecoderCameoEventArgs e)
        {
            _controller.DisconnectCamera(e.CameoNo);
        }

        void decoderCameo_SequenceStartStop(object sender, DecoderCameoEventArgs e)
        {
            int iChannel = _controller.GetChannelMappedToCameo(e.CameoNo);

            // Running pauses the channel's sequence and stopped resumes it; any other state does
            // nothing.
            if (e.SequenceRunning == TristateBoolean.True)
            {
                _controller.PauseSequence(iChannel);
            }
            else if (e.SequenceRunning == TristateBoolean.False)
            {
                _controller.ResumeSequence(iChannel);
            }
        }

        void decoderCameo_Drop(object sender, DecoderCameoEventArgs e)
        {
            DecoderDragDropObject obj = e.DragDropObject;
            DragDropCamera cam = obj.Camera;
            DragDropSequence seq = obj.Sequence;

            // A dropped camera is connected by connection string and input number when it has a
            // connection string, otherwise by its logical number when that is nonzero; with
            // neither, the drop does nothing.
            if (cam != null)
            {
                StreamParameters sp = new StreamParameters();
                sp.InitDefault();
                sp.Encoder = cam.Stream;

                if (cam.ConnectionString != null)
                {
                    this.ConnectCamera(cam.ConnectionString, cam.Input.ToString(), sp, e.CameoNo);
                }
                else if (cam.LogicalNo != 0)
                {
                    this.ConnectCameraUniqueNo(cam.LogicalNo, e.CameoNo);
                }
            }
            else if (seq != null)
            {
                // Builds one connection string, camera input and stream parameter set per sequence
                // step, each using default parameters with the step camera's stream as encoder.
                string[] sConnectionStrings = new string[seq.Steps.Count];
                string[] sCameras = new string[seq.Steps.Count];
                StreamParameters[] streamParametersCollection = new StreamParameters[seq.Steps.Count];

                for (int i = 0; i < seq.Steps.Count; ++i)
                {
                    cam = seq.Steps.Values[i].Camera;

                    sConnectionStrings[i] = cam.ConnectionString;
                    sCameras[i] = cam.Input.ToString();

                    streamParametersCollection[i] = new StreamParameters();
                    streamParametersCollection[i].InitDefault();
                    streamParametersCollection[i].Encoder = cam.Stream;
                }

                // Only the first step's dwell time sets the interval, scaled by 1000: a dwell time
                // of 5 becomes 5000.
                this.StartSequence(sConnectionStrings, sCameras, streamParametersCollection, e.CameoNo,
                    seq.Steps.Values[0].DwellTime * 1000);
            }
        }

        #endregion

        #region Privates, Methods

        private void Refresh()
        {
            // Order matters: the state view first, then the layout menu, which depends on
            // CanChangeLayout, then the cameos.
            this.RefreshStateView();

            this.RefreshAvailableLayouts();

            this.RefreshLayout();
        }

        private void RefreshStateView()
        {
            ClearAllCommand.RaiseCanExecuteChanged();
            OnPropertyChanged("ClearAllShowTT");
            ChangeLayoutCommand.RaiseCanExecuteChanged();
            OnPropertyChanged("ChangeLayoutImage");
            OnPropertyChanged("ChangeLayoutImageHover");
            OnPropertyChanged("ChangeLayoutImageDisabled");
            OnPropertyChanged("ChangeLayoutShowTT");
            OnPropertyChanged("ChangeLayoutTT");
        }

        private void ClearLayouts()
        {
            // Unhooks every menu item before the list is cleared; removing a new delegate works
            // because delegates compare by target and method.
            for (int iIndex = 0; iIndex < _layouts.Count; iIndex++)
            {
                _layouts[iIndex].LayoutSelected -= new LayoutSelectedEventHandler(decoderLayoutmenuItem_LayoutSelected);
            }

            _layouts.Clear();
        }

        private void RefreshAvailableLayouts()
        {
            // The menu is filled only when the layout can be changed; otherwise it keeps whatever
            // it already holds.
            if (this.CanChangeLayout(null))
            {
                LayoutInfo li = _controller.Layout;

                // Get supported Layouts once
                if (_layouts.Count == 0)
                {
                    // Built only when the list is empty; each item is hooked to the menu handler
                    // and marked against the current layout, and the method then returns.
                    DisplayLayout[] dls = _controller.SupportedLayouts;
                    DecoderLayoutMenuItemViewModel dlivm;
                    foreach (DisplayLayout dl in dls)
                    {
                        dlivm = new DecoderLayoutMenuItemViewModel(dl);
                        dlivm.LayoutSelected += new LayoutSelectedEventHandler(decoderLayoutmenuItem_LayoutSelected);
                        if (li.LayoutID != 0)
                        {
                            dlivm.UpdateCurrent(li.LayoutID);
                        }
                        _layouts.Add(dlivm);
                    }
                    return;
                }

                // only update current ones
                if (li.LayoutID != 0)
                {
                    foreach (DecoderLayoutMenuItemViewModel dlivm in _layouts)
                    {
                        dlivm.UpdateCurrent(li.LayoutID);
                    }
                }
            }
        }

        private void RefreshLayout()
        {
            OnPropertyChanged("LayoutNotSupportedText");
            OnPropertyChanged("LayoutNotSupportedVisibility");
            OnPropertyChanged("LayoutGridVisibility");
            OnPropertyChanged("LayoutRows");
            OnPropertyChanged("LayoutColumns");

            // The cameos are replaced by a new collection rather than refilled, so the
            // DecoderCameos notification at the end is what rebinds the view.
            this.ClearAllCameos();
            _cameos = new ObservableCollection<DecoderCameoViewModel>();
            LayoutInfo li = _controller.Layout;

            // With no layout known, a single inactive placeholder cameo is shown on monitor 0; it
            // gets no event handlers and RefreshAllCameos is not called for it.
            if (li.LayoutID == 0)
            {
                DecoderCameoViewModel vCameo = new DecoderCameoViewModel(1);
                vCameo.Monitor = 0;
                vCameo.Inactive = true;
                _cameos.Add(vCameo);
            }
            else
            {
                for (int iCameo = 0; iCameo < li.CameoCount; ++iCameo)
                {
                    _cameos.Add(new DecoderCameoViewModel(iCameo + 1));
                }

                if (li.CameoCount != 1)
                {
                    if (li.Thumbnails == 0)
                    {
                        for (int iCameo = 0; iCameo < li.CameoCount; ++iCameo)
                        {
                            // Row-major fill: with 3 columns, index 4 lands in row 1, column 1.
                            _cameos[iCameo].RowIndex = iCameo / li.Columns;
                            _cameos[iCameo].ColumnIndex = iCameo % li.Columns;
                        }
                    }
                    else if (li.Orientation == ThumbnailsOrientation.BottomRight)
                    {
                        // The first cameo is a square spanning all rows except the last. With
                        // RowsTotal 4, ColumnsTotal 4 and 8 cameos, cameo 0 spans 3x3 at the top
                        // left.
                        _cameos[0].RowSpan = li.RowsTotal - 1;
                        _cameos[0].ColumnSpan = _cameos[0].RowSpan;
                        // cameo 1
                        for (int iCameo = 1; iCameo < li.CameoCount - li.ColumnsTotal; ++iCameo)
                        {
                            // Fills the columns to the right of the big cameo row by row. In the
                            // 4x4 example one column remains, so indexes 1 to 3 go to rows 0 to 2
                            // of column 3.
                            _cameos[iCameo].RowIndex = (iCameo - 1) / (li.ColumnsTotal - _cameos[0].ColumnSpan);
                            _cameos[iCameo].ColumnIndex = _cameos[0].ColumnSpan +
                                ((iCameo - 1) % (li.ColumnsTotal - _cameos[0].ColumnSpan));
                        }
                        for (int iCameo = li.CameoCount - li.ColumnsTotal; iCameo < li.CameoCount; ++iCameo)
                        {
                            // The last ColumnsTotal cameos fill the bottom row from the left; in
                            // the 4x4 example indexes 4 to 7 take columns 0 to 3 of row 3.
                            _cameos[iCameo].RowIndex = li.RowsTotal - 1;
                            _cameos[iCameo].ColumnIndex = iCameo - (li.CameoCount - li.ColumnsTotal);
                        }
                    }
                }

                for (int i = 0; i < _cameos.Count; ++i)
                {
                    _cameos[i].CameoClick += new DecoderCameoEventHandler(decoderCameo_CameoClick);
                    _cameos[i].CameoDoubleClick += new DecoderCameoEventHandler(decoderCameo_CameoDoubleClick);
                    _cameos[i].Disconnect += new DecoderCameoEventHandler(decoderCameo_Disconnect);
                    _cameos[i].SequenceStartStop += new DecoderCameoEventHandler(decoderCameo_SequenceStartStop);
                    _cameos[i].Drop += new DecoderCameoEventHandler(decoderCameo_Drop);
                }

                this.RefreshAllCameos();
            }
            OnPropertyChanged("DecoderCameos");
        }

        private void RefreshAllCameos()
        {
            int i;
            string[] acs = _controller.ConnectedCameras;
            TristateBoolean[] abRunning = _controller.RunningSequences;
            List<int> ptzCameos = new List<int>();
            if (_controller.HasPTZPriority == TristateBoolean.True)
            {
                ptzCameos.AddRange(_controller.GetCameosMappedToChannel(_controller.ActivePTZChannel));
            }

            for (i = 0; i < _cameos.Count; ++i)
            {
                // The connected camera text and the running state are read by position. The cameo
                // number maps to a 1-based channel, which is turned into a 0-based array index.
                _cameos[i].CameraText = acs[i];
                _cameos[i].SequenceRunning = abRunning[_controller.GetChannelMappedToCameo(i + 1) - 1];
                if (_cameos.Count == 1)
                {
                    // In single view the monitor follows the channel being shown: with
                    // FirstMonitor 5 and channel 3 it is 7. In a multiview, cameo index i uses
                    // FirstMonitor plus i.
                    _cameos[i].Monitor = _controller.FirstMonitor + (_controller.ChannelInSingleView - 1);
                }
                else
                {
                    _cameos[i].Monitor = _controller.FirstMonitor + i;
                }

                _cameos[i].Ptz = ptzCameos.Contains(i + 1);
                _cameos[i].DropCursor = _bDropCursor;
            }
        }

        private void ClearAllCameos()
        {
            // Every handler RefreshLayout attached is removed before the collection is cleared, so
            // discarded cameos no longer call into this object.
            for (int i = 0; i < _cameos.Count; ++i)
            {
                _cameos[i].CameoClick -= new DecoderCameoEventHandler(decoderCameo_CameoClick);
                _cameos[i].CameoDoubleClick -= new DecoderCameoEventHandler(decoderCameo_CameoDoubleClick);
                _cameos[i].Disconnect -= new DecoderCameoEventHandler(decoderCameo_Disconnect);
                _cameos[i].SequenceStartStop -= new DecoderCameoEventHandler(decoderCameo_SequenceStartStop);
                _cameos[i].Drop -= new DecoderCameoEventHandler(decoderCameo_Drop);
            }
            _cameos.Clear();
        }

        private void CheckSupportIrregularLayouts()
        {
            // Runs the test only once. With no supported layouts the state stays NotTested and is
            // checked again on the next call; one or two layouts count as no irregular layouts,
            // more than two as having them.
            if ((_bSupportsIrregularLayouts == TristateBoolean.NotTested))
            {
                int iNoOfSupportedLayouts = _controller.SupportedLayouts.Length;

                if ((iNoOfSupportedLayouts == 1) || (iNoOfSupportedLayouts == 2))
                {
                    _bSupportsIrregularLayouts = TristateBoolean.False;
                }
                else if (iNoOfSupportedLayouts > 2)
                {
                    _bSupportsIrregularLayouts = TristateBoolean.True;
                }
            }
        }

        private void OnDrop(int iCameo)
        {
            if (Drop != null)
            {
                Drop(iCameo);
            }
        }

        private void OnError(Exception ex)
        {
            if (Error != null)
            {
                // Passes the exception message and its type name to the subscriber; with no
                // subscriber the error is dropped.
                Error(ex.Message, ex.GetType().ToString());
            }
        }
        #endregion

        #region Privates, ChangeLayout Commands

        private bool CanClearAll(object parameter)
        {
            return (_controller.IsConnected && (_controller.OutputNo > 0));
        }

        void OnClearAll(object parameter)
        {
            // The timer is stopped first so that a tick cannot connect the next sequence cameras
            // while the cameras are being disconnected.
            _timerSequences.Stop();
            
            _controller.DisconnectAllCameras();
        }

        private bool CanChangeLayout(object parameter)
        {
            // Adds to the clear-all condition that the decoder must support more than one layout.
            return (_controller.IsConnected && (_controller.OutputNo > 0) && (_controller.SupportedLayouts.Length > 1));
        }

        private void OnChangeLayout(object parameter)
        {
            // Each invocation flips whether the layout context menu is shown.
            _bShowContextMenu = !_bShowContextMenu;

            OnPropertyChanged("ChangeLayoutShowContextMenu");
        }

        #endregion

        #region Privates, OnPropertyChanged

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Members

        private DecoderController _controller;

        private DispatcherTimer _timerSequences;
        // signals waiting state on reconnect, should be visible by cursor
        private bool _bWaitCursor;
        // signals if the cameo cursor is allowed to be switched to a drop cursor
        private bool _bDropCursor;

        private bool _bShowContextMenu;
        /// <summary>
        /// Caches the result of CheckSupportIrregularLayouts; this is the only method that changes
        /// it after the constructor.
        /// </summary>
        private TristateBoolean _bSupportsIrregularLayouts;

        private ObservableCollection<DecoderLayoutMenuItemViewModel> _layouts;
        private ObservableCollection<DecoderCameoViewModel> _cameos;

        #endregion
    }

    #endregion
}
