// Example host of 001's CameoControl: does the part of the page that hosts the ActiveX control.
// bash run.sh cameo [JOB] DEVICE-URL CAMERA [key=value ...]
// JOB (default live: a static method of CameoJobs in any file of this folder) picks what the form does once the control is loaded; key=value options
// are handed to the job (e.g. progid=GCA.VIP.DeviceProxy, shot=FILE, exit=SECONDS).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

static class Program
{
	/// <summary>The jobs by name: every static method of CameoJobs (any file) that takes the form.</summary>
	static readonly Dictionary<string, MethodInfo> Jobs = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

	[STAThread]
	static void Main(string[] args)
	{
		foreach (MethodInfo method in typeof(CameoJobs).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == 1 && parameters[0].ParameterType == typeof(CameoForm)) Jobs[method.Name] = method;
		}
		string sJob = "live";
		List<string> positional = new List<string>();
		Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		foreach (string arg in args)
		{
			int i = arg.IndexOf('=');
			if (i > 0 && arg.IndexOf("://") < 0 && arg.IndexOf('@') < 0) options[arg.Substring(0, i)] = arg.Substring(i + 1);
			else positional.Add(arg);
		}
		if (positional.Count > 0 && Jobs.ContainsKey(positional[0]))
		{
			sJob = positional[0];
			positional.RemoveAt(0);
		}
		if (positional.Count < 1)
		{
			Console.Error.WriteLine("usage: bash run.sh cameo [" + string.Join("|", new List<string>(Jobs.Keys).ToArray()) + "] DEVICE-URL [CAMERA] [key=value ...]");
			Environment.Exit(2);
		}
		CameoForm form = new CameoForm(positional[0], positional.Count > 1 ? positional[1] : "1", options);
		MethodInfo job = Jobs[sJob];
		form.Job = delegate(CameoForm f) { job.Invoke(null, new object[] { f }); };
		Application.Run(form);
	}
}
