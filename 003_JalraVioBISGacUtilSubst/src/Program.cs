/*
 * Installs an assembly into the global assembly cache through Publish.GacInstall, or clears the
 * assembly download cache through a native Fusion.dll call, as chosen by the first command-line
 * argument. Main accepts each command with either a dash or a slash and returns 1 on any failure
 * or usage problem, printing usage through WriteHelp, and 0 otherwise.
 */
using System;
using System.EnterpriseServices.Internal;
using System.Runtime.InteropServices;
using System.Reflection;

namespace JalraVio.BIS.GacUtilSubst
{
    class Program
    {
        /// <summary>
        /// Takes no arguments; only a zero result counts as success, and any other value is printed
        /// and mapped to exit code 1.
        /// </summary>
        [DllImport(@"Fusion.dll", EntryPoint = "NukeDownloadedCache", CharSet = CharSet.Auto)]
        public static extern int NukeDownloadedCache();

        static int Main(string[] args)
        {

            if(args.Length > 0)
            {
                
                
                // Matching is exact and case-sensitive, so "/I" or "-I" falls through to the usage
                // branch.
                if(args[0] == "-i" || args[0] == "/i") //-i\i = install
                {
                    // Exactly one path must follow the command; a missing path or extra arguments
                    // print usage without installing.
                    if(args.Length == 2)
                    {
                        Publish publish = new Publish();
                        try
                        {
                            publish.GacInstall(args[1]);
                            Console.WriteLine("Assembly installed succesfully.");
                        }
                        catch(Exception ex)
                        {
                            // Only the exception message is shown, not its type or stack trace.
                            Console.WriteLine("Error:\t" + ex.Message);
                            return 1;
                        }
                    }
                    else
                    {
                        WriteHelp();
                        return 1;
                    }
                }
                else if(args[0] == "-cdl" || args[0] == "/cdl")
                {
                    int ret = NukeDownloadedCache();
                    if(ret == 0)
                    {
                        Console.WriteLine("Assembly download cache deleted succesfully.");
                    }
                    else
                    {
                        Console.WriteLine("Error:\tAttemp to delete the download cache ended with the code " + ret + ".");

                        return 1;
                    }

                }
                else
                {
                    // An unrecognised command prints usage and fails, like the no-argument and
                    // wrong-count cases.
                    WriteHelp();
                    return 1;
                }
            }
            else //no arguments
            {
                WriteHelp();
                return 1;
            }
            
            // Reached only after a successful install or cache deletion.
            return 0;
        }

        static void WriteHelp()
        {
            string text = "Usage: gacutilsubst <command>\n" +
                          "Commands:\n" +
                          "\t/i <assembly_path>\n" +
                          "\t\tInstall an assembly to the global assembly cache.\n\n" +
                          "\t/cdl\n" +
                          "\t\tDeletes the content of the download cache.";
            Console.WriteLine(text);
        }
    }
}
