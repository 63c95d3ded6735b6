/*
 * Writes a two-session history with the history writer, reads it back with the reader under a
 * comma-decimal culture, and checks that only the untampered session returns, with its points,
 * check value and score fields intact. Each test instance gets its own temp directory as the write
 * path and a fresh protocol version, and Session records one session the way the application does.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using com.garvilin.Common.IO;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;
using Xunit;

namespace com.garvilin.WeatherTyping.Tests
{
	/// <summary>
	/// 履歴の保存と読み込み（点数、チェック値）
	/// </summary>
	public class HistoryTests : IDisposable
	{
		/// <summary>
		/// A random name under the temp folder, so each test instance writes its own History.dat;
		/// Dispose deletes it with everything in it.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		static HistoryTests()
		{
			// Runs once for the class, before the first instance is built.
			CommonWeatherTyping.Init();
		}

		public HistoryTests()
		{
			Directory.CreateDirectory(_dir);
			PathManager.WritePath = _dir;
			ApplicationVersion.Instance = new VersionWeatherTyping();
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		// WeatherTypingApplication が一回の対戦を記録するのと同じ手順
		private static HistoryItem Session(History history, string name)
		{
			var item = new HistoryItem() { Version = HistoryItem.CurrentVersion, WordAuthor = "Garvilin System", WordLanguage = "en-US", WordName = "Official word 1", Date = new DateTime(2024, 5, 6, 7, 8, 9), Words = 10, Replay = "", Comment = "" };
			item.PlayerScores.Add(new HistoryItem.PlayerScore() { PlayerType = "Local Player", Name = name, Color = new Color(1, 2, 3), Speed = 20000, SpeedHistory = new List<int?> { 100, null }, Accuracy = 90, AccuracyHistory = new List<int?> { 90 }, Complete = 10, CompleteHistory = new List<int> { 1, 2 }, Languages = new List<string> { "en-US" }, InputMethodAuthor = "Garvilin System", InputMethodName = "QwertyEN", InputMethodVersion = 1, InputMethodWeight = new Dictionary<string, double?> { { "en-US", 1.5 } } });
			// Calc runs before Insert so that the stored item carries its points and check value;
			// changing a score after this call leaves that check stale.
			history.Calc(item, true);
			history.Insert(item, false);
			return item;
		}

		[Fact]
		public async System.Threading.Tasks.Task WrittenSessionReadsBackAndATamperedOneIsDropped()
		{
			// 重みの小数点がコンマになる文化でも読み戻せる
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				var history = new History();
				var kept = Session(history, "honest");
				// This session's TotalPoint is raised after Calc, so its check no longer fits and
				// the reader is expected to leave it out, as Assert.Single below checks.
				var cheat = Session(history, "cheat");
				((HistoryItem.PlayerScore)cheat.PlayerScores[0]).TotalPoint = 99999;
				var file = new com.garvilin.Common.IO.File(Path.Combine(_dir, "History.dat"));
				await new HistoryWriterFactory().CreateHistoryWriter(file).Write(history, file);

				var read = new History();
				await new HistoryReaderFactory().CreateHistoryReader(file).Read(read, file);

				var item = (HistoryItem)Assert.Single(read.Results);
				var score = item.LocalScore;
				// 20000 * 90 を 10/30 語で縮め、重み 1.5 を掛けて SPEED_ADJUST で割る
				Assert.Equal(9000, score.TotalPoint);
				Assert.Equal(kept.Check, item.Check);
				Assert.Equal(new object[] { "honest", "010203", 200, 90, 10, "QwertyEN", 1.5 }, new object[] { score.Name, score.Color.ToString(), score.SpeedDisplay, score.Accuracy, score.Complete, score.InputMethodName, score.InputMethodWeight["en-US"] });
				Assert.Equal(new int?[] { 100, null }, score.SpeedHistory);
				Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), item.Date);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
