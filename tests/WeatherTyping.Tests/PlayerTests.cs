/*
 * Runs local, CPU and remote players without the game states. Load reads a bundled input method
 * and marks it loaded. Receive takes the game state's part: it hands an action message to the
 * application's OnAction, collects the player's pending commands and feeds each key and result
 * back to the player. Each test's constructor installs an application object built without its
 * constructor as the shared instance. The collection attribute keeps these tests from running in
 * parallel with others in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using com.garvilin.Common.App;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.plugin.standard;
using com.garvilin.WeatherTyping.viewmodel;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	/// <summary>
	/// プレイヤーの打鍵（ゲームの状態は WPF に届くので、状態が呼ぶプレイヤーの処理を直接呼ぶ）
	/// </summary>
	[Collection("Static state")]
	public class PlayerTests
	{
		// OnAction だけを使う（コンストラクタはゲームの状態を通じて WPF に届く）
		private readonly WeatherTypingApplication _app = (WeatherTypingApplication)FormatterServices.GetUninitializedObject(typeof(WeatherTypingApplication));

		public PlayerTests()
		{
			ApplicationVersion.Instance = new VersionWeatherTyping();
			WeatherTypingApplication.Instance = _app;
		}

		// 同梱の入力方式を InputMethodFactory.LoadContent と同じ手順で（プラグインは直接作る）
		private static InputMethod Load(string file)
		{
			var root = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "InputMethod", file), LoadOptions.PreserveWhitespace);
			var method = new InputMethodLocalReader(root).Read(false, null);
			method.KeyFilter = new StandardKeyFilter();
			method.InputFilter = method.InputFilterName == typeof(RomajiInputFilter).FullName ? (IInputFilter)new RomajiInputFilter() : new EnglishInputFilter();
			method.InputFilter.KeyMaps = method.InputFilterKeyMaps;
			method.InputFilter.InitKeyMap();
			// Sets IsLoaded in addition to the steps InputMethodDataTests.Load takes.
			method.IsLoaded = true;
			return method;
		}

		// アクションメッセージを受けて（OnAction）、ゲームの状態がするようにプレイヤーに入力する
		private List<ExecCommand> Receive(Player player, P2PMessageAction message)
		{
			_app.OnAction(player, message);
			var commands = new List<ExecCommand>();
			// GetActions fills the list, the player gets each key and result in list order, and
			// the list is returned so tests can check what was sent.
			player.GetActions(commands);
			foreach (var command in commands)
			{
				player.Input(command.Key, command.Result);
			}
			return commands;
		}

		[Fact]
		public void LocalPrePlayerJudgesEachKeyAndTheLocalPlayerCompletesTheWordFromTheResults()
		{
			var method = Load("QwertyEN.wtim");
			var local = new PlayerLocal();
			local.InitInputMethod(method, method.KeyFilter.CreateKeyCustom(), method.InputFilter.CreateInputCustom(), null);
			// The pre-player gets the same method and the local player's key and input customs, so
			// both judge keys with the same map.
			local.PrePlayer.InitInputMethod(method, local.CurrentKeyCustom, local.CurrentInputCustom, null);
			// InitWord が空にしてから ReceiveWord が単語を置く（プレイヤー、先行プレイヤーの順）
			local.SetWord(null, "", "");
			local.PrePlayer.SetWord(null, "", "");
			local.SetWord("en-US", "Rain", "rain");
			local.PrePlayer.SetWord("en-US", "Rain", "rain");
			Assert.Equal("rain", local.ToTypeString);

			// キーフィルタを通したキー（InputKey）を先行プレイヤーで判定する（PreExecLocalPlayer）
			var results = new List<CommandItem.Result>();
			foreach (var dik in new[] { KeyCodeHelper.DIK_R, KeyCodeHelper.DIK_X, KeyCodeHelper.DIK_A, KeyCodeHelper.DIK_I, KeyCodeHelper.DIK_N })
			{
				// Single requires the key filter to give exactly one code for each press.
				int key = method.KeyFilter.Convert(dik, true, 0, local.CurrentKeyCustom).Single();
				// A refused key is a Miss; otherwise the result is Accept if the word is now
				// complete, else Ok.
				var result = !local.PrePlayer.Input(key, CommandItem.Result.None) ? CommandItem.Result.Miss
					: local.PrePlayer.IsAccept() ? CommandItem.Result.Accept : CommandItem.Result.Ok;
				if (result == CommandItem.Result.Miss)
				{
					// At the x only r has reached the local player, so it shows r typed, a as
					// missed and in still to type.
					Assert.Equal(new[] { "r", "a", "in" }, new[] { local.TypedString, local.MissedString, local.ToTypeString });
				}
				results.Add(result);
				local.InputCommand(new ExecCommand(CommandItem.Kind.key, key, result));
			}
			Assert.Equal(new[] { CommandItem.Result.Ok, CommandItem.Result.Miss, CommandItem.Result.Ok, CommandItem.Result.Ok, CommandItem.Result.Accept }, results.ToArray());

			Receive(local, local.CreateActionMessage());
			Assert.True(local.IsAccept());
			// Five keys were pressed: r, a, i and n count as four inputs and x as the one miss.
			Assert.Equal(new[] { 4, 1 }, new[] { local.InputType, local.Miss });
			Assert.Equal("rain", local.TypedString);
		}

		[Fact]
		public void CpuPlayerSendsTheKeysThatCompleteTheWord()
		{
			var method = Load("QwertyJP.wtim");
			var cpu = new PlayerCPU(600);
			cpu.InitInputMethod(method, method.KeyFilter.CreateKeyCustom(), method.InputFilter.CreateInputCustom(), null);
			cpu.SetWord("ja-JP", "写真", "しゃしん");
			Assert.Empty(cpu.CreateActionMessage().Input);

			// 待ち時間が明けて 1 分経ったところ：600 打鍵/分なら単語の分を一度に送る
			cpu.StartTime = ApplicationBase.CurrentTime - 60000;
			var commands = Receive(cpu, cpu.CreateActionMessage());
			// Each code is turned back into a letter by its offset from ALPHABET_A, which holds
			// because every key of syasinn is a letter.
			Assert.Equal("syasinn", string.Concat(commands.Select(c => (char)('a' + c.Key - (int)WTKeyCode.ALPHABET_A))));
			Assert.Equal(CommandItem.Result.Accept, commands.Last().Result);
			Assert.True(cpu.IsAccept());
			// Seven inputs, one for each letter of syasinn, and no misses.
			Assert.Equal(new[] { 7, 0 }, new[] { cpu.InputType, cpu.Miss });
		}
	
		[Fact]
		public void RemotePlayerTakesItsFirstWordBeforeAnyPosition()
		{
			var method = Load("QwertyJP.wtim");
			var remote = new PlayerRemote();
			remote.InitInputMethod(method, method.KeyFilter.CreateKeyCustom(), method.InputFilter.CreateInputCustom(), null);
			// 相手の最初のアクションは入力文字列だけを運ぶ（位置は相手の表示が決まってから）
			Receive(remote, new P2PMessageAction() { Input = new List<int>(), InputString = "" });
			remote.SetWord("ja-JP", "雨", "あめ");
			// After the empty first action, the word just set shows nothing typed and nothing to
			// type.
			Assert.Equal(new[] { "", "" }, new[] { remote.TypedString, remote.ToTypeString });
		}
	}
}
