using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void ResourceRootNamesTheResourcesClass()
		{
			Assert.Equal("com.garvilin.WeatherTyping.Properties.Resources", typeof(Properties.Resources).FullName);
		}
	}
}
