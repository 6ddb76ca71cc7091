// Example for 002: the PTZ models an SDK version allows, and an old dome number mapped onto its model.
using System;
using Ixdalin.VideoEngine.VSDKPTZModels;

namespace Examples.Ptz
{
	static class Program
	{
		static int Main(string[] args)
		{
			int iVersion = args.Length > 0 ? int.Parse(args[0]) : 5;
			int iDome = args.Length > 1 ? int.Parse(args[1]) : 1;

			ModelNames models = new ModelNames();
			models.Initialize(iVersion);
			Console.WriteLine("Models of SDK version " + iVersion + ":");
			foreach (var model in models)
				Console.WriteLine("  " + model.Key + "\t" + (model.Value.Length > 0 ? model.Value : "(unknown)"));

			ModelName name = VSDKPTZModels.Dome2DomeV2(iDome);
			Console.WriteLine("Old dome " + iDome + " is " + name + " (" + VSDKPTZModels.GetRealModelName(name) + ")");
			return 0;
		}
	}
}
