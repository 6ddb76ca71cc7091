/*
 * Draws a stack of timeline rows under a scale control, with a playback position line and a
 * mouse-drawn time selection, and turns clicks, drags and wheel turns into seek, play-speed and
 * frame-step calls on a PlaybackController. Lines added to or removed from the source line
 * collection become TLItem rows: one row per line, or a single merged row when collapsed. Changes
 * that arrive while SupendingLayout is true are queued and replayed when it is cleared. Playback
 * time events move the scale position and feed hop mode, which caches time borders around marks
 * matching HopFilter and seeks across stretches without such marks. Mark searches scan both each
 * line's Marks and each track reader's HopBuffer. tlItems is the lock for row changes and
 * painting, and several paths replace it with a new collection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// Derives from Panel with the scale docked at the top and the scrollbar docked at the right.
    /// Every row is drawn starting at scale.Height, and the scrollbar Value is the index of the
    /// first row drawn. Rows are TLItem objects built from the ILine entries of the collection
    /// passed to the constructor.
    /// </summary>
    internal class TLArea : Panel
    {
        /// <summary>
        /// Held by OnPaint around all drawing and by UpdateAppearance while the provider rebuilds
        /// its brushes, so a repaint never runs during a provider update. OnPaint takes this lock
        /// before the tlItems lock.
        /// </summary>
        private object m_updateAppearanceLock = new object();

        /// <summary>
        /// Both selection setters and OnMouseUp raise this with the earlier time first. The
        /// clearing call in OnMouseUp passes selectionStart and selectionEnd as stored.
        /// </summary>
        public event SelectionChangedEvent SelectionChanged;
        /// <summary>
        /// Raised by Seek after the controller seek, with the time sent to the controller; that
        /// time has its milliseconds cut off when the visible range exceeds five minutes.
        /// </summary>
        public event SeekPerformedEvent SeekPerformed;

        public delegate void SelectionChangedEvent(System.DateTime startTimeUTC, System.DateTime endTimeUTC);

        public delegate void SeekPerformedEvent(Time64 Seek);

        private Container components;

        private Ixdalin.VideoSDK.MediaDatabase.PlaybackController m_playbackController;

        private TLAppearance m_tlAppearance;
        private TLAppearanceProvider m_tlAppearanceProvider;

        /// <summary>
        /// Child control docked on top. It converts between pixel x and time (toX, toTime) and
        /// holds the playback Position drawn as the hairline. Its Height is the top offset of the
        /// first row.
        /// </summary>
        private TLScale scale;
        /// <summary>
        /// Its Value is the index of the first row painted. Its Maximum is set to the row count
        /// minus one whenever rows are added, removed or regrouped.
        /// </summary>
        private TLVScrollbar scrollbar;
        /// <summary>
        /// Source lines passed to the constructor. Its CollectionChanged event creates and removes
        /// rows, and its order decides row order after SupendingLayout is cleared.
        /// </summary>
        private TLLineCollection lines;
        /// <summary>
        /// When true, all lines share one TLItem row; when false, each line has its own row.
        /// </summary>
        private bool collapsed;

        /// <summary>
        /// Rows shown in the area; each TLItem holds one line, or all lines when collapsed. The
        /// object is also the lock for row changes and painting. The Collapsed setter,
        /// SupendingLayout_UpdateTLItmes and the collapsed Add path replace it with a new
        /// collection.
        /// </summary>
        private Ixdalin.VideoSDK.Timeline.TLItemCollection tlItems;
        private TLCameraArea cameraArea;

        /// <summary>
        /// Last pointer position, written on every mouse move and on right-button press.
        /// HoveredLine and HoveredPosition read it under mouseLock.
        /// </summary>
        private int mouseY;
        private int mouseX;
        /// <summary>
        /// X of the last left-button press. A drag must move more than 5 pixels from it before
        /// selection mode turns on.
        /// </summary>
        private int mouseXSelection;
        /// <summary>
        /// True from a left-button press until any button is released. While it is true, mouse
        /// moves seek the player.
        /// </summary>
        private bool mouseDown;

        /// <summary>
        /// Filled on right-button press with Bookmark bits for bookmarks within 3 pixels of the
        /// click, plus the Selection bit when the click lies inside the selection.
        /// </summary>
        private MarkTypes hoveredMarks = MarkTypes.No;
        private string hoveredMarkText = "";
        /// <summary>
        /// Start time of the last bookmark matched by the right-button hit test. HoveredPosition
        /// returns it while the Bookmark bit is set.
        /// </summary>
        private Time64 hoveredPositionMouseDown = Time.CreateInstance();
        private object mouseLock = new object();

        /// <summary>
        /// Selection ends as set by the mouse or the setters. Start may lie after end, so every
        /// reader orders the pair before use. Both start at the same value, which means no
        /// selection.
        /// </summary>
        private DateTime selectionStart = DateTime.Now;
        private DateTime selectionEnd = DateTime.Now;
        /// <summary>
        /// True once a drag has passed the 5-pixel threshold or a setter left start and end
        /// different. It gates selection drawing, the slice fill and the edge-drag cursor.
        /// </summary>
        private bool selectionModeActive = false;
        /// <summary>
        /// Set by a button-free mouse move when the pointer is within 5 pixels of that selection
        /// edge. A following press and drag then moves only that edge.
        /// </summary>
        private bool selectionStartHovered = false;
        private bool selectionEndHovered = false;
        /// <summary>
        /// Armed when a mouse-up reports a non-empty selection. A later click that collapses the
        /// selection then reports the change once and disarms it.
        /// </summary>
        private bool throwDeselectEvent = false;

        /// <summary>
        /// While searchStarted is true, mouse selection is off and the progress overlay is drawn.
        /// searchProgress is a percentage from 0 to 100.
        /// </summary>
        private bool searchStarted = false;
        private int searchProgress = 0;
        private bool searchProgressDirectionIsForward = true;
        /// <summary>
        /// When true, progress is the average of the rows' Progress values, computed in OnPaint.
        /// When false, it comes only from SearchProgress calls.
        /// </summary>
        private bool searchIntern = true;

        /// <summary>
        /// Set when a drag-seek starts during playback. The speed before the drag is kept in
        /// m_scratchBeforeSpeed and replayed on left-button release.
        /// </summary>
        private bool m_scratchSpeedHandlingOn = false;
        private int m_scratchBeforeSpeed = 16;

        /// <summary>
        /// Last rate reported by the controller's PlaybackSpeed event; the wheel also writes it
        /// when it reverses direction. Zero makes the wheel step frames, and the sign picks the hop
        /// direction in CheckHopMode.
        /// </summary>
        private int m_playbackSpeed = 0;
        /// <summary>
        /// lastValidTime is the target of the last mark seek, and lastSearch is the moment of the
        /// last SeekNextMark or SeekPreviousMark call. A repeated call within 2 seconds starts from
        /// lastValidTime instead of the scale position.
        /// </summary>
        private DateTime lastValidTime = DateTime.Now;
        private DateTime lastSearch = DateTime.Now;
        /// <summary>
        /// m_hopFilter is the setting behind HopFilter. m_hopFilterWork is the copy CheckHopMode
        /// takes at its start, which the border scans then read.
        /// </summary>
        private MarkTypes m_hopFilter = MarkTypes.No;
        private MarkTypes m_hopFilterWork = MarkTypes.No;
        private object m_hopFilterLock = new object();
        /// <summary>
        /// Hop-mode cache. m_minHopTime and m_maxHopTime bound the run of overlapping matching
        /// marks around the position. The Jump pair holds the nearest matching mark end before that
        /// run and the nearest start after it, and the Init pair keeps the Jump pair's starting
        /// values. Each DateTime has a Ms2000 twin from Time.getms2000, which the comparisons use.
        /// A min five years ahead and a max five years back make the span empty.
        /// </summary>
        private DateTime m_minHopTime = DateTime.Now.AddYears(5);
        private DateTime m_maxHopTime = DateTime.Now.AddYears(-5);
        private DateTime m_minHopTimeJump = DateTime.Now.AddYears(5);
        private DateTime m_maxHopTimeJump = DateTime.Now.AddYears(-5);
        private DateTime m_minHopTimeJumpInit = DateTime.Now.AddYears(5);
        private DateTime m_maxHopTimeJumpInit = DateTime.Now.AddYears(-5);
        private ulong m_minHopTimeMs2000 = 0;
        private ulong m_maxHopTimeMs2000 = 0;
        private ulong m_minHopTimeJumpMs2000 = 0;
        private ulong m_maxHopTimeJumpMs2000 = 0;
        private ulong m_minHopTimeJumpInitMs2000 = 0;
        private ulong m_maxHopTimeJumpInitMs2000 = 0;
        /// <summary>
        /// Set by the first CheckHopMode after a reset, so the borders are computed at most once
        /// until ResetHopValue clears it.
        /// </summary>
        private bool m_hopDataChecked = false;

        /// <summary>
        /// While true, line collection changes are stored in m_LineCollectionChangedQueue instead
        /// of being applied. Clearing SupendingLayout replays them in arrival order.
        /// </summary>
        private bool m_supendingLayout = false;
        private ArrayList m_LineCollectionChangedQueue = new ArrayList();

        /// <summary>
        /// X where the last drag seek happened. A held button must move more than 2 pixels from it
        /// to seek again.
        /// </summary>
        private int m_lastMouseDownPosX;
        /// <summary>
        /// Time of the last left-button press. A press less than 100 ms after it does not seek.
        /// </summary>
        private DateTime m_lastMouseDown = DateTime.Now;
        private bool firstNextFrame = true;

        /// <summary>
        /// One queued line change, holding the action and the line, kept for replay when layout
        /// suspension ends.
        /// </summary>
        private class LineCollectionChangedItem
        {
            private Ixdalin.VideoSDK.Timeline.TLLineCollection.Action m_action;
            private ILine m_line;
            public Ixdalin.VideoSDK.Timeline.TLLineCollection.Action Action
            {
                get
                {
                    return this.m_action;
                }
            }
            public ILine Line
            {
                get
                {
                    return this.m_line;
                }
            }
            public LineCollectionChangedItem(Ixdalin.VideoSDK.Timeline.TLLineCollection.Action action, ILine line)
            {
                this.m_action = action;
                this.m_line = line;
            }
        }

        /// <summary>
        /// Returns the same collection as Timelines. A caller that keeps the reference keeps the
        /// old collection after tlItems is replaced.
        /// </summary>
        public Ixdalin.VideoSDK.Timeline.TLItemCollection TLItmes
        {
            get
            {
                return this.tlItems;
            }
        }

        /// <summary>
        /// The controller that seeks, plays and steps; its playback time moves the position and
        /// drives the hop mode, and its speed decides the wheel and the hop direction.
        /// </summary>
        public PlaybackController PlaybackController
        {
            get
            {
                return this.m_playbackController;
            }
            set
            {
                // Detaches from the old controller first, so its time and speed events stop
                // reaching this area. A null value only detaches; Dispose uses that.
                if (this.m_playbackController != null)
                {
                    this.m_playbackController.PlaybackTime -= new Ixdalin.VideoSDK.GCALib._IPlaybackControllerEvents_PlaybackTimeEventHandler(this.PlaybackController_PlaybackTime);
                    this.m_playbackController.PlaybackSpeed -= new Ixdalin.VideoSDK.GCALib._IPlaybackControllerEvents_PlaybackSpeedEventHandler(this.PlaybackController_PlaybackSpeed);
                }
                this.m_playbackController = value;
                if (value != null)
                {
                    value.PlaybackTime += new Ixdalin.VideoSDK.GCALib._IPlaybackControllerEvents_PlaybackTimeEventHandler(this.PlaybackController_PlaybackTime);
                    value.PlaybackSpeed += new Ixdalin.VideoSDK.GCALib._IPlaybackControllerEvents_PlaybackSpeedEventHandler(this.PlaybackController_PlaybackSpeed);
                }
            }
        }

        public TLAppearanceProvider TLAppearanceProvider
        {
            get
            {
                return this.m_tlAppearanceProvider;
            }
        }
        public bool SupendingLayout
        {
            set
            {
                this.m_supendingLayout = value;

                // Clearing the flag replays queued changes through lines_CollectionChanged.
                // m_supendingLayout is already false at that point, so the replay applies them
                // instead of queueing them again. Setting true only stores the flag.
                if (value == false)
                {
                    lock (m_LineCollectionChangedQueue)
                    {
                        // Items are taken from the front and removed one at a time. In expanded
                        // mode a queue of Add A, Add B, Remove A is applied in that order and
                        // leaves only B's row.
                        while (this.m_LineCollectionChangedQueue.Count > 0)
                        {
                            this.lines_CollectionChanged(((Ixdalin.VideoSDK.Timeline.TLArea.LineCollectionChangedItem)this.m_LineCollectionChangedQueue[0]).Action, ((Ixdalin.VideoSDK.Timeline.TLArea.LineCollectionChangedItem)this.m_LineCollectionChangedQueue[0]).Line);
                            this.m_LineCollectionChangedQueue.RemoveAt(0);
                        }
                    }

                    // After the replay, rows are put in the order of the source lines.
                    SupendingLayout_UpdateTLItmes();
                    
                }
            }
            get
            {
                return this.m_supendingLayout;
            }
        }

        public MarkTypes HopFilter
        {
            set
            {
                // Also pushes the value to TLHopSearch.HopFilter, which is reached through the
                // type name and so is shared rather than per area. The lock pairs with the getter,
                // which CheckHopMode calls on every playback time event.
                lock (this.m_hopFilterLock)
                {
                    this.m_hopFilter = value;
                    TLHopSearch.HopFilter = value;
                }
            }
            get
            {
                MarkTypes markTypes;
                lock (this.m_hopFilterLock)
                {
                    markTypes = this.m_hopFilter;
                }
                return markTypes;
            }
        }
        public DateTime SelectionStart
        {
            get
            {
                return this.selectionStart;
            }
            set
            {
                // Recomputes selection mode from the new pair and reports the ordered pair. It
                // then rebuilds every line's selected recording slices and repaints.
                // FillSelectedSlices reads the getters, so it does not re-enter this setter.
                this.selectionStart = value;
                if (this.selectionStart != this.selectionEnd)
                {
                    this.selectionModeActive = true;
                }
                else
                {
                    this.selectionModeActive = false;
                }
                if (this.SelectionChanged != null)
                {
                    if (this.selectionStart < this.selectionEnd)
                    {
                        this.SelectionChanged(this.selectionStart, this.selectionEnd);
                    }
                    else
                    {
                        this.SelectionChanged(this.selectionEnd, this.selectionStart);
                    }
                }

                ClearSelectedSlices();
                if (this.selectionModeActive)
                {
                    FillSelectedSlices();
                }
                this.Invalidate();
            }
        }
        public DateTime SelectionEnd
        {
            get
            {
                return this.selectionEnd;
            }
            set
            {
                // Same steps as SelectionStart, applied to the end. With start 10:05 and end set
                // to 10:00, SelectionChanged receives 10:00 then 10:05.
                this.selectionEnd = value;
                if (this.selectionStart != this.selectionEnd)
                {
                    this.selectionModeActive = true;
                }
                else
                {
                    this.selectionModeActive = false;
                }
                if (this.SelectionChanged != null)
                {
                    if (this.selectionStart < this.selectionEnd)
                    {
                        this.SelectionChanged(this.selectionStart, this.selectionEnd);
                    }
                    else
                    {
                        this.SelectionChanged(this.selectionEnd, this.selectionStart);
                    }
                }
                ClearSelectedSlices();
                if (this.selectionModeActive)
                {
                    FillSelectedSlices();
                }
            }
        }
        public MarkTypes HoveredMarks
        {
            get
            {
                return this.hoveredMarks;
            }
        }
        public string HoveredMarkText
        {
            get
            {
                // Returns the text of the last bookmark matched on right-button press only while
                // the Bookmark bit is set; otherwise it returns an empty string.
                if ((this.hoveredMarks & MarkTypes.Bookmark) == MarkTypes.Bookmark)
                {
                    return this.hoveredMarkText;
                }
                return "";
            }
        }

        public Time64 HoveredPosition
        {
            get
            {
                Time64 time64;
                // With a bookmark hovered, returns that bookmark's start. Otherwise it converts
                // the current mouse x to a time through the scale.
                if ((this.hoveredMarks & MarkTypes.Bookmark) == MarkTypes.Bookmark)
                {
                    time64 = this.hoveredPositionMouseDown;
                }
                else
                {
                    lock (this.mouseLock)
                    {
                        DateTime toTime = this.TimelineScale.toTime(this.mouseX);
                        time64 = Time.CreateInstance();
                        time64.UTC = toTime;
                    }
                }
                return time64;
            }
        }

        public ILineCollection HoveredLine
        {
            get
            {
                ILineCollection result;
                // Takes the tlItems lock and refreshes every line's selected slices before finding
                // the row.
                lock (this.tlItems)
                {
                    this.FillSelectedSlices();
                    // A collapsed area returns the source collection itself. Otherwise the result
                    // is a new collection holding the first line of the row under mouseY, or an
                    // empty collection.
                    if (this.collapsed)
                    {
                        result = this.lines;
                    }
                    else
                    {
                        bool rowFound = false;
                        int i;
                        lock (this.mouseLock)
                        {
                            // Walks the rows, summing m_height from below the scale. Example:
                            // scale height 20 and rows 30 high; mouseY 55 fails row 0 (20 to 49),
                            // rowTop becomes 50, and row 1 (50 to 79) matches.
                            int rowTop = this.scale.Height;
                            for (i = 0; i < this.tlItems.Count; i++)
                            {
                                if (rowTop <= this.mouseY && this.mouseY < this.tlItems[i].m_height + rowTop)
                                {
                                    rowFound = true;
                                    break;
                                }
                                // Stops at the last row without adding its height, so i stays a
                                // valid index when no row matches.
                                if (i == this.tlItems.Count - 1)
                                {
                                    break;
                                }
                                rowTop += this.tlItems[i].m_height;
                            }
                        }
                        if (rowFound)
                        {
                            result = new TLLineCollection(this.tlItems[i].FirstLine);
                        }
                        else
                        {
                            result = new TLLineCollection();
                        }
                    }
                }
                return result;
            }
        }

        public TLCameraArea CameraArea
        {
            get
            {
                return this.cameraArea;
            }
            set
            {
                this.cameraArea = value;
            }
        }
        public TimeInterval Range
        {
            get
            {
                // Seek uses its Length to decide whether to drop milliseconds.
                return this.scale.ActualRange;
            }
        }
        public bool Collapsed
        {
            get
            {
                return this.collapsed;
            }
            set
            {
                // The flag is stored even when no regrouping follows. Collapsing needs at least
                // two rows and expanding needs exactly one; any other count leaves the rows as
                // they are.
                this.collapsed = value;
                if (this.tlItems == null)
                {
                    return;
                }
                if (value && this.tlItems.Count < 2)
                {
                    return;
                }
                if (!value && this.tlItems.Count != 1)
                {
                    return;
                }
                lock (this.tlItems)
                {
                    TLItemCollection tLItemCollection = new TLItemCollection();
                    // Collapsing gathers every line of every row, in row order, into one new
                    // TLItem; expanding gives each line its own new TLItem. Example: three
                    // single-line rows collapse into one row of three lines, and the scrollbar
                    // Maximum becomes 0.
                    if (value)
                    {
                        TLLineCollection tLLineCollection = new TLLineCollection();
                        for (int i = 0; i < this.tlItems.Count; i++)
                        {
                            for (int j = 0; j < this.tlItems[i].lines.Count; j++)
                            {
                                tLLineCollection.Add(this.tlItems[i].lines[j]);
                            }
                        }
                        tLItemCollection.Add(new TLItem(tLLineCollection, this));
                    }
                    else
                    {
                        for (int k = 0; k < this.tlItems.Count; k++)
                        {
                            for (int l = 0; l < this.tlItems[k].lines.Count; l++)
                            {
                                tLItemCollection.Add(new TLItem(new TLLineCollection(this.tlItems[k].lines[l]), this));
                            }
                        }
                    }
                    // tlItems is replaced while the lock on the old collection is held.
                    this.tlItems = tLItemCollection;
                }
                // The scrollbar range follows the new row count, and FitTimeLineItems scrolls up
                // if the rows no longer reach the bottom.
                this.scrollbar.Maximum = this.tlItems.Count - 1;
                this.FitTimeLineItems();
                if (this.CameraArea != null)
                {
                    this.CameraArea.Invalidate();
                }
            }
        }
        public TLScale TimelineScale
        {
            get
            {
                return this.scale;
            }
        }
        public TLVScrollbar TimelineScrollbar
        {
            get
            {
                return this.scrollbar;
            }
        }
        public TLItemCollection Timelines
        {
            get
            {
                return this.tlItems;
            }
        }
        public TLArea(TLLineCollection lines, TLAppearance appearance)
        {
            // Provider brushes are built from the appearance before any child control exists. They
            // are rebuilt whenever the appearance raises AppearanceChanged.
            this.m_tlAppearance = appearance;
            this.m_tlAppearance.AppearanceChanged += new TLAppearance.AppearanceChangedEvent(m_tlAppearance_AppearanceChanged);
            this.m_tlAppearanceProvider = new TLAppearanceProvider();
            this.UpdateAppearance(appearance);
            this.InitializeComponent();
            // User painting with double buffering sends all drawing through OnPaint. UserMouse
            // makes the control handle mouse input itself.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserMouse, true);
            this.scrollbar = new TLVScrollbar(this, appearance);
            this.scrollbar.Dock = DockStyle.Right;
            // The range stays 0 to 0 until rows exist; lines_CollectionChanged and Collapsed then
            // set Maximum to the row count minus one.
            this.scrollbar.Maximum = 0;
            this.scrollbar.Minimum = 0;
            this.scrollbar.Value = 0;
            this.scrollbar.ValueChanged += new EventHandler(this.scrollbar_ValueChanged);
            this.Controls.Add(this.scrollbar);
            this.scale = new TLScale(this, appearance);
            this.scale.Dock = DockStyle.Top;
            this.scale.Scroll += new TLScale.ScrollEvent(scale_Scroll);
            this.Controls.Add(this.scale);
            this.lines = lines;
            // Rows are created only from later CollectionChanged events, so lines already in the
            // collection at this point get no row here.
            this.lines.CollectionChanged += new TLLineCollection.CollectionChangedEvent(this.lines_CollectionChanged);
            // TLDatabaseReader.DataChanged, TLHopSearch.HopSearchFinished and
            // TLLine.MarkDataChanged are reached through type names, so they are shared events.
            // Dispose removes these handlers again; otherwise the shared events would keep calling
            // a disposed control.
            TLDatabaseReader.DataChanged += new TLDatabaseReader.DataChangedEvent(this.TLDatabaseReader_DataChanged);
            this.scale.Paint += new PaintEventHandler(this.scale_Paint);
            this.tlItems = new TLItemCollection();
            TLHopSearch.HopSearchFinished += new TLHopSearch.HopSearchFinishedEvent(this.TLHopSearch_HopSearchFinished);
            TLLine.MarkDataChanged += new TLLine.MarkDataChangedEvent(this.TLLine_MarkDataChanged);
            this.scale.MouseUp += new MouseEventHandler(this.scale_MouseUp);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes every handler added in the constructor, including those on shared
                // events. It then detaches from the playback controller by setting the property to
                // null.
                this.m_tlAppearance.AppearanceChanged -= new Ixdalin.VideoSDK.Timeline.TLAppearance.AppearanceChangedEvent(this.m_tlAppearance_AppearanceChanged);
                this.scrollbar.ValueChanged -= new EventHandler(this.scrollbar_ValueChanged);
                this.scale.Scroll -= new Ixdalin.VideoSDK.Timeline.TLScale.ScrollEvent(this.scale_Scroll);
                this.lines.CollectionChanged -= new Ixdalin.VideoSDK.Timeline.TLLineCollection.CollectionChangedEvent(this.lines_CollectionChanged);
                TLDatabaseReader.DataChanged -= new Ixdalin.VideoSDK.Timeline.TLDatabaseReader.DataChangedEvent(this.TLDatabaseReader_DataChanged);
                this.scale.Paint -= new PaintEventHandler(this.scale_Paint);
                TLHopSearch.HopSearchFinished -= new Ixdalin.VideoSDK.Timeline.TLHopSearch.HopSearchFinishedEvent(this.TLHopSearch_HopSearchFinished);
                TLLine.MarkDataChanged -= new Ixdalin.VideoSDK.Timeline.TLLine.MarkDataChangedEvent(this.TLLine_MarkDataChanged);
                this.scale.MouseUp -= new MouseEventHandler(this.scale_MouseUp);
                this.PlaybackController = null;
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Lock order is m_updateAppearanceLock, then tlItems. Rows from the scrollbar Value
            // down are placed below the scale, and each row's m_top is set here before the row
            // paints itself.
            lock (this.m_updateAppearanceLock)
            {
                lock (this.tlItems)
                {
                    bool anyItemHidden = false;
                    int itemTop = this.scale.Height;
                    for (int i = scrollbar.Value; i < this.tlItems.Count; i++)
                    {
                        tlItems[i].m_top = itemTop;
                        itemTop += this.tlItems[i].m_height;
                        this.tlItems[i].Paint(e);
                        // The loop stops after painting the first row whose top lies below Height
                        // minus the scale height. Example: Height 200, scale 20, rows 50 high give
                        // tops 20, 70, 120, 170 and 220. The row at 220 exceeds 180, so five rows
                        // are painted and anyItemHidden is set.
                        if (itemTop - tlItems[i].m_height > this.Height - TimelineScale.Height)
                        {
                            anyItemHidden = true;
                            break;
                        }
                    }

                    // A scrolled list counts as overflowing too, so the scrollbar stays visible
                    // while any row is scrolled off the top.
                    if (this.scrollbar.Value != 0)
                    {
                        anyItemHidden = true;
                    }
                    this.scrollbar.Visible = anyItemHidden;

                    // Without a valid scale position, neither the hairline nor the selection is
                    // drawn.
                    if (!this.TimelineScale.m_positionValid)
                    {
                        return;
                    }
                    Graphics graphics = e.Graphics;
                    TimeInterval timeInterval = this.TimelineScale.m_time;
                    // The position line is drawn only when the position lies inside the scale's
                    // m_time interval. It is one pixel wide and runs from the bottom of the scale
                    // to the bottom of the area.
                    if (!(this.TimelineScale.Position < timeInterval.begin) && !(this.TimelineScale.Position > timeInterval.end))
                    {
                        int positionX = this.TimelineScale.toX(this.TimelineScale.Position);
                        graphics.FillRectangle(this.TLAppearanceProvider.HarilineBrush, positionX, this.TimelineScale.Height, 1, this.Height - this.TimelineScale.Height);
                    }
                    if (this.selectionModeActive)
                    {
                        // Orders the selection into left and right pixel edges and clamps each to
                        // 0 through Width. Example: with Width 300, edges at -40 and 350 become 0
                        // and 300.
                        int selectionLeft;
                        int selectionRight;
                        if (this.selectionEnd > this.selectionStart)
                        {
                            selectionLeft = this.TimelineScale.toX(this.selectionStart);
                            selectionRight = this.TimelineScale.toX(this.selectionEnd);
                        }
                        else
                        {
                            selectionRight = this.TimelineScale.toX(this.selectionStart);
                            selectionLeft = this.TimelineScale.toX(this.selectionEnd);
                        }
                        if (selectionLeft < 0)
                        {
                            selectionLeft = 0;
                        }
                        else if (selectionLeft > this.Width)
                        {
                            selectionLeft = this.Width;
                        }
                        if (selectionRight > this.Width)
                        {
                            selectionRight = this.Width;
                        }
                        else if (selectionRight < 0)
                        {
                            selectionRight = 0;
                        }
                        graphics.FillRectangle(this.TLAppearanceProvider.MarkBrushSelection, selectionLeft, this.scale.Height, selectionRight - selectionLeft, this.Height - this.scale.Height);
                        if (this.searchStarted)
                        {
                            if (this.searchIntern)
                            {
                                // For an internal search, progress is the integer average of the
                                // rows' Progress values, or 0 with no rows. Reaching 100 or more
                                // ends the search on this paint.
                                int progressSum = 0;
                                for (int j = 0; j < this.tlItems.Count; j++)
                                {
                                    progressSum += this.tlItems[j].Progress;
                                }
                                if (this.tlItems.Count == 0)
                                {
                                    this.searchProgress = 0;
                                }
                                else
                                {
                                    this.searchProgress = progressSum / this.tlItems.Count;
                                }
                                if (this.searchProgress >= 100)
                                {
                                    this.searchStarted = false;
                                }
                            }
                            // The progress brush covers the part not yet searched. Example: edges
                            // 100 and 300 at 25 percent. Forward moves the left edge to 150 and
                            // fills 150 to 300; backward moves the right edge to 250 and fills 100
                            // to 250.
                            if (this.searchProgressDirectionIsForward)
                            {
                                selectionLeft += (int)((double)(selectionRight - selectionLeft) * ((double)this.searchProgress / 100.0));
                                graphics.FillRectangle(this.TLAppearanceProvider.ProgressBrush, selectionLeft, this.scale.Height, selectionRight - selectionLeft, this.Height - this.scale.Height);
                            }
                            else
                            {
                                selectionRight -= (int)((double)(selectionRight - selectionLeft) * ((double)this.searchProgress / 100.0));
                                graphics.FillRectangle(this.TLAppearanceProvider.ProgressBrush, selectionLeft, this.scale.Height, selectionRight - selectionLeft, this.Height - this.scale.Height);
                            }
                        }
                    }
                }
            }
            base.OnPaint(e);
        }
        public int toX(DateTime time)
        {
            // Converts a time to a pixel x through the scale.
            return this.scale.toX(time);
        }
        private void TLDatabaseReader_DataChanged()
        {
            // Repaints whenever a database reader reports new data.
            this.Invalidate();
        }
        private void scale_Paint(object sender, PaintEventArgs e)
        {
            // Any scale repaint also repaints this area, which keeps the hairline and selection in
            // step with the scale.
            this.Invalidate();
        }
        private void UpdateAppearance(TLAppearance appearance)
        {
            // Reads m_tlAppearance under the same lock that OnPaint holds.
            lock (this.m_updateAppearanceLock)
            {
                this.TLAppearanceProvider.UpdateApperance(this.m_tlAppearance);
            }
        }
        private void m_tlAppearance_AppearanceChanged(TLAppearance appearance)
        {
            this.UpdateAppearance(appearance);
        }

        private void SupendingLayout_UpdateTLItmes()
        {
            // Rebuilds the row list in the order of lines: for each line, the first row whose
            // FirstLine is that line is copied over. Example: lines B, A with rows for A, B give
            // rows for B, A. Rows whose first line is not in lines are left out. In collapsed mode
            // the list is kept as it is.
            TLItemCollection tLItemCollection = new TLItemCollection();
            TLLineCollection tLLineCollection = new TLLineCollection();
            lock (this.tlItems)
            {
                if (Collapsed)
                {
                    tLItemCollection = this.tlItems;
                }
                else
                {
                    for (int j = 0; j < this.lines.Count; j++)
                    {
                        for (int i = 0; i < this.tlItems.Count; i++)
                        {
                            if (this.tlItems[i].FirstLine == this.lines[j])
                            {
                                tLItemCollection.Add(this.tlItems[i]);
                                break;
                            }
                        }
                    }
                }
                this.tlItems = tLItemCollection;
                if (this.CameraArea != null)
                {
                    this.CameraArea.Invalidate();
                }
            }
        }
        private void lines_CollectionChanged(TLLineCollection.Action action, ILine line)
        {
            // While layout is suspended, the change is queued and the method returns. Returning
            // inside the lock releases the queue lock.
            if (this.m_supendingLayout)
            {
                lock (this.m_LineCollectionChangedQueue)
                {
                    this.m_LineCollectionChangedQueue.Add(new TLArea.LineCollectionChangedItem(action, line));
                    return;
                }
            }
            lock (this.tlItems)
            {
                if (!Collapsed)
                {
                    // Expanded mode. Add points each of the line's track readers at the line and
                    // appends a one-line row. Remove disposes and removes the first row whose
                    // FirstLine is the line, then refits the scroll position.
                    switch (action)
                    {
                        case TLLineCollection.Action.Add:
                            // Each track must be a TLTrack with a DatabaseReader. The reader's
                            // Line is set to the line cast to TLLine, which is null when the line
                            // is another ILine type.
                            for (int l = 0; l < line.Tracks.Count; l++)
                            {
                                ((TLTrack)line.Tracks[l]).DatabaseReader.Line = (line as TLLine);
                            }
                            this.tlItems.Add(new TLItem(new TLLineCollection(line), this));
                            this.scrollbar.Maximum = this.tlItems.Count - 1;
                            break;
                        case TLLineCollection.Action.Remove:
                            for (int k = 0; k < this.tlItems.Count; k++)
                            {
                                if (this.tlItems[k].FirstLine == line)
                                {
                                    this.tlItems[k].Dispose();
                                    this.tlItems.RemoveAt(k);
                                    break;
                                }
                            }
                            this.scrollbar.Maximum = this.tlItems.Count - 1;
                            this.FitTimeLineItems();
                            break;
                    }
                    this.Invalidate();
                }
                else
                {
                    // Collapsed mode keeps a single row. The first Add creates it; each later Add
                    // rebuilds it as a new TLItem holding all existing lines followed by the new
                    // one.
                    switch (action)
                    {
                        case TLLineCollection.Action.Add:
                            for (int j = 0; j < line.Tracks.Count; j++)
                            {
                                ((TLTrack)line.Tracks[j]).DatabaseReader.Line = (line as TLLine);
                            }
                            if (this.tlItems.Count == 0)
                            {
                                this.tlItems.Add(new TLItem(new TLLineCollection(line), this));
                            }
                            else
                            {
                                TLItemCollection tLItemCollection = new TLItemCollection();
                                TLLineCollection tLLineCollection = new TLLineCollection();
                                for (int k = 0; k < this.tlItems.Count; k++)
                                {
                                    for (int l = 0; l < this.tlItems[k].lines.Count; l++)
                                    {
                                        tLLineCollection.Add(this.tlItems[k].lines[l]);
                                    }
                                }
                                tLLineCollection.Add(line);
                                tLItemCollection.Add(new TLItem(tLLineCollection, this));
                                this.tlItems = tLItemCollection;
                            }
                            break;
                        case TLLineCollection.Action.Remove:
                            {
                                // Remove works on row 0 only and takes the line out of that row's
                                // lines. When the row is left with no lines, it is disposed and
                                // removed.
                                int itemIndex = 0;
                                for (int l = 0; l < this.tlItems[itemIndex].lines.Count; l++)
                                {
                                    if (this.tlItems[itemIndex].lines[l] == line)
                                    {
                                        this.tlItems[itemIndex].lines.RemoveAt(l);
                                        if (this.tlItems[itemIndex].lines.Count == 0)
                                        {
                                            this.tlItems[itemIndex].Dispose();
                                            this.tlItems.RemoveAt(itemIndex);
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                    }
                    this.scrollbar.Maximum = this.tlItems.Count - 1;
                    this.Invalidate();
                }
            }
            // The camera area is repainted after the tlItems lock is released.
            if (this.CameraArea != null)
            {
                this.CameraArea.Invalidate();
            }
        }
        public void SearchStart(MarkTypes type, bool intern)
        {
            // A call while a search is running is ignored. The cursor is reset because OnMouseMove
            // does not offer edge dragging during a search.
            if (!this.searchStarted)
            {
                this.searchIntern = intern;
                this.searchStarted = true;
                this.searchProgress = 0;
                this.Cursor = Cursors.Default;
                // Only an internal search starts per-row searches for the mark type and fixes the
                // direction to forward. An external search waits for SearchProgress calls.
                if (intern)
                {
                    this.searchProgressDirectionIsForward = true;
                    if (this.tlItems != null)
                    {
                        for (int i = 0; i < this.tlItems.Count; i++)
                        {
                            this.tlItems[i].SearchStart(type);
                        }
                    }
                }
            }
        }
        public void SearchStop()
        {
            // Rows are stopped only for an internal search, matching SearchStart, which starts
            // them only then.
            if (this.searchIntern && this.tlItems != null)
            {
                for (int i = 0; i < this.tlItems.Count; i++)
                {
                    this.tlItems[i].SearchStop();
                }
            }
            this.searchStarted = false;
            this.Invalidate();
        }
        public void SearchProgress(int progress, bool paintDirectionIsForward)
        {
            // Only a value of exactly 100 ends the search here; OnPaint then stops drawing the
            // progress overlay.
            this.searchProgress = progress;
            this.searchProgressDirectionIsForward = paintDirectionIsForward;
            if (progress == 100)
            {
                this.searchStarted = false;
            }
            this.Invalidate();
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Right button: builds the hover state read by HoveredMarks, HoveredMarkText and
            // HoveredPosition from each line's Marks and each track reader's HopBuffer.
            if (e.Button == MouseButtons.Right)
            {
                lock (this.mouseLock)
                {
                    this.mouseY = e.Y;
                    this.mouseX = e.X;
                    this.hoveredMarks = MarkTypes.No;
                    for (int i = 0; i < this.lines.Count; i++)
                    {
                        int bookmarkX;
                        for (int j = 0; j < this.lines[i].Marks.Count; j++)
                        {
                            MarkTypes type = this.lines[i].Marks[j].Type;
                            if (type == MarkTypes.Bookmark)
                            {
                                bookmarkX = this.TimelineScale.toX(this.lines[i].Marks[j].TimeInterval.Start.UTC);
                                // A bookmark matches when its pixel x is within 3 of the click, so
                                // at mouseX 100 any bookmark drawn from 97 to 103 counts. Later
                                // matches overwrite the position and text.
                                if (this.mouseX - 3 <= bookmarkX && bookmarkX <= this.mouseX + 3)
                                {
                                    this.hoveredMarks |= this.lines[i].Marks[j].Type;
                                    this.hoveredPositionMouseDown = this.lines[i].Marks[j].TimeInterval.Start;
                                    this.hoveredMarkText = this.lines[i].Marks[j].Text;
                                }
                            }
                        }
                        foreach (TLTrack tLTrack in this.lines[i].Tracks)
                        {
                            if (tLTrack != null && tLTrack.DatabaseReader != null && tLTrack.DatabaseReader.HopBuffer != null)
                            {
                                foreach (IMark current in tLTrack.DatabaseReader.HopBuffer)
                                {
                                    MarkTypes type = current.Type;
                                    if (type == MarkTypes.Bookmark)
                                    {
                                        bookmarkX = this.TimelineScale.toX(current.TimeInterval.Start.UTC);
                                        if (this.mouseX - 3 <= bookmarkX && bookmarkX <= this.mouseX + 3)
                                        {
                                            this.hoveredMarks |= current.Type;
                                            this.hoveredPositionMouseDown = current.TimeInterval.Start;
                                            this.hoveredMarkText = current.Text;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The Selection bit is added when the click time lies within the selection in
                    // either order, ends included.
                    DateTime toTime = this.TimelineScale.toTime(e.X);
                    if ((this.selectionStart <= toTime && toTime <= this.selectionEnd) || (this.selectionEnd <= toTime && toTime <= this.selectionStart))
                    {
                        this.hoveredMarks |= MarkTypes.Selection;
                    }
                }
            }
            if (e.Button == MouseButtons.Left)
            {
                // Left button: seeks to the clicked time unless the previous press was less than
                // 100 ms ago, so the second press of a quick double click does not seek again.
                this.mouseDown = true;
                DateTime time = TimelineScale.toTime(e.X);
                m_lastMouseDownPosX = e.X;
                DateTime now = DateTime.Now;
                if ((now - m_lastMouseDown).TotalMilliseconds > 100)
                {
                    Seek(time);
                }
                m_lastMouseDown = now;
                // Selection changes here write the fields, not the properties, so no
                // SelectionChanged is raised until mouse-up. A press away from an edge collapses
                // the selection to the clicked time.
                if (!this.searchStarted)
                {
                    this.mouseXSelection = e.X;
                    if (this.selectionStartHovered)
                    {
                        this.selectionStart = this.TimelineScale.toTime(e.X);
                    }
                    else if (this.selectionEndHovered)
                    {
                        this.selectionEnd = this.TimelineScale.toTime(e.X);
                    }
                    else
                    {
                        this.selectionModeActive = false;
                        this.selectionStart = time;
                        this.selectionEnd = time;
                    }
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Cleared for any button, which ends drag seeks.
            this.mouseDown = false;
            if (e.Button == MouseButtons.Left && !this.searchStarted)
            {
                // Away from an edge, the release time becomes the end. A drag from 10:00 to 09:55
                // leaves start 10:00 and end 09:55, and listeners receive 09:55 then 10:00.
                if (this.selectionStartHovered)
                {
                    this.selectionStart = this.TimelineScale.toTime(e.X);
                }
                else if (this.selectionEndHovered)
                {
                    this.selectionEnd = this.TimelineScale.toTime(e.X);
                }
                else
                {
                    this.selectionEnd = this.TimelineScale.toTime(e.X);
                }
                // A non-empty, active selection fills the slices, reports the ordered pair and
                // arms throwDeselectEvent.
                if (this.selectionEnd != this.selectionStart && this.selectionModeActive)
                {
                    FillSelectedSlices();
                    if (this.SelectionChanged != null)
                    {
                        this.throwDeselectEvent = true;
                        if (this.selectionStart < this.selectionEnd)
                        {
                            this.SelectionChanged(this.selectionStart, this.selectionEnd);
                        }
                        else
                        {
                            this.SelectionChanged(this.selectionEnd, this.selectionStart);
                        }
                    }
                }
                // Resumes the speed saved when the drag paused playback.
                if (m_scratchSpeedHandlingOn)
                {
                    m_scratchSpeedHandlingOn = false;
                    this.Play(m_scratchBeforeSpeed);
                }
                // A plain click after a reported selection leaves selection mode off. Slices are
                // cleared and listeners receive the collapsed pair once.
                if (this.throwDeselectEvent && !this.selectionModeActive)
                {
                    ClearSelectedSlices();
                    if (this.SelectionChanged != null)
                    {
                        this.throwDeselectEvent = false;
                        this.SelectionChanged(this.selectionStart, this.selectionEnd);
                    }
                }
                // A zero-width result ends selection mode.
                if (this.selectionEnd == this.selectionStart)
                {
                    this.selectionModeActive = false;
                }
            }
            base.OnMouseUp(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.mouseX = e.X;
            this.mouseY = e.Y;
            // Takes focus when the pointer is over the row area, below the scale and left of the
            // scrollbar; OnMouseWheel acts only while the control is focused.
            if (this.Focused == false && mouseY > TimelineScale.Height && this.mouseX < Width - scrollbar.Width)
            {
                this.Focus();
            }
            // Drag seeking: with a button held, each move of more than 2 pixels from the last seek
            // point seeks again. The first such move during playback saves the speed and pauses
            // with Play(0).
            if (this.mouseDown && Math.Abs(m_lastMouseDownPosX - e.X) > 2)
            {
                if (m_scratchSpeedHandlingOn == false && m_playbackSpeed != 0)
                {
                    m_scratchSpeedHandlingOn = true; 
                    m_scratchBeforeSpeed = this.m_playbackSpeed;
                    this.Play(0);
                }
                this.Seek(this.TimelineScale.toTime(e.X));
                m_lastMouseDownPosX = e.X;
            }
            if (e.Button == MouseButtons.Left && !this.searchStarted)
            {
                // Selection mode starts once the pointer moves more than 5 pixels from the press
                // point. From a press at 100, x 106 or 94 starts it and 105 does not.
                if (!this.selectionModeActive && (this.mouseXSelection - 5 > e.X || this.mouseXSelection + 5 < e.X))
                {
                    this.selectionModeActive = true;
                }
                // With no edge hovered, the end follows the pointer; with an edge hovered, only
                // that edge moves.
                if (!this.selectionStartHovered && !this.selectionEndHovered && this.selectionModeActive)
                {
                    this.selectionEnd = this.TimelineScale.toTime(e.X);
                }
                if (this.selectionStartHovered)
                {
                    this.selectionStart = this.TimelineScale.toTime(e.X);
                }
                if (this.selectionEndHovered)
                {
                    this.selectionEnd = this.TimelineScale.toTime(e.X);
                }
            }
            if (e.Button == MouseButtons.None)
            {
                // With no button held, checks whether the pointer is within 5 pixels of a
                // selection edge, start first, and shows the resize cursor. The flags set here
                // decide what the next press drags.
                int selectionStartX = this.TimelineScale.toX(this.selectionStart);
                int selectionEndX = this.TimelineScale.toX(this.selectionEnd);
                if (e.X - 5 <= selectionStartX && selectionStartX <= e.X + 5 && this.selectionStart != this.selectionEnd && this.selectionModeActive && !this.searchStarted)
                {
                    this.Cursor = Cursors.SizeWE;
                    this.selectionStartHovered = true;
                    this.selectionEndHovered = false;
                }
                else if (e.X - 5 <= selectionEndX && selectionEndX <= e.X + 5 && this.selectionStart != this.selectionEnd && this.selectionModeActive && !this.searchStarted)
                {
                    this.Cursor = Cursors.SizeWE;
                    this.selectionStartHovered = false;
                    this.selectionEndHovered = true;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                    this.selectionStartHovered = false;
                    this.selectionEndHovered = false;
                }
            }
            base.OnMouseMove(e);
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Acts only with a controller, while focused, and unless exactly Shift and Control are
            // held together.
            if (this.m_playbackController != null && Control.ModifierKeys != (Keys.Shift | Keys.Control) && this.Focused)
            {
                // Mono hands a plain MouseEventArgs to the wheel handler.
                HandledMouseEventArgs handledMouseEventArgs = e as HandledMouseEventArgs;
                if (handledMouseEventArgs != null)
                {
                    handledMouseEventArgs.Handled = true;
                }
                // While playing, wheel up adds 20 to the speed and wheel down subtracts 20. At a
                // magnitude of 20 or less, wheel down flips the direction instead. Example: 60
                // goes to 40, then 20, then -20; another down turns -20 into 20, and up from -20
                // gives 0, which pauses.
                if (this.m_playbackSpeed != 0)
                {
                    if (e.Delta > 0)
                    {
                        this.Play(this.m_playbackSpeed + 20);
                    }
                    else if (Math.Abs(m_playbackSpeed) <= 20)
                    {
                        // The field is written here directly, so the next wheel tick sees the
                        // flipped speed even before the controller reports it.
                        this.m_playbackSpeed = -this.m_playbackSpeed;
                        this.Play(m_playbackSpeed);
                    }
                    else
                    {
                        this.Play(this.m_playbackSpeed - 20);
                    }
                }
                else if (e.Delta > 0)
                {
                    // Paused: wheel up steps one frame forward and wheel down steps one frame
                    // back.
                    this.NextFrame();
                }
                else
                {
                    this.PreviousFrame();
                }
            }
            base.OnMouseWheel(e);
        }
        private void Play(int speed)
        {
            // Does nothing without a controller.
            if (this.m_playbackController != null)
            {
                this.m_playbackController.Play(speed);
            }
        }
        private void NextFrame()
        {
            try
            {
                // Exceptions from the step are logged and not rethrown.
                if (this.m_playbackController != null)
                {
                    this.m_playbackController.Step(null, 1);
                }
            }
            catch (Exception ex)
            {
                Logger.LogMessage("TLArea", "NextFrame", "Exception", ex.ToString());
            }
        }
        private void PreviousFrame()
        {
            try
            {
                if (this.m_playbackController != null)
                {
                    this.m_playbackController.Step(null, -1);
                }
            }
            catch (Exception ex)
            {
                Logger.LogMessage("TLArea", "PreviousFrame", "Exception", ex.ToString());
            }
        }
        private void Seek(DateTime time)
        {
            Time64 time64 = Time.CreateInstance();
            // For a visible range longer than five minutes, the seek time drops its milliseconds,
            // so 12:30:15.734 becomes 12:30:15.000. Shorter ranges seek to the exact time.
            if (this.Range.Length.TotalMinutes > 5.0)
            {
                time64.UTC = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, 0);
            }
            else
            {
                time64.UTC = time;
            }
            // Nothing happens without a controller. Before the seek, every track's hop search gets
            // the time as passed in, and the hop cache is reset so the next playback time event
            // recomputes the borders.
            if (this.m_playbackController != null)
            {
                foreach (TLItem tLItem in this.tlItems)
                {
                    foreach (TLLine tLLine in tLItem.lines)
                    {
                        foreach (TLTrack tLTrack in tLLine.Tracks)
                        {
                            // Every line must be a TLLine and every track a TLTrack with a
                            // DatabaseReader.
                            tLTrack.DatabaseReader.HopSearch.Position = time;
                        }
                    }
                }
                this.ResetHopValue();
                this.scale.ActionStart = DateTime.Now.AddSeconds(-10.0); 
                m_playbackController.Seek(time64);
                if (this.SeekPerformed != null)
                {
                    this.SeekPerformed(time64);
                }
            }
        }

        public void SeekPreviousMark(MarkTypes mark)
        {
            // Public entry; repeated calls within 2 seconds chain from the last target.
            this.SeekPreviousMark(mark, false, true);
        }
        private void SeekPreviousMark(MarkTypes mark, bool pauseAfterLastMark, bool delayClickHanding)
        {
            DateTime date;
            UInt64 baseMilliseconds = 0;
            // The base time is the scale position, or lastValidTime if the previous mark search
            // was less than 2 seconds ago. Quick repeated calls therefore step from the last
            // target rather than from the current position.
            if (delayClickHanding)
            {
                if ((DateTime.Now - this.lastSearch).TotalSeconds > 2.0)
                {
                    date = this.TimelineScale.Position;
                }
                else
                {
                    date = this.lastValidTime;
                }
            }
            else
            {
                date = this.TimelineScale.Position;
            }
            baseMilliseconds = Time.getms2000(date);
            this.lastSearch = DateTime.Now;
            // Starts from a sentinel five years before now. Only a mark start above it and
            // strictly below the base can replace it, so the result is the latest such start.
            // Marks at or before the sentinel are never found.
            UInt64 nearestMs = Time.getms2000(DateTime.Now.AddYears(-5));
            UInt64 sentinelMs = nearestMs;
            for (int i = 0; i < this.tlItems.Count; i++)
            {
                TLItem tLItem = this.tlItems[i];
                for (int j = 0; j < tLItem.lines.Count; j++)
                {
                    ILine iLine = tLItem.lines[j];
                    for (int k = 0; k < iLine.Marks.Count; k++)
                    {
                        TLMark tLMark = iLine.Marks[k] as TLMark;
                        // (Type & mark) == Type accepts marks whose every type bit is in mark, so
                        // a mark of type No always passes. Hop buffer marks must also pass
                        // TimelineSearchFilter the same way. Example: base 10:00:00 with starts at
                        // 09:58:00, 09:59:30 and 10:01:00 picks 09:59:30.
                        if ((tLMark.Type & mark) == tLMark.Type && tLMark.StartUTCMsec2000Offset > nearestMs && tLMark.StartUTCMsec2000Offset < baseMilliseconds)
                        {
                            nearestMs = tLMark.StartUTCMsec2000Offset;
                        }
                    }
                    for (int l = 0; l < this.tlItems[i].lines[j].Tracks.Count; l++)
                    {
                        TLMarkCollection hopBuffer = (this.tlItems[i].lines[j].Tracks[l] as TLTrack).DatabaseReader.HopBuffer;
                        for (int m = 0; m < hopBuffer.Count; m++)
                        {
                            TLMark tLMark = hopBuffer[m] as TLMark;
                            if ((tLMark.Type & mark) == tLMark.Type && (tLMark.Type & this.TLAppearanceProvider.TimelineSearchFilter) == tLMark.Type && tLMark.StartUTCMsec2000Offset > nearestMs && tLMark.StartUTCMsec2000Offset < baseMilliseconds)
                            {
                                nearestMs = tLMark.StartUTCMsec2000Offset;
                            }
                        }
                    }
                }
            }
            // With no candidate, the position is left unchanged.
            if (nearestMs != sentinelMs)
            {
                DateTime dateTime = Time.getTime(nearestMs);
                if (this.m_playbackSpeed <= 0 && baseMilliseconds <= nearestMs)
                {
                    if (pauseAfterLastMark)
                    {
                        return;
                    }
                }
                this.Seek(dateTime);
                this.lastValidTime = dateTime;
            }
        }

        private void SeekPreviousMarkEnd(MarkTypes mark)
        {
            // Works like SeekPreviousMark but finds the latest mark end strictly before the scale
            // position, and neither reads nor updates the 2-second chaining state. CheckHopMode
            // uses it to jump back across gaps during backward play.
            DateTime date = this.TimelineScale.Position;
            UInt64 baseMilliseconds = Time.getms2000(date);
            UInt64 nearestMs = Time.getms2000(DateTime.Now.AddYears(-5));
            UInt64 sentinelMs = nearestMs;
            for (int i = 0; i < this.tlItems.Count; i++)
            {
                TLItem tLItem = this.tlItems[i];
                for (int j = 0; j < tLItem.lines.Count; j++)
                {
                    ILine iLine = tLItem.lines[j];
                    for (int k = 0; k < iLine.Marks.Count; k++)
                    {
                        IMark iMark = iLine.Marks[k];
                        if ((iMark.Type & mark) == iMark.Type && iMark.TimeInterval.EndUTCMsec2000 > nearestMs && iMark.TimeInterval.EndUTCMsec2000 < baseMilliseconds)
                        {
                            nearestMs = iMark.TimeInterval.EndUTCMsec2000;
                        }
                    }
                    for (int l = 0; l < this.tlItems[i].lines[j].Tracks.Count; l++)
                    {
                        TLMarkCollection hopBuffer = (this.tlItems[i].lines[j].Tracks[l] as TLTrack).DatabaseReader.HopBuffer;
                        for (int m = 0; m < hopBuffer.Count; m++)
                        {
                            IMark iMark = hopBuffer[m];
                            if ((iMark.Type & mark) == iMark.Type && (iMark.Type & this.TLAppearanceProvider.TimelineSearchFilter) == iMark.Type && iMark.TimeInterval.EndUTCMsec2000 > nearestMs && iMark.TimeInterval.EndUTCMsec2000 < baseMilliseconds)
                            {
                                nearestMs = iMark.TimeInterval.EndUTCMsec2000;
                            }
                        }
                    }
                }
            }
            if (nearestMs != sentinelMs)
            {
                DateTime dateTime = Time.getTime(nearestMs);
                if (this.m_playbackSpeed <= 0 && baseMilliseconds <= nearestMs)
                {
                    return;
                }
                this.Seek(dateTime);
                this.lastValidTime = dateTime;
            }
        }
        public void SeekNextMark(MarkTypes mark)
        {
            // Public entry, with the same 2-second chaining as SeekPreviousMark.
            this.SeekNextMark(mark, false, true);
        }
        private void SeekNextMark(MarkTypes mark, bool pauseAfterLastMark, bool delayClickHanding)
        {
            DateTime date;
            UInt64 baseMilliseconds = 0;
            if (delayClickHanding)
            {
                if ((DateTime.Now - this.lastSearch).TotalSeconds > 2.0)
                {
                    date = this.TimelineScale.Position;
                }
                else
                {
                    date = this.lastValidTime;
                }
            }
            else
            {
                date = this.TimelineScale.Position;
            }
            baseMilliseconds = Time.getms2000(date);
            this.lastSearch = DateTime.Now;
            // Starts from a sentinel five years after now. The result is the earliest matching
            // mark start strictly after the base. Example: base 10:00:00 with starts at 09:59:00,
            // 10:00:00 and 10:02:00 picks 10:02:00, since a start equal to the base is excluded.
            UInt64 nearestMs = Time.getms2000(DateTime.Now.AddYears(5));
            UInt64 sentinelMs = nearestMs;
            for (int i = 0; i < this.tlItems.Count; i++)
            {
                TLItem tLItem = this.tlItems[i];
                for (int j = 0; j < tLItem.lines.Count; j++)
                {
                    ILine iLine = tLItem.lines[j];
                    for (int k = 0; k < iLine.Marks.Count; k++)
                    {
                        TLMark tLMark = iLine.Marks[k] as TLMark;
                        if ((tLMark.Type & mark) == tLMark.Type && tLMark.StartUTCMsec2000Offset < nearestMs && tLMark.StartUTCMsec2000Offset > baseMilliseconds)
                        {
                            nearestMs = tLMark.StartUTCMsec2000Offset;
                        }
                    }
                    for (int l = 0; l < this.tlItems[i].lines[j].Tracks.Count; l++)
                    {
                        TLMarkCollection hopBuffer = (this.tlItems[i].lines[j].Tracks[l] as TLTrack).DatabaseReader.HopBuffer;
                        for (int m = 0; m < hopBuffer.Count; m++)
                        {
                            TLMark tLMark = hopBuffer[m] as TLMark;
                            if ((tLMark.Type & mark) == tLMark.Type && (tLMark.Type & this.TLAppearanceProvider.TimelineSearchFilter) == tLMark.Type && tLMark.StartUTCMsec2000Offset < nearestMs && tLMark.StartUTCMsec2000Offset > baseMilliseconds)
                            {
                                nearestMs = tLMark.StartUTCMsec2000Offset;
                            }
                        }
                    }
                }
            }
            if (nearestMs != sentinelMs)
            {
                DateTime dateTime = Time.getTime(nearestMs);
                if (this.m_playbackSpeed >= 0 && date >= dateTime)
                {
                    if (pauseAfterLastMark)
                    {
                        return;
                    }
                }
                this.Seek(dateTime);
                this.lastValidTime = dateTime;
            }
        }

        private void TLHopSearch_HopSearchFinished()
        {
            // Drops the cached hop borders so the next playback time event recomputes them from
            // the current marks.
            this.ResetHopValue();
        }

        private void TLLine_MarkDataChanged()
        {
            // Same reset when mark data changes, followed by a repaint.
            this.ResetHopValue();
            this.Invalidate();
        }

        private void CheckHopMode(DateTime posUtc)
        {
            // Runs on every playback time event, and does nothing while HopFilter is No. Otherwise
            // it seeks playback past stretches without matching marks, using the borders cached by
            // InitHopBorders and ExpandHopBorders.
            this.m_hopFilterWork = this.HopFilter;
            if (this.m_hopFilterWork == MarkTypes.No)
            {
                return;
            }
            UInt64 msUtc = Time.getms2000(posUtc);

            // The jump checks run while the two jump borders differ and the position is outside
            // the cached span. Forward play past the span's end but before the next matching start
            // seeks to that start, provided the Init comparison shows a mark was found. Backward
            // play between the previous mark end and the span end seeks to the previous mark end.
            if (this.m_minHopTimeJumpMs2000 != this.m_maxHopTimeJumpMs2000)
            {
                if (msUtc < this.m_minHopTimeMs2000 || msUtc > this.m_maxHopTimeMs2000)
                {
                    if (this.m_playbackSpeed > 0 &&
                        (msUtc > this.m_maxHopTimeMs2000) &&
                        (msUtc < this.m_maxHopTimeJumpMs2000) &&
                        this.m_maxHopTimeJumpMs2000 != this.m_maxHopTimeJumpInitMs2000)
                    {
                        this.Seek(this.m_maxHopTimeJump);
                        return;
                    }
                    else if (this.m_playbackSpeed < 0 &&
                        (msUtc > this.m_minHopTimeJumpMs2000) &&
                        (msUtc < this.m_maxHopTimeMs2000) &&
                        this.m_minHopTimeJumpMs2000 != this.m_minHopTimeJumpInitMs2000)
                    {
                        this.SeekPreviousMarkEnd(this.m_hopFilterWork);
                        return;
                    }
                }
            }
            
            // Borders are computed once per reset. If no matching mark contains the position,
            // forward play seeks to the next matching start, backward play seeks to the previous
            // end, and a paused player is left alone. If a mark does contain it, its span is grown
            // until no mark extends it.
            if (this.m_hopDataChecked == false)
            {
                this.m_hopDataChecked = true;

                if (posUtc < this.m_minHopTime || posUtc > this.m_maxHopTime)
                {
                    if (this.InitHopBorders(posUtc) == false)
                    {
                        if (this.m_playbackSpeed > 0)
                        {
                            this.SeekNextMark(this.m_hopFilterWork, true, false);
                            return;
                        }
                        else if (this.m_playbackSpeed < 0)
                        {
                            this.SeekPreviousMarkEnd(this.m_hopFilterWork);
                            return;
                        }
                    }
                    else
                    {
                        // Each pass returns true when it grew the span. The final pass changes
                        // nothing and also sets the jump borders.
                        while (this.ExpandHopBorders())
                        {
                        }
                        return;
                    }
                }
            }
        }
        private void ResetHopValue()
        {
            // Makes the cached span empty, with min five years ahead of max, so any position
            // counts as outside, and lets CheckHopMode compute the borders again. Seek, speed
            // changes, finished hop searches and mark changes all call it.
            this.m_minHopTime = DateTime.Now.AddYears(5);
            this.m_maxHopTime = DateTime.Now.AddYears(-5);

            this.m_minHopTimeJump = DateTime.Now.AddYears(5);
            this.m_maxHopTimeJump = DateTime.Now.AddYears(-5);

            this.m_minHopTimeJumpInit = this.m_minHopTimeJump;
            this.m_maxHopTimeJumpInit = this.m_minHopTimeJump;


            this.m_minHopTimeMs2000 = Time.getms2000(this.m_minHopTime);
            this.m_maxHopTimeMs2000 = Time.getms2000(this.m_maxHopTime);

            this.m_minHopTimeJumpMs2000 = Time.getms2000(this.m_minHopTimeJump);
            this.m_maxHopTimeJumpMs2000 = Time.getms2000(this.m_maxHopTimeJump);

            this.m_minHopTimeJumpInitMs2000 = Time.getms2000(this.m_minHopTimeJumpInit);
            this.m_maxHopTimeJumpInitMs2000 = Time.getms2000(this.m_minHopTimeJumpInit);


            this.m_hopDataChecked = false;
        }

        private bool InitHopBorders(DateTime posUtc)
        {
            // Starts from an empty span, min five years after posUtc and max five years before. It
            // then takes the first matching mark whose start and end enclose the position, ends
            // included, checking rows in order and line marks before hop buffer marks. Example:
            // position 10:00:05 and a mark from 10:00:00 to 10:00:10 give that span and true; with
            // no such mark the result is false.
            this.m_minHopTime = posUtc.AddYears(5);
            this.m_maxHopTime = posUtc.AddYears(-5);

            this.m_minHopTimeJump = this.m_minHopTime;
            this.m_maxHopTimeJump = this.m_maxHopTime;

            this.m_minHopTimeJumpInit = this.m_minHopTimeJump;
            this.m_maxHopTimeJumpInit = this.m_minHopTimeJump;


            this.m_minHopTimeMs2000 = Time.getms2000(this.m_minHopTime);
            this.m_maxHopTimeMs2000 = Time.getms2000(this.m_maxHopTime);

            this.m_minHopTimeJumpMs2000 = Time.getms2000(this.m_minHopTimeJump);
            this.m_maxHopTimeJumpMs2000 = Time.getms2000(this.m_maxHopTimeJump);

            this.m_minHopTimeJumpInitMs2000 = Time.getms2000(this.m_minHopTimeJumpInit);
            this.m_maxHopTimeJumpInitMs2000 = Time.getms2000(this.m_minHopTimeJumpInit);


            UInt64 posUtcMs = Time.getms2000(posUtc);

            Boolean foundAny = false;

            for (int i = 0; i < this.tlItems.Count; i++)
            {
                TLItem tLItem = this.tlItems[i];
                for (int j = 0; j < tLItem.lines.Count; j++)
                {
                    ILine iLine = tLItem.lines[j];
                    IMarkCollection markCollection = iLine.Marks;
                    for (int k = 0; k < markCollection.Count; k++)
                    {
                        TLMark tlMark = markCollection[k] as TLMark;
                        if ((tlMark.Type & this.m_hopFilterWork) == tlMark.Type &&
                            tlMark.StartUTCMsec2000Offset <= posUtcMs &&
                            posUtcMs <= tlMark.EndUTCMsec2000Offset)
                        {
                            this.m_minHopTimeMs2000 = tlMark.StartUTCMsec2000Offset;
                            this.m_maxHopTimeMs2000 = tlMark.EndUTCMsec2000Offset;
                            this.m_minHopTime = tlMark.TimeInterval.Start.UTC;
                            this.m_maxHopTime = tlMark.TimeInterval.End.UTC;
                            return true;
                        }
                    }
                    for (int l = 0; l < iLine.Tracks.Count; l++)
                    {
                        TLTrack tlTrack = iLine.Tracks[l] as TLTrack;
                        markCollection = tlTrack.DatabaseReader.HopBuffer;
                        for (int m = 0; m < markCollection.Count; m++)
                        {
                            TLMark tlMark = markCollection[m] as TLMark;
                            if ((tlMark.Type & this.m_hopFilterWork) == tlMark.Type && 
                                (tlMark.Type & this.TLAppearanceProvider.TimelineSearchFilter) == tlMark.Type &&
                                tlMark.StartUTCMsec2000Offset <= posUtcMs &&
                                posUtcMs <= tlMark.EndUTCMsec2000Offset)
                            {
                                this.m_minHopTimeMs2000 = tlMark.StartUTCMsec2000Offset;
                                this.m_maxHopTimeMs2000 = tlMark.EndUTCMsec2000Offset;
                                this.m_minHopTime = tlMark.TimeInterval.Start.UTC;
                                this.m_maxHopTime = tlMark.TimeInterval.End.UTC;
                                return true;
                            }
                        }
                    }
                }
            }
            return foundAny;
        }

        private bool ExpandHopBorders()
        {
            // One pass over all matching marks. A mark that starts before min and reaches it
            // lowers min to its start; one that ends after max and starts at or before it raises
            // max to its end. The caller repeats until a pass returns false, so chains merge.
            // Example: span 10:00 to 10:10 with marks 10:08 to 10:20 and 10:20 to 10:25 ends at
            // 10:25.
            bool updated = false;

            for (int i = 0; i < this.tlItems.Count; i++)
            {
                TLItem tLItem = this.tlItems[i];
                for (int j = 0; j < tLItem.lines.Count; j++)
                {
                    ILine iLine = tLItem.lines[j];
                    IMarkCollection markCollection = iLine.Marks;
                    for (int k = 0; k < markCollection.Count; k++)
                    {
                        TLMark tlMark = markCollection[k] as TLMark;
                        if ((tlMark.Type & this.m_hopFilterWork) == tlMark.Type)
                        {
                            if (tlMark.StartUTCMsec2000Offset < this.m_minHopTimeMs2000 && this.m_minHopTimeMs2000 <= tlMark.EndUTCMsec2000Offset)
                            {
                                this.m_minHopTimeMs2000 = tlMark.StartUTCMsec2000Offset;
                                this.m_minHopTime = tlMark.TimeInterval.Start.UTC;
                                updated = true;
                            }
                            if (tlMark.EndUTCMsec2000Offset > m_maxHopTimeMs2000 && tlMark.StartUTCMsec2000Offset <= m_maxHopTimeMs2000)
                            {
                                this.m_maxHopTimeMs2000 = tlMark.EndUTCMsec2000Offset;
                                this.m_maxHopTime = tlMark.TimeInterval.End.UTC;
                                updated = true;
                            }
                        }
                    }
                    for (int l = 0; l < iLine.Tracks.Count; l++)
                    {
                        TLTrack tlTrack = iLine.Tracks[l] as TLTrack;
                        markCollection = tlTrack.DatabaseReader.HopBuffer;
                        for (int m = 0; m < markCollection.Count; m++)
                        {
                            TLMark tlMark = markCollection[m] as TLMark;
                            if ((tlMark.Type & this.m_hopFilterWork) == tlMark.Type && 
                                (tlMark.Type & this.TLAppearanceProvider.TimelineSearchFilter) == tlMark.Type)
                            {
                                if (tlMark.StartUTCMsec2000Offset < this.m_minHopTimeMs2000 && this.m_minHopTimeMs2000 <= tlMark.EndUTCMsec2000Offset)
                                {
                                    this.m_minHopTimeMs2000 = tlMark.StartUTCMsec2000Offset;
                                    this.m_minHopTime = tlMark.TimeInterval.Start.UTC;
                                    updated = true;
                                }
                                if (tlMark.EndUTCMsec2000Offset > m_maxHopTimeMs2000 && tlMark.StartUTCMsec2000Offset <= m_maxHopTimeMs2000)
                                {
                                    this.m_maxHopTimeMs2000 = tlMark.EndUTCMsec2000Offset;
                                    this.m_maxHopTime = tlMark.TimeInterval.End.UTC;
                                    updated = true;
                                }
                            }
                        }
                    }
                }
            }

            // On a pass with no change, looks up to five years beyond each side of the span for
            // the nearest matching mark end before min and the nearest mark start after max. The
            // Init copies keep the starting values so CheckHopMode can tell whether either was
            // found.
            if (updated == false)
            {
                // extend search borders for additionial jump locations
                this.m_minHopTimeJump = this.m_minHopTime.AddYears(-5);
                this.m_minHopTimeJumpInit = this.m_minHopTimeJump;
                this.m_maxHopTimeJump = this.m_maxHopTime.AddYears(+5);
                this.m_maxHopTimeJumpInit = this.m_maxHopTimeJump;

                this.m_minHopTimeJumpMs2000 = Time.getms2000(this.m_minHopTimeJump);
                this.m_maxHopTimeJumpMs2000 = Time.getms2000(this.m_maxHopTimeJump);

                this.m_minHopTimeJumpInitMs2000 = Time.getms2000(this.m_minHopTimeJumpInit);
                this.m_maxHopTimeJumpInitMs2000 = Time.getms2000(this.m_maxHopTimeJumpInit);


                // find potential jump points outside existing range
                for (int i = 0; i < this.tlItems.Count; i++)
                {
                    TLItem tLItem = this.tlItems[i];
                    for (int j = 0; j < tLItem.lines.Count; j++)
                    {
                        ILine iLine = tLItem.lines[j];
                        IMarkCollection markCollection = iLine.Marks;
                        for (int k = 0; k < markCollection.Count; k++)
                        {
                            TLMark tlMark = markCollection[k] as TLMark;
                            if ((tlMark.Type & this.m_hopFilterWork) == tlMark.Type)
                            {
                                if (tlMark.EndUTCMsec2000Offset < this.m_minHopTimeMs2000 && tlMark.EndUTCMsec2000Offset > this.m_minHopTimeJumpMs2000)
                                {
                                    this.m_minHopTimeJumpMs2000 = tlMark.EndUTCMsec2000Offset;
                                    this.m_minHopTimeJump = tlMark.TimeInterval.End.UTC;
                                }
                                if (tlMark.StartUTCMsec2000Offset > m_maxHopTimeMs2000 && tlMark.StartUTCMsec2000Offset < this.m_maxHopTimeJumpMs2000)
                                {
                                    this.m_maxHopTimeJumpMs2000 = tlMark.StartUTCMsec2000Offset;
                                    this.m_maxHopTimeJump = tlMark.TimeInterval.Start.UTC;
                                }
                            }
                        }
                        for (int l = 0; l < iLine.Tracks.Count; l++)
                        {
                            TLTrack tlTrack = iLine.Tracks[l] as TLTrack;
                            markCollection = tlTrack.DatabaseReader.HopBuffer;
                            for (int m = 0; m < markCollection.Count; m++)
                            {
                                TLMark tlMark = markCollection[m] as TLMark;
                                if ((tlMark.Type & this.m_hopFilterWork) == tlMark.Type &&
                                    (tlMark.Type & this.TLAppearanceProvider.TimelineSearchFilter) == tlMark.Type)
                                {
                                    if (tlMark.EndUTCMsec2000Offset < this.m_minHopTimeMs2000 && tlMark.EndUTCMsec2000Offset > this.m_minHopTimeJumpMs2000)
                                    {
                                        this.m_minHopTimeJumpMs2000 = tlMark.EndUTCMsec2000Offset;
                                        this.m_minHopTimeJump = tlMark.TimeInterval.End.UTC;
                                    }
                                    if (tlMark.StartUTCMsec2000Offset > m_maxHopTimeMs2000 && tlMark.StartUTCMsec2000Offset < this.m_maxHopTimeJumpMs2000)
                                    {
                                        this.m_maxHopTimeJumpMs2000 = tlMark.StartUTCMsec2000Offset;
                                        this.m_maxHopTimeJump = tlMark.TimeInterval.Start.UTC;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return updated;
        }
        private void PlaybackController_PlaybackTime(Time64 CurrentPlaybackTime)
        {
            // Moves the scale position to the reported time, then lets hop mode react to it.
            DateTime posUtc = CurrentPlaybackTime.UTC;
            this.TimelineScale.Position = posUtc;
            this.CheckHopMode(posUtc);
        }
        private void PlaybackController_PlaybackSpeed(int Rate)
        {
            // Stores the rate for the wheel and hop logic, and resets the hop borders so they are
            // recomputed for the new rate.
            this.m_playbackSpeed = Rate;
            this.ResetHopValue();
        }
        private void scrollbar_ValueChanged(object sender, EventArgs e)
        {
            // Repaints the rows from the new first index.
            this.Invalidate();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // After a resize, scrolls up if the rows no longer fill the area.
            this.FitTimeLineItems();
        }
        private void FitTimeLineItems()
        {
            // Runs only when scrolled. It places rows from Value down; if all of them end above
            // the bottom, it scrolls up one row and checks again. Example: Height 200, scale 20,
            // four rows 50 high, Value 2: rows end at 120, so Value becomes 1; rows then end at
            // 170, so Value becomes 0 and the recursion stops.
            if (this.scrollbar.Value > 0)
            {
                int itemTop = this.scale.Height;
                int i = this.scrollbar.Value;
                for (; i < this.tlItems.Count; i++)
                {
                    this.tlItems[i].m_top = itemTop;
                    itemTop += this.tlItems[i].m_height;
                    if (itemTop - this.tlItems[i].m_height > this.Height - this.TimelineScale.Height)
                    {
                        break;
                    }
                }
                if (i == this.tlItems.Count && itemTop < this.Height - this.TimelineScale.Height)
                {
                    this.scrollbar.Value--;
                    this.Invalidate();
                    this.FitTimeLineItems();
                }
            }
        }
        private void FillSelectedSlices()
        {
            // An empty selection clears all slices. Otherwise each line gets a new collection of
            // the NormalRecording marks from its tracks' hop buffers that start inside, end inside
            // or span the selection. Example: selection 10:00 to 10:10 picks a recording from
            // 09:55 to 10:05 by its end and one from 09:50 to 10:20 by spanning.
            if (this.SelectionEnd == this.SelectionStart)
            {
                this.ClearSelectedSlices();
                return;
            }
            DateTime startTime;
            DateTime endTime;
            if (this.SelectionEnd > this.SelectionStart)
            {
                startTime = this.SelectionStart;
                endTime = this.SelectionEnd;
            }
            else
            {
                startTime = this.SelectionEnd;
                endTime = this.SelectionStart;
            }
            for (int i = 0; i < tlItems.Count; i++)
            {
                for (int j = 0; j < this.tlItems[i].lines.Count; j++)
                {
                    TLMarkCollection tLMarkCollection = new TLMarkCollection();
                    for (int k = 0; k < this.tlItems[i].lines[j].Tracks.Count; k++)
                    {
                        TLMarkCollection hopBuffer = (this.tlItems[i].lines[j].Tracks[k] as TLTrack).DatabaseReader.HopBuffer;
                        for (int l = 0; l < hopBuffer.Count; l++)
                        {
                            if ((hopBuffer[l].Type & MarkTypes.NormalRecording) == MarkTypes.NormalRecording)
                            {
                                if ((startTime < hopBuffer[l].TimeInterval.Start.UTC && hopBuffer[l].TimeInterval.Start.UTC < endTime) || (startTime < hopBuffer[l].TimeInterval.End.UTC && hopBuffer[l].TimeInterval.End.UTC < endTime) || (hopBuffer[l].TimeInterval.Start.UTC < startTime && hopBuffer[l].TimeInterval.End.UTC > endTime))
                                {
                                    tLMarkCollection.Add(hopBuffer[l]);
                                }
                            }
                        }
                    }
                    (this.tlItems[i].lines[j] as TLLine).SelectedSlices = tLMarkCollection;
                }
            }
        }
        private void ClearSelectedSlices()
        {
            // Gives every line a new empty slice collection; each line must be a TLLine.
            for (int i = 0; i < tlItems.Count; i++)
            {
                for (int j = 0; j < tlItems[i].lines.Count; j++)
                {
                    ((TLLine)tlItems[i].lines[j]).SelectedSlices = new TLMarkCollection();
                }
            }
        }
        public Time64 getTime64(DateTime timeUTC)
        {
            // Wraps a DateTime in a new Time64.
            Time64 time64 = Time.CreateInstance();
            time64.UTC = timeUTC;
            return time64;
        }
        private void ScrollTo(int x)
        {
            // The whole client rectangle is both the scroll and the clip rectangle, and the
            // exposed strip is repainted through OnPaint. The offset comes from the scale's Scroll
            // event.
            Microsoft.Win32.RECT rect = new Microsoft.Win32.RECT(this.ClientRectangle);
            // Shifts the client area contents by -x horizontally with the native ScrollWindowEx
            // call, passing flag SW_INVALIDATE.
            Microsoft.Win32.Api.ScrollWindowEx(this.Handle, -x, 0, rect, rect, 0, null, (int)Microsoft.Win32.ScrollFlags.SW_INVALIDATE);
        }
        private void scale_Scroll(int x)
        {
            ScrollTo(x); 
        }
        private void scale_MouseUp(object sender, MouseEventArgs e)
        {
            // Forwards releases over the scale to Panel's OnMouseUp. That raises this control's
            // MouseUp event with the scale's coordinates but skips TLArea's own OnMouseUp, so
            // selection and scratch handling do not run.
            base.OnMouseUp(e);
        }
    }
}
