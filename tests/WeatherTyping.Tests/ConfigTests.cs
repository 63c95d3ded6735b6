using System.IO;
using com.garvilin.Common.Util;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void WrittenConfigReadsBackWithAnyKey()
		{
			var config = new Config();
			config.SetString("Game", "Garvilin System:106 キーボード_Key", "AA==");
			config.SetInt("Setting", "KeyArrayY", -250);
			config.SetDouble("Setting", "FontRate", 1.5);
			var output = new StringWriter();
			new ConfigWriterXML().Write(config, output);

			var read = new Config();
			new ConfigReaderXML().Read(read, new StringReader(output.ToString()));

			Assert.Equal("AA==", read.GetString("Game", "Garvilin System:106 キーボード_Key", null));
			Assert.Equal(-250, read.GetInt("Setting", "KeyArrayY", 0));
			Assert.Equal(1.5, read.GetDouble("Setting", "FontRate", 1.0));
		}

		[Fact]
		public void UnparsableValueGivesDefault()
		{
			var config = new Config();
			config.SetString("Game", "CPUSpeed", "fast");
			Assert.Equal(300, config.GetInt("Game", "CPUSpeed", 300));
			Assert.True(config.GetBool("Game", "CPUSpeed", true));
		}
	}
}
