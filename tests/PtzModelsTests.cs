/*
 * Checks that Dome2DomeV2 maps old dome numbers to ModelName values, and that
 * ModelNames.Initialize fills a version-dependent table keyed by the model's integer value.
 */
using Ixdalin.VideoEngine.VSDKPTZModels;
using Xunit;

namespace Ixdalin.Tests
{
	public class PtzModelsTests
	{
		[Fact]
		public void Dome2DomeV2MapsOldNumbersAndLeavesOthersUnknown()
		{
			Assert.Equal(ModelName.Ixdalin_AutoDome, VSDKPTZModels.Dome2DomeV2(1));
			Assert.Equal(ModelName.JVC_TK_C676, VSDKPTZModels.Dome2DomeV2(5));
			// 0 and 12 fall outside the mapping and give Unknown.
			Assert.Equal(ModelName.Unknown, VSDKPTZModels.Dome2DomeV2(0));
			Assert.Equal(ModelName.Unknown, VSDKPTZModels.Dome2DomeV2(12));
		}

		[Fact]
		public void ModelListsFollowTheSdkVersion()
		{
			ModelNames v4 = new ModelNames();
			v4.Initialize(4);
			ModelNames v5 = new ModelNames();
			v5.Initialize(5);

			Assert.DoesNotContain((int)ModelName.CBC_ZC_NAF27, v4.Keys);
			Assert.Contains((int)ModelName.CBC_ZC_NAF27, v5.Keys);
			Assert.Equal("Ixdalin-AutoDome", v4[(int)ModelName.Ixdalin_AutoDome]);
			// Version 5 lists every ModelName, and version 4 lists fewer.
			Assert.Equal(System.Enum.GetValues(typeof(ModelName)).Length, v5.Count);
			Assert.True(v4.Count < v5.Count);
		}
	}
}
