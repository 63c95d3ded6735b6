/*
 * Loads word lists through WordSourceFactory: a bundled V2 XML list, a V1 text list written during
 * the test, two broken lists whose error messages are compared, and a V1 list saved as signed V2
 * and read back. Each test gets its own random temporary folder, which the constructor sets as the
 * write path and Dispose deletes with its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.model.word;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	/// <summary>
	/// 単語リスト（同梱の V2 XML と旧形式 V1 テキスト）の読み込み
	/// </summary>
	public class WordSourceTests : IDisposable
	{
		private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		static WordSourceTests()
		{
			CommonWeatherTyping.Init();
		}

		public WordSourceTests()
		{
			Directory.CreateDirectory(_dir);
			PathManager.WritePath = _dir;
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		private static string Shipped(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "Word", name);
		}

		private string Write(string name, string text)
		{
			var path = Path.Combine(_dir, name);
			// UTF-8 with no byte order mark.
			System.IO.File.WriteAllText(path, text, new UTF8Encoding(false));
			return path;
		}

		private static Exception Refused(string path)
		{
			// Record.Exception returns the exception CreateWordSource throws, or null if it
			// returns normally.
			return Record.Exception(() => new WordSourceFactory().CreateWordSource(path, false));
		}

		[Theory]
		[InlineData("word1en.xml", "en-US", "apple", "apple")]
		[InlineData("word4jp.xml", "ja-JP", "秋風", "あきかぜ")]
		public void ShippedV2ListGivesItsWords(string file, string language, string kanji, string hira)
		{
			var source = (WordSourceLocal)new WordSourceFactory().CreateWordSource(Shipped(file), false);
			// Words holds one list per part; flattening them gives every word, and NextWord must
			// return one of those.
			var words = source.Words.SelectMany(part => part).Cast<Words.Word>().ToList();
			Assert.Equal(language, source.Language);
			Assert.Contains(words, w => w.Kanji == kanji && w.Hira == hira);
			var next = source.NextWord();
			Assert.Contains(words, w => w.Kanji == next.Kanji && w.Hira == next.Hira);
		}

		[Fact]
		public void V1TextListJoinsOneWordOfEachPart()
		{
			// Lines alternate kanji and reading, and the blank line starts a new part: part one
			// holds 雨 and 晴れ, part two holds です, and the name is the file name without .txt.
			var source = (WordSourceLocal)new WordSourceFactory().CreateWordSource(Write("weather.txt", "雨\nあめ\n晴れ\nはれ\n\nです\nです\n"), false);
			Assert.Equal("weather", source.Name);
			Assert.Equal(new[] { 2, 1 }, source.Words.Select(part => part.Count));
			var next = source.NextWord();
			// NextWord joins one word from each part, so only these two results are possible.
			Assert.Contains(next.Kanji + "/" + next.Hira, new[] { "雨です/あめです", "晴れです/はれです" });
		}

		[Fact]
		public void BrokenListsAreRefusedWithTheirMessage()
		{
			var text = System.IO.File.ReadAllText(Shipped("word1en.xml")).Replace("<Display>apple<", "<Display>appel<");
			var tampered = Path.Combine(_dir, "tampered.xml");
			// Written with a byte order mark, unlike Write; only the display text of apple
			// changed, and the expected message names the list, Official word 1.
			System.IO.File.WriteAllText(tampered, text, new UTF8Encoding(true));
			Assert.Equal(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), "Official word 1"), Refused(tampered).Message);

			// Three lines leave 晴れ with no reading line; the expected message takes the path and
			// 3.
			var corrupt = Write("corrupt.txt", "雨\nあめ\n晴れ\n");
			Assert.Equal(string.Format(ResourceManager.Instance.GetString("ErrorWordCorrupt"), corrupt, 3), Refused(corrupt).Message);
		}
	
		// 読み順に並んでいない語も、保存した並びで署名される
		[Fact]
		public void SavedListVerifiesWithItsAuthorsKey()
		{
			var source = new WordSourceFactory().CreateWordSource(Write("weather.txt", "晴れ\nはれ\n雨\nあめ\n"), false);
			var key = new Signature(new RSACryptoServiceProvider(1024).ToXmlString(true));
			var path = Path.Combine(_dir, "weather.xml");
			new WordSourceLocalWriterV2File(new com.garvilin.Common.IO.File(path)).Write(source, key);

			var read = (WordSourceLocal)new WordSourceFactory().CreateWordSource(path, false);
			// 晴れ came first in the text, yet the list read back has あめ before はれ.
			Assert.Equal(new[] { "あめ", "はれ" }, read.Words[0].Cast<Words.Word>().Select(w => w.Hira));
			Assert.True(key.Verify(read.GetBinary(), read.Signature));
		}
	}
}
