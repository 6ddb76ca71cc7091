// The CameoControl jobs of archive mode: the index, playback, export, snapshot, zoom and privacy zones.
using System;
using Ixdalin.VideoSDK.MediaDatabase;

static partial class CameoJobs
{
	/// <summary>
	/// Connects and builds the archive index of the camera (years=); when it is ready, plays by
	/// play=record|back|datetime|timeline|async|next|previous (default record, record=N, back=SECONDS, at=dd.MM.yyyy HH:mm:ss).
	/// </summary>
	static void Archive(CameoForm form)
	{
		// Play runs only from the ArchiveComplete handler that BuildArchive adds, so playback
		// starts once the index is built. Any play value that matches no case, including the
		// default "record", falls to Play's default branch.
		BuildArchive(form, delegate { Play(form, form.Option("play", "record")); });
	}

	/// <summary>The archive, then an export of the last from=SECONDS..to=SECONDS to file=, limit=KB.</summary>
	static void Export(CameoForm form)
	{
		// The handler is attached before the archive is built and the export started, so the
		// result of StartMediaRecording is logged when the recording stops.
		form.Cameo.MediaRecordingStopped += (bOk, iReason, sReason) => form.Log("MediaRecordingStopped " + bOk + " " + iReason + " " + sReason);
		BuildArchive(form, delegate
		{
			Play(form, form.Option("play", "record"));
			DateTime now = DateTime.Now;
			string sFile = form.Option("file", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cameo-export.mp4"));
			// The range is counted back from now. With the defaults from=600 and to=540, the
			// export covers the minute from ten to nine minutes ago, both ends formatted as
			// dd.MM.yyyy HH:mm:ss. The limit defaults to 0.
			form.Cameo.StartMediaRecording(sFile, int.Parse(form.Option("limit", "0")),
				now.AddSeconds(-int.Parse(form.Option("from", "600"))).ToString("dd.MM.yyyy HH:mm:ss"),
				now.AddSeconds(-int.Parse(form.Option("to", "540"))).ToString("dd.MM.yyyy HH:mm:ss"));
			form.Log("exporting to " + sFile);
			// This runs only when a stop option is given. For example, stop=3 calls
			// StopMediaRecording 3000 ms later through a timer on the form's thread.
			if (form.Options.ContainsKey("stop")) form.After(int.Parse(form.Option("stop", "1")) * 1000, form.Cameo.StopMediaRecording);
		});
	}

	/// <summary>Live, then a snapshot to file=, a digital zoom (zoom=X,Y,W,H) and privacy zones (zones=N:XY,XY).</summary>
	static void Snapshot(CameoForm form)
	{
		Live(form);
		// The snapshot, zoom and zones are applied 500 ms after Live returns, on the form's
		// thread.
		form.After(500, delegate
		{
			string sFile = form.Option("file", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cameo-snapshot.jpg"));
			form.Cameo.CreateSnapshot(sFile);
			form.Log("snapshot " + sFile + " " + new System.IO.FileInfo(sFile).Length + " bytes");
			string[] zoom = form.Option("zoom", "0,0,320,240").Split(',');
			form.Cameo.SetDigitalZoomParameters(int.Parse(zoom[0]), int.Parse(zoom[1]), int.Parse(zoom[2]), int.Parse(zoom[3]));
			form.Log("DigitalZoom " + form.Cameo.DigitalZoom);
			// The option splits at the colon: the default "3:11,23" gives the count 3 and the zone
			// string "11,23". With no colon, an empty string is passed.
			string[] zones = form.Option("zones", "3:11,23").Split(':');
			form.Cameo.SetPrivacyZones(int.Parse(zones[0]), zones.Length > 1 ? zones[1] : "");
			form.Log("privacy zones " + form.Option("zones", "3:11,23"));
		});
	}

	/// <summary>
	/// Both archive events are hooked before Connect and CreateArchive. ready runs inside the
	/// ArchiveComplete handler whatever its timeout and failed flags say.
	/// </summary>
	static void BuildArchive(CameoForm form, Action ready)
	{
		form.Cameo.ArchiveReady += (bTimeout, bFailed, bNotFound) => form.Log("ArchiveReady timeout " + bTimeout + " failed " + bFailed + " track not found " + bNotFound);
		form.Cameo.ArchiveComplete += delegate(bool bTimeout, bool bFailed)
		{
			form.Log("ArchiveComplete timeout " + bTimeout + " failed " + bFailed + "; TrackId " + form.Cameo.TrackId + " " + form.Cameo.TrackName);
			form.Log("Tracks " + string.Join(" | ", Items(form.Cameo.Tracks)));
			form.Log("Records " + string.Join(" | ", Items(form.Cameo.Records)));
			ready();
		};
		form.Cameo.Connect(form.Url, form.ProgId);
		form.Cameo.CreateArchive(form.Camera, null, int.Parse(form.Option("years", "1")));
	}

	static void Play(CameoForm form, string sPlay)
	{
		// sAt defaults to thirty minutes ago, in the format that the datetime, next and previous
		// calls and the timeline parse expect.
		string sAt = form.Option("at", DateTime.Now.AddMinutes(-30).ToString("dd.MM.yyyy HH:mm:ss"));
		switch (sPlay)
		{
			case "back": form.Cameo.ShowArchiveBack(int.Parse(form.Option("back", "600"))); break;
			case "datetime": form.Cameo.ShowArchiveDateTime(sAt); break;
			case "async": form.Cameo.ShowArchiveAsync(); break;
			case "next": form.Cameo.ShowArchiveDateTime(form.Cameo.GetNextArchiveMark(sAt)); break;
			case "previous": form.Cameo.ShowArchiveDateTime(form.Cameo.GetPreviousArchiveMark(sAt)); break;
			case "timeline":
				// The controller is handed to the cameo, then seeked to sAt converted from local
				// time to UTC, and played at rate 1.
				PlaybackController controller = new PlaybackControllerClass();
				form.Cameo.ShowArchiveTimeline(controller);
				Time64 position = new Time64Class();
				position.UTC = DateTime.ParseExact(sAt, "dd.MM.yyyy HH:mm:ss", null).ToUniversalTime();
				controller.Seek(position);
				controller.Play(1);
				break;
			default:
				// The record number comes from record= (default 0), and its start is logged before
				// it is shown.
				int iRecord = int.Parse(form.Option("record", "0"));
				form.Log("record " + iRecord + " starts " + form.Cameo.GetRecordStart(iRecord));
				form.Cameo.ShowArchiveRecord(iRecord);
				break;
		}
		form.Log("playing " + sPlay + "; PlaybackTime " + form.Cameo.PlaybackTime + " IsTimelineSynchronized " + form.Cameo.IsTimelineSynchronized);
	}
}
