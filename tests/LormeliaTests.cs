using System.IO;
using LORMELIA;
using Xunit;

namespace Ixdalin.Tests
{
	public class LormeliaTests
	{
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

			Assert.True(config.SetValue("roundtrip", "7", "options"));
			Assert.True(config.SetValue("path", "C:\\video", "capture"));
			AppConfig reread = new AppConfig();
			reread.loadXmlDoc(sFile);
			Assert.Equal("5", reread.GetValue("roundtrip", "options"));
			Assert.Equal("", reread.GetValue("path", "capture"));

			config.saveXmlDoc(sFile);
			Assert.True(config.removeElement("roundtrip", "options"));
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
			Assert.True(config.saveXmlDocWithEncryption("secret", sFile, false));
			Assert.DoesNotContain("operator7", File.ReadAllText(sFile));
			Assert.False(new AppConfig().loadXmlDoc(sFile));

			AppConfig wrong = new AppConfig();
			Assert.False(wrong.loadXmlDocWithEncryption("guess", sFile, false));
			Assert.Equal("", wrong.GetValue("user", "options"));
			Assert.False(wrong.SetValue("user", "x", "options"));
			AppConfig right = new AppConfig();
			Assert.True(right.loadXmlDocWithEncryption("secret", sFile, false));
			Assert.Equal("operator7", right.GetValue("user", "options"));

			// The clear-text flags save and load plain XML.
			Assert.True(right.saveXmlDocWithEncryption("secret", sFile, true));
			Assert.Contains("operator7", File.ReadAllText(sFile));
			Assert.False(new AppConfig().loadXmlDocWithEncryption("secret", sFile, false));
			AppConfig clear = new AppConfig();
			Assert.True(clear.loadXmlDocWithEncryption("ignored", sFile, true));
			Assert.Equal("operator7", clear.GetValue("user", "options"));
			File.Delete(sFile);
		}
	}
}
