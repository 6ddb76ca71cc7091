// The CameoControl jobs of live mode: connect and show a camera.
using System;

static partial class CameoJobs
{
	/// <summary>Connects and shows the camera live.</summary>
	static void Live(CameoForm form)
	{
		form.Cameo.Connect(form.Url, form.ProgId);
		form.Log("IsConnected " + form.Cameo.IsConnected);
		form.Cameo.ShowLive(form.Camera);
		form.Log("CameraNo " + form.Cameo.CameraNo);
	}
}
