/*
 * Runs gacutilsubst.exe as a child mono process and checks its exit code, its printed output and
 * the files it leaves behind. Each test calls Run, which points the tool's GAC root at a gac
 * folder inside a per-instance temporary directory and its download cache at a path the test
 * chooses. Dispose then removes that whole directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>Runs gacutilsubst.exe under Mono with a temporary GAC root and download cache.</summary>
	public class GacUtilSubstTests : IDisposable
	{
		/// <summary>
		/// Each instance gets a fresh GUID, and xunit creates a new instance for every test, so
		/// each test has its own folder and Dispose deletes only that one.
		/// </summary>
		readonly string _sTemp = Path.Combine(Path.GetTempPath(), "gacutilsubst-" + Guid.NewGuid().ToString("N"));
		static readonly string _sBin = Path.GetDirectoryName(typeof(GacUtilSubstTests).Assembly.Location);

		public void Dispose()
		{
			Directory.Delete(_sTemp, true);
		}

		int Run(out string output, string cache, params string[] args)
		{
			// Run creates the temporary folder itself, so tests that pass _sTemp as the cache need
			// no setup of their own.
			Directory.CreateDirectory(_sTemp);
			// The arguments are joined with spaces and passed on unchanged, so callers wrap paths
			// in quotes themselves.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(_sBin, "gacutilsubst.exe") + "\" " + string.Join(" ", args));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.EnvironmentVariables["GACUTILSUBST_GAC_ROOT"] = Path.Combine(_sTemp, "gac");
			info.EnvironmentVariables["GACUTILSUBST_DOWNLOAD_CACHE"] = cache;
			using(Process process = Process.Start(info))
			{
				// Output is read to the end before WaitForExit, so a full redirected pipe cannot
				// stall the child while the test waits for it.
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		[Fact]
		public void InstallPutsASignedAssemblyIntoTheGac()
		{
			string output;
			Assert.Equal(0, Run(out output, _sTemp, "/i", "\"" + Path.Combine(_sBin, "xunit.abstractions.dll") + "\""));
			Assert.Contains("Assembly installed succesfully.", output);
			Assert.Single(Directory.GetFiles(Path.Combine(_sTemp, "gac"), "xunit.abstractions.dll", SearchOption.AllDirectories));
		}

		[Fact]
		public void InstallFailsOnUnsignedAssemblyOrMissingPath()
		{
			string output;
			Assert.Equal(1, Run(out output, _sTemp, "/i", "\"" + typeof(GacUtilSubstTests).Assembly.Location + "\""));
			Assert.StartsWith("Error:\t", output);
			Assert.Contains("strong name", output);
			Assert.False(Directory.Exists(Path.Combine(_sTemp, "gac", "mono", "gac", "Ixdalin.Tests")));
			Assert.Equal(1, Run(out output, _sTemp, "/i"));
			Assert.StartsWith("Usage:", output);
		}

		[Fact]
		public void ClearDownloadCacheEmptiesTheFolder()
		{
			string cache = Path.Combine(_sTemp, "dl3");
			Directory.CreateDirectory(Path.Combine(cache, "a", "b"));
			File.WriteAllText(Path.Combine(cache, "a", "b", "x.dll"), "x");
			File.WriteAllText(Path.Combine(cache, "y.ini"), "y");
			string output;
			Assert.Equal(0, Run(out output, cache, "/cdl"));
			Assert.Contains("deleted succesfully", output);
			Assert.Empty(Directory.GetFileSystemEntries(cache));
		}

		[Fact]
		public void ClearDownloadCacheReportsTheCodeWhenItCannot()
		{
			string file = Path.Combine(_sTemp, "file");
			Directory.CreateDirectory(_sTemp);
			File.WriteAllText(file, "");
			string output;
			// The cache path here is an existing file, not a folder, so clearing it fails; the
			// tool exits with 1 and reports a numeric code.
			Assert.Equal(1, Run(out output, file, "/cdl"));
			Assert.Contains("ended with the code 20.", output);
		}

		[Fact]
		public void UsageWithoutArgumentsOrForAnUnknownSwitchFails()
		{
			string output;
			Assert.Equal(1, Run(out output, _sTemp));
			Assert.StartsWith("Usage:", output);
			Assert.Equal(1, Run(out output, _sTemp, "/I", "foo"));
			Assert.StartsWith("Usage:", output);
		}
	}
}
