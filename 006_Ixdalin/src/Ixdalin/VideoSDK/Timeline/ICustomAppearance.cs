/*
 * Defines the appearance settings a timeline control takes: colors, fonts and widths for its
 * scrollbar, splitter, camera area, scale, timeline area and hairline, with a bitmap per scrollbar
 * part set through SetScrollbarElement.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// Values run from 0 for ButtonUp to 10 for SliderPressedBottom in declaration order, so
    /// inserting a member shifts every later value.
    /// </summary>
    [GuidAttribute("D9E8E4E5-0F7B-4b75-BC7E-205EEF2B51AE")]
    public enum ScrollbarElements
    {
        ButtonUp,
        ButtonDown,
        SliderDefaultTop,
        SliderDefaultMiddle,
        SliderDefaultBottom,
        SliderMouseOverTop,
        SliderMouseOverMiddle,
        SliderMouseOverBottom,
        SliderPressedTop,
        SliderPressedMiddle,
        SliderPressedBottom
    }

    [GuidAttribute("CC703FF7-9943-4be1-85B7-0D7BCAE756DF")]
    public enum Dimension
    {
        Big,
        Small
    }

    [GuidAttribute("35C1176E-F5DC-4232-9286-DAAC575D328C")]
    public interface ICustomAppearance
    {
        Color ScrollbarBackColor { get; set; }
        void SetScrollbarElement(ScrollbarElements element, Bitmap bitmap);

        bool EnableSplitter { get; set; }
        Color SplitterColor { get; set; }
        int SplitterWidth { get; set; }
        
        int CameraAreaWidth { get; set; }
        Color CameraAreaBackColor { get; set; }
        Font CameraAreaTextFont { get; set; }
        Color CameraAreaTextColor { get; set; }
        
        Color ScaleBackColor { get; set; }
        Color ScaleForeColor { get; set; }
        Font ScaleTextFont { get; set; }
        Color ScaleTextColor { get; set; }
        
        Color TimelineAreaBackColor { get; set; }
        /// <summary>
        /// Item height and margin are chosen as Big or Small rather than as pixel counts.
        /// </summary>
        Dimension TimlineItemHeight { get; set; }
        Dimension TimlineItemMargin { get; set; }

        Color HairlineColor { get; set; }
    }
}
