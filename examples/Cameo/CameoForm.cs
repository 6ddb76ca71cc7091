// The host form: one CameoControl docked, the job run once it is shown, a log on stdout.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Ixdalin.VideoEngine.VSDKControls;

class CameoForm : Form
{
	public readonly string Url;
	public readonly string Camera;
	public readonly Dictionary<string, string> Options;
	public readonly CameoControl Cameo;
	public Action<CameoForm> Job;

	public CameoForm(string sUrl, string sCamera, Dictionary<string, string> options)
	{
		Url = sUrl;
		Camera = sCamera;
		Options = options;
		Text = "Cameo " + sCamera;
		SetBounds(0, 0, 640, 480);
		Cameo = new CameoControl();
		Cameo.Dock = DockStyle.Fill;
		Controls.Add(Cameo);
		Cameo.Connected += (bOk, sText, sUrl2) => Log("Connected " + bOk + " " + sText + " " + sUrl2);
		Cameo.Error += (sMessage, sType) => Log("Error " + sType + " " + sMessage);
		Shown += delegate
		{
			try { Job(this); }
			catch (TargetInvocationException ex) { Log("failed: " + ex.InnerException); }
			catch (Exception ex) { Log("failed: " + ex); }
			int iExit;
			if (int.TryParse(Option("exit", ""), out iExit)) After(iExit * 1000, Close);
		};
	}

	/// <summary>The option's value, else the default.</summary>
	public string Option(string sKey, string sDefault)
	{
		string sValue;
		return Options.TryGetValue(sKey, out sValue) ? sValue : sDefault;
	}

	public string ProgId { get { return Option("progid", "GCA.VIP.DeviceProxy"); } }

	public void Log(string sText)
	{
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + sText);
	}

	/// <summary>Runs the action once, after the given milliseconds, on the form's thread.</summary>
	public void After(int iMilliseconds, Action action)
	{
		Timer timer = new Timer();
		timer.Interval = Math.Max(1, iMilliseconds);
		timer.Tick += delegate { timer.Stop(); timer.Dispose(); action(); };
		timer.Start();
	}
}
