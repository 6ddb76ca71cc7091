/*
 * Appearance settings for the test1 timeline control: splitter, camera area, scale and timeline
 * colors and fonts. Unlike the Timeline ICustomAppearance, item height and spacing are uint values
 * and each recording or graph kind has its own color property, whereas the Timeline version sets
 * mark colors through ITimelinePanel.SetMarkColor.
 */
using System.Drawing;

namespace test1
{
	public interface ICustomAppearance
	{
        bool EnableTimelineSplitter { get; set; }
        Color SplitterColor { get; set; }

		Color CameraAreaBackColor { get; set; }
		Font CameraAreaTextFont { get; set; }
		Color CameraAreaTextColor { get; set; }

		Color ScaleBackColor { get; set; }
		Color ScaleForeColor { get; set; }
		Font ScaleTextFont { get; set; }
		Color ScaleTextColor { get; set; }

		Color TimelineAreaBackColor { get; set; }
		uint TimlineItemHeight { get; set; }
		uint TimlineItemSpace { get; set; }

		Color TimelineNoRecordingColor { get; set; }
		Color TimelineNormalRecordingColor { get; set; }
		Color TimelineMotionRecordingColor { get; set; }
		Color TimelineAlarmRecordingColor { get; set; }
		Color TimelineVideoLossRecordingColor { get; set; }
		Color TimelineAudioColor { get; set; }
		Color TimelineATM_POSColor { get; set; }
		Color TimelineAudioGraphColor { get; set; }
		Color TimelineMotionGraphColor { get; set; }
		Color TimelineVCAColor { get; set; }
		Color ProtectedColor { get; set; }
	}
}
