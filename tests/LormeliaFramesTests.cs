/*
 * Requests the frameset page and the single frame pages from the shared LormeliaSite and matches
 * exact pieces of the HTML each one writes. The frameset tests show how startVideo3t hands out
 * query parameters: layout picks the grid, archive shows or hides the toolbar rows, and a name
 * prefixed with a frame name and a dot, such as frame2.videoUrl, reaches only that frame, without
 * the prefix. The remaining tests cover the toolbar, error and sequence frames and the per-camera
 * image frames, including how credentials enter their URLs.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 007's frameset, toolbar frame and the other camera frames on the WebHost stand-in.
	/// </summary>
	public class LormeliaFramesTests : IClassFixture<LormeliaSite>
	{
		private readonly LormeliaSite _site;

		public LormeliaFramesTests(LormeliaSite site)
		{
			_site = site;
		}

		[Fact]
		public void FramesetHandsEachFrameItsPageAndParameters()
		{
			// layout=3 gives three camera frames, so frame4 is blank. frame2=imageIpLive picks
			// that frame's page, and bottomFrame.alarmLayout reaches the bottom frame as
			// alarmLayout.
			string sPage = _site.Get("startVideo3t.aspx?layout=3&archive=1&title=Lobby&videoUrl=http://cam.test&frame2=imageIpLive&frame2.videoUrl=http://ip.test/a.jpg&bottomFrame.alarmLayout=4");
			// With archive=1 the outer rows are 20,*,80, so the toolbar and the bottom frame are
			// visible. The page title is set from the title parameter on load.
			Assert.Contains("<frameset id=\"fsTop\" rows=\"20,*,80\" onload=\"document.title = 'Lobby';\"", sPage);
			Assert.Contains("<frame name=\"frame1\" src=\"imageVSDK.aspx?videoUrl=http%3a%2f%2fcam.test\" scrolling=\"no\" />", sPage);
			Assert.Contains("<frame name=\"frame2\" src=\"imageIpLive.aspx?videoUrl=http%3a%2f%2fip.test%2fa.jpg\"", sPage);
			Assert.Contains("<frame name=\"frame4\" src=\"blank.aspx\"", sPage);
			Assert.Contains("<frame name=\"bottomFrame\" src=\"bottomFrame.aspx?alarmLayout=4\"", sPage);
			Assert.Contains("FrameCount = 3; Archive = true;", sPage);
		}

		[Fact]
		public void FrameWithOnlyTheSharedServerCarriesThePlayerSettings()
		{
			string sPage = _site.Get("startVideo3t.aspx?layout=4&archive=1&videoUrl=http://cam.test&vsdkPort=8080&frame2.layout=OSD");
			// frame1 has only the shared videoUrl and vsdkPort, so its page joins them into a
			// DeviceURL with the port. The src is cut from the frameset and &amp; is unescaped
			// before the request.
			Assert.Contains("\"DeviceURL\":\"http://cam.test:8080\",\"VideoURL\":\"http://cam.test\",", _site.Get(Regex.Match(sPage, "name=\"frame1\" src=\"([^\"]+)\"").Groups[1].Value.Replace("&amp;", "&")));
			Assert.Contains("id=\"btnRemoveFrame\"", _site.Get(Regex.Match(sPage, "name=\"frame2\" src=\"([^\"]+)\"").Groups[1].Value.Replace("&amp;", "&")));
		}

		[Fact]
		public void FrameLayoutFillsAGridRowByRowAndHidesTheToolbarInLiveMode()
		{
			// Each index pairs a layout with the expected column list and first-column row list:
			// empty or non-numeric gives one frame, 4 gives a two-by-two grid, and 5 gives three
			// columns of two rows.
			string[] layouts = { "", "x", "4", "5" };
			string[] columns = { "*", "*", "*,*", "*,*,*" };
			string[] rows = { "*", "*", "*,*", "*,*" };
			for (int i = 0; i < layouts.Length; i++)
			{
				string sPage = _site.Get("startVideo3t.aspx?layout=" + layouts[i]);
				Assert.Contains("<frameset id=\"fsMiddle\" cols=\"" + columns[i] + "\">\n<frameset rows=\"" + rows[i] + "\">\n<frame name=\"frame1\" src=\"imageVSDK.aspx\"", sPage);
				// Without archive=1 the toolbar and bottom rows shrink to 0 height and the bottom
				// frame stays blank.
				Assert.Contains("rows=\"0,*,0\"", sPage);
				Assert.Contains("<frame name=\"bottomFrame\" src=\"blank.aspx\"", sPage);
			}
			string sFive = _site.Get("startVideo3t.aspx?layout=5");
			// Frames are numbered across rows but nested per column. With three columns, frame4 is
			// the second row of the first column and is followed directly by the column holding
			// frame2. Five cameras leave frame6 blank.
			Assert.Contains("<frame name=\"frame4\" src=\"imageVSDK.aspx\" scrolling=\"no\" />\n</frameset>\n<frameset rows=\"*,*\">\n<frame name=\"frame2\"", sFive);
			Assert.Contains("<frame name=\"frame6\" src=\"blank.aspx\"", sFive);
		}

		[Fact]
		public void BlankAndHideFramesUseTheTemplate()
		{
			Assert.Contains("href=\"style/template/default.css\"", _site.Get("blank.aspx"));
			string sPage = _site.Get("frHideFrames.aspx");
			Assert.Contains("href=\"style/template/default.css\"", sPage);
			Assert.Contains("link.innerHTML = hide ? \"Show toolbar\" : \"Hide toolbar\";", sPage);
		}

		[Fact]
		public void SequenceShowsOneCameraAfterTheOther()
		{
			string sPage = _site.Get("imageSequence.aspx?cameras=c1,c2,c3&dwell=5&index=2&videoUrl=http://cam.test");
			// index=2 is the last of three cameras, so the page shows c3 and refreshes after the
			// 5-second dwell with index wrapped back to 0. The camera list and the video URL are
			// carried along, encoded.
			Assert.Contains("content=\"5;url=imageSequence.aspx?cameras=c1%2cc2%2cc3&amp;dwell=5&amp;index=0&amp;videoUrl=http%3a%2f%2fcam.test\"", sPage);
			Assert.Contains("src=\"imageVSDK.aspx?videoUrl=http%3a%2f%2fcam.test&amp;deviceId=c3\"", sPage);
			Assert.Contains("No cameras in the sequence.", _site.Get("imageSequence.aspx"));
		}

		[Fact]
		public void CabInstallationWritesBothObjects()
		{
			string sPage = _site.Get("startCABsInstallation.aspx");
			Assert.Contains("codebase=\"Packages/Video_Engine/VE_Loader.cab\"", sPage);
			Assert.Contains("codebase=\"Packages/Video_SDK/VideoSDK.cab\"", sPage);
		}

		[Fact]
		public void BottomFrameFillsTheToolbarSlidersAndAlarmLayout()
		{
			string sPage = _site.Get("bottomFrame.aspx?alarmLayout=4&alarmCameos=9&defaultAlarmLayout=1&speed=2");
			Assert.Contains("id=\"ArchiveToolbar1_btnPlay\" type=\"button\" value=\">\" title=\"Play\" onclick=\"archiveCommand(&#39;play&#39;);\"", sPage);
			// The speed slider runs from -16 to 16 and starts at the requested 2; the volume
			// slider shows 50 without any parameter for it.
			Assert.Contains("id=\"Slider1_rngValue\" type=\"range\" min=\"-16\" max=\"16\" value=\"2\"", sPage);
			Assert.Contains("onchange=\"setVolume(parseInt(this.value));\" /> <span id=\"Slider2_lblValue\" class=\"sliderValue\">50</span>", sPage);
			Assert.Contains("id=\"txtAlarmLayoutNum\" type=\"text\" size=\"3\" value=\"4\"", sPage);
			Assert.Contains("id=\"txtAlarmLayoutMonitor\" type=\"text\" size=\"3\" value=\"\"", sPage);
			Assert.Contains("id=\"chkDefaultAlarmLayout\" type=\"checkbox\" checked=\"checked\"", sPage);
		}

		[Fact]
		public void ErrorFrameShowsMessageRetryAndKeyOrAnInfoWithoutHeader()
		{
			string sPage = _site.Get("error.aspx?message=Connection%20lost&info=KEY-12&url=imageVSDK.aspx%3FdeviceId%3Dc1&layout=OSD&displayName=Gate");
			// displayName becomes the header and the decoded url becomes the retry link. info is
			// appended to the message, exposed to script as the error key and logged with it.
			Assert.Contains("<img src=\"images/error.png\" id=\"imgErrorIcon\" alt=\"Error\" /></td><td><span id=\"lblHeader\" class=\"title\">Gate</span>", sPage);
			Assert.Contains("<span id=\"lblMessage\">Connection lost<br />KEY-12</span>", sPage);
			Assert.Contains("<a id=\"lnkRetry\" href=\"imageVSDK.aspx?deviceId=c1\">Try again</a> <a id=\"lnkCopyKey\" href=\"javascript:copyKey();\">Copy key</a>", sPage);
			Assert.Contains("IsError = true; ErrorKey = \"KEY-12\";", sPage);
			Assert.Contains("ERROR error page: Connection lost KEY-12", File.ReadAllText(Path.Combine(_site.Folder, "App_Data", "LORMELIA.log")));

			// With no parameters the page shows a generic message and writes neither the retry
			// link nor the icon cell. type=info with hideHeader=1 drops the header row and sets
			// IsError to false.
			sPage = _site.Get("error.aspx");
			Assert.Contains("<span id=\"lblMessage\">An unknown error occurred.</span>", sPage);
			Assert.DoesNotContain("lnkRetry", sPage);
			Assert.DoesNotContain("tdIcons", sPage);
			sPage = _site.Get("error.aspx?type=info&message=Hello&hideHeader=1");
			Assert.DoesNotContain("rowHeader", sPage);
			Assert.Contains("IsError = false;", sPage);
		}

		[Fact]
		public void IpLiveShowsTheCameraImageAtItsSize()
		{
			string sPage = _site.Get("imageIpLive.aspx?displayName=Door&videoUrl=http://ip.test/a.jpg&width=320&height=240&layout=OSD");
			// width and height set the image size in CSS, and layout=OSD adds the remove button. A
			// request without videoUrl omits the button and is logged with its path.
			Assert.Contains("img.live { width: 320px; height: 240px; }", sPage);
			Assert.Contains("<img class=\"live\" src=\"http://ip.test/a.jpg\" alt=\"Door\" />", sPage);
			Assert.Contains("id=\"btnRemoveFrame\"", sPage);
			sPage = _site.Get("imageIpLive.aspx");
			Assert.DoesNotContain("btnRemoveFrame", sPage);
			Assert.Contains("INFO imageIpLive: no videoUrl: /LORMELIA/imageIpLive.aspx", File.ReadAllText(Path.Combine(_site.Folder, "App_Data", "LORMELIA.log")));
		}

		[Fact]
		public void DibosUrlFollowsOperatorOrApplicationRights()
		{
			string sPage = _site.Get("imageDibosLive.aspx?displayName=Hall&videoUrl=dibos.test&channel=3&password=pw&operatorIdx=2");
			Assert.Contains("src=\"http://dibos.test/live.jpg?channel=3&amp;feature=1003&amp;operatorpdata=8fe4c11451281c094a6578e6ddbf5eed&amp;operatoridx=2\"", sPage);
			Assert.Contains("<span id=\"lblHeader\" class=\"title\">Hall</span>", sPage);
			Assert.Contains("src=\"http://dibos.test/live.jpg?channel=1&amp;feature=1003&amp;apppdata=d41d8cd98f00b204e9800998ecf8427e\"", _site.Get("imageDibosLive.aspx?videoUrl=http://dibos.test"));
		}

		[Fact]
		public void DivarProxyPassesThePasswordAndTheLocaleDate()
		{
			string sPage = _site.Get("imageDivarProxy.aspx?videoUrl=http://divar.test/img.jpg&channel=2&userName=op&password=p%26w");
			// channel is appended to the divar URL, and user and password are added in script only
			// when given, with the password still URL-encoded.
			Assert.Contains("DivarUrl = \"http://divar.test/img.jpg?channel=2\";", sPage);
			Assert.Contains("src = DivarUrl + \"&user=op&password=p%26w\" + \"&t=\"", sPage);
			Assert.Contains("return date.toLocaleString(\"en\");", sPage);
			Assert.Contains("src = DivarUrl + \"\" + \"&t=\"", _site.Get("imageDivarProxy.aspx?videoUrl=http://divar.test/img.jpg"));
		}

		[Fact]
		public void PanasonicFrameSendsTheCredentialsOnlyWithAUser()
		{
			string sPage = _site.Get("imagePanasonicHD300.aspx?displayName=Yard&videoUrl=http://pana.test/jpg&userName=admin&password=secret");
			Assert.Contains("CameraUrl = \"http://pana.test/jpg?channel=1\";", sPage);
			// A user and password give a non-empty credentials string, and without a user it is
			// empty. channel defaults to 1 here as well.
			Assert.Contains("var credentials = \"YWUkaM59x0YpbvG0\";", sPage);
			Assert.Contains("<span id=\"lblHeader\" class=\"title\">Yard</span>", sPage);
			Assert.Contains("var credentials = \"\";", _site.Get("imagePanasonicHD300.aspx?videoUrl=http://pana.test/jpg"));
		}
	}
}
