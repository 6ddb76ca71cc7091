// The TimelineControl jobs: the page's timeline docked under the cameo, with one row per recorded
// track of the recorder (option tracks=ID:NAME,..., default 1:Entrance,2:Parking), its three events
// logged, and what the page does with it. Option time=dd.MM.yyyy HH:mm:ss (default 30 minutes ago).
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Ixdalin.VideoEngine.VSDKControls;
using Ixdalin.VideoSDK.Timeline;

static partial class CameoJobs
{
	/// <summary>Shows the rows from the time on, the cameo playing the camera's track in step with the timeline.</summary>
	static void Timeline(CameoForm form)
	{
		TimelineControl timeline = AddTimeline(form);
		form.Cameo.ArchiveComplete += delegate
		{
			form.Cameo.ShowArchiveTimeline(timeline.PlaybackController);
			timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.Play);
		};
		form.Cameo.CreateArchive(form.Camera, null, 1);
	}

	/// <summary>Connects, changes, disconnects and removes the rows, logging the counts after each.</summary>
	static void TimelineRows(CameoForm form)
	{
		TimelineControl timeline = AddTimeline(form);
		CameoControl second = new CameoControl();
		second.Connect(form.Url, form.ProgId);
		timeline.ChangeDevice(1, second.DeviceProxy);
		LogRows(form, timeline, "ChangeDevice 1");
		timeline.DisconnectDevice(2);
		LogRows(form, timeline, "DisconnectDevice 2");
		timeline.RemoveDevice(2);
		LogRows(form, timeline, "RemoveDevice 2");
		timeline.AddDevice(2, form.Cameo.DeviceProxy, 2, "Parking");
		timeline.ConnectDevice(2);
		LogRows(form, timeline, "AddDevice 2, ConnectDevice 2");
	}

	/// <summary>Runs every toolbar command one after the other, then a replay of the last minute before the time.</summary>
	static void TimelineToolbar(CameoForm form)
	{
		TimelineControl timeline = AddTimeline(form);
		foreach (int iItem in Enum.GetValues(typeof(TimelineToolbarItem)))
		{
			timeline.ExecuteToolbarCommand(iItem);
		}
		DateTime dtTime = Time(form);
		timeline.Replay(dtTime.AddMinutes(-1).ToString("dd.MM.yyyy HH:mm:ss"), dtTime.ToString("dd.MM.yyyy HH:mm:ss"));
		timeline.ExecuteToolbarCommand((int)TimelineToolbarItem.Replay);
	}

	/// <summary>Opens the pop-up toolbar with its button, clicks the toolbar's buttons (option click=NAME,...) through the strip's own mouse handlers, then deactivates it.</summary>
	static void TimelinePopup(CameoForm form)
	{
		TimelineControl timeline = AddTimeline(form);
		foreach (Control control in timeline.Controls)
		{
			if (control is Button) ((Button)control).PerformClick();
		}
		foreach (Form open in Application.OpenForms)
		{
			if (!(open is Ixdalin.VideoEngine.VSDKControls.TimelineToolbar)) continue;
			form.Log("toolbar shown at " + open.Location);
			ToolStrip strip = (ToolStrip)((ToolStripContainer)open.Controls[0]).TopToolStripPanel.Controls[0];
			foreach (string sButton in form.Option("click", "btnPlayFast,btnZoomIn").Split(','))
			{
				Rectangle bounds = strip.Items[sButton].Bounds;
				int x = bounds.X + bounds.Width / 2, y = bounds.Y + bounds.Height / 2;
				Mouse(strip, "OnMouseMove", MouseButtons.None, x, y);
				Mouse(strip, "OnMouseDown", MouseButtons.Left, x, y);
				Mouse(strip, "OnMouseUp", MouseButtons.Left, x, y);
			}
			// Clicking elsewhere deactivates the toolbar (no window manager does it under Xvfb).
			typeof(Form).GetMethod("OnDeactivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(open, new object[] { EventArgs.Empty });
			form.Log("toolbar visible " + open.Visible);
			break;
		}
	}

	/// <summary>Seeks with a click on the timeline, then selects a range by dragging, through the timeline area's own mouse handlers.</summary>
	static void TimelineMouse(CameoForm form)
	{
		TimelineControl timeline = AddTimeline(form);
		Control area = null;
		foreach (Control control in timeline.Controls)
		{
			if (control is TLPanel) area = control.Controls[0];
		}
		int x = area.Width / 3, y = area.Height / 2;
		form.After(300, delegate
		{
			Mouse(area, "OnMouseDown", MouseButtons.Left, x, y);
			Mouse(area, "OnMouseUp", MouseButtons.Left, x, y);
			form.Log("PlaybackTime " + timeline.PlaybackTime);
		});
		form.After(600, delegate
		{
			Mouse(area, "OnMouseDown", MouseButtons.Left, x, y);
			Mouse(area, "OnMouseMove", MouseButtons.Left, x + 100, y);
			Mouse(area, "OnMouseUp", MouseButtons.Left, x + 100, y);
			form.Log("SelectedTimeRange " + timeline.SelectedTimeRange);
		});
	}

	/// <summary>Docks a timeline under the cameo, logging its events, with the rows added and connected at the time.</summary>
	static TimelineControl AddTimeline(CameoForm form)
	{
		TimelineControl timeline = new TimelineControl();
		timeline.Dock = DockStyle.Bottom;
		timeline.Height = 150;
		form.Controls.Add(timeline);
		form.FormClosing += delegate { timeline.Close(); };
		timeline.SeekPerformed += sTimestamp => form.Log("SeekPerformed " + sTimestamp);
		timeline.SelectedTimeRangeChanged += () => form.Log("SelectedTimeRangeChanged " + timeline.SelectedTimeRange);
		timeline.ToolbarCommand += (sCommand, sArg) => form.Log("ToolbarCommand " + sCommand + " '" + sArg + "' rate "
			+ ((Ixdalin.VideoSDK.MediaDatabase.PlaybackController)timeline.PlaybackController).Rate + " PlaybackTime " + timeline.PlaybackTime);

		form.Cameo.Connect(form.Url, form.ProgId);
		foreach (string sRow in form.Option("tracks", "1:Entrance,2:Parking").Split(','))
		{
			string[] parts = sRow.Split(':');
			int iTrack = int.Parse(parts[0]);
			timeline.AddDevice(iTrack, form.Cameo.DeviceProxy, iTrack, parts[1]);
			timeline.ConnectDevice(iTrack);
		}
		LogRows(form, timeline, "AddDevice, ConnectDevice");
		timeline.PlaybackTime = Time(form).ToString("dd.MM.yyyy HH:mm:ss");
		form.Log("PlaybackTime " + timeline.PlaybackTime);
		return timeline;
	}

	static DateTime Time(CameoForm form)
	{
		string sTime = form.Option("time", "");
		return sTime == "" ? DateTime.Now.AddMinutes(-30) : DateTime.ParseExact(sTime, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
	}

	static void LogRows(CameoForm form, TimelineControl timeline, string sStep)
	{
		form.Log(sStep + ": DeviceCount " + timeline.DeviceCount + " ConnectedDevicesCount " + timeline.ConnectedDevicesCount);
	}

	/// <summary>Calls one of the control's mouse handlers, as the window's mouse input would.</summary>
	static void Mouse(Control control, string sHandler, MouseButtons button, int x, int y)
	{
		typeof(Control).GetMethod(sHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
	}
}
