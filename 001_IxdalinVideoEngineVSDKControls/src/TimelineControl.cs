/*
 * A COM-visible WinForms control that shows one timeline row per camera device and drives playback
 * through the panel's playback controller. The host adds, connects and removes devices by key
 * through TimelineController, which builds the rows. The host reads and sets times as strings in
 * the dd.MM.yyyy HH:mm:ss format, which the events use too. Speed changes from the pop-up toolbar,
 * the host or Replay all go through DoChangeSpeed, and only the controller's PlaybackSpeed
 * callback updates _iRate. One timer ends a replay once playback leaves the stored interval; the
 * other redraws the rows once after a device connects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.Timeline;
using Ixdalin.VideoEngine.VSDKControls.Properties;
using System.Runtime.Remoting;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// ComSourceInterfaces names ITimelineControl as the source interface whose members COM clients
    /// sink as this class's events.
    /// </summary>
    [
    Guid("933D7B94-329B-469F-AC50-8E0B31AE3C23"),
    ProgId("Ixdalin.VideoEngine.VSDKControls.TimelineControl"),
    ComVisible(true),
    ComSourceInterfaces(typeof(ITimelineControl))
    ]
    public class TimelineControl : UserControl
    {
        /// <summary>
        /// These are the bounds for _iZoom, which counts ZoomIn steps minus ZoomOut steps from the
        /// panel's starting zoom, so the toolbar allows 11 steps in and 5 out.
        /// </summary>
        const int ciMaxZoom = 11;
        const int ciMinZoom = -5;

        TimelineController _controller;
        TimelineToolbar _frmToolbar;

        /// <summary>
        /// This is the last speed confirmed by the PlaybackSpeed callback, in the units
        /// DoToolbarCommand sends: 100 for Play, -100 for Back, 0 for Stop. It starts at 0.
        /// </summary>
        int _iRate;
        int _iZoom;
        /// <summary>
        /// Set by PlaybackTime, Replay, seeks and range selections; nothing in this class clears
        /// it.
        /// </summary>
        bool _bTimeSet;
        bool _bKeepTime;
        /// <summary>
        /// True while a Play call made by this control waits for its PlaybackSpeed callback, so
        /// that the callback is accepted instead of overridden.
        /// </summary>
        bool _bSpeedChangeInvoked;

        private IContainer components;
        private TLPanel timeline;
        private Button btnToolbar;
        private ToolTip ttToolbar;
        private System.Windows.Forms.Timer timerReplay;
        private System.Windows.Forms.Timer timerRefresh;

        /// <summary>
        /// Creates the timeline with its own playback controller, which the host hands to the
        /// cameos that play in step with it, and the pop-up toolbar.
        /// </summary>
        public TimelineControl()
        {
            InitializeComponent();

            _controller = new TimelineController();
            _frmToolbar = new TimelineToolbar();
            _frmToolbar.ItemClicked += new ToolStripItemClickedEventHandler(_frmToolbar_ItemClicked);
            _frmToolbar.Deactivate += new EventHandler(_frmToolbar_Deactivate);

            // The designer leaves PlaybackControler null, so it has to be created here before the
            // speed handler can be attached.
            timeline.PlaybackControler = new PlaybackControllerClass();
            timeline.PlaybackControler.PlaybackSpeed += PlaybackControler_PlaybackSpeed;
            timeline.SelectedTimeRangeChanged += timeline_SelectedTimeRangeChanged;
            timeline.SeekPerformed += timeline_SeekPerformed;
        }

        #region Events

        public delegate void ComSelectedTimeRangeHandler();
        public delegate void ComSeekPerformedHandler(string sTimestamp);
        public delegate void ToolbarCommandHandler(string sCommand, string arg);

        public event ComSelectedTimeRangeHandler SelectedTimeRangeChanged;
        public event ComSeekPerformedHandler SeekPerformed;
        public event ToolbarCommandHandler ToolbarCommand;

        #endregion Events

        #region Publics

        public object PlaybackController
        {
            get
            {
                return timeline.PlaybackControler;
            }
        }

        public int DeviceCount
        {
            get
            {
                return _controller.DeviceCount;
            }
        }

        public int ConnectedDevicesCount
        {
            get
            {
                return _controller.ConnectedDevicesCount;
            }
        }

        public String PlaybackTime
        {
            get
            {
                // If reading or converting the display time fails, the getter returns
                // DateTime.MinValue in the same format instead of throwing.
                DateTime dt = DateTime.MinValue;

                try
                {
                    Time64 t = ((IPlaybackController)timeline.PlaybackControler).GetCurrentDisplayTime();
                    dt = VSDKCommon.GetLocalDateTime(t);
                }
                catch (Exception)
                {
                }

                return dt.ToString("dd.MM.yyyy HH:mm:ss");
            }
            set
            {                
                DateTime dt;

                try
                {
                    // ParseExact with the invariant culture accepts only this exact pattern, on a
                    // 24-hour clock; any other text becomes the ArgumentException below.
                    dt = DateTime.ParseExact(value, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    throw new ArgumentException(string.Format("PlaybackTime must be a valid time in the format 'dd.MM.yyyy HH:mm:ss'.\nCurrent value: '{0}'.", value), "PlaybackTime");
                }

                Time64 t = VSDKCommon.GetTime64(dt);
                ((IPlaybackController)timeline.PlaybackControler).Seek(t);
                // Marked only after Seek returns, so a throwing seek leaves TimeSet unchanged.
                _bTimeSet = true;
            }
        }

        public String SelectedTimeRange
        {
            get
            {
                // If reading fails part way, each end keeps what was converted so far: a failure
                // on End still returns the real start, followed by the formatted
                // DateTime.MinValue.
                DateTime dtStart = DateTime.MinValue, dtEnd = DateTime.MinValue;

                try
                {
                    ITimeInterval iti = timeline.SelectedTimeRange;
                    dtStart = VSDKCommon.GetLocalDateTime(iti.Start);
                    dtEnd = VSDKCommon.GetLocalDateTime(iti.End);
                }
                catch (Exception)
                {
                }

                return string.Format("{0} - {1}", dtStart.ToString("dd.MM.yyyy HH:mm:ss"), dtEnd.ToString("dd.MM.yyyy HH:mm:ss"));
            }
        }

        public bool TimeSet
        {
            get
            {
                return _bTimeSet;
            }
        }

        public bool KeepTime
        {
            get
            {
                return _bKeepTime;
            }
            set
            {
                _bKeepTime = value;
            }
        }

        public void AddDevice(int iKey, Object deviceProxy, int iTrackId, string sCameraName)
        {
            // A null proxy is accepted and passed on as null; any other object must implement
            // IDeviceProxy.
            if ((deviceProxy != null) && (!(deviceProxy is IDeviceProxy)))
            {
                throw new Exception("Proxy is not a valid device proxy object (or null).");
            }

            IDeviceProxy proxy = (deviceProxy == null) ? null : (IDeviceProxy)deviceProxy;
            TLLine newLine = _controller.AddDevice(iKey, proxy, iTrackId, sCameraName);
            timeline.Lines.Add(newLine);
            // Reassigning the current zoom is the same redraw step used in ConnectDevice, so the
            // new row's recordings get drawn.
            timeline.Zoom = timeline.Zoom;
            timeline.Refresh();
        }

        public void RemoveDevice(int iKey)
        {
            TLLine line = _controller.RemoveDevice(iKey);
            timeline.Lines.Remove(line);
            timeline.Zoom = timeline.Zoom;
            timeline.Refresh();
        }

        public void ChangeDevice(int iKey, Object deviceProxyNew)
        {
            // Unlike AddDevice, this rejects null as well, because the is operator returns false
            // for null.
            if (!(deviceProxyNew is IDeviceProxy))
            {
                throw new Exception("Proxy is not a valid device proxy object.");
            }

            _controller.ChangeDevice(iKey, (IDeviceProxy)deviceProxyNew);
            timeline.Zoom = timeline.Zoom;
            timeline.Refresh();
        }

        public void ConnectDevice(int iKey)
        {
            _controller.ConnectDevice(iKey);

            // This restores the designer's hairline color whenever it has become transparent;
            // #C0AC00 equals the designer's FromArgb(192, 172, 0).
            if (timeline.HairlineColor == Color.Transparent)
            {
                timeline.HairlineColor = ColorTranslator.FromHtml("#C0AC00");
            }

            // refresh/redraw the timeline recordings 
            timeline.Zoom = timeline.Zoom;            
            timeline.Refresh();

            // timerRefresh fires once after 5000 ms and then stops itself. A connect while it is
            // already pending does not restart it, so the delay counts from the first connect.
            if (!timerRefresh.Enabled)
            {
                timerRefresh.Start();
            }
        }

        public void DisconnectDevice(int iKey)
        {
            _controller.DisconnectDevice(iKey);

            // refresh/redraw the timeline recordings 
            timeline.Zoom = timeline.Zoom;
            timeline.Refresh();
        }

        public void ExecuteToolbarCommand(int iTimelineToolbarItem)
        {
            // A number with no matching case does nothing in DoToolbarCommand's switch but is
            // still reported through ToolbarCommand, named by its number.
            TimelineToolbarItem item = TimelineToolbarItem.None;

            try
            {
                item = (TimelineToolbarItem)iTimelineToolbarItem;
            }
            catch (Exception)
            {
                throw new ArgumentOutOfRangeException("iTimelineToolbarItem", iTimelineToolbarItem, string.Format("{0} is not a valid timeline toolbar command.", iTimelineToolbarItem));
            }

            DoToolbarCommand(item);
        }

        public void Replay(string sStartTime, string sEndTime)
        {
            DateTime dtStart, dtEnd;

            try
            {
                dtStart = DateTime.ParseExact(sStartTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                dtEnd = DateTime.ParseExact(sEndTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new ArgumentException("Invalid format for the start/end time.");
            }

            // The interval is stored before playback starts because timerReplay_Tick and the
            // Replay toolbar command both read it.
            _controller.ReplayInterval = new DateTime[] { dtStart, dtEnd };

            DoReplay(dtStart, dtEnd);

            _bTimeSet = true;
        }

        /// <summary>
        /// Ends the control's work before the host releases it: stops the timers and playback,
        /// removes every device row and closes the toolbar.
        /// </summary>
        public void Close()
        {
            // The timers stop first so neither tick handler acts on playback or the panel while
            // rows are removed. DoChangeSpeed(0) sends nothing if the confirmed rate is already 0.
            timerReplay.Stop();
            timerRefresh.Stop();
            DoChangeSpeed(0);

            foreach (TLLine line in _controller.RemoveAllDevices())
            {
                timeline.Lines.Remove(line);
            }
            timeline.Refresh();

            _frmToolbar.Close();
        }

        #endregion Publics


        #region Eventhandlers

        private void PlaybackControler_PlaybackSpeed(int Rate)
        {
            // The reported rate is accepted when it answers this control's own Play call or is
            // normal speed 100; any other change is overridden by sending _iRate again. Example:
            // with _iRate 1000, a report of 300 calls Play(1000) and sets the flag, so a following
            // report is accepted and shown on the toolbar.
            if (_bSpeedChangeInvoked || (Rate == 100))
            {
                _bSpeedChangeInvoked = false;
                _iRate = Rate;
                _frmToolbar.SetSpeed(Rate);
            }
            else
            {
                _bSpeedChangeInvoked = true;
                ((IPlaybackController)timeline.PlaybackControler).Play(_iRate);
            }            
        }

        private void timeline_SelectedTimeRangeChanged(ITimeInterval range)
        {
            _bTimeSet = true;
            OnSelectedTimeRangeChanged();
        }

        private void timeline_SeekPerformed(Time64 time)
        {
            _bTimeSet = true;
            // The panel reports Time64, and the host receives it as local time in string form.
            DateTime dt = VSDKCommon.GetLocalDateTime(time);           
            OnSeekPerformed(dt);
        }

        private void btnToolbar_Click(object sender, EventArgs e)
        {
            RelocateToolbar();
            _frmToolbar.Show();
            // The timeline stays disabled while the toolbar is open; _frmToolbar_Deactivate hides
            // the toolbar and re-enables the timeline.
            timeline.Enabled = false;
            RefresBtnToolbarImage();
        }

        private void btnToolbar_MouseEnter(object sender, EventArgs e)
        {
            RefresBtnToolbarImage();
        }

        private void btnToolbar_MouseLeave(object sender, EventArgs e)
        {
            RefresBtnToolbarImage();
        }

        private void _frmToolbar_Deactivate(object sender, EventArgs e)
        {
            _frmToolbar.Hide();
            timeline.Enabled = true;
            RefresBtnToolbarImage();
        }

        private void _frmToolbar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            TimelineToolbarItem item = TimelineToolbarItem.None;

            // An item whose Tag is not a TimelineToolbarItem runs as None, which changes nothing
            // but is still reported to the host.
            if (e.ClickedItem.Tag is TimelineToolbarItem)
            {
                item = (TimelineToolbarItem)e.ClickedItem.Tag;
            }

            DoToolbarCommand(item);
        }

        private void timerReplay_Tick(object sender, EventArgs e)
        {                
            // If the display time cannot be read, dt stays DateTime.MinValue, which lies before
            // any later start time, so the replay ends.
            DateTime dt = DateTime.MinValue;

            try
            {
                Time64 t = ((IPlaybackController)timeline.PlaybackControler).GetCurrentDisplayTime();
                dt = VSDKCommon.GetLocalDateTime(t);
            }
            catch (Exception)
            {
            }

            // Playback continues while the display time is inside the stored interval, both ends
            // included; leaving it in either direction stops the timer and playback.
            if ((dt < _controller.ReplayInterval[0]) || (dt > _controller.ReplayInterval[1]))
            {
                timerReplay.Stop();
                DoChangeSpeed(0);
            }
        }

        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            // Stopping first makes this a single delayed redraw. Zooming in and back out leaves
            // the zoom, and _iZoom, where they were.
            timerRefresh.Stop();

            timeline.ZoomIn();
            timeline.Refresh();
            timeline.ZoomOut();
            timeline.Refresh();
        }

        #endregion Eventhandlers


        #region Internals

        private void RelocateToolbar()
        {
            Point p = this.PointToScreen(Point.Empty);
            // The toolbar is centered below the control in screen coordinates. With Width 400 and
            // a toolbar 200 wide, it starts 100 pixels right of the control's left edge.
            p.X += (Width - _frmToolbar.Width) / 2;
            p.Y += Height;
                        
            // If the toolbar would run past the working area's bottom edge, it opens above the
            // control instead.
            if ((p.Y + _frmToolbar.Height) > Screen.GetWorkingArea(p).Bottom)
            {
                // Example: for a control at screen Y 900 with Height 60, p.Y is 960. With a
                // toolbar 50 high and a working area ending at 1000, 1010 passes the edge, so p.Y
                // becomes 850 and the toolbar ends at the control's top.
                p.Y -= (Height + _frmToolbar.Height);
            }            

            _frmToolbar.Location = p;
        }

        private void RefresBtnToolbarImage()
        {
            // The arrow points up while the toolbar is open and down while it is closed, using the
            // hover image whenever the mouse is over the button.
            if (btnToolbar.ClientRectangle.Contains(btnToolbar.PointToClient(MousePosition)))
            {
                btnToolbar.Image = _frmToolbar.Visible ? Resources.toolBar_up_24_hover : Resources.toolBar_down_24_hover;
            }
            else
            {
                btnToolbar.Image = _frmToolbar.Visible ? Resources.toolBar_up_24_normal : Resources.toolBar_down_24_normal;
            }
        }

        private void DoToolbarCommand(TimelineToolbarItem item)
        {
            string sArg = "";

            switch (item)
            {
                case TimelineToolbarItem.BackFast:
                    // Once the rate is at or beyond 1000 in this direction, each click multiplies
                    // it tenfold; below that, the first click sets 1000. Example: from 100,
                    // repeated PlayFast gives 1000, 10000, 100000, with no upper bound. Because
                    // _iRate changes only when the callback arrives, two clicks before it both
                    // start from the old rate.
                    if (_iRate <= -1000)
                    {
                        DoChangeSpeed(_iRate * 10);
                    }
                    else
                    {
                        DoChangeSpeed(-1000);
                    }

                    break;

                case TimelineToolbarItem.Back:
                    DoChangeSpeed(-100);
                    break;

                case TimelineToolbarItem.Stop:
                    DoChangeSpeed(0);
                    break;

                case TimelineToolbarItem.Play:
                    DoChangeSpeed(100);
                    break;

                case TimelineToolbarItem.PlayFast:
                    if (_iRate >= 1000)
                    {
                        DoChangeSpeed(_iRate * 10);
                    }
                    else
                    {
                        DoChangeSpeed(1000);
                    }

                    break;


                case TimelineToolbarItem.ZoomIn:
                    // At the limit the command does nothing, also when the host sends it.
                    if (_iZoom == ciMaxZoom)
                        break;

                    timeline.ZoomIn();
                    _iZoom++;

                    // Example: from 10, one ZoomIn reaches 11 and disables the ZoomIn item.
                    // ZoomOut is re-enabled after every step in, since there is room to go back.
                    if (_iZoom == ciMaxZoom)
                    {
                        _frmToolbar.EnableZoomIn(false);
                    }

                    _frmToolbar.EnableZoomOut(true);
                    break;

                case TimelineToolbarItem.ZoomOut:
                    if (_iZoom == ciMinZoom)
                        break;

                    timeline.ZoomOut();
                    _iZoom--;

                    _frmToolbar.EnableZoomIn(true);

                    if (_iZoom == ciMinZoom)
                    {
                        _frmToolbar.EnableZoomOut(false);
                    }

                    break;

                case TimelineToolbarItem.PreviousFrame:
                    // Playback is stopped before stepping a single frame.
                    DoChangeSpeed(0);
                    ((IPlaybackController)timeline.PlaybackControler).Step(null, -1);

                    break;

                case TimelineToolbarItem.NextFrame:
                    DoChangeSpeed(0);
                    ((IPlaybackController)timeline.PlaybackControler).Step(null, 1);

                    break;

                case TimelineToolbarItem.Replay:
                    DateTime[] interval = _controller.ReplayInterval;

                    // A start of DateTime.MinValue counts as no stored interval. Nothing replays,
                    // but the command is still reported, with that start formatted as its
                    // argument.
                    if (interval[0] != DateTime.MinValue)
                    {
                        DoReplay(interval[0], interval[1]);
                    }

                    sArg = interval[0].ToString("dd.MM.yyyy HH:mm:ss");
                    break;
            }

            // Every command reaches the host here, including None and zoom commands ignored at a
            // limit.
            OnToolbarCommand(item, sArg);
        }

        private void DoReplay(DateTime dtStart, DateTime dtEnd)
        {
            // Restarting the timer after the seek puts its first check a full 1000 ms after the
            // jump.
            timerReplay.Stop();

            Time64 t = VSDKCommon.GetTime64(dtStart);
            ((IPlaybackController)timeline.PlaybackControler).Seek(t);

            timerReplay.Start();
            DoChangeSpeed(100);
        }

        private void DoChangeSpeed(int iRate)
        {
            // The request is compared with the confirmed rate, so asking for the current speed
            // sends nothing and leaves the flag clear.
            if (iRate == _iRate)
            {
                return;
            }

            _bSpeedChangeInvoked = true;
            ((IPlaybackController)timeline.PlaybackControler).Play(iRate);
        }

        private void OnSelectedTimeRangeChanged()
        {
            ComSelectedTimeRangeHandler handler = SelectedTimeRangeChanged;

            if (handler != null)
            {                
                // Exceptions from the host's handler are swallowed here, while exceptions from
                // SeekPerformed and ToolbarCommand handlers reach the caller.
                try
                {
                    handler();
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnSeekPerformed(DateTime dtSeek)
        {
            ComSeekPerformedHandler handler = SeekPerformed;

            if (handler != null)
            {
                handler(dtSeek.ToString("dd.MM.yyyy HH:mm:ss"));
            }
        }

        private void OnToolbarCommand(TimelineToolbarItem item, string arg)
        {
            ToolbarCommandHandler handler = ToolbarCommand;

            if (handler != null)
            {
                handler(item.ToString(),arg);
            }
        }

        #endregion Internals

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // The tooltip and both timers were created with components as their container, so
            // disposing it disposes them too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer sets PlaybackControler to null here, and the constructor replaces it after
        /// this call. The replay timer ticks every 1000 ms and the redraw timer every 5000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimelineControl));
            this.timeline = new Ixdalin.VideoSDK.Timeline.TLPanel();
            this.btnToolbar = new System.Windows.Forms.Button();
            this.ttToolbar = new System.Windows.Forms.ToolTip(this.components);
            this.timerReplay = new System.Windows.Forms.Timer(this.components);
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timeline
            // 
            resources.ApplyResources(this.timeline, "timeline");
            this.timeline.AccessibleRole = System.Windows.Forms.AccessibleRole.Slider;
            this.timeline.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.timeline.CameraAreaBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.timeline.CameraAreaTextColor = System.Drawing.Color.White;
            this.timeline.CameraAreaTextFont = new System.Drawing.Font("Arial", 8F);
            this.timeline.CameraAreaWidth = 80;
            this.timeline.CollapsedView = false;
            this.timeline.EnableSplitter = true;
            this.timeline.Filter = ((Ixdalin.VideoSDK.Timeline.MarkTypes)(32899));
            this.timeline.ForeColor = System.Drawing.Color.White;
            this.timeline.HairlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(172)))), ((int)(((byte)(0)))));
            this.timeline.HopFilter = ((Ixdalin.VideoSDK.Timeline.MarkTypes)(0));
            this.timeline.Name = "timeline";
            this.timeline.PlaybackControler = null;
            this.timeline.PreEventOffset = 0;
            this.timeline.ScaleBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.timeline.ScaleForeColor = System.Drawing.Color.White;
            this.timeline.ScaleTextColor = System.Drawing.Color.White;
            this.timeline.ScaleTextFont = new System.Drawing.Font("Arial", 8F);
            this.timeline.ScrollbarBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(66)))), ((int)(((byte)(69)))));
            this.timeline.SelectedLine = null;
            this.timeline.SplitterColor = System.Drawing.Color.White;
            this.timeline.SplitterWidth = 1;
            this.timeline.TimelineAreaBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(66)))), ((int)(((byte)(69)))));
            this.timeline.TimelineSearchFilter = ((Ixdalin.VideoSDK.Timeline.MarkTypes)(2));
            this.timeline.TimlineItemHeight = ((Ixdalin.VideoSDK.Timeline.Dimension)(1));
            this.timeline.TimlineItemMargin = ((Ixdalin.VideoSDK.Timeline.Dimension)(1));
            // 
            // btnToolbar
            // 
            this.btnToolbar.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnToolbar.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnToolbar, "btnToolbar");
            this.btnToolbar.Image = global::Ixdalin.VideoEngine.VSDKControls.Properties.Resources.toolBar_down_24_normal;
            this.btnToolbar.Name = "btnToolbar";
            this.ttToolbar.SetToolTip(this.btnToolbar, resources.GetString("btnToolbar.ToolTip"));
            this.btnToolbar.UseVisualStyleBackColor = true;
            this.btnToolbar.Click += new System.EventHandler(this.btnToolbar_Click);
            this.btnToolbar.MouseEnter += new System.EventHandler(this.btnToolbar_MouseEnter);
            this.btnToolbar.MouseLeave += new System.EventHandler(this.btnToolbar_MouseLeave);
            // 
            // ttToolbar
            // 
            this.ttToolbar.ShowAlways = true;
            // 
            // timerReplay
            // 
            this.timerReplay.Interval = 1000;
            this.timerReplay.Tick += new System.EventHandler(this.timerReplay_Tick);
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 5000;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // TimelineControl
            // 
            resources.ApplyResources(this, "$this");
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Slider;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.Controls.Add(this.btnToolbar);
            this.Controls.Add(this.timeline);
            this.Name = "TimelineControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
