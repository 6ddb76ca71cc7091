// Example host of 006's timeline control: a form with a TLPanel docked, one line per recorded
// track of a simulated recorder from the SDK stand-in's description file, its playback controller
// set, zoomed to the last hour. Argument: the recorder's URL (default service:secret@127.0.0.1).
using System;
using System.Windows.Forms;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.Timeline;

static class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		Form form = new Form();
		form.Text = "Timeline";
		form.SetBounds(0, 0, 900, 240);
		TLPanel panel = new TLPanel();
		panel.Dock = DockStyle.Fill;
		form.Controls.Add(panel);

		PlaybackController controller = new PlaybackControllerClass();
		panel.PlaybackControler = controller;

		DeviceProxy proxy = new DeviceConnectorClass().Connect(args.Length > 0 ? args[0] : "service:secret@127.0.0.1", "GCA.VIP.DeviceProxy");
		MediaDatabase database = proxy.MediaDatabase;
		SearchSession tracks = database.CreateSearchSession(SearchTypeEnum.steTrackWithRecording);
		tracks.TrackAvailable += delegate(SearchTypeEnum type, Track track, SearchSession session)
		{
			TLLine line = new TLLine(track.Name);
			line.Tracks.Add(new TLTrack(database, track.TrackID));
			panel.Lines.Add(line);
		};
		tracks.Progress += delegate(int progress, SearchSession session)
		{
			if (progress == 100)
			{
				DateTime now = DateTime.UtcNow;
				panel.Zoom = new TimeInterval64(now.AddHours(-1.0), now);
				Time64 position = new Time64Class();
				position.UTC = now.AddMinutes(-30.0);
				controller.Seek(position);
			}
		};
		tracks.Start(0);
		Application.Run(form);
	}
}
