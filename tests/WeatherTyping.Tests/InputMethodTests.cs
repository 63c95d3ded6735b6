/*
 * Drives the English and romaji input filters directly with a hand-built key map. The tests check
 * which keys each word automaton accepts, what FromAutomaton shows, and how key and input
 * customisations come back after a write and a read. Code turns a character of Keys into the key
 * code the map uses, Filter installs that map, and Type feeds a string through the automaton and
 * asserts that each key is taken.
 */
using System.Collections.Generic;
using System.Linq;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.plugin.standard;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	/// <summary>
	/// 標準の入力方式プラグイン：オートマトンでの入力、表示、キーの割り当て
	/// </summary>
	public class InputMethodTests
	{
		private const string Keys = "abcdefghijklmnopqrstuvwxyz0123456789-,./";

		// 同梱の入力方式と同じキーマップの面
		private static int Code(char c)
		{
			var i = Keys.IndexOf(c);
			// Index 0-25 counts up from ALPHABET_A, 26-35 from NUM0, and 36-39 picks one of the
			// four punctuation keys: 'c' gives ALPHABET_A + 2, '0' gives NUM0 and '/' gives
			// KEY_SLASH. A character not in Keys has index -1 and falls in the first branch as
			// ALPHABET_A - 1.
			return i < 26 ? (int)WTKeyCode.ALPHABET_A + i : i < 36 ? (int)WTKeyCode.NUM0 + i - 26 : (int)new[] { WTKeyCode.KEY_MINUS, WTKeyCode.KEY_COMMA, WTKeyCode.KEY_PERIOD, WTKeyCode.KEY_SLASH }[i - 36];
		}

		private static T Filter<T>(T filter) where T : IInputFilter
		{
			// Builds a single layer in which each character's physical key combines only its own
			// code and its virtual key is the character itself; InitKeyMap runs after the
			// assignment.
			filter.KeyMaps = new List<List<KeyMap>> { Keys.Select(c => new KeyMap { PhysicalKey = KeyCodeHelper.CombineKeys(new[] { (WTKeyCode)Code(c) }), VirtualKey = c }).ToList() };
			filter.InitKeyMap();
			return filter;
		}

		private static InputAutomaton Type(InputAutomaton node, string keys)
		{
			foreach (var c in keys)
			{
				var accepted = false;
				node = node.Input(Code(c), ref accepted, null);
				Assert.True(accepted, "key " + c);
			}
			return node;
		}

		[Fact]
		public void EnglishWordIsTypedToAcceptanceAndAWrongKeyIsRefused()
		{
			var root = Filter(new EnglishInputFilter()).ToAutomaton("Rain", null);
			var node = Type(root, "ra");
			// The flag starts true, so the assertion shows that Input itself clears it; the
			// refused key leaves the automaton on the same node.
			var accepted = true;
			Assert.Same(node, node.Input(Code('x'), ref accepted, null));
			Assert.False(accepted);
			Assert.False(node.IsAccept());
			Assert.True(Type(node, "in").IsAccept());
		}

		[Theory]
		[InlineData("しゃしん", "syasinn", "shashinn")]
		[InlineData("チーズ", "ti-zu", "chi-zu")]
		[InlineData("きっぷ", "kippu", "kixtupu")]
		[InlineData("つうしん", "tuusinn", "tsuushinn")]
		[InlineData("じゃんけん", "zyankenn", "jannkenn")]
		[InlineData("ふうりん", "huurinn", "fuurinn")]
		public void JapaneseWordIsTypedToAcceptanceByEitherSpelling(string hira, string first, string other)
		{
			var filter = Filter(new RomajiInputFilter());
			Assert.True(Type(filter.ToAutomaton(hira, null), first).IsAccept());
			Assert.True(Type(filter.ToAutomaton(hira, null), other).IsAccept());
		}

		[Fact]
		public void SingleNIsRefusedBeforeAVowelAYOrTheEnd()
		{
			var filter = Filter(new RomajiInputFilter());
			var accepted = true;
			Type(filter.ToAutomaton("きんえん", null), "kin").Input(Code('e'), ref accepted, null);
			Assert.False(accepted);
			Type(filter.ToAutomaton("しんや", null), "sin").Input(Code('y'), ref accepted, null);
			Assert.False(accepted);
			Assert.False(Type(filter.ToAutomaton("てん", null), "ten").IsAccept());
		}

		[Fact]
		public void FromAutomatonShowsTheTypedKeysAndThePreferredRest()
		{
			var filter = Filter(new RomajiInputFilter());
			var root = filter.ToAutomaton("ちず", null);
			var custom = filter.CreateInputCustom();
			int pos = 0, next = 0;

			// オプションなしは最初の綴り、打った綴りはそのまま表示
			Assert.Equal("tizu", filter.FromAutomaton(root, root, custom, ref pos, ref next));
			// With nothing typed, pos is 0 and next is the code of t. After c and h, pos is 2, one
			// per key typed, and next is i.
			Assert.Equal(0, pos);
			Assert.Equal(Code('t'), next);
			var current = Type(root, "ch");
			Assert.Equal("chizu", filter.FromAutomaton(root, current, custom, ref pos, ref next));
			Assert.Equal(2, pos);
			Assert.Equal(Code('i'), next);

			// chi を優先するオプション
			new InputCustomReader().Read(custom, new byte[] { 0, 1 });
			Assert.Equal("chizu", filter.FromAutomaton(root, root, custom, ref pos, ref next));
			Assert.Equal(Code('c'), next);
		}

		[Fact]
		public void KeyAndInputCustomRoundTripAndTheKeyFilterHonoursTheMapping()
		{
			var keyFilter = new StandardKeyFilter();
			var keyCustom = keyFilter.CreateKeyCustom();
			Assert.Equal(new List<int> { 407 }, keyFilter.Convert(KeyCodeHelper.DIK_ESCAPE, true, 0, keyCustom));
			// Maps the filter's first key name to Q. After the write and read, Q gives the code
			// that Escape gave before, Escape gives nothing, and A gives a code only on press
			// (true), with none on release.
			keyCustom.SetMappedKey(keyFilter.GetNames()[0], WTKeyCode.ALPHABET_Q);

			var read = keyFilter.CreateKeyCustom();
			new KeyCustomReader().Read(keyFilter, read, new KeyCustomWriter().Write(keyFilter, keyCustom));
			Assert.Equal(WTKeyCode.ALPHABET_Q, read.GetMappedKey(keyFilter.GetNames()[0]));
			Assert.Equal(new List<int> { 407 }, keyFilter.Convert(KeyCodeHelper.DIK_Q, true, 0, read));
			Assert.Empty(keyFilter.Convert(KeyCodeHelper.DIK_ESCAPE, true, 0, read));
			Assert.Equal(new List<int> { 200 }, keyFilter.Convert(KeyCodeHelper.DIK_A, true, 0, read));
			Assert.Empty(keyFilter.Convert(KeyCodeHelper.DIK_A, false, 0, read));

			var inputFilter = new RomajiInputFilter();
			var inputCustom = inputFilter.CreateInputCustom();
			// Keeps the flag count of the default customisation and only sets Bits to 0x14, which
			// must read back unchanged.
			inputCustom.Customization = new BitFlag(inputCustom.Customization.Count()) { Bits = 0x14 };
			var readInput = inputFilter.CreateInputCustom();
			new InputCustomReader().Read(readInput, new InputCustomWriter().Write(inputCustom));
			Assert.Equal(0x14, readInput.Customization.Bits);
		}
	}
}
