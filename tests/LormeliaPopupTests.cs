/*
 * Exercises the site's popup pages and the imageServerCom snapshot broker through requests and
 * postbacks against the shared LormeliaSite. Each PostBack gets the page last returned together
 * with name and value pairs for fields and the pressed button, so every step works on the state
 * the page returned before. The options test reads the saved file back through AppConfig. The last
 * test reaches imageServerCom's non-public request and timeout methods and its static connection
 * list by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LORMELIA;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 007's popups and snapshot broker on the WebHost stand-in.
	/// </summary>
	public class LormeliaPopupTests : IClassFixture<LormeliaSite>
	{
		private readonly LormeliaSite _site;

		public LormeliaPopupTests(LormeliaSite site)
		{
			_site = site;
		}

		[Fact]
		public void SearchCopiesTheChosenTimeAndHandsTheRangeToTheOpener()
		{
			string sPage = _site.Get("popSearch.aspx?start=2026-12-01%2010:00:00&end=2026-12-02%2010:00:00");
			// Hour 7, minute 5 and second 9 are put on today's date, not on the date of the query
			// range, which gives today followed by 07:05:09 in the end field.
			sPage = _site.PostBack("popSearch.aspx", sPage, "txtHour", "7", "txtMinute", "5", "txtSecond", "9", "btnAddEndTime", "End time");
			string sEnd = DateTime.Today.ToString("yyyy-MM-dd") + " 07:05:09";
			Assert.Contains("value=\"" + sEnd + "\" readonly=\"ReadOnly\" name=\"TextBox2\"", sPage);
			// The text box is zero-padded, while the hour slider, limited to 0 to 23, shows the
			// plain number.
			Assert.Matches("value=\"07\" [^>]*name=\"txtHour\".*<input name=\"sliHour\\$rngValue\"[^>]* max=\"23\"[^>]* value=\"7\"", sPage);
			// btnDelStartTime is an image button, so its click is posted as .x and .y coordinates,
			// and it empties the start field.
			sPage = _site.PostBack("popSearch.aspx", sPage, "btnDelStartTime.x", "1", "btnDelStartTime.y", "1");
			Assert.Contains("<input type=\"text\" readonly=\"ReadOnly\" name=\"TextBox1\"", sPage);
			sPage = _site.PostBack("popSearch.aspx", sPage, "Betrag", "12.50", "btSave", "OK");
			// OK passes start, end and the extra form fields as an object to the opener's
			// setSearchTimes; the deleted start time is sent as an empty string.
			Assert.Contains("window.opener.setSearchTimes(\"\", \"" + sEnd + "\", {\"Betrag\":\"12.50\",\"Kreditkartennr\":\"\",", sPage);
			Assert.Contains("window.close();", _site.PostBack("popSearch.aspx", sPage, "btCancel", "Cancel"));
		}

		[Fact]
		public void SearchRefusesAnInvalidTime()
		{
			string sPage = _site.Get("popSearch.aspx?start=2026-12-01%2010:00:00");
			// Each case holds hour, minute, second and the field the alert must name. 24, a
			// non-number, 60 and -1 are each refused, and the start field keeps its earlier value.
			string[][] cases = { new[] { "24", "0", "0", "hour" }, new[] { "x", "0", "0", "hour" }, new[] { "0", "60", "0", "minute" }, new[] { "0", "0", "-1", "second" } };
			foreach (string[] wrong in cases)
			{
				string sAnswer = _site.PostBack("popSearch.aspx", sPage, "txtHour", wrong[0], "txtMinute", wrong[1], "txtSecond", wrong[2], "btnAddStartTime", "Start time");
				Assert.Contains("alert(\"The " + wrong[3] + " must be a number from 0 to ", sAnswer);
				Assert.Contains("value=\"2026-12-01 10:00:00\" readonly=\"ReadOnly\" name=\"TextBox1\"", sAnswer);
			}
		}

		[Fact]
		public void OptionsAreSavedLoadedAndReset()
		{
			string sFile = Path.Combine(_site.Folder, "App_Data", "options.config");
			File.Delete(sFile);
			string sPage = _site.Get("popupOptions.aspx");
			Assert.Contains("<html id=\"cssPage\">", sPage);
			Assert.Contains("<title>Options</title>", sPage);
			string[] form = { "txtRoundtrip", "15", "txtRoundtripCameralist", "20", "chkMediaRecorder", "on", "cmbBVIPDefaultStream", "2", "ddlEncoder", "H264",
				"rblImageSize", "320x240", "txtEncoderQuality", "80", "txtEncoderFrameRate", "12", "txtSavePath", "/video" };
			// The extra txtRoundtrip of 0 follows the valid form, and its refusal shows that the
			// later value is the one checked, so nothing about Roundtrip is written.
			string sRefused = _site.PostBack("popupOptions.aspx", sPage, new List<string>(form) { "txtRoundtrip", "0", "btnOk", "OK" }.ToArray());
			Assert.Contains(">Please enter a whole number of seconds greater than 0.</span>", sRefused);
			Assert.False(File.Exists(sFile) && File.ReadAllText(sFile).Contains("Roundtrip"));
			Assert.Contains("window.close();", _site.PostBack("popupOptions.aspx", sPage, new List<string>(form) { "btnOk", "OK" }.ToArray()));

			AppConfig saved = new AppConfig();
			Assert.True(saved.loadXmlDoc(sFile));
			Assert.Equal("15", saved.GetValue("Roundtrip", "options"));
			// chkAutoRescale was not posted, so it is stored as False, while the posted checkbox
			// is stored as True.
			Assert.Equal("False", saved.GetValue("AutoRescale", "options"));
			Assert.Equal("True", saved.GetValue("MediaRecorder", "options"));
			sPage = _site.Get("popupOptions.aspx");
			Assert.Contains("value=\"20\" size=\"4\" name=\"txtRoundtripCameralist\"", sPage);
			Assert.Contains("<input id=\"chkAutoRescale\" type=\"checkbox\" name=\"chkAutoRescale\" />", sPage);
			Assert.Contains("<option selected=\"selected\" value=\"H264\">", sPage);
			Assert.Contains("name=\"txtEncoderQuality\" disabled=\"disabled\"", sPage);
			Assert.Contains("value=\"320x240\" checked=\"checked\"", sPage);

			// Default puts back 10 seconds and a checked AutoRescale in the form and leaves no
			// key= entries in the file.
			sPage = _site.PostBack("popupOptions.aspx", sPage, "btnDefault", "Default");
			Assert.Contains("value=\"10\" size=\"4\" name=\"txtRoundtrip\"", sPage);
			Assert.Contains("name=\"chkAutoRescale\" checked=\"checked\"", sPage);
			Assert.DoesNotContain("key=", File.ReadAllText(sFile));
			File.Delete(sFile);
		}

		[Fact]
		public void SnapshotShowsTheRequestValues()
		{
			string sPage = _site.Get("popupSnapshot.aspx?camera=Gate%20%26%20North&time=2026-12-13%2020:50:00&computer=WS7&image=images/snap.jpg");
			// The camera name is decoded from the query and HTML-encoded on the page. Source was
			// not given and shows -.
			Assert.Contains("<span id=\"lblCameraNameValue\">Gate &amp; North</span>", sPage);
			Assert.Contains("<span id=\"lblTimeValue\">2026-12-13 20:50:00</span>", sPage);
			Assert.Contains("<span id=\"lblSourceValue\">-</span>", sPage);
			Assert.Contains("<span id=\"lblComputer\">Computer: WS7</span>", sPage);
			Assert.Contains("<img src=\"images/snap.jpg\" id=\"imgSnapshot\"", sPage);
			Assert.Contains("onclick=\"window.print(); return false;\" id=\"btnPrint\"", sPage);
		}

		[Fact]
		public void ServerComMapsAConnectionToItsTrainAcrossRequests()
		{
			string sSnapshot = Path.Combine(_site.Folder, "images", "snapshot_CameraViewframe_T7.jpg");
			// A connection keeps one entry: the second request for c1 replaces T6 with T7, and
			// both requests answer True.
			Assert.Equal("True", _site.Get("imageServerCom.aspx?action=request&train=T6&connectionId=c1"));
			Assert.Equal("True", _site.Get("imageServerCom.aspx?action=request&train=T7&connectionId=c1"));
			// notificate answers empty until the snapshot file for the connection's train exists,
			// then returns a URL ending in that image path. Unknown connections and the timeout
			// check answer empty, and a fresh connection survives the check.
			Assert.Equal("", _site.Get("imageServerCom.aspx?action=notificate&connectionId=c1"));
			File.WriteAllText(sSnapshot, "");
			try
			{
				Assert.EndsWith("/images/snapshot_CameraViewframe_T7.jpg", _site.Get("imageServerCom.aspx?action=notificate&connectionId=c1"));
				Assert.Equal("", _site.Get("imageServerCom.aspx?action=notificate&connectionId=unknown"));
				Assert.Equal("", _site.Get("imageServerCom.aspx?action=checkConnectionTimeouts"));
				Assert.EndsWith("/images/snapshot_CameraViewframe_T7.jpg", _site.Get("imageServerCom.aspx?action=notificate&connectionId=c1"));
			}
			finally
			{
				File.Delete(sSnapshot);
			}
		}

		[Fact]
		public void ServerComDropsConnectionsThirtySecondsOld()
		{
			imageServerCom page = new imageServerCom();
			Func<string, object[], object> call = (sName, args) => typeof(imageServerCom).GetMethod(sName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, args);
			List<TrainConnection> mapping = (List<TrainConnection>)typeof(imageServerCom).GetField("m_ConnectionMapping", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			// The list is static, so it is cleared first to count only this test's entries.
			mapping.Clear();
			call("request", new object[] { "T1", "old" });
			call("request", new object[] { "T2", "young" });
			call("request", new object[] { "T3", "young" });
			Assert.Equal(2, mapping.Count);
			// The entries are edited in place around the boundary: the one 30 seconds old is
			// dropped and the one 29 seconds old is kept, so exactly 30 seconds already counts as
			// expired.
			mapping[0].timestamp = DateTime.Now.AddSeconds(-30);
			mapping[1].timestamp = DateTime.Now.AddSeconds(-29);
			call("checkConnectionTimeouts", new object[0]);
			Assert.Equal("young", Assert.Single(mapping).connectionId);
			Assert.Equal("T3", mapping[0].train);
		}
	}
}
