/*
 * Holds a read-only snapshot of a TLAppearance's timeline drawing settings, so drawing code can
 * read colours, brushes, pens, fonts, sizes and mark filters from one object. UpdateApperance
 * copies the values in one pass from the appearance into private fields, and the getters then
 * return those fields unchanged. A new instance has only its two MarkTypes filters set (to All),
 * with every other field at its default until UpdateApperance runs. TLSplitter therefore calls it
 * right after construction and again whenever the appearance changes. Brushes, pens, fonts and the
 * Hashtable are held by reference; this class neither creates nor disposes them.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// There are no setters, so callers change these values only by passing a TLAppearance to
    /// UpdateApperance; no other member writes the backing fields.
    /// </summary>
    internal class TLAppearanceProvider
    {
        /// <summary>
        /// Mark filter returned by Filter; it starts at MarkTypes.All, and Filter returns that
        /// until UpdateApperance replaces it with the appearance's value.
        /// </summary>
        private MarkTypes filter = MarkTypes.All;
        /// <summary>
        /// Same rule for the filter returned by TimelineSearchFilter: it is All until the first
        /// UpdateApperance call. It has no access modifier, which in a C# class means private.
        /// </summary>
        MarkTypes m_timelineSearchFilter = MarkTypes.All;

        /// <summary>
        /// Leaves every field except the two filters at its default (Color.Empty, zero, false,
        /// null). Until UpdateApperance runs, the reference getters return null and
        /// ScrollbarElements throws.
        /// </summary>
        public TLAppearanceProvider()
        {

        }

        /// <summary>
        /// Assigns each field from the appearance property of the same name, in one pass and
        /// without taking a lock; TLSplitter calls this inside its own lock. A null appearance
        /// throws NullReferenceException at the first read, before any field has changed.
        /// </summary>
        public void UpdateApperance(TLAppearance appearance)
        {
            // Scrollbar, splitter and device-area layout settings come first; TLSplitter reads
            // SplitterColor and SplitterWidth back from here after each call to size and colour
            // itself.
            scrollbarBackColor = appearance.ScrollbarBackColor;
            // Stores whatever Hashtable reference the appearance's getter returns; if that is
            // null, the ScrollbarElements getter will throw ArgumentNullException from its lock
            // statement.
            scrollbarElements = appearance.ScrollbarElements;
            splitterEnabled = appearance.SplitterEnabled;
            deviceAreaWidth = appearance.DeviceAreaWidth;
            splitterColor = appearance.SplitterColor;
            splitterWidth = appearance.SplitterWidth;
            // Camera-area text comes as a regular Font, a bold Font, a Color and a Brush. Each is
            // kept as supplied; the brush is not derived from the colour here.
            cameraAreaBackColor = appearance.CameraAreaBackColor;
            cameraAreaTextFont = appearance.CameraAreaTextFont;
            cameraAreaTextFontBold = appearance.CameraAreaTextFontBold;
            cameraAreaTextColor = appearance.CameraAreaTextColor;
            cameraAreaTextBrush = appearance.CameraAreaTextBrush;
            scaleBackColor = appearance.ScaleBackColor;
            backgroundBrush = appearance.BackgroundBrush;
            rulerBackground = appearance.RulerBackground;
            scaleForeColor = appearance.ScaleForeColor;
            rulerTickPen = appearance.RulerTickPen;
            scaleTextFont = appearance.ScaleTextFont;
            scaleTextColor = appearance.ScaleTextColor;
            rulerTextBrush = appearance.RulerTextBrush;
            timelineAreaBackColor = appearance.TimelineAreaBackColor;
            timelineAreabackGroudBrush = appearance.TimelineAreaBackGroudBrush;
            // Item height and item margin are each kept as a Dimension plus an int value, copied
            // separately; this class neither combines nor checks the two halves.
            timlineItemHeightDimension = appearance.TimlineItemHeightDimension;
            timelineItemHeightValue = appearance.TimelineItemHeightValue;
            timlineItemMarginDimension = appearance.TimlineItemMarginDimension;
            timelineItemMarginValue = appearance.TimelineItemMarginValue;
            // Mark settings follow: 16 Colors, 12 of them with a matching Brush, and four (normal,
            // motion, input alarm, video loss) also with a Pen. Each is copied as supplied, with
            // no fallback when one is null.
            markColorNoRecording = appearance.MarkColorNoRecording;
            markBrushNoRecording = appearance.MarkBrushNoRecording;
            markColorAccentuation = appearance.MarkColorAccentuation;
            markBrushAccentuation = appearance.MarkBrushAccentuation;
            markColorNormalRecording = appearance.MarkColorNormalRecording;
            markBrushNormalRecording = appearance.MarkBrushNormalRecording;
            markPenNormalRecording = appearance.MarkPenNormalRecording;
            markColorMotionRecording = appearance.MarkColorMotionRecording;
            markBrushMotionRecording = appearance.MarkBrushMotionRecording;
            markPenMotionRecording = appearance.MarkPenMotionRecording;
            markColorInputAlarmRecording = appearance.MarkColorInputAlarmRecording;
            markPenInputAlarmRecording = appearance.MarkPenInputAlarmRecording;
            markBrushInputAlarmRecording = appearance.MarkBrushInputAlarmRecording;
            markColorVideoLossRecording = appearance.MarkColorVideoLossRecording;
            markBrushVideoLossRecording = appearance.MarkBrushVideoLossRecording;
            markPenVideoLossRecording = appearance.MarkPenVideoLossRecording;
            markColorAudio = appearance.MarkColorAudio;
            markBrushAudio = appearance.MarkBrushAudio;
            // AtmPos, like the three graph colours below it, has only a Color here, with no Brush
            // or Pen to copy.
            markColorAtmPos = appearance.MarkColorAtmPos;
            markColorBookmark = appearance.MarkColorBookmark;
            markBrushBookmark = appearance.MarkBrushBookmark;
            markColorAudioGraph = appearance.MarkColorAudioGraph;
            markColorMotionGraph = appearance.MarkColorMotionGraph;
            markColorVcaGraph = appearance.MarkColorVcaGraph;
            markColorProtected = appearance.MarkColorProtected;
            markBrushProtected = appearance.MarkBrushProtected;
            markColorClipmark = appearance.MarkColorClipmark;
            markBrushClipmark = appearance.MarkBrushClipmark;
            markColorSelection = appearance.MarkColorSelection;
            markBrushSelection = appearance.MarkBrushSelection;
            markColorOffline = appearance.MarkColorOffline;
            markBrushOffline = appearance.MarkBrushOffline;
            // Hairline and progress settings are a Color and a Brush each; the hairline brush is
            // read from the property spelled HarilineBrush.
            hairlineColor = appearance.HairlineColor;
            harilineBrush = appearance.HarilineBrush;
            progressColor = appearance.ProgressColor;
            progressBrush = appearance.ProgressBrush;
            // The two filters are overwritten last; from here on they reflect the appearance
            // instead of the initial All.
            filter = appearance.Filter;
            m_timelineSearchFilter = appearance.TimelineSearchFilter;
        }

        /// <summary>
        /// Each getter below returns its backing field exactly as UpdateApperance last set it,
        /// without copying or locking; ScrollbarElements is the one getter that locks.
        /// </summary>
        public Color ScrollbarBackColor
        {
            get
            {
                return scrollbarBackColor;
            }
        }

        /// <summary>
        /// Returns the stored table itself, so a caller that changes or enumerates it works on the
        /// same object the provider holds.
        /// </summary>
        public Hashtable ScrollbarElements
        {
            get
            {
                // Locks on the table object itself. The lock is held only while the field is read
                // and is released on return, so it does not cover the caller's later use of the
                // table. If the field is null, the lock statement throws ArgumentNullException.
                lock (this.scrollbarElements)
                {
                    return this.scrollbarElements;
                }
            }
        }

        public bool SplitterEnabled
        {
            get
            {
                return splitterEnabled;
            }
        }

        public int DeviceAreaWidth
        {
            get
            {
                return deviceAreaWidth;
            }
        }

        public Color SplitterColor
        {
            get
            {
                return splitterColor;
            }
        }

        public int SplitterWidth
        {
            get
            {
                return splitterWidth;
            }
        }

        public Color CameraAreaBackColor
        {
            get
            {
                return cameraAreaBackColor;
            }
        }

        public Font CameraAreaTextFont
        {
            get
            {
                return cameraAreaTextFont;
            }
        }

        public Font CameraAreaTextFontBold
        {
            get
            {
                return cameraAreaTextFontBold;
            }
        }

        public Color CameraAreaTextColor
        {
            get
            {
                return cameraAreaTextColor;
            }
        }

        public Brush CameraAreaTextBrush
        {
            get
            {
                return cameraAreaTextBrush;
            }
        }

        public Color ScaleBackColor
        {
            get
            {
                return scaleBackColor;
            }
        }

        public Brush BackgroundBrush
        {
            get
            {
                return backgroundBrush;
            }
        }

        public Brush RulerBackground
        {
            get
            {
                return rulerBackground;
            }
        }

        public Color ScaleForeColor
        {
            get
            {
                return scaleForeColor;
            }
        }

        public Pen RulerTickPen
        {
            get
            {
                return rulerTickPen;
            }
        }

        public Font ScaleTextFont
        {
            get
            {
                return scaleTextFont;
            }
        }

        public Color ScaleTextColor
        {
            get
            {
                return scaleTextColor;
            }
        }

        public Brush RulerTextBrush
        {
            get
            {
                return rulerTextBrush;
            }
        }

        public Color TimelineAreaBackColor
        {
            get
            {
                return timelineAreaBackColor;
            }
        }

        public Brush TimelineAreaBackGroudBrush
        {
            get
            {
                return timelineAreabackGroudBrush;
            }
        }

        /// <summary>
        /// Returns the Dimension half of the item-height pair; the int half comes from
        /// TimelineItemHeightValue, and both are exactly as copied.
        /// </summary>
        public Dimension TimlineItemHeightDimension
        {
            get
            {
                return timlineItemHeightDimension;
            }
        }

        public int TimelineItemHeightValue
        {
            get
            {
                return timelineItemHeightValue;
            }
        }

        /// <summary>
        /// Dimension half of the item-margin pair; TimelineItemMarginValue supplies the matching
        /// int, unchanged from the appearance.
        /// </summary>
        public Dimension TimlineItemMarginDimension
        {
            get
            {
                return timlineItemMarginDimension;
            }
        }

        public int TimelineItemMarginValue
        {
            get
            {
                return timelineItemMarginValue;
            }
        }

        public Color MarkColorNoRecording
        {
            get
            {
                return markColorNoRecording;
            }
        }

        public Brush MarkBrushNoRecording
        {
            get
            {
                return markBrushNoRecording;
            }
        }

        public Color MarkColorAccentuation
        {
            get
            {
                return markColorAccentuation;
            }
        }

        public Brush MarkBrushAccentuation
        {
            get
            {
                return markBrushAccentuation;
            }
        }

        public Color MarkColorNormalRecording
        {
            get
            {
                return markColorNormalRecording;
            }
        }

        /// <summary>
        /// Pens and brushes are returned as the stored objects, so a caller that disposes or
        /// changes one affects every later reader of this provider.
        /// </summary>
        public Pen MarkPenNormalRecording
        {
            get
            {
                return markPenNormalRecording;
            }
        }

        public Brush MarkBrushNormalRecording
        {
            get
            {
                return markBrushNormalRecording;
            }
        }

        public Color MarkColorMotionRecording
        {
            get
            {
                return markColorMotionRecording;
            }
        }

        public Brush MarkBrushMotionRecording
        {
            get
            {
                return markBrushMotionRecording;
            }
        }

        public Pen MarkPenMotionRecording
        {
            get
            {
                return markPenMotionRecording;
            }
        }

        public Color MarkColorInputAlarmRecording
        {
            get
            {
                return markColorInputAlarmRecording;
            }
        }

        public Pen MarkPenInputAlarmRecording
        {
            get
            {
                return markPenInputAlarmRecording;
            }
        }

        public Brush MarkBrushInputAlarmRecording
        {
            get
            {
                return markBrushInputAlarmRecording;
            }
        }

        public Color MarkColorVideoLossRecording
        {
            get
            {
                return markColorVideoLossRecording;
            }
        }

        public Brush MarkBrushVideoLossRecording
        {
            get
            {
                return markBrushVideoLossRecording;
            }
        }

        public Pen MarkPenVideoLossRecording
        {
            get
            {
                return markPenVideoLossRecording;
            }
        }

        public Color MarkColorAudio
        {
            get
            {
                return markColorAudio;
            }
        }

        public Brush MarkBrushAudio
        {
            get
            {
                return markBrushAudio;
            }
        }

        public Color MarkColorAtmPos
        {
            get
            {
                return markColorAtmPos;
            }
        }

        public Color MarkColorBookmark
        {
            get
            {
                return markColorBookmark;
            }
        }

        public Brush MarkBrushBookmark
        {
            get
            {
                return markBrushBookmark;
            }
        }

        /// <summary>
        /// The graph marks (audio, motion, VCA) expose only colours; no brush or pen getter exists
        /// for them here.
        /// </summary>
        public Color MarkColorAudioGraph
        {
            get
            {
                return markColorAudioGraph;
            }
        }

        public Color MarkColorMotionGraph
        {
            get
            {
                return markColorMotionGraph;
            }
        }

        public Color MarkColorVcaGraph
        {
            get
            {
                return markColorVcaGraph;
            }
        }

        public Color MarkColorProtected
        {
            get
            {
                return markColorProtected;
            }
        }

        public Brush MarkBrushProtected
        {
            get
            {
                return markBrushProtected;
            }
        }

        public Color MarkColorClipmark
        {
            get
            {
                return markColorClipmark;
            }
        }

        public Brush MarkBrushClipmark
        {
            get
            {
                return markBrushClipmark;
            }
        }

        public Color MarkColorOffline
        {
            get
            {
                return markColorOffline;
            }
        }

        public Brush MarkBrushOffline
        {
            get
            {
                return markBrushOffline;
            }
        }

        public Color MarkColorSelection
        {
            get
            {
                return markColorSelection;
            }
        }

        public Brush MarkBrushSelection
        {
            get
            {
                return markBrushSelection;
            }
        }

        public Color HairlineColor
        {
            get
            {
                return hairlineColor;
            }
        }

        /// <summary>
        /// The getter keeps the HarilineBrush spelling of the TLAppearance property it mirrors, so
        /// callers must use the name as spelled.
        /// </summary>
        public Brush HarilineBrush
        {
            get
            {
                return harilineBrush;
            }
        }

        public Color ProgressColor
        {
            get
            {
                return progressColor;
            }
        }

        public Brush ProgressBrush
        {
            get
            {
                return progressBrush;
            }
        }

        /// <summary>
        /// Returns the mark-type filter: All on a new provider, then whatever the last appearance
        /// passed to UpdateApperance supplied.
        /// </summary>
        public MarkTypes Filter
        {
            get
            {
                return filter;
            }
        }

        /// <summary>
        /// Counterpart of Filter for timeline search, with the same initial value (All) and the
        /// same update path.
        /// </summary>
        public MarkTypes TimelineSearchFilter
        {
            get
            {
                return m_timelineSearchFilter;
            }
        }

        /// <summary>
        /// Backing fields, written only by UpdateApperance; their default values are what the
        /// getters return before the first update.
        /// </summary>
        private Color scrollbarBackColor;
        /// <summary>
        /// Besides being returned by ScrollbarElements, this table is the object that getter locks
        /// on, so it must be non-null before that getter is used.
        /// </summary>
        private Hashtable scrollbarElements;
        private bool splitterEnabled;
        private int deviceAreaWidth;
        private Color splitterColor;
        private int splitterWidth;
        private Color cameraAreaBackColor;
        private Font cameraAreaTextFont;
        private Font cameraAreaTextFontBold;
        private Color cameraAreaTextColor;
        private Brush cameraAreaTextBrush;
        private Color scaleBackColor;
        private Brush backgroundBrush;
        private Brush rulerBackground;
        private Color scaleForeColor;
        private Pen rulerTickPen;
        private Font scaleTextFont;
        private Color scaleTextColor;
        private Brush rulerTextBrush;
        private Color timelineAreaBackColor;
        private Brush timelineAreabackGroudBrush;
        private Dimension timlineItemHeightDimension;
        private int timelineItemHeightValue;
        private Dimension timlineItemMarginDimension;
        private int timelineItemMarginValue;
        private Color markColorNoRecording;
        private Brush markBrushNoRecording;
        private Color markColorAccentuation;
        private Brush markBrushAccentuation;
        private Color markColorNormalRecording;
        private Brush markBrushNormalRecording;
        private Pen markPenNormalRecording;
        private Color markColorMotionRecording;
        private Brush markBrushMotionRecording;
        private Pen markPenMotionRecording;
        private Color markColorInputAlarmRecording;
        private Pen markPenInputAlarmRecording;
        private Brush markBrushInputAlarmRecording;
        private Color markColorVideoLossRecording;
        private Brush markBrushVideoLossRecording;
        private Pen markPenVideoLossRecording;
        private Color markColorAudio;
        private Brush markBrushAudio;
        private Color markColorAtmPos;
        private Color markColorBookmark;
        private Brush markBrushBookmark;
        private Color markColorAudioGraph;
        private Color markColorMotionGraph;
        private Color markColorVcaGraph;
        private Color markColorProtected;
        private Brush markBrushProtected;
        private Color markColorClipmark;
        private Brush markBrushClipmark;
        private Color markColorSelection;
        private Brush markBrushSelection;
        private Color markColorOffline;
        private Brush markBrushOffline;
        private Color hairlineColor;
        private Brush harilineBrush;
        private Color progressColor;
        /// <summary>
        /// This is the last backing field. A new setting needs a field here, a getter above and an
        /// assignment in UpdateApperance; without the assignment, its getter keeps returning the
        /// default.
        /// </summary>
        private Brush progressBrush;
    }
}
