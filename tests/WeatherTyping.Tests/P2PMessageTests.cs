/*
 * Checks that the game's P2P messages survive P2PMessageBuilder output and input, and that a
 * replay file survives MessageHolder write and read. xUnit runs the constructor before each test:
 * it sets the application version and registers the message factories under their type numbers.
 * Dispose calls ResetVersion, clears the write path and deletes the replay folder if a test
 * created one. One pair of cases lowers the version to 403 to read the older player-info layout,
 * and the replay case also damages the saved file to see it refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Net;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.viewmodel;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	/// <summary>
	/// P2P messages of the program and replay files
	/// </summary>
	public class P2PMessageTests : IDisposable
	{
		static P2PMessageTests()
		{
			CommonWeatherTyping.Init();
		}

		private string folder;

		public P2PMessageTests()
		{
			ApplicationVersion.Instance = new VersionWeatherTyping();
			// as WeatherTypingApplication.OnInitApp registers them
			P2PMessageBuilder.AddFactory(1, new P2PMessageAddPlayerFactory());
			P2PMessageBuilder.AddFactory(3, new P2PMessageGameInfoFactory());
			P2PMessageBuilder.AddFactory(4, new P2PMessagePlayerInfoFactory());
			P2PMessageBuilder.AddFactory(5, new P2PMessageActionFactory());
			P2PMessageBuilder.AddFactory(6, new P2PMessageWordFactory());
		}

		public void Dispose()
		{
			VersionWeatherTyping.InstanceApp.ResetVersion();
			PathManager.WritePath = null;
			if (folder != null)
				Directory.Delete(folder, true);
		}

		/// <summary>
		/// Fills every field of the player-info message, so the same object serves both the current
		/// and the older layout; the weight map has one entry, a = 1.5.
		/// </summary>
		private static P2PMessagePlayerInfo PlayerInfo(string method, string keyboard)
		{
			return new P2PMessagePlayerInfo()
			{
				PlayerID = "p1", PlayerName = "Alice", PlayerColor = new Color("0A0B0C"), Handicap = 2, Level = 3,
				InputMethodAuthor = KnownSignature.GarvilinSystem, InputMethodName = method, InputMethodVersion = 4,
				InputMethodWeight = new Dictionary<string, double?>() { { "a", 1.5 } },
				KeyCustom = new byte[] { 1, 2 }, InputCustom = new byte[] { 3, 4 },
				InputKeyboardAuthor = KnownSignature.GarvilinSystem, InputKeyboardName = keyboard, InputKeyboardVersion = 5
			};
		}

		private static List<P2PMessage> RoundTrip(params P2PMessage[] messages)
		{
			// Each message is output on its own and the bytes are joined, so Input must split one
			// buffer back into the messages in the order they were sent.
			var bytes = messages.SelectMany(x => new P2PMessageBuilder().Output(x)).ToArray();
			return new P2PMessageBuilder().Input(bytes, bytes.Length);
		}

		[Fact]
		public void EachMessageTypeReadsBackEqualAt405()
		{
			var read = RoundTrip(
				new P2PMessageAction() { PlayerID = "p1", Frame = 7, Time = 1000, TimeDelta = -16, Composite = 1, Input = new List<int>() { 200, 2272 }, InputString = "かa", Position = 1 },
				new P2PMessageWord() { PlayerID = "p2", Kanji = "漢字", Hira = "かんじ", Language = "English" },
				new P2PMessageGameInfo() { PlayerID = "p1", Version = 405, WordAuthor = "au", WordName = "wn", Host = true, Rule = new List<int>() { 5, 6 } },
				PlayerInfo("QwertyJP", "101 Keyboard"));

			// The four messages come back in the order sent, and the casts by index below rely on
			// that.
			Assert.Equal(new[] { "p1", "p2", "p1", "p1" }, read.Select(x => x.PlayerID));
			var action = (P2PMessageAction)read[0];
			Assert.Equal(new object[] { 7, 1000, -16, 1, "かa", 1 }, new object[] { action.Frame, action.Time, action.TimeDelta, action.Composite, action.InputString, action.Position });
			Assert.Equal(new[] { 200, 2272 }, action.Input);
			var word = (P2PMessageWord)read[1];
			Assert.Equal(new[] { "漢字", "かんじ", "English" }, new[] { word.Kanji, word.Hira, word.Language });
			var info = (P2PMessageGameInfo)read[2];
			Assert.Equal(new object[] { 405, "au", "wn", true }, new object[] { info.Version, info.WordAuthor, info.WordName, info.Host });
			Assert.Equal(new[] { 5, 6 }, info.Rule);
			var player = (P2PMessagePlayerInfo)read[3];
			// PlayerColor gives back the same hex text it was built from, and the weight entry a
			// is 1.5 again.
			Assert.Equal(new object[] { "Alice", "0A0B0C", 2, 3, "QwertyJP", 4, 1.5, "101 Keyboard", 5 },
				new object[] { player.PlayerName, player.PlayerColor.ToString(), player.Handicap, player.Level, player.InputMethodName, player.InputMethodVersion, player.InputMethodWeight["a"], player.InputKeyboardName, player.InputKeyboardVersion });
			Assert.Equal(new byte[] { 1, 2 }, player.KeyCustom);
			Assert.Equal(new byte[] { 3, 4 }, player.InputCustom);
		}

		// Below 405 the built-in Qwerty and Dvorak send the keyboard as a flag array before the key and input custom.
		[Theory]
		[InlineData("QwertyJP", "101 Keyboard")]
		[InlineData("DvorakJP", "106 キーボード")]
		public void PlayerInfoBelow404KeepsKeyboardAndCustomData(string method, string keyboard)
		{
			// Lowered before serialising, so output and input both use the 403 layout; Dispose
			// resets it after the test.
			VersionWeatherTyping.InstanceApp.AdjustVersion(403);
			var player = (P2PMessagePlayerInfo)Assert.Single(RoundTrip(PlayerInfo(method, keyboard)));

			// no PlayerID in the frame, no name, no plug-in fields at 403
			Assert.Null(player.PlayerID);
			Assert.Null(player.PlayerName);
			// At 403 the author, method name, keyboard name, handicap and level come back, but
			// InputMethodVersion reads back as 1 although 4 was sent.
			Assert.Equal(new object[] { KnownSignature.GarvilinSystem, method, 1, keyboard, 2, 3 },
				new object[] { player.InputMethodAuthor, player.InputMethodName, player.InputMethodVersion, player.InputKeyboardName, player.Handicap, player.Level });
			Assert.Equal(new byte[] { 1, 2 }, player.KeyCustom);
			Assert.Equal(new byte[] { 3, 4 }, player.InputCustom);
		}

		[Fact]
		public async Task ReplayReadsBackAndATamperedOneIsRefused()
		{
			// A GUID in N format, 32 hex digits with no hyphens, makes the folder name unique;
			// keeping it in folder lets Dispose delete it.
			folder = Path.Combine(Path.GetTempPath(), "wt-p2p-" + Guid.NewGuid().ToString("N"));
			PathManager.WritePath = folder;
			// as WeatherTypingApplication.WriteReplay and ReadReplay name the file
			var file = new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderReplay"), "20260101000000000." + ResourceManager.Instance.GetString("ReplayExt")));
			var holder = new MessageHolder();
			holder.Add(new P2PMessageAddPlayer() { PlayerID = "p1", PlayerName = "Alice", PlayerColor = new Color("0A0B0C"), Version = 405 });
			holder.Add(PlayerInfo("QwertyJP", "101 Keyboard"));
			holder.Add(new P2PMessageWord() { PlayerID = "p2", Kanji = "字", Hira = "じ", Language = "" });
			holder.Add(new P2PMessageAction() { PlayerID = "p2", Input = new List<int>() { 200 } });
			// The string code passed to Write is what Read must return.
			await holder.Write(file, "code");

			var read = new MessageHolder();
			Assert.Equal("code", await read.Read(file));
			// as WeatherTypingApplication.ProcReplayCommand steps through it
			var messages = new List<P2PMessage>();
			// Current is taken before Next, and IsEnd is checked after Next, so the first message
			// is collected and the loop ends once Next has moved past the fourth.
			do
			{
				messages.Add(read.Current());
				read.Next();
			} while (!read.IsEnd);
			Assert.Equal(new[] { "p1", "p1", "p2", "p2" }, messages.Select(x => x.PlayerID));
			Assert.Equal(new[] { typeof(P2PMessageAddPlayer), typeof(P2PMessagePlayerInfo), typeof(P2PMessageWord), typeof(P2PMessageAction) }, messages.Select(x => x.GetType()));
			Assert.Equal(new object[] { "Alice", 405 }, new object[] { ((P2PMessageAddPlayer)messages[0]).PlayerName, ((P2PMessageAddPlayer)messages[0]).Version });
			Assert.Equal(new[] { 200 }, ((P2PMessageAction)messages[3]).Input);

			var bytes = System.IO.File.ReadAllBytes(file.Name);
			// XOR with 0xff flips all eight bits of the last byte, so the file differs from what
			// was written in that byte only.
			bytes[bytes.Length - 1] ^= 0xff;
			System.IO.File.WriteAllBytes(file.Name, bytes);
			// ThrowsAsync<Exception> needs exactly Exception, and its message must equal the
			// ErrorReplayCorrupt resource string.
			var e = await Assert.ThrowsAsync<Exception>(() => new MessageHolder().Read(file));
			Assert.Equal(ResourceManager.Instance.GetString("ErrorReplayCorrupt"), e.Message);
		}
	}
}
