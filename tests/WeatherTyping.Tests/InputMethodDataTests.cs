/*
 * Reads the input method and keyboard files under resource in the test output folder and checks
 * their content and signatures. For each input method it also counts the keys a sample word takes.
 * Load builds the filter plug-ins in process, and the static constructor runs the common
 * initialisation once before any test. Other cases change one stored value, switch to a
 * comma-decimal culture, or give the weight calculation a custom object that is not
 * MarshalByRefObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.plugin.standard;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	/// <summary>
	/// 同梱の入力方式とキーボード（Garvilin System の署名付き）
	/// </summary>
	public class InputMethodDataTests
	{
		static InputMethodDataTests()
		{
			CommonWeatherTyping.Init();
		}

		private static XElement Shipped(string name)
		{
			// PreserveWhitespace keeps whitespace text nodes as they are stored instead of
			// dropping them, so the reader gets element text unchanged.
			return XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "InputMethod", name), LoadOptions.PreserveWhitespace);
		}

		// InputMethodFactory.LoadContent と同じ手順（プラグインはサンドボックスでなく直接作る）
		private static InputMethod Load(XElement root)
		{
			var method = new InputMethodLocalReader(root).Read(false, null);
			method.KeyFilter = new StandardKeyFilter();
			// Only an exact match with the full type name of RomajiInputFilter picks the romaji
			// filter; any other name, null included, gets the English filter.
			method.InputFilter = method.InputFilterName == typeof(RomajiInputFilter).FullName ? (IInputFilter)new RomajiInputFilter() : new EnglishInputFilter();
			method.InputFilter.KeyMaps = method.InputFilterKeyMaps;
			method.InputFilter.InitKeyMap();
			return method;
		}

		[Theory]
		[InlineData("QwertyEN.wtim", "weather", 7)]
		[InlineData("QwertyJP.wtim", "しゃしん", 7)]
		public void ShippedInputMethodVerifiesAndCountsAWord(string file, string word, int keys)
		{
			var method = Load(Shipped(file));
			Assert.True(method.CheckInputMethod());
			Assert.True(method.CheckSignature());
			// The expected 7 for しゃしん is the length of the seven-key spelling syasinn, not the
			// eight-key shashinn, which InputMethodTests also accepts.
			Assert.Equal(keys, method.CountAutomaton(method.InputFilter.ToAutomaton(word, null), method.InputFilter.CreateInputCustom()));
		}

		[Fact]
		public void TamperedInputMethodFailsTheSignature()
		{
			var root = Shipped("QwertyJP.wtim");
			root.Element("Weight").Value = "9.9";
			Assert.False(Load(root).CheckSignature());
		}

		[Theory]
		[InlineData("Keyboard106.wtkb", "106 キーボード")]
		[InlineData("Keyboard101.wtkb", "101 Keyboard")]
		public void ShippedKeyboardReadsAndVerifies(string file, string name)
		{
			var keyboard = new InputKeyboardLocalReader(Shipped(file)).Read(false, null);
			Assert.Equal(name, keyboard.Name);
			Assert.True(keyboard.CheckInputKeyboard());
			Assert.True(keyboard.CheckSignature());
		}
	
		// 小数点がコンマの文化でも、署名は同梱の値のまま検証でき、保存したキーボードは読み戻せる
		[Fact]
		public void SignaturesAndSavedKeyboardsHoldUnderACommaDecimalCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma; the finally block puts the old culture back for
			// later tests on this thread.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.True(Load(Shipped("QwertyJP.wtim")).CheckSignature());
				var keyboard = new InputKeyboardLocalReader(Shipped("Keyboard106.wtkb")).Read(false, null);
				Assert.True(keyboard.CheckSignature());

				// ToXmlString(true) exports the private parameters too, so the same Signature
				// signs on Write and verifies after the read.
				var key = new Signature(new RSACryptoServiceProvider(1024).ToXmlString(true));
				var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				new InputKeyboardLocalWriter(new com.garvilin.Common.IO.File(path)).Write(keyboard, key);
				var read = new InputKeyboardLocalReader(XElement.Load(path)).Read(false, null);
				System.IO.File.Delete(path);
				Assert.True(key.Verify(read.GetBinary(), read.Signature));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		private class PlainCustom : IInputCustom
		{
			public BitFlag Customization { get; set; }
			public bool IsSet(BitFlag flags) { return false; }
		}

		// MarshalByRefObject でないカスタムを返すプラグイン
		private class PlainCustomFilter : EnglishInputFilter, IInputFilter
		{
			/// <summary>
			/// The class lists IInputFilter again, so the interface maps CreateInputCustom to this
			/// new method and returns PlainCustom through the interface; the base method is hidden,
			/// not overridden.
			/// </summary>
			public new IInputCustom CreateInputCustom() { return new PlainCustom(); }
		}

		[Fact]
		public void CalcWeightRefusesAPlainCustomOnEveryCall()
		{
			var method = new InputMethodLocal() { Name = "Plain", Language = new List<string>(), InputFilter = new PlainCustomFilter() };
			// Throws<Exception> in xUnit needs exactly Exception, not a subclass; the second call
			// shows that the refusal happens again and not only once.
			Assert.Throws<Exception>(() => method.CalcWeight());
			Assert.Throws<Exception>(() => method.CalcWeight());
		}
	}
}
