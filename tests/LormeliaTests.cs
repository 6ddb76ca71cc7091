/*
 * Exercises the LORMELIA settings store and the imageVSDK page of a deployed site. The AppConfig
 * tests write XML to a temp file and load it. They check that SetValue and removeElement change
 * only memory until a save writes the file. They also check that an encrypted save can be read
 * back only with the same password, unless the clear-text flag is set. The site tests share one
 * LormeliaSite through the xUnit class fixture and request the page with query strings built on a
 * common camera prefix. They check the markup, the player settings object, the linked stylesheets
 * and the site log under App_Data.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using LORMELIA;
using Xunit;

namespace Ixdalin.Tests
{
	public class LormeliaTests
	{
		/// <summary>
		/// Path.GetTempFileName creates an empty, uniquely named file, and the XML overwrites it;
		/// the calling test deletes the file at its end.
		/// </summary>
		private static string settingsFile(string sXml)
		{
			string sFile = Path.GetTempFileName();
			File.WriteAllText(sFile, sXml);
			return sFile;
		}

		[Fact]
		public void AppConfigSetsInMemoryAndKeepsChangesOnceSaved()
		{
			string sFile = settingsFile("<configuration><options><add key=\"roundtrip\" value=\"5\" /></options></configuration>");
			AppConfig config = new AppConfig();
			Assert.True(config.loadXmlDoc(sFile));
			Assert.Equal("5", config.GetValue("roundtrip", "options"));

			// SetValue also succeeds for a key and section the file lacks ("path" in "capture"). A
			// second AppConfig on the same file still reads 5 and "" (the missing-key result), so
			// nothing has reached disk yet.
			Assert.True(config.SetValue("roundtrip", "7", "options"));
			Assert.True(config.SetValue("path", "C:\\video", "capture"));
			AppConfig reread = new AppConfig();
			reread.loadXmlDoc(sFile);
			Assert.Equal("5", reread.GetValue("roundtrip", "options"));
			Assert.Equal("", reread.GetValue("path", "capture"));

			// After the save, removeElement works on memory only, so the reread below still sees 7
			// and the new capture path.
			config.saveXmlDoc(sFile);
			Assert.True(config.removeElement("roundtrip", "options"));
			// The second removal finds no key and returns false.
			Assert.False(config.removeElement("roundtrip", "options"));
			Assert.Equal("", config.GetValue("roundtrip", "options"));
			reread.loadXmlDoc(sFile);
			Assert.Equal("7", reread.GetValue("roundtrip", "options"));
			Assert.Equal("C:\\video", reread.GetValue("path", "capture"));
			File.Delete(sFile);
		}

		[Fact]
		public void AppConfigEncryptedRoundTripNeedsTheRightPassword()
		{
			string sFile = settingsFile("<configuration><options><add key=\"user\" value=\"operator7\" /></options></configuration>");
			AppConfig config = new AppConfig();
			config.loadXmlDoc(sFile);
			// With the clear-text flag false, the user name no longer appears in the file, and the
			// plain loadXmlDoc rejects the content.
			Assert.True(config.saveXmlDocWithEncryption("secret", sFile, false));
			Assert.DoesNotContain("operator7", File.ReadAllText(sFile));
			Assert.False(new AppConfig().loadXmlDoc(sFile));

			AppConfig wrong = new AppConfig();
			// A wrong password fails the load and leaves nothing to read or edit: GetValue gives
			// "" and SetValue returns false.
			Assert.False(wrong.loadXmlDocWithEncryption("guess", sFile, false));
			Assert.Equal("", wrong.GetValue("user", "options"));
			Assert.False(wrong.SetValue("user", "x", "options"));
			AppConfig right = new AppConfig();
			Assert.True(right.loadXmlDocWithEncryption("secret", sFile, false));
			Assert.Equal("operator7", right.GetValue("user", "options"));

			// The clear-text flags save and load plain XML.
			Assert.True(right.saveXmlDocWithEncryption("secret", sFile, true));
			Assert.Contains("operator7", File.ReadAllText(sFile));
			// A clear-text file does not load with the flag false, even with the right password;
			// with the flag true, the password is not needed.
			Assert.False(new AppConfig().loadXmlDocWithEncryption("secret", sFile, false));
			AppConfig clear = new AppConfig();
			Assert.True(clear.loadXmlDocWithEncryption("ignored", sFile, true));
			Assert.Equal("operator7", clear.GetValue("user", "options"));
			File.Delete(sFile);
		}
	}

	/// <summary>
	/// The 007 site on the WebHost stand-in.
	/// </summary>
	public class LormeliaSite : ClientDeploySite
	{
		public LormeliaSite() : base("007_LORMELIA", "/LORMELIA")
		{
		}
	}

	public class LormeliaSiteTests : IClassFixture<LormeliaSite>
	{
		private const string Camera = "imageVSDK.aspx?displayName=Gate&titleText=North&videoUrl=http://camera.test&vsdkPort=8080&EngineVersion=5.1&deviceId=";
		private readonly LormeliaSite _site;

		public LormeliaSiteTests(LormeliaSite site)
		{
			_site = site;
		}

		[Fact]
		public void LiveFrameWritesThePlayerSettingsAndLinksTheSheets()
		{
			// timeout, retries and delay become MJPEGReconnectProperties 10, 3 and 2. metadata=1
			// with metadataID=7 gives Metadata_id_list "7", and layout=OSD adds the IP label and
			// the track-info and remove buttons.
			string sPage = _site.Get(Camera + "cam1&typeId=SSC&introStreamType=1&metadata=1&metadataID=7&layout=OSD&timeout=10&retries=3&delay=2");
			Assert.Contains("<span id=\"lblDeviceIP\" class=\"deviceIP\">camera.test</span>", sPage);
			Assert.Contains("id=\"btnTrackInfo\"", sPage);
			Assert.Contains("id=\"btnRemoveFrame\" class=\"button remove\" alt=\"Remove camera from frame\"", sPage);
			Assert.Contains("CameoObject = {\"DeviceID\":\"cam1\",\"ShowDeviceStatus\":false,\"ShowTimeIndicator\":false,\"ShowStreamTypeSwitchErrorSign\":true,"
				+ "\"MJPEGReconnectProperties\":{\"ReconnectTimeoutInSeconds\":10,\"ReconnectRetries\":3,\"ReconnectDelayInSeconds\":2},"
				+ "\"VMURL\":\"http://camera.test:8080\",\"DeviceURL\":\"http://camera.test:8080\",\"VideoURL\":\"http://camera.test\",", sPage);
			Assert.Contains("\"DefaultStreamType\":1,", sPage);
			Assert.Contains("\"Metadata_id_list\":\"7\"};", sPage);
			// The group captures each stylesheet href. Each of the three sheets is fetched and
			// must contain a "{".
			MatchCollection sheets = Regex.Matches(sPage, "<link rel=\"stylesheet\"[^>]* href=\"([^\"]+)\" />");
			Assert.Equal(3, sheets.Count);
			foreach (Match sheet in sheets)
				Assert.Contains("{", _site.Get(sheet.Groups[1].Value.Replace("/LORMELIA/", "")));
			Assert.Contains("INFO imageVSDK: DeviceConfiguration: deviceId=cam1 ", File.ReadAllText(Path.Combine(_site.Folder, "App_Data", "LORMELIA.log")));
		}

		[Fact]
		public void StreamTypeChoosesThePlayerStartAndTheToggle()
		{
			// Types 0 to 3 pass through and 9 becomes 3. The toggle is disabled only when 3 was
			// requested, not for 9; videoRender=MJPEG also disables it.
			string[] expected = { "0", "1", "2", "3", "3" };
			string[] types = { "0", "1", "2", "3", "9" };
			for (int i = 0; i < types.Length; i++)
			{
				string sPage = _site.Get(Camera + "cam2&introStreamType=" + types[i]);
				Assert.Contains("\"DefaultStreamType\":" + expected[i] + ",", sPage);
				Assert.Equal(types[i] == "3", sPage.Contains("id=\"btnToggleStream\" class=\"button\" alt=\"Switch stream type\" disabled=\"disabled\""));
			}
			Assert.Contains("disabled=\"disabled\"", _site.Get(Camera + "cam2&introStreamType=1&videoRender=MJPEG"));
		}

		[Fact]
		public void LayoutMetadataAndOptionsShowTheirParts()
		{
			// With no layout, the IP label, the buttons and the 270px sheet are absent. metadataID
			// without metadata=1 leaves the list null.
			string sPage = _site.Get(Camera + "cam3&metadataID=7");
			Assert.DoesNotContain("lblDeviceIP", sPage);
			Assert.DoesNotContain("btnTrackInfo", sPage);
			Assert.DoesNotContain("btnRemoveFrame", sPage);
			Assert.DoesNotContain("btnToggleSound", sPage);
			Assert.DoesNotContain("270px", sPage);
			Assert.Contains("\"Metadata_id_list\":null}", sPage);

			// The Responsive layout links the narrow-width sheet, hasVideoVolumeControl adds the
			// sound button, and requestCert=1 turns the video URL into https.
			sPage = _site.Get(Camera + "cam3&layout=Responsive&options=hasVideoVolumeControl&requestCert=1");
			Assert.Contains("width_smaller_than_270px.css", sPage);
			Assert.Contains("id=\"btnToggleSound\"", sPage);
			Assert.Contains("\"VideoURL\":\"https://camera.test\"", sPage);
		}

		[Fact]
		public void UnreadableStreamTypeIsLoggedAndThePageStillServed()
		{
			// An unparsable stream type raises a FormatException. With cameraFrame=1 its message
			// appears as a script alert in place of the player object, and the page still renders.
			// Without cameraFrame there is no alert, and in both cases the error is logged.
			string sPage = _site.Get(Camera + "cam4&introStreamType=abc&cameraFrame=1");
			Assert.Contains("alert(\"Input string was not in a correct format.\")", sPage);
			Assert.DoesNotContain("CameoObject", sPage);
			Assert.Contains("id=\"btnRecording\"", sPage);
			Assert.DoesNotContain("alert(", _site.Get(Camera + "cam4&introStreamType=abc"));
			Assert.Contains("ERROR imageVSDK: System.FormatException", File.ReadAllText(Path.Combine(_site.Folder, "App_Data", "LORMELIA.log")));
		}
	}
}
