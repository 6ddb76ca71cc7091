/*
 * Defines the timeline panel a host drives: its lines, selected line and range, zoom, mark colors
 * and filters, searching and seeking between marks, plus events raised back for a changed range, a
 * right mouse press and a performed seek.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ixdalin.VideoSDK.MediaDatabase;
using Microsoft.Win32;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// Carries the lines, a time, a MarkTypes value, a text and a point with each right mouse
    /// press.
    /// </summary>
    public delegate void TimelineMouseHandler(ILineCollection lines, Time64 time, MarkTypes eventType, string text, System.Drawing.Point pos);

    public delegate void SeekPerformedHandler(Time64 time);

    public delegate void SelectedTimeRangeHandler(ITimeInterval range);

    [GuidAttribute("52715C9A-D161-4b6a-96B4-C9426AED34CC")]
    public interface ITimelinePanel
    {
        void SetMarkColor(MarkTypes type, System.Drawing.Color color);

        ILineCollection Lines { get; }
        PlaybackController PlaybackControler { get; set; }

        ITimeInterval SelectedTimeRange { get; set; }
        ILine SelectedLine { get; set; }
        bool CollapsedView { get; set; }

        /// <summary>
        /// Filter, TimelineSearchFilter and HopFilter are MarkTypes flags, so one value can select
        /// several mark types.
        /// </summary>
        MarkTypes Filter { get; set; }
        MarkTypes TimelineSearchFilter { get; set; }
        void StartSearch(MarkTypes type, bool intern);
        void StopSearch();
        void SetSearchProgress(int progress, bool paintDirectionIsForward);

        void SetZoom(ZoomSteps range);
        ITimeInterval Zoom { get; set; }
        void ZoomIn();
        void ZoomOut();

        void SeekPreviousMark(MarkTypes mark);
        void SeekNextMark(MarkTypes mark);
        MarkTypes HopFilter { get; set; }
        int PreEventOffset { get; set; }

        event SelectedTimeRangeHandler SelectedTimeRangeChanged;
        event TimelineMouseHandler RightMouseDown;
        event SeekPerformedHandler SeekPerformed;
    }
}
