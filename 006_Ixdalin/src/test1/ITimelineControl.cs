/*
 * Declares the test1 timeline control: two TimelineControl overloads return the UserControl, one
 * seeded with a hairline position and startup interval, and events report range changes, right
 * presses and mouse-over.
 */
using System.Collections;
using System.Windows.Forms;
using Ixdalin.VideoSDK.MediaDatabase;

namespace test1
{
    public interface ITimelineControl
    {
        UserControl TimelineControl(Time64 hairlineStartupPosition, ITimeInterval startupTimelineIntervall);
        UserControl TimelineControl();
        /// <summary>
        /// Write-only: lines, playback controller and name panel width cannot be read back through
        /// this interface.
        /// </summary>
        ArrayList LinesCollection { set;}
        PlaybackController PlaybackControler { set;}

        void Dispose(bool disposing);

        void SetEvents(ArrayList iElements, ILineSet device);

        ITimeInterval SelectedTimeInterval { get; set;}

        ILineSet SelectedDevice { get; set; }

        uint NamePanelWidth {set;}

        bool Collapsed { get; set; }

        event SelectedTimeRangeChangedEvent SelectedTimeRangeChanged;
        event RightMouseDownEvent RightMouseDown;
        event MouseOverEvent MouseOver;
    }
}
