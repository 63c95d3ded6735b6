using System.Collections.Generic;
using com.garvilin.Common.Net;
using com.garvilin.WeatherTyping.model;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	public class P2PMessageTests
	{
		[Fact]
		public void GameInfoRoundTripsThroughTheBuilder()
		{
			// as WeatherTypingApplication.OnInitApp registers it
			P2PMessageBuilder.AddFactory(3, new P2PMessageGameInfoFactory());
			var sent = new P2PMessageGameInfo() { PlayerID = "p1", Version = 405, WordAuthor = "au", WordName = "wn", Host = true, Rule = new List<int>() { 5, 6 } };
			byte[] bytes = new P2PMessageBuilder().Output(sent);

			var info = (P2PMessageGameInfo)Assert.Single(new P2PMessageBuilder().Input(bytes, bytes.Length));
			Assert.Equal(new object[] { "p1", 405, "au", "wn", true }, new object[] { info.PlayerID, info.Version, info.WordAuthor, info.WordName, info.Host });
			Assert.Equal(new[] { 5, 6 }, info.Rule);
		}
	}
}
