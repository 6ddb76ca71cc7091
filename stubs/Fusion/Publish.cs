// Stand-in for System.EnterpriseServices.Internal.Publish (the .NET GAC installer), which Mono does not implement.
// Compiled into gacutilsubst in the program's own namespace, so Program.cs takes it in place of the imported class.
// It hands the work on to Mono's gacutil. The GAC root comes from the GACUTILSUBST_GAC_ROOT environment variable
// (gacutil's own default, the machine's GAC, when unset).
using System;
using System.Diagnostics;

namespace JalraVio.BIS.GacUtilSubst
{
    class Publish
    {
        /// <summary>
        /// Installs a strong-named assembly into the GAC with "gacutil -i"; throws with gacutil's message on failure.
        /// </summary>
        public void GacInstall(string AssemblyPath)
        {
            string root = Environment.GetEnvironmentVariable("GACUTILSUBST_GAC_ROOT");
            ProcessStartInfo info = new ProcessStartInfo("gacutil", "-i \"" + AssemblyPath + "\"" +
                (string.IsNullOrEmpty(root) ? "" : " -root \"" + root + "\""));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using(Process gacutil = Process.Start(info))
            {
                string output = gacutil.StandardOutput.ReadToEnd() + gacutil.StandardError.ReadToEnd();
                gacutil.WaitForExit();
                if(gacutil.ExitCode != 0)
                {
                    throw new Exception(output.Trim());
                }
            }
        }
    }
}
