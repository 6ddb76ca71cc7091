/*
 * Declares a line set with a track index and name, a single-method ITLItem, and the event
 * delegates used by ITimelineControl; ITimeInterval in them binds to test1.ITimeInterval.
 */
using Ixdalin.VideoSDK.MediaDatabase;

namespace test1
{
    public interface ILineSet
    {
        MediaDatabase EndTime { get; set; }
        int TrackIndex { get; set; }
        string TrackName { get; set; }
    }

    public interface ITLItem
    {
        void ITLItem(ILineSet lineSet);
    }


    public delegate void SelectedTimeRangeChangedEvent(ITimeInterval range);

    public delegate void RightMouseDownEvent(ILineSet lineSet, Time64 time, long flags);

    public delegate void MouseOverEvent(ILineSet lineSet, Time64 time, EventType eventType, string text);
}
