/*
 * Checks the site's licence service from three sides: a LicenseManager asking it over HTTP, raw
 * malformed requests, and the viewer page whose feature switches depend on it. All tests share one
 * LormeliaSite instance through the class fixture.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Ixdalin.VideoEngine.VSDKControls;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 007's licence service, asked by 001's LicenseManager, and the viewer it licenses; the licensing
	/// client's stand-in refuses every licence.
	/// </summary>
	public class LicenseTests : IClassFixture<LormeliaSite>
	{
		private readonly LormeliaSite _site;

		public LicenseTests(LormeliaSite site)
		{
			_site = site;
		}

		[Fact]
		public async Task RefusedLicenceIsAnsweredWithTheSitesWarning()
		{
			LicenseManager licenses = new LicenseManager();
			licenses.LicenseCheckerUrl = _site.Url("wsLicenseChecker.aspx");
			TaskCompletionSource<LicenseCheckedEventArgs> checkedArgs = new TaskCompletionSource<LicenseCheckedEventArgs>();
			// The handler only completes a TaskCompletionSource, because the event may be raised
			// on another thread; TrySetResult ignores any second raise.
			licenses.LicenseChecked += (sender, e) => checkedArgs.TrySetResult(e);

			licenses.CheckLicense("1@Entrance", "127.0.0.1", FeatureType.VIP);
			// WhenAny returns whichever task ends first, so comparing its result with the licence
			// task makes a missing event fail after 20 seconds instead of hanging the test.
			Assert.Same(checkedArgs.Task, await Task.WhenAny(checkedArgs.Task, Task.Delay(20000)));
			LicenseCheckedEventArgs args = await checkedArgs.Task;

			Assert.False(args.OK);
			Assert.Equal("The licence of this site does not allow this feature.", args.LicenseWarning);
			// The log entry names the feature by number, 1001 for the VIP check sent above.
			Assert.Contains("INFO wsLicenseChecker: Licence of Entrance at 127.0.0.1 for feature 1001: The licence", File.ReadAllText(Path.Combine(_site.Folder, "App_Data", "LORMELIA.log")));
		}

		[Theory]
		[InlineData("wsLicenseChecker.aspx?cryptString=AQAC*broken&FeatureType=1001")]
		[InlineData("wsLicenseChecker.aspx?FeatureType=1001")]
		public void MalformedRequestGetsAnErrorAndNoLicence(string sRequest)
		{
			// A damaged cryptString and a missing one must both get status 400, and the body text
			// is read from the WebException's response.
			WebException error = Assert.Throws<WebException>(() => _site.Get(sRequest));
			Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)error.Response).StatusCode);
			Assert.Equal("Invalid licence request", new StreamReader(error.Response.GetResponseStream()).ReadToEnd());
		}

		[Fact]
		public void ViewerKeepsItsDefaultsAndItsUnlicensedFeaturesOff()
		{
			string sPage = _site.Get("imageVSDKviewer.aspx?url=service:secret@127.0.0.1&camera=Entrance");
			Assert.Contains("width=\"640\" height=\"480\"><param name=\"LicenseCheckerUrl\" value=\"" + _site.Url("wsLicenseChecker.aspx") + "\" />"
				+ "<param name=\"KeepAspectRatio\" value=\"True\" /><param name=\"EnableOverlay\" value=\"False\" /><param name=\"EnableInWinPTZ\" value=\"False\" />", sPage);
			Assert.Contains("PlaybackEnabled = false; AudioEnabled = false; PTZEnabled = false; ExportEnabled = false; ConnectionUrl = \"service:secret@127.0.0.1\"; ProgId = \"\"; Camera = \"Entrance\";", sPage);

			// Width 320 is taken, but the non-numeric height x falls back to 480. Overlay follows
			// the request, while in-window PTZ and the playback, audio, PTZ and export flags stay
			// off even though they were requested.
			sPage = _site.Get("imageVSDKviewer.aspx?width=320&height=x&keepAspectRatio=0&overlay=1&playback=1&audio=1&ptz=1&export=1");
			Assert.Contains("width=\"320\" height=\"480\">", sPage);
			Assert.Contains("<param name=\"KeepAspectRatio\" value=\"False\" /><param name=\"EnableOverlay\" value=\"True\" /><param name=\"EnableInWinPTZ\" value=\"False\" />", sPage);
			Assert.Contains("PlaybackEnabled = false; AudioEnabled = false; PTZEnabled = false; ExportEnabled = false;", sPage);
			Assert.DoesNotContain("WsClient", sPage);
		}
	}
}
