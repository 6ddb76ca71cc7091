/*
 * Builds the time area, splitter and camera column around a line collection and an appearance
 * object that the constructor creates and hands to all three parts. Almost every member forwards
 * to the area, its scale or that appearance; the panel itself holds only the playback controller,
 * the pre-event offset and the state of a splitter drag. The panel answers TLDatabaseReader's
 * static PlaybackControlRequested with its current controller. It passes the area's selection,
 * seek and right-button press on to its own events, which are raised only while someone
 * subscribes. Dispose removes the handlers attached to the static reader event and the appearance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// The timeline control: the column of row names, the splitter and the time area with its
    /// ruler and scrollbar. It hands the lines, the playback controller, zoom, selection, search
    /// and seeking on to the time area, maps the appearance settings onto one TLAppearance shared
    /// by its parts, and raises the area's selection, seek and right-click as its own events.
    /// </summary>
    public class TLPanel : UserControl, ITimelinePanel, ICustomAppearance
    {
        /// <summary>
        /// Each of these is raised from an area handler further down, and only when it has
        /// subscribers.
        /// </summary>
        public event SelectedTimeRangeHandler SelectedTimeRangeChanged;
        public event TimelineMouseHandler RightMouseDown;
        public event SeekPerformedHandler SeekPerformed;

        private Container components;
        private TLAppearance m_tlAppearance;
        private TLLineCollection m_lines;
        private TLArea m_area;
        private TLSplitter m_splitter;
        private TLCameraArea m_cameraArea;
        private PlaybackController m_playbackController;
        private int m_preEventOffset;
        /// <summary>
        /// Pointer X inside the splitter at the press, and whether that press began a drag; both
        /// hold only from MouseDown to MouseUp.
        /// </summary>
        private int m_splitterMouseDownX;
        private bool m_splitterDragging = false;

        public TLPanel()
        {
            this.components = new Container();
            this.m_tlAppearance = new TLAppearance();
            this.m_lines = new TLLineCollection();
            // The area is built on the very collection that Lines returns, so lines a host adds
            // there reach the area without further copying.
            this.m_area = new TLArea(this.m_lines, this.m_tlAppearance);
            this.m_area.Dock = DockStyle.Fill;
            this.m_splitter = new TLSplitter(this.m_tlAppearance);
            this.m_splitter.Dock = DockStyle.Left;
            // The column and the area know each other: the column receives the area here, and the
            // area receives the column two lines below.
            this.m_cameraArea = new TLCameraArea(this.m_area, this.m_tlAppearance);
            this.m_cameraArea.Dock = DockStyle.Left;
            this.m_area.CameraArea = this.m_cameraArea;
            // WinForms docks the last-added control first, so the camera column ends up at the far
            // left, the splitter beside it, and the area, added first with Fill, takes the space
            // that remains.
            this.Controls.Add(this.m_area);
            this.Controls.Add(this.m_splitter);
            this.Controls.Add(this.m_cameraArea);

            // The area's MouseDown serves only for right-button presses, while the splitter's
            // three mouse events together drive the width of the camera column.
            this.m_area.SelectionChanged += new TLArea.SelectionChangedEvent(this.m_area_SelectionChanged);
            this.m_area.SeekPerformed += new TLArea.SeekPerformedEvent(this.m_area_SeekPerformed);
            this.m_area.MouseDown += new MouseEventHandler(this.m_area_MouseDown);
            this.m_splitter.MouseDown += new MouseEventHandler(this.m_splitter_MouseDown);
            this.m_splitter.MouseMove += new MouseEventHandler(this.m_splitter_MouseMove);
            this.m_splitter.MouseUp += new MouseEventHandler(this.m_splitter_MouseUp);
            this.m_tlAppearance.AppearanceChanged += new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
            // The static event holds a reference to this panel until Dispose removes the handler.
            TLDatabaseReader.PlaybackControlRequested += new TLDatabaseReader.PlaybackControlRequestedEvent(this.TLDatabaseReader_PlaybackControlRequested);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method.
                TLDatabaseReader.PlaybackControlRequested -= new TLDatabaseReader.PlaybackControlRequestedEvent(this.TLDatabaseReader_PlaybackControlRequested);
                this.m_tlAppearance.AppearanceChanged -= new TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region ITimelinePanel

        /// <summary>
        /// Returns the collection itself, not a copy.
        /// </summary>
        public ILineCollection Lines
        {
            get { return this.m_lines; }
        }

        /// <summary>
        /// The controller that seeks, plays and steps; the time area and the hop search follow its
        /// playback time.
        /// </summary>
        public PlaybackController PlaybackControler
        {
            get { return this.m_playbackController; }
            set
            {
                // The same controller goes to the panel, the area and TLHopSearch; TLHopSearch is
                // set through its type, so it keeps whichever controller any panel set last.
                this.m_playbackController = value;
                this.m_area.PlaybackController = value;
                TLHopSearch.PlaybackController = value;
            }
        }

        public ITimeInterval SelectedTimeRange
        {
            get
            {
                DateTime start = this.m_area.SelectionStart;
                DateTime end = this.m_area.SelectionEnd;
                // The area may hold the end before the start, so the bounds are swapped when
                // needed: a selection from 14:00 back to 13:00 comes out as 13:00 to 14:00.
                return start < end ? new TimeInterval64(start, end) : new TimeInterval64(end, start);
            }
            set
            {
                // The bounds are stored as given, without ordering, start before end.
                this.m_area.SelectionStart = value.Start.UTC;
                this.m_area.SelectionEnd = value.End.UTC;
            }
        }

        public ILine SelectedLine
        {
            get { return this.m_cameraArea.SelectedLine; }
            set { this.m_cameraArea.SelectedLine = value; }
        }

        public bool CollapsedView
        {
            get { return this.m_area.Collapsed; }
            set { this.m_area.Collapsed = value; }
        }

        public MarkTypes Filter
        {
            get { return this.m_tlAppearance.Filter; }
            set { this.m_tlAppearance.Filter = value; }
        }

        public MarkTypes TimelineSearchFilter
        {
            get { return this.m_tlAppearance.TimelineSearchFilter; }
            set { this.m_tlAppearance.TimelineSearchFilter = value; }
        }

        public void StartSearch(MarkTypes type, bool intern)
        {
            this.m_area.SearchStart(type, intern);
        }

        public void StopSearch()
        {
            this.m_area.SearchStop();
        }

        public void SetSearchProgress(int progress, bool paintDirectionIsForward)
        {
            this.m_area.SearchProgress(progress, paintDirectionIsForward);
        }

        public void SetZoom(ZoomSteps range)
        {
            this.m_area.TimelineScale.SetZoom(range);
        }

        /// <summary>
        /// The visible range. Setting it, even to the same range, searches the recordings again.
        /// </summary>
        public ITimeInterval Zoom
        {
            // Read from the area's current range each time, so a zoom made by the scale shows at
            // once.
            get { return new TimeInterval64(this.m_area.Range.begin, this.m_area.Range.end); }
            set { this.m_area.TimelineScale.SetRange(value.Start.UTC, value.End.UTC, true); }
        }

        public void ZoomIn()
        {
            this.m_area.TimelineScale.ZoomIn();
        }

        public void ZoomOut()
        {
            this.m_area.TimelineScale.ZoomOut();
        }

        public void SeekPreviousMark(MarkTypes mark)
        {
            this.m_area.SeekPreviousMark(mark);
        }

        public void SeekNextMark(MarkTypes mark)
        {
            this.m_area.SeekNextMark(mark);
        }

        public MarkTypes HopFilter
        {
            get { return this.m_area.HopFilter; }
            set { this.m_area.HopFilter = value; }
        }

        public int PreEventOffset
        {
            get { return this.m_preEventOffset; }
            set { this.m_preEventOffset = value; }
        }

        public void SetMarkColor(MarkTypes type, Color color)
        {
            // Only the single values listed here set a colour; a combined value or an unlisted one
            // such as Accentuation matches no case and changes nothing. ProgressBar sets the
            // progress colour, not a mark colour.
            switch (type)
            {
                case MarkTypes.NoRecording: this.m_tlAppearance.MarkColorNoRecording = color; break;
                case MarkTypes.NormalRecording: this.m_tlAppearance.MarkColorNormalRecording = color; break;
                case MarkTypes.MotionRecording: this.m_tlAppearance.MarkColorMotionRecording = color; break;
                case MarkTypes.VideoLossRecording: this.m_tlAppearance.MarkColorVideoLossRecording = color; break;
                case MarkTypes.Audio: this.m_tlAppearance.MarkColorAudio = color; break;
                case MarkTypes.AtmPos: this.m_tlAppearance.MarkColorAtmPos = color; break;
                case MarkTypes.Bookmark: this.m_tlAppearance.MarkColorBookmark = color; break;
                case MarkTypes.AudioGraph: this.m_tlAppearance.MarkColorAudioGraph = color; break;
                case MarkTypes.MotionGraph: this.m_tlAppearance.MarkColorMotionGraph = color; break;
                case MarkTypes.VcaGraph: this.m_tlAppearance.MarkColorVcaGraph = color; break;
                case MarkTypes.Protected: this.m_tlAppearance.MarkColorProtected = color; break;
                case MarkTypes.Clipmark: this.m_tlAppearance.MarkColorClipmark = color; break;
                case MarkTypes.Selection: this.m_tlAppearance.MarkColorSelection = color; break;
                case MarkTypes.InputAlarmRecording: this.m_tlAppearance.MarkColorInputAlarmRecording = color; break;
                case MarkTypes.ProgressBar: this.m_tlAppearance.ProgressColor = color; break;
                case MarkTypes.Offline: this.m_tlAppearance.MarkColorOffline = color; break;
            }
        }

        #endregion

        #region ICustomAppearance

        public Color ScrollbarBackColor
        {
            get { return this.m_tlAppearance.ScrollbarBackColor; }
            set { this.m_tlAppearance.ScrollbarBackColor = value; }
        }

        public void SetScrollbarElement(ScrollbarElements element, Bitmap bitmap)
        {
            // The bitmap is stored before the static announcement, so anything reacting to it
            // finds the new image.
            this.m_tlAppearance.ScrollbarElements[element] = bitmap;
            TLAppearance.ThrowScrollbarImagesChanged();
        }

        public bool EnableSplitter
        {
            get { return this.m_tlAppearance.SplitterEnabled; }
            set { this.m_tlAppearance.SplitterEnabled = value; }
        }

        public Color SplitterColor
        {
            get { return this.m_tlAppearance.SplitterColor; }
            set { this.m_tlAppearance.SplitterColor = value; }
        }

        public int SplitterWidth
        {
            get { return this.m_tlAppearance.SplitterWidth; }
            set { this.m_tlAppearance.SplitterWidth = value; }
        }

        public int CameraAreaWidth
        {
            get { return this.m_tlAppearance.DeviceAreaWidth; }
            // The splitter drag writes this same DeviceAreaWidth, so a width set by the host and
            // one set by dragging go through the same value.
            set { this.m_tlAppearance.DeviceAreaWidth = value; }
        }

        public Color CameraAreaBackColor
        {
            get { return this.m_tlAppearance.CameraAreaBackColor; }
            set { this.m_tlAppearance.CameraAreaBackColor = value; }
        }

        public Font CameraAreaTextFont
        {
            get { return this.m_tlAppearance.CameraAreaTextFont; }
            set { this.m_tlAppearance.CameraAreaTextFont = value; }
        }

        public Color CameraAreaTextColor
        {
            get { return this.m_tlAppearance.CameraAreaTextColor; }
            set { this.m_tlAppearance.CameraAreaTextColor = value; }
        }

        public Color ScaleBackColor
        {
            get { return this.m_tlAppearance.ScaleBackColor; }
            set { this.m_tlAppearance.ScaleBackColor = value; }
        }

        public Color ScaleForeColor
        {
            get { return this.m_tlAppearance.ScaleForeColor; }
            set { this.m_tlAppearance.ScaleForeColor = value; }
        }

        public Font ScaleTextFont
        {
            get { return this.m_tlAppearance.ScaleTextFont; }
            set { this.m_tlAppearance.ScaleTextFont = value; }
        }

        public Color ScaleTextColor
        {
            get { return this.m_tlAppearance.ScaleTextColor; }
            set { this.m_tlAppearance.ScaleTextColor = value; }
        }

        public Color TimelineAreaBackColor
        {
            get { return this.m_tlAppearance.TimelineAreaBackColor; }
            set { this.m_tlAppearance.TimelineAreaBackColor = value; }
        }

        public Dimension TimlineItemHeight
        {
            get { return this.m_tlAppearance.TimlineItemHeightDimension; }
            set { this.m_tlAppearance.TimlineItemHeightDimension = value; }
        }

        public Dimension TimlineItemMargin
        {
            get { return this.m_tlAppearance.TimlineItemMarginDimension; }
            set { this.m_tlAppearance.TimlineItemMarginDimension = value; }
        }

        public Color HairlineColor
        {
            get { return this.m_tlAppearance.HairlineColor; }
            set { this.m_tlAppearance.HairlineColor = value; }
        }

        #endregion

        /// <summary>
        /// The time area, for hosts in this assembly and the tests.
        /// </summary>
        internal TLArea Area
        {
            get { return this.m_area; }
        }

        private PlaybackController TLDatabaseReader_PlaybackControlRequested()
        {
            // Returns null until PlaybackControler has been set.
            return this.m_playbackController;
        }

        private void m_area_SelectionChanged(DateTime startTimeUTC, DateTime endTimeUTC)
        {
            if (this.SelectedTimeRangeChanged != null)
            {
                // The bounds are passed in the order the area gives them; unlike
                // SelectedTimeRange, they are not swapped.
                this.SelectedTimeRangeChanged(new TimeInterval64(startTimeUTC, endTimeUTC));
            }
        }

        private void m_area_SeekPerformed(Time64 seek)
        {
            if (this.SeekPerformed != null)
            {
                this.SeekPerformed(seek);
            }
        }

        /// <summary>
        /// The area has gathered what lies under the pointer before it raises MouseDown.
        /// </summary>
        private void m_area_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the right button is reported; the location passed on is e.Location, relative to
            // the area.
            if (e.Button == MouseButtons.Right && this.RightMouseDown != null)
            {
                this.RightMouseDown(this.m_area.HoveredLine, this.m_area.HoveredPosition, this.m_area.HoveredMarks, this.m_area.HoveredMarkText, e.Location);
            }
        }

        private void m_splitter_MouseDown(object sender, MouseEventArgs e)
        {
            // A drag starts only with the left button while the splitter is enabled; the press X,
            // in the splitter's own coordinates, is kept in any case.
            this.m_splitterDragging = e.Button == MouseButtons.Left && this.m_tlAppearance.SplitterEnabled;
            this.m_splitterMouseDownX = e.X;
        }

        /// <summary>
        /// The splitter moves with the camera column, so the pointer's distance from where it was
        /// pressed is the width still to add.
        /// </summary>
        private void m_splitter_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.m_splitterDragging && e.X != this.m_splitterMouseDownX)
            {
                // Example: the column is 150 wide and the splitter was pressed at x 3; a move to x
                // 10 asks for 157. A move with unchanged X is skipped, and Math.Max stops a drag
                // far to the left from asking for a negative width.
                this.m_tlAppearance.DeviceAreaWidth = Math.Max(0, this.m_cameraArea.Width + e.X - this.m_splitterMouseDownX);
            }
        }

        private void m_splitter_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the drag, even one that never began it.
            this.m_splitterDragging = false;
        }

        private void m_tlAppearance_AppearanceChanged(TLAppearance appearance)
        {
            // The cursor is set again on every appearance change, whichever setting changed.
            this.m_splitter.Cursor = appearance.SplitterEnabled ? Cursors.VSplit : Cursors.Default;
        }
    }
}
