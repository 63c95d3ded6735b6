/*
 * Checks resource strings in ja-JP and en-US: the back-button caption differs by culture, while
 * OfficialWord followed by 1 and the English-language option read the same in both.
 */
using System.Globalization;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	public class ResourcesTests
	{
		[Fact]
		public void EnglishSatelliteChangesCaptionsButNotComparedNames()
		{
			var rm = Properties.Resources.ResourceManager;
			var ja = new CultureInfo("ja-JP");
			var en = new CultureInfo("en-US");
			Assert.Equal("戻る", rm.GetString("ButtonBack", ja));
			Assert.Equal("Back", rm.GetString("ButtonBack", en));
			// HistoryReaderV2 compares word names with this literal in every culture.
			Assert.Equal("Official word 1", rm.GetString("OfficialWord", ja) + "1");
			Assert.Equal("Official word 1", rm.GetString("OfficialWord", en) + "1");
			Assert.Equal(rm.GetString("PreferenceLanguageEnglish", ja), rm.GetString("PreferenceLanguageEnglish", en));
		}
	}
}
