// The CameoControl jobs of live mode, each a static method named as the job on the command line.
using System;
using System.Windows.Forms;
using Ixdalin.VideoEngine.VSDKControls;

static partial class CameoJobs
{
	/// <summary>Connects and shows the camera (number or name) live.</summary>
	static void Live(CameoForm form)
	{
		form.Cameo.Connect(form.Url, form.ProgId);
		form.Log("IsConnected " + form.Cameo.IsConnected);
		form.Cameo.ShowLive(form.Camera);
		form.Log("CameraNo " + form.Cameo.CameraNo + " FirstFrame " + form.Cameo.FirstFrame);
	}

	/// <summary>Connects asynchronously (the Connected event tells), shows the camera, disconnects after disconnect=SECONDS.</summary>
	static void Async(CameoForm form)
	{
		form.Cameo.Connected += delegate(bool bOk, string sText, string sUrl)
		{
			if (!bOk) return;
			form.Cameo.ShowLive(form.Camera);
			form.Log("CameraNo " + form.Cameo.CameraNo);
			form.After(int.Parse(form.Option("disconnect", "2")) * 1000, delegate
			{
				form.Cameo.Disconnect();
				form.Log("after Disconnect IsConnected " + form.Cameo.IsConnected);
			});
		};
		form.Cameo.ConnectAsync(form.Url, form.ProgId);
	}

	/// <summary>A second tile sharing the first tile's device (camera2=, default the same camera); the first disconnects.</summary>
	static void Shared(CameoForm form)
	{
		Live(form);
		CameoControl second = new CameoControl();
		second.Dock = DockStyle.Right;
		second.Width = form.ClientSize.Width / 2;
		form.Controls.Add(second);
		second.ConnectShared(form.Cameo.DeviceProxy);
		second.ShowLive(form.Option("camera2", form.Camera));
		form.Log("second IsConnected " + second.IsConnected + " CameraNo " + second.CameraNo + " same device " + (second.DeviceProxy == form.Cameo.DeviceProxy));
		form.Cameo.Disconnect();
		form.Log("first disconnected; second IsConnected " + second.IsConnected);
	}

	/// <summary>Live, then the stream settings: encoder=, keyframe=true|false, protocol=UDP|TCP|Direct, motion=true|false.</summary>
	static void Stream(CameoForm form)
	{
		form.Cameo.Reconnected += (sOld, sOldId) => form.Log("Reconnected " + sOld + " " + sOldId);
		form.Cameo.MotionDetectorSupported += bSupported => form.Log("MotionDetectorSupported " + bSupported);
		Live(form);
		form.Log("Streams " + string.Join(" | ", Items(form.Cameo.Streams)));
		form.Cameo.Encoder = int.Parse(form.Option("encoder", "2"));
		form.Cameo.KeyFrameMode = bool.Parse(form.Option("keyframe", "true"));
		form.Cameo.Protocol = form.Option("protocol", "TCP");
		form.Cameo.MotionDetector = bool.Parse(form.Option("motion", "true"));
		form.Log("Encoder " + form.Cameo.Encoder + " KeyFrameMode " + form.Cameo.KeyFrameMode + " Protocol " + form.Cameo.Protocol + " MotionDetector " + form.Cameo.MotionDetector);
	}

	/// <summary>Live, then audio and microphone on; both off after off=SECONDS.</summary>
	static void Audio(CameoForm form)
	{
		Live(form);
		form.Log("SupportsAudio " + form.Cameo.SupportsAudio + " SupportsMicrophone " + form.Cameo.SupportsMicrophone);
		form.Cameo.AudioPlay();
		form.Cameo.MicrophoneOn();
		form.Log("audio and microphone on");
		form.After(int.Parse(form.Option("off", "2")) * 1000, delegate
		{
			form.Cameo.AudioStop();
			form.Cameo.MicrophoneOff();
			form.Log("audio and microphone off");
		});
	}

	/// <summary>
	/// Live, then PTZ on (model=, lease=SECONDS, user=) with the "controlling" text on the device
	/// (osd=true, the device's rcp.xml: stubs/RcpDevice), a move (command=, speed=) and a stop after stop=SECONDS.
	/// </summary>
	static void Ptz(CameoForm form)
	{
		form.Cameo.SetSetting("leaseTimeOSDMessage", form.Option("osd", "true"));
		Live(form);
		form.Cameo.HasPTZPriority = true;
		form.Cameo.EnablePTZ(int.Parse(form.Option("model", "0")), 0, -1, int.Parse(form.Option("lease", "30")), form.Option("user", "operator"));
		form.Cameo.EnableInWinPTZ = true;
		form.Cameo.SendPTZ(int.Parse(form.Option("command", "3")), int.Parse(form.Option("speed", "50")), 0);
		form.Log("PTZ on, moving");
		form.After(int.Parse(form.Option("stop", "2")) * 1000, delegate
		{
			form.Cameo.SendPTZ(0, 0, 0);
			form.Cameo.EnableInWinPTZ = false;
			form.Log("PTZ stopped");
		});
	}

	/// <summary>Connects and sends the CGI command url= (default: the device's name stamping, read); the label shows the result.</summary>
	static void Cgi(CameoForm form)
	{
		Live(form);
		string sHost = form.Url.Substring(form.Url.IndexOf('@') + 1);
		form.Cameo.SendCGICommand(form.Option("url", "http://" + sHost + "/rcp.xml?command=0x0a7e&type=P_UNICODE&direction=READ&num=1"));
		form.Log("CGI command sent");
		form.After(2000, () => form.Log("result label: " + form.Cameo.Controls["lblCGI"].Text));
	}

	/// <summary>Live with the host's texts and overlays: text=, warning=, overlay=, aspect=.</summary>
	static void Overlay(CameoForm form)
	{
		form.Cameo.AspectRatioChanged += (iX, iY) => form.Log("AspectRatioChanged " + iX + ":" + iY);
		form.Cameo.ComPreviewKeyDown += (iKey, iMode) => form.Log("ComPreviewKeyDown " + iKey + " " + iMode);
		Live(form);
		form.Cameo.CustomText = form.Option("text", "Entrance, north door");
		form.Cameo.LicenseWarning = form.Option("warning", "Licence warning set by the host");
		form.Cameo.EnableOverlay = bool.Parse(form.Option("overlay", "true"));
		form.Cameo.KeepAspectRatio = bool.Parse(form.Option("aspect", "true"));
		form.Log("CustomText " + form.Cameo.CustomText + " | LicenseWarning " + form.Cameo.LicenseWarning + " | EnableOverlay " + form.Cameo.EnableOverlay + " | KeepAspectRatio " + form.Cameo.KeepAspectRatio);
	}

	/// <summary>Live with the licence service at checker=URL (or feature=): its refusal, or no service, shows the banner.</summary>
	static void Licence(CameoForm form)
	{
		form.Cameo.LicenseCheckerUrl = form.Option("checker", "http://127.0.0.1:9/wsLicenseChecker.aspx");
		if (form.Options.ContainsKey("feature")) form.Cameo.DistinctFeatureType = form.Option("feature", "");
		Live(form);
		form.After(int.Parse(form.Option("wait", "3")) * 1000, () => form.Log("LicenseWarning " + form.Cameo.LicenseWarning));
	}

	/// <summary>The host's settings before connecting: language=, setting=NAME:VALUE, password=ACCOUNT:PASSWORD; then live.</summary>
	static void Settings(CameoForm form)
	{
		string sLanguage = form.Option("language", "");
		if (sLanguage != "") new GlobalSettings().Language = sLanguage;
		string[] setting = form.Option("setting", "leaseTimeOSDMessage:true").Split(':');
		string[] password = form.Option("password", "BVIP_service:secret").Split(':');
		// A control made after the language is set takes it.
		form.Controls.Remove(form.Cameo);
		CameoControl cameo = new CameoControl();
		cameo.Dock = DockStyle.Fill;
		form.Controls.Add(cameo);
		cameo.SetSetting(setting[0], setting[1]);
		cameo.SetPassword(password[0], password[1]);
		form.Log("UI culture " + System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
		cameo.Connect(form.Url, form.ProgId);
		cameo.ShowLive(form.Camera);
		form.Log("CameraNo " + cameo.CameraNo + " Streams " + string.Join(" | ", Items(cameo.Streams)));
	}

	/// <summary>A StringComArray's items.</summary>
	static string[] Items(StringComArray array)
	{
		string[] items = new string[array.Count];
		for (int i = 0; i < items.Length; i++) items[i] = array[i];
		return items;
	}
}
