using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// These values control the appearance of the timeline control.
    /// To customize the appearance of the control, change the value of the
    /// properties of this class.
    /// </summary>
    /// <example>
    /// To override the appearance values add the
    /// following lines to your application on a timeline object:
    /// 
    /// [Visual Basic]
    /// Dim app As New TLAppearance()
    /// Timeline.Appearance = app
    /// 
    /// [C#]
    /// TLAppearance app = new TLAppearance();
    /// Timeline.Appearance = app;
    /// 
    /// [C++]
    /// TLAppearance^ app = gcnew TLAppearance();
    /// Timeline->Appearance = app;
    /// 
    /// </example>
    internal class TLAppearance
    {
        /// <summary>
        /// Process-wide cache of decoded images keyed by resource name (without the prefix); shared
        /// by every TLAppearance instance and never cleared, so an image is read from the assembly
        /// only once.
        /// </summary>
        static Hashtable images = new Hashtable();

        #region Appearance changed support

        /// <summary>
        /// Occurs when appearance data changed
        /// </summary>
        public event AppearanceChangedEvent AppearanceChanged;

        /// <summary>
        /// Called when appearance changed
        /// </summary>
        /// <param name="appearance">The appearance object</param>
        public delegate void AppearanceChangedEvent(TLAppearance appearance);

        /// <summary>
        /// Occurs when Timeline Item height or margin changed
        /// </summary>
        public static event TimelineItemDimensionChangedEvent 
            TimelineItemDimensionChanged;

        /// <summary>
        /// Called when Timeline Item height or margin changed
        /// </summary>
        public delegate void TimelineItemDimensionChangedEvent();

        /// <summary>
        /// Occurs when scrollbar images changed
        /// </summary>
        public static event ScrollbarImagesChangedEvent ScrollbarImagesChanged;

        /// <summary>
        /// Called when scrollbar images changed
        /// </summary>
        public delegate void ScrollbarImagesChangedEvent();

        /// <summary>
        /// Called from the Scrollbar class to notify the TLAppearance class
        /// </summary>
        public static void ThrowScrollbarImagesChanged()
        {
            // The static event is raised on whatever thread calls this; with no subscribers
            // nothing happens.
            if (TLAppearance.ScrollbarImagesChanged != null)
            {
                // notify
                TLAppearance.ScrollbarImagesChanged();
            }
        }
        
        #endregion

        #region Image fetching

        /// <summary>
        /// Resource names are this prefix plus the file name, so GetImage("vsb_button_up.png")
        /// reads "Ixdalin.VideoSDK.Timeline.Images.vsb_button_up.png".
        /// </summary>
        const string prefix = "Ixdalin.VideoSDK.Timeline.Images.";
        const string suffix = ".png";
        private static Assembly resourceAssembly
                = typeof(TLAppearance).Assembly;

        /// <summary>
        /// The resource assembly containing the images
        /// </summary>
        public static Assembly ResourceAssembly
        {
            get { return resourceAssembly; }
            // Changing the assembly empties the image cache, so names are loaded from the new one.
            set { resourceAssembly = value; images.Clear(); }
        }

        /// <summary>
        /// Fetches an image from the resources
        /// </summary>
        /// <param name="n">Name of the image</param>
        /// <returns></returns>
        public static Image GetImage(string n)
        {
            // do we have this image already?
            if (images.Contains(n))
            {
                // yep..
                return (Image)images[n];
            }

            // find it..
            try
            {
                Assembly ass = ResourceAssembly;

                // If the resource is missing, GetManifestResourceStream returns null and
                // Image.FromStream throws, which lands in the catch below.
                Image img = Image.FromStream(ass.GetManifestResourceStream(prefix + n));

                // Hashtable.Add throws on a duplicate key; if another thread cached the same name
                // first, the catch returns null even though the image exists.
                images.Add(n, img);

                // The cached Image is shared by all callers, so a caller must not dispose it or
                // every later GetImage for that name returns a disposed image.
                return img;
            }
            catch
            {
                // show a blank image if this image is not available, so it
                // doesn't halt drawing.
                return null;
            }
        }

        /// <summary>
        /// Returns the list of all the available image names.
        /// </summary>
        /// <returns>The list of all the available image names.</returns>
        public static Object[] GetImageList()
        {
            Assembly ass = ResourceAssembly;
            string[] allImages = ass.GetManifestResourceNames();
            ArrayList list = new ArrayList();
            // Stripping assumes every ".png" resource starts with the prefix; a png from another
            // namespace would be cut at the same length and give a wrong name.
            int preLen = prefix.Length;
            foreach (string filename in allImages)
            {
                if (filename.EndsWith(suffix))
                {
                    // The names returned keep the ".png" suffix, matching what GetImage expects.
                    list.Add(filename.Substring(preLen));
                }
            }
            return list.ToArray();
        }
        #endregion Image fetching

        #region fields

        private Color scrollbarBackColor;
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
        private HatchStyle hatchStyle;
        private Brush markBrushProtected;
        private Color markColorClipmark;
        private Brush markBrushClipmark;
        private Color markColorSelection;
        private Brush markBrushSelection;
        private Color markColorOffline;
        private HatchStyle hatchStyleColorOffline;
        private Brush markBrushOffline;
        private Color hairlineColor;
        private Brush harilineBrush;
        private Color progressColor;
        private Brush progressBrush;

        #endregion

        /// <summary>
        /// Each setter below replaces the derived brush or pen along with its colour, so the
        /// constructor must build every pair in the same way to keep them in step.
        /// </summary>
        public TLAppearance()
        {
            // init all fields with default values here
            scrollbarBackColor = Color.FromArgb(71, 77, 91);
            // Must exist before the ScrollbarElements getter is used at the end of the
            // constructor, because that getter locks on this object and lock(null) throws.
            scrollbarElements = new Hashtable();
            splitterEnabled = true;
            deviceAreaWidth = 100;

            // init other values
            splitterColor = Color.FromArgb(57, 63, 75);
            splitterWidth = 5;

            cameraAreaBackColor = Color.FromArgb(57, 63, 75);
            cameraAreaTextFont = new Font("Arial", 8);
            // The bold font is always derived from the regular one; the CameraAreaTextFont setter
            // rebuilds it so the pair stays matched.
            cameraAreaTextFontBold =
                new Font(cameraAreaTextFont.Name, cameraAreaTextFont.Size, FontStyle.Bold);
            cameraAreaTextColor = Color.White;
            cameraAreaTextBrush = new SolidBrush(cameraAreaTextColor);

            scaleBackColor = Color.FromArgb(57, 63, 75);
            // Both ruler brushes start from the scale back colour and are replaced together by
            // ScaleBackColor.
            backgroundBrush = new SolidBrush(scaleBackColor);
            rulerBackground = new SolidBrush(scaleBackColor);
            scaleForeColor = Color.FromArgb(128, 128, 128);
            rulerTickPen = new Pen(scaleForeColor);
            scaleTextFont = new Font("Arial", 8);
            scaleTextColor = System.Drawing.Color.White;
            rulerTextBrush = new SolidBrush(scaleTextColor);

            timelineAreaBackColor = Color.FromArgb(70, 78, 91);
            timelineAreabackGroudBrush = new SolidBrush(timelineAreaBackColor);
            // Dimension and pixel value must match the mapping in the dimension setters: Small
            // gives 12 px height and 3 px margin.
            timlineItemHeightDimension = Dimension.Small;
            timelineItemHeightValue = 12;
            timlineItemMarginDimension = Dimension.Small;
            timelineItemMarginValue = 3;

            markColorNoRecording = Color.FromArgb(120, 125, 131);
            markBrushNoRecording = new SolidBrush(markColorNoRecording);
            
            // Accentuation is the no-recording colour with alpha 185 of 255, about 73% opaque;
            // MarkColorNoRecording rebuilds it on every change.
            markColorAccentuation = Color.FromArgb(185, markColorNoRecording);
            markBrushAccentuation = new SolidBrush(markColorAccentuation);

            markColorNormalRecording = Color.FromArgb(161, 177, 181);
            markBrushNormalRecording = new SolidBrush(markColorNormalRecording);
            markPenNormalRecording = new Pen(markColorNormalRecording);

            markColorMotionRecording = Color.FromArgb(255, 219, 2);
            markBrushMotionRecording = new SolidBrush(markColorMotionRecording);
            markPenMotionRecording = new Pen(markColorMotionRecording);

            markColorInputAlarmRecording = Color.FromArgb(223, 0, 36);
            markPenInputAlarmRecording = new Pen(markColorInputAlarmRecording);
            markBrushInputAlarmRecording = new SolidBrush(markColorInputAlarmRecording);

            markColorVideoLossRecording = Color.FromArgb(0, 0, 0);
            markBrushVideoLossRecording = new SolidBrush(markColorVideoLossRecording);
            markPenVideoLossRecording = new Pen(markColorVideoLossRecording);


            markColorAudio = Color.Green;
            markBrushAudio = new SolidBrush(markColorAudio);

            markColorAtmPos = Color.Red;

            markColorBookmark = Color.Red;
            markBrushBookmark = new SolidBrush(markColorBookmark);
            
            markColorAudioGraph = Color.Red;
            markColorMotionGraph = Color.Red;
            markColorVcaGraph = Color.Red;

            markColorProtected = Color.Red;
            hatchStyle = HatchStyle.WideUpwardDiagonal;
            // Goes through the property getter, which returns the field just set above, so the
            // field order here matters.
            markBrushProtected = new HatchBrush(
                hatchStyle, MarkColorProtected, Color.Transparent);

            markColorClipmark = Color.Green;
            markBrushClipmark = new SolidBrush(markColorClipmark);

            // Selection colour is green at alpha 128, about half transparent; the setter applies
            // the same alpha to the brush only.
            markColorSelection = System.Drawing.Color.FromArgb(128, System.Drawing.Color.Green);
            markBrushSelection = new SolidBrush(markColorSelection);

            // Offline starts with the normal-recording colour and is hatched over the no-recording
            // colour, so both of those fields must be set before this line.
            markColorOffline = markColorNormalRecording;
            hatchStyleColorOffline = HatchStyle.LargeCheckerBoard;
            markBrushOffline = new HatchBrush(
                hatchStyleColorOffline, markColorOffline, markColorNoRecording);

            hairlineColor = Color.FromArgb(0, 255, 0);
            harilineBrush = new SolidBrush(hairlineColor);

            // Progress colour is black at alpha 128; the setter forces alpha 128 onto any colour
            // it gets.
            progressColor = Color.FromArgb(128, Color.Black);
            progressBrush = new SolidBrush(progressColor);

            // The field initializer already sets the same value; this makes the default explicit.
            this.filter = MarkTypes.All;

            // setup bitmaps list

            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderDefaultTop,
                new Bitmap(GetImage("vsb_slider_top_default.png")));
            // If GetImage returns null for a missing resource, new Bitmap(null) throws and the
            // constructor fails, so all these images must be embedded.
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderDefaultMiddle,
                new Bitmap(GetImage("vsb_slider_body_default.png")));
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderDefaultBottom,
                new Bitmap(GetImage("vsb_slider_bottom_default.png")));

            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderMouseOverTop,
                new Bitmap(GetImage("vsb_slider_top_over.png")));
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderMouseOverMiddle,
                new Bitmap(GetImage("vsb_slider_body_over.png")));
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderMouseOverBottom,
                new Bitmap(GetImage("vsb_slider_bottom_over.png")));

            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderPressedTop,
                new Bitmap(GetImage("vsb_slider_top_pressed.png")));
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderPressedMiddle,
                new Bitmap(GetImage("vsb_slider_body_pressed.png")));
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.SliderPressedBottom,
                new Bitmap(GetImage("vsb_slider_bottom_pressed.png")));

            // Hashtable.Add throws on a duplicate key, so each ScrollbarElements value may be
            // added only once.
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.ButtonUp,
                new Bitmap(GetImage("vsb_button_up.png")));
            this.ScrollbarElements.Add(Ixdalin.VideoSDK.Timeline.ScrollbarElements.ButtonDown,
                new Bitmap(GetImage("vsb_button_down.png")));
        }

        #region Scrollbar control skinning properties

        /// <summary>
        /// Returns / sets background color
        /// </summary>
        public Color ScrollbarBackColor
        {
            get { return scrollbarBackColor; }
            set
            {
                scrollbarBackColor = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Gets hash table containing the images to be used as a buttons as
        /// described by <see cref="ScrollbarElements"/>
        /// </summary>
        /// <example>
        /// Up Down arrow button image can be loaded with the following line
        /// of code:
        /// <code>
        ///  Image img = Ixdalin.VideoSDK.Timeline.TLAppearance.GetImage("vsb_button_up.png");
        /// </code>
        /// </example>
        public Hashtable ScrollbarElements
        {
            get
            {
                // make sure we don't return a hashtable that is in the midst
                // of being modified.
                lock (scrollbarElements)
                {
                    // The lock only covers returning the reference; callers that enumerate or
                    // change the table afterwards are not protected by it.
                    return scrollbarElements;
                }
            }
        }

        #endregion Scrollbar control skinning properties

        #region non-skinnable properties

        /// <summary>
        /// Maintains whether the splitter between the camera and the
        /// timeline area  on the timeline control is enabled or not.
        /// </summary>
        public bool SplitterEnabled
        {
            get { return splitterEnabled; }
            set
            {
                splitterEnabled = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the width of the camera area on the timeline control.
        /// </summary>
        public int DeviceAreaWidth
        {
            get { return deviceAreaWidth; }
            set
            {
                deviceAreaWidth = value;
                FireAppearanceChanged();
            }
        }

        #endregion

        #region splitter colors, and width

        /// <summary>
        /// Maintains the color of the splitter between the camera and the
        /// timeline area on the control.
        /// </summary>
        public Color SplitterColor
        {
            get { return splitterColor; }
            set
            {
                splitterColor = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the width of the splitter between the camera and the
        /// timeline area on the control.
        /// </summary>
        public int SplitterWidth
        {
            get { return splitterWidth; }
            set
            {
                splitterWidth = value;
                FireAppearanceChanged();
            }
        }

        #endregion

        #region camera area background color

        /// <summary>
        /// Maintains the background color of the camera area (where the camera
        /// names are listed) on the timeline control.
        /// </summary>
        public Color CameraAreaBackColor
        {
            get { return cameraAreaBackColor; }
            set
            {
                cameraAreaBackColor = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the font used to display the names of cameras on the
        /// timeline control.
        /// </summary>
        public Font CameraAreaTextFont
        {
            get { return cameraAreaTextFont; }
            set
            {
                cameraAreaTextFont = value;
                // A null font throws here after the field has already been assigned, so regular
                // and bold can end up out of step.
                cameraAreaTextFontBold = new Font(value.Name, value.Size, FontStyle.Bold);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Gets the font used to display the names of selected cameras
        /// on the timeline control.
        /// </summary>
        public Font CameraAreaTextFontBold
        {
            get { return cameraAreaTextFontBold; }
        }

        /// <summary>
        /// Maintains the color of the text display for the names of cameras.
        /// </summary>
        public Color CameraAreaTextColor
        {
            get { return cameraAreaTextColor; }
            set
            {
                cameraAreaTextColor = value;
                // Each colour setter replaces its brush with a new one without disposing the old
                // one; callers holding the old brush keep drawing with the old colour.
                cameraAreaTextBrush = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Gets the brush used to display the names of cameras in the camera areas
        /// of the timeline control.
        /// </summary>
        public Brush CameraAreaTextBrush
        {
            get { return cameraAreaTextBrush; }
        }

        #endregion

        #region time scale display properties

        /// <summary>
        /// Maintains the background color of the ruler at the top of the
        /// control that shows the time scale.
        /// </summary>
        public Color ScaleBackColor
        {
            get { return scaleBackColor; }
            set
            {
                scaleBackColor = value;
                // Two separate brushes with the same colour; both must be replaced together to
                // stay consistent.
                backgroundBrush = new SolidBrush(value);
                rulerBackground = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Gets the background-color brush of the ruler at the top of the
        /// control that shows the time scale.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
        }

        /// <summary>
        /// Same colour as BackgroundBrush, but a separate object.
        /// </summary>
        public Brush RulerBackground
        {
            get { return rulerBackground; }
        }

        /// <summary>
        /// Maintains the color of the ticks of the time scale and ruler that
        /// shows it at the top of the control.
        /// </summary>
        public Color ScaleForeColor
        {
            get { return scaleForeColor; }
            set
            {
                scaleForeColor = value;
                rulerTickPen = new Pen(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Gets the pen to draw the ticks of the time scale and ruler that
        /// shows it at the top of the control.
        /// </summary>
        public Pen RulerTickPen
        {
            get { return rulerTickPen; }
        }

        /// <summary>
        /// Maintains the font used to display the time annotations in the ruler
        /// at the top of the control.
        /// </summary>
        public Font ScaleTextFont
        {
            get { return scaleTextFont; }
            set
            {
                // No brush depends on the font, so only the change event is raised.
                scaleTextFont = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the color used to display the time annotations in the ruler
        /// at the top of the control.
        /// </summary>
        public Color ScaleTextColor
        {
            get { return scaleTextColor; }
            set
            {
                scaleTextColor = value;
                rulerTextBrush = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Gets the brush to displaying the time annotations in the ruler
        /// at the top of the control.
        /// </summary>
        public Brush RulerTextBrush
        {
            get { return rulerTextBrush; }
        }

        #endregion

        #region timeline area background color

        /// <summary>
        /// Gets or sets the background color of the timeline area.
        /// </summary>
        public Color TimelineAreaBackColor
        {
            get { return timelineAreaBackColor; }
            set
            {
                timelineAreaBackColor = value;
                timelineAreabackGroudBrush = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Gets the backgroud color brush of the timeline area.
        /// </summary>
        public Brush TimelineAreaBackGroudBrush
        {
            get { return timelineAreabackGroudBrush; }
        }


        #endregion

        #region showing mark of different types

        /// <summary>
        /// Maintains the dimension setting for the height of the timeline items in pixels.
        /// </summary>
        public Dimension TimlineItemHeightDimension
        {
            get { return timlineItemHeightDimension; }
            set
            {
                timlineItemHeightDimension = value;

                // Any Dimension value other than Small or Big keeps the previous pixel height
                // while the stored dimension changes.
                switch (value)
                {
                    case Dimension.Small: timelineItemHeightValue = 12;
                        break;
                    case Dimension.Big: timelineItemHeightValue = 24;
                        break;
                }

                // The static event is raised for every instance, then the instance event;
                // listeners of both see the new value already stored.
                if (TimelineItemDimensionChanged != null)
                {
                    TimelineItemDimensionChanged();
                }
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the height of the timeline items in pixels.
        /// </summary>
        public int TimelineItemHeightValue
        {
            get { return timelineItemHeightValue; }
        }

        /// <summary>
        /// Maintains the dimension setting for the margin of the timeline items in pixels.
        /// </summary>
        public Dimension TimlineItemMarginDimension
        {
            get { return timlineItemMarginDimension; }
            set
            {
                timlineItemMarginDimension = value;

                // Small maps to 3 px and Big to 6 px; any other value leaves the previous margin
                // in place.
                switch (value)
                {
                    case Dimension.Small: timelineItemMarginValue = 3;
                        break;
                    case Dimension.Big: timelineItemMarginValue = 6;
                        break;
                }

                if (TimelineItemDimensionChanged != null)
                {
                    TimelineItemDimensionChanged();
                }
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the margin of the timeline items in pixels.
        /// </summary>
        public int TimelineItemMarginValue
        {
            get { return timelineItemMarginValue; }
        }

        /// <summary>
        /// Maintains whether the timelin area of control should display the
        /// mark types other than, or classified as belonging to RecordedMarker.all. 
        /// </summary>
        private MarkTypes filter = MarkTypes.All;

        /// <summary>
        /// Maintains the color used to display markers for the periods when
        /// the device is not recording, on the timeline.
        /// </summary>
        public Color MarkColorNoRecording
        {
            get { return markColorNoRecording; }
            set
            {
                markColorNoRecording = value;
                markBrushNoRecording = new SolidBrush(value);
                // Keeps the accentuation colour tied to this one: alpha 185 over the new RGB, so
                // any alpha given here is replaced.
                markColorAccentuation = Color.FromArgb(185, value);
                markBrushAccentuation = new SolidBrush(markColorAccentuation);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display markers for the periods when
        /// the device is not recording, on the timeline.
        /// </summary>
        public Brush MarkBrushNoRecording
        {
            get { return markBrushNoRecording; }
        }

        public Color MarkColorAccentuation
        {
            get { return markColorAccentuation; }
        }

        public Brush MarkBrushAccentuation
        {
            get { return markBrushAccentuation; }
        }

        /// <summary>
        /// Maintains the color used to display markers ofnormal recording periods
        /// on the timeline.
        /// </summary>
        public Color MarkColorNormalRecording
        {
            get { return markColorNormalRecording; }
            set
            {
                markColorNormalRecording = value;
                markBrushNormalRecording = new SolidBrush(value);
                markPenNormalRecording = new Pen(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the color of the pen used to display the markers for
        /// periods of normal recording, on the timeline.
        /// </summary>
        public Pen MarkPenNormalRecording
        {
            get { return markPenNormalRecording; }
        }

        /// <summary>
        /// Maintains the brush used to display the markers of
        /// normal recording periods on the timeline.
        /// </summary>
        public Brush MarkBrushNormalRecording
        {
            get { return markBrushNormalRecording; }
        }


        /// <summary>
        /// Maintains the color used to display the markers for periods
        /// that were recorded because of motion on the timeline.
        /// </summary>
        public Color MarkColorMotionRecording
        {
            get { return markColorMotionRecording; }
            set
            {
                markColorMotionRecording = value;
                markBrushMotionRecording = new SolidBrush(value);
                markPenMotionRecording = new Pen(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display the markers for periods that
        /// were recorded because of motion on the timeline.
        /// </summary>
        public Brush MarkBrushMotionRecording
        {
            get { return markBrushMotionRecording; }
        }


        /// <summary>
        /// Maintains the color of the pen used to display the markers for
        /// periods that were recorded because of motion, on the timeline.
        /// </summary>
        public Pen MarkPenMotionRecording
        {
            get { return markPenMotionRecording; }
        }

        /// <summary>
        /// Maintains the color used to display the markers for periods that
        /// were recorded because of an input alarm, on the timeline.
        /// </summary>
        public Color MarkColorInputAlarmRecording
        {
            get { return markColorInputAlarmRecording; }
            set
            {
                markColorInputAlarmRecording = value;
                markPenInputAlarmRecording = new Pen(value);
                markBrushInputAlarmRecording = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the pen used to display the markers for periods that
        /// were recorded because of an input alarm, on the timeline.
        /// </summary>
        public Pen MarkPenInputAlarmRecording
        {
            get { return markPenInputAlarmRecording; }
        }

        /// <summary>
        /// Maintains the brush used to display the markers for periods that
        /// were recorded because of an input alarm, on the timeline.
        /// </summary>
        public Brush MarkBrushInputAlarmRecording
        {
            get { return markBrushInputAlarmRecording; }
        }

        /// <summary>
        /// Maintains the color used to display the markers for periods that
        /// were recorded because of video loss, on the timeline.
        /// </summary>
        public Color MarkColorVideoLossRecording
        {
            get { return markColorVideoLossRecording; }
            set
            {
                markColorVideoLossRecording = value;
                markBrushVideoLossRecording = new SolidBrush(value);
                markPenVideoLossRecording = new Pen(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display the markers for periods that
        /// were recorded because of video loss, on the timeline.
        /// </summary>
        public Brush MarkBrushVideoLossRecording
        {
            get { return markBrushVideoLossRecording; }
        }

        /// <summary>
        /// Maintains the pen used to display the markers for periods that
        /// were recorded because of video loss, on the timeline.
        /// </summary>
        public Pen MarkPenVideoLossRecording
        {
            get { return markPenVideoLossRecording; }
        }


        /// <summary>
        /// Maintains the color used to display the markers for
        /// audio items on the timeline.
        /// </summary>
        public Color MarkColorAudio
        {
            get { return markColorAudio; }
            set
            {
                markColorAudio = value;
                markBrushAudio = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display the markers for
        /// audio items on the timeline.
        /// </summary>
        public Brush MarkBrushAudio
        {
            get { return markBrushAudio; }
        }

        /// <summary>
        /// Maintains the color used to display the markers for
        /// ATM POS items on the timeline.
        /// </summary>
        public Color MarkColorAtmPos
        {
            get { return markColorAtmPos; }
            set
            {
                markColorAtmPos = value;              
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the color used to display the markers for
        /// bookmarks on the timeline.
        /// </summary>
        public Color MarkColorBookmark
        {
            get { return markColorBookmark; }
            set
            {
                markColorBookmark = value;
                markBrushBookmark = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display the markers for
        /// bookmarks on the timeline.
        /// </summary>
        public Brush MarkBrushBookmark
        {
            get { return markBrushBookmark; }
        }

        /// <summary>
        /// Maintains the color used to mark the matching analytics items
        /// for metadata display for Audio.
        /// </summary>
        public Color MarkColorAudioGraph
        {
            get { return markColorAudioGraph; }
            set
            {
                markColorAudioGraph = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the color used to mark the matching analytics items
        /// for metadata display for Motion.
        /// </summary>
        public Color MarkColorMotionGraph
        {
            get { return markColorMotionGraph; }
            set
            {
                markColorMotionGraph = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the color used to mark the matching analytics items
        /// for metadata display for VCA.
        /// </summary>
        public Color MarkColorVcaGraph
        {
            get { return markColorVcaGraph; }
            set
            {
                markColorVcaGraph = value;
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the color used to display protected periods (of media) 
        /// on the timeline.
        /// </summary>
        public Color MarkColorProtected
        {
            get { return markColorProtected; }
            set
            {
                markColorProtected = value;
                // Rebuilt with the same hatch style; the gaps between hatch lines stay transparent
                // so the underlying mark shows through.
                markBrushProtected = new HatchBrush(hatchStyle, value, Color.Transparent);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display protected periods (of media) 
        /// on the timeline.
        /// </summary>
        public Brush MarkBrushProtected
        {
            get { return markBrushProtected; }
        }

        /// <summary>
        /// Maintains the color used to display clip marks (start-end pairs)
        /// on the timeline.
        /// </summary>
        public Color MarkColorClipmark
        {
            get { return markColorClipmark; }
            set
            {
                markColorClipmark = value;
                markBrushClipmark = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display clip marks (start-end pairs)
        /// on the timeline.
        /// </summary>
        public Brush MarkBrushClipmark
        {
            get { return markBrushClipmark; }
        }

        /// <summary>
        /// Maintains the color of offline periods
        /// </summary>
        public Color MarkColorOffline
        {
            get { return markColorOffline; }
            set
            {
                markColorOffline = value;
                // The background is the no-recording colour at the time of this call; a later
                // change to MarkColorNoRecording does not rebuild this brush.
                markBrushOffline = new HatchBrush(
                    hatchStyleColorOffline, value, markColorNoRecording);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush of offline periods
        /// </summary>
        public Brush MarkBrushOffline
        {
            get { return markBrushOffline; }
        }

        /// <summary>
        /// Maintains the color used to display the selection
        /// on the timeline.
        /// </summary>
        public Color MarkColorSelection
        {
            get { return markColorSelection; }
            set
            {
                markColorSelection = value;
                // The stored colour keeps the alpha given, but the brush always uses alpha 128, so
                // MarkColorSelection and MarkBrushSelection can differ in alpha.
                markBrushSelection = new SolidBrush(Color.FromArgb(128,value));
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush used to display the selection
        /// on the timeline.
        /// </summary>
        public Brush MarkBrushSelection
        {
            get { return markBrushSelection; }
        }

        /// <summary>
        /// Maintains the color of the hairline displayed on the time scale
        /// of the timeline, when the user clicks inside that area.
        /// </summary>     
        public Color HairlineColor
        {
            get { return hairlineColor; }
            set
            {
                hairlineColor = value;
                harilineBrush = new SolidBrush(value);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush the hairline displayed on the time scale
        /// of the timeline, when the user clicks inside that area.
        /// </summary>   
        public Brush HarilineBrush
        {
            get { return harilineBrush; }
        }

        /// <summary>
        /// Maintains the color of the played back part on the progress bar
        /// </summary>
        public Color ProgressColor
        {
            get { return progressColor; }
            set
            {
                // Unlike selection, the stored colour itself is forced to alpha 128, so reading it
                // back does not return the value set.
                progressColor = Color.FromArgb(128, value);
                progressBrush = new SolidBrush(progressColor);
                FireAppearanceChanged();
            }
        }

        /// <summary>
        /// Maintains the brush of the played back part on the progress bar
        /// </summary>
        public Brush ProgressBrush
        {
            get { return progressBrush; }
        }

        #endregion

        #region Filters for timeline items and timeline search items

        /// <summary>
        /// Property to set or to get MarkTypes value for filtering
        /// the timeline items.
        /// </summary>
        public MarkTypes Filter
        {
            get
            {
                return filter;
            }

            set
            {
                filter = value;
                FireAppearanceChanged();
            }
        }

        private MarkTypes m_timelineSearchFilter = MarkTypes.All;
        /// <summary>
        /// Property to set or to get MarkTypes value for filtering
        /// the timeline search items.
        /// </summary>
        public MarkTypes TimelineSearchFilter
        {
            get { return m_timelineSearchFilter; }
            set
            {
                m_timelineSearchFilter = value;
                FireAppearanceChanged();
            }
        }

        #endregion

        /// <summary>
        /// Returns the Time64 object representing the local time version
        /// of the given utc time.
        /// </summary>
        /// <param name="timeUTC">The time stamp in UTC.</param>
        /// <returns>The Time64 object representing the local time version
        /// of the given time</returns>
        public static Ixdalin.VideoSDK.MediaDatabase.Time64 getTime64(
            System.DateTime timeUTC)
        {
            // Created through Time.CreateInstance, like every Time64 of the control.
            Ixdalin.VideoSDK.MediaDatabase.Time64 t64 = Time.CreateInstance();
            t64.UTC = timeUTC;
            return t64;
        }

        /// <summary>
        /// Notifies if any appearance data changed
        /// </summary>
        private void FireAppearanceChanged()
        {
            // Raised on the caller's thread, synchronously, after the new value is stored.
            if (AppearanceChanged != null)
            {
                // notify
                AppearanceChanged(this);
            }
        }
    }
}
