/*
 * Reads a history file into a History. The whole file is read into memory and passed twice through
 * a native Filter call. The result is gunzipped and parsed as XML whose root Version must not
 * exceed 3. Each Result element becomes a HistoryItem with its player scores, built lazily by the
 * Select projection as the foreach runs. Only items whose stored Check equals getCheckAll() are
 * kept: Version 300 to 402 items are upgraded to 403, UpdateLang renames Qwerty and Dvorak input
 * methods, and the item is inserted. The helper methods turn missing elements into empty strings,
 * zeros, empty lists or null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Common.Primitive;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using com.garvilin.WeatherTyping.game;
using File = com.garvilin.Common.IO.File;


namespace com.garvilin.WeatherTyping.model.history
{
	/// <summary>
	/// IHistoryReaderインターフェースの、バージョン２のヒストリデータを読み込みます。
	/// </summary>
	public class HistoryReaderV2 : IHistoryReader
	{
		/// <summary>
		/// 現在のXMLバージョンです。
		/// </summary>
		/// <remarks>
		/// バージョン０と１は、レプレイファイルと最大ではないがプレイ時間まで保存していたバージョン。
		/// バージョン２は、レプレイファイルと、最大のプレイ時間を保存していたバージョン
		/// バージョン３は、レプレイファイルと、最大のプレイ時間、ユニコードにしたバージョン。
		/// </remarks>
		private static readonly int xml_version = 3;

		/// <summary>
		/// ヒストリを読み込んで、履歴情報クラスに格納する。
		/// </summary>
		/// <param name="history">情報を読み込む履歴情報クラスを指定する</param>
		/// <param name="file">ヒストリーファイルを指定する</param>
		public async Task Read(History history, File file)
		{
			// Holds the whole file contents; the buffer is sized from the stream's Length, so the
			// input stream must report a length.
			byte[] bufferCompress = null;
			long length = 0;
			// 入力ストリーム
			using (Stream inStream = file.GetInputStream())
			{
				// ストリームから読み込み（バイナリ形式）
				length = inStream.Length;
				bufferCompress = new byte[length];
				await inStream.ReadAsync(bufferCompress, 0, (int)length);
			}
			long lengthOriginal = 0;
			// The first Filter call passes a null output buffer, and the length it writes into
			// lengthOriginal sizes the buffer for the second call; any nonzero status is logged in
			// hex and reported as a score-load error.
			var status = Common.CommonNative.Instance.Functions.Filter(2, bufferCompress, length, null, ref lengthOriginal, false);
			if (status != 0x0000L)
			{
				LogWriter.Instance.Out("HistoryReaderV2:Read:" + status.ToString("x"), LogWriter.LogLevel.ERROR);
				throw new Exception(ResourceManager.Instance.GetString("ErrorScoreLoad"));
			}

			// lengthOriginal is passed by ref again, and its value after this call bounds the
			// bytes handed to the MemoryStream below.
			var bufferOriginal = new byte[lengthOriginal];
			status = Common.CommonNative.Instance.Functions.Filter(2, bufferCompress, length, bufferOriginal, ref lengthOriginal, false);
			if (status != 0x0000L)
			{
				LogWriter.Instance.Out("HistoryReaderV2:Read:" + status.ToString("x"), LogWriter.LogLevel.ERROR);
				throw new Exception(ResourceManager.Instance.GetString("ErrorScoreLoad"));
			}

			// The Filter output is gzip data, and only its first lengthOriginal bytes are
			// decompressed.
			using (var ms = new MemoryStream(bufferOriginal, 0, (int)lengthOriginal))
			using (GZipStream gs = new GZipStream(ms, CompressionMode.Decompress))
			{
				var xml = XElement.Load(gs);
				// A missing Version attribute makes this explicit conversion throw; a value above
				// xml_version (3) is rejected below with an IOException.
				var version = (int)xml.Attribute("Version");
				// バージョンが現在より大きいデータは読めないのでエラー表示して終
				if (version > HistoryReaderV2.xml_version)
				{
					throw new IOException(ResourceManager.Instance.GetString("ErrorScoreNew"));
				}

				// Resultsを回す
				foreach (var item in xml.Elements("Result").Select(result =>
				{
					// Each Result becomes one HistoryItem; absent elements fall back to defaults,
					// and an absent Date becomes the time of loading.
					var historyItem = new HistoryItem();
					// バージョン
					historyItem.Version = (int?)result.Attribute("Version") ?? 0;
					// 日付け時刻
					historyItem.Date = result.Element("Date") == null ? DateTime.Now : (DateTime)result.Element("Date");
					// スコア
					historyItem.Words = (int?)result.Element("Words") ?? 0;
					historyItem.WordAuthor = (string)result.Element("WordAuthor") ?? "";
					historyItem.WordLanguage = (string)result.Element("WordLanguage") ?? "";
					historyItem.WordName = (string)result.Element("WordName") ?? "";
					historyItem.Replay = (string)result.Element("Replay") ?? "";
					historyItem.Check = (string)result.Element("Check") ?? "";
					historyItem.Comment = (string)result.Element("Comment") ?? "";

					// プレイヤの数のリストストリックを回す
					historyItem.PlayerScores = new ObservableCollection<ISmartListItem>(
						(result.Element("PlayerScores") ?? new XElement("PlayerScore")).
						Elements("PlayerScore").Select(score => new HistoryItem.PlayerScore()
							{
								PlayerType = (string)score.Element("PlayerType") ?? "",
								Name = (string)score.Element("Name") ?? "",
								Color = new Color((string)score.Element("Color") ?? "000000"),
								Speed = (int?)score.Element("Speed") ?? 0,
								SpeedHistory = Decode(score.Element("SpeedHistory")),
								Accuracy = (int?)score.Element("Accuracy") ?? 0,
								AccuracyHistory = Decode(score.Element("AccuracyHistory")),
								Complete = (int?)score.Element("Complete") ?? 0,
								CompleteHistory = Decode(score.Element("CompleteHistory"))
									.Where(x => x.HasValue)
									.Select(x => x.Value)
									.ToList(),
								Languages = DecodeLanguage(score.Element("Languages")),
								// 取得できない場合は、ピュアローマ字換算の日本語入力方式名
								InputMethod = (string)score.Element("InputMethod") ?? "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}",
								InputMethodAuthor = GetInputMethodAuthor(version, score),
								InputMethodName = GetInputMethodName(version, score),
								InputMethodVersion = GetInputMethodVersion(version, score),
								InputMethodWeight = DecodeWeight(score.Element("InputMethodWeights")),
								TotalPoint = (int?)score.Element("TotalPoint") ?? 0,
							})
					);
					// A missing PlayerScores element was replaced above by an empty element,
					// giving an empty collection; CompleteHistory drops the null entries Decode
					// keeps, so "5,,7" gives [5, 7] where SpeedHistory would hold [5, null, 7].
					return historyItem;
				}))
				{
					// バージョン３からオフィシャルワードでの、日本語と英語のQwertyとDvorakを区別したので、
					// バージョン３以前は、ここで修正を入れる
					if (item.getCheckAll() == item.Check)
					{
						// バージョン３以前の対応
						if (item.Version >= 300 && item.Version <= 402)
						{
							// プレイヤが複数なら、どちらの言語に属するか分からないので全部消して書き直す
							if (item.PlayerScores.Count() > 1)
							{
								// With more than one player the word set's language is ambiguous,
								// so author and name are blanked; UpdateLang then sees an empty
								// WordName and picks the JP variant.
								item.WordAuthor = "";
								item.WordName = "";
							}
							// バージョンも上げて書き直す
							item.Version = 403;
							// Computed after Version and the word fields were changed, so the
							// stored Check is taken over the upgraded item.
							item.Check = item.getCheckAll();
						}

						// Applies to every verified item, not only upgraded ones; names already
						// split, such as QwertyEN, match neither branch and stay as they are.
						UpdateLang(item);

						// Only reached when the stored Check matched; other items are dropped
						// without any log entry.
						history.Insert(item, false);
					}
				}


			}
		}

		/// <summary>
		/// Splits the generic Qwerty and Dvorak names by word set: with WordName "Official word 1"
		/// Qwerty becomes QwertyEN, with any other name, including an empty one, QwertyJP; Dvorak
		/// follows the same rule and other names are left unchanged.
		/// </summary>
		private void UpdateLang(HistoryItem result)
		{
			foreach (HistoryItem.PlayerScore playerscore in result.PlayerScores)
			{
				if (playerscore.InputMethodName == "Qwerty")
				{
					if (result.WordName == "Official word 1")
					{
						playerscore.InputMethodName = "QwertyEN";
					}
					else
					{
						playerscore.InputMethodName = "QwertyJP";
					}
				}
				else if (playerscore.InputMethodName == "Dvorak")
				{
					if (result.WordName == "Official word 1")
					{
						playerscore.InputMethodName = "DvorakEN";
					}
					else
					{
						playerscore.InputMethodName = "DvorakJP";
					}
				}
			}
		}

		/// <summary>
		/// For file version 2 the author is looked up from the InputMethod ID, giving an empty
		/// string when the ID is absent; other versions read InputMethodAuthor directly.
		/// </summary>
		private string GetInputMethodAuthor(int version, XElement score)
		{
			// もし、version2だったら、IDから取得する。
			var ret = "";
			if (version == 2)
			{
				var id = (string)score.Element("InputMethod") ?? "";
				if (!string.IsNullOrEmpty(id))
				{
					ret = VersionWeatherTyping.InputMethodAuthorFromID(id);
				}
			}
			else
			{
				ret = (string)score.Element("InputMethodAuthor") ?? "";
			}
			return ret;
		}

		/// <summary>
		/// Same rule as GetInputMethodAuthor but for the name; the default InputMethod ID applied
		/// in Read is not used here, so a missing ID gives an empty name.
		/// </summary>
		private string GetInputMethodName(int version, XElement score)
		{
			// もし、version2だったら、IDから取得する。
			var ret = "";
			if (version == 2)
			{
				var id = (string)score.Element("InputMethod") ?? "";
				if (!string.IsNullOrEmpty(id))
				{
					ret = VersionWeatherTyping.InputMethodNameFromID(id);
				}
			}
			else
			{
				ret = (string)score.Element("InputMethodName") ?? "";
			}
			return ret;
		}

		/// <summary>
		/// File version 2 always yields 2; other versions read InputMethodVersion and also fall
		/// back to 2 when it is missing.
		/// </summary>
		private int GetInputMethodVersion(int version, XElement score)
		{
			// もし、version2だったら、2を返す
			if (version != 2)
			{
				return (int?)score.Element("InputMethodVersion") ?? 2;
			}
			else
			{
				return 2;

			}
		}

		/// <summary>
		/// int?の一次元配列「1,2,3,,4」を分解して、リストにする。
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		private List<Nullable<int>> Decode(XElement element)
		{
			// A null element casts to a null string, so missing and empty elements both give an
			// empty list; otherwise each comma-separated column yields one entry, e.g. "1,2,,x"
			// gives [1, 2, null, null], since empty and unparsable columns both become null.
			var ret = new List<Nullable<int>>();
			var csv = (string)element;
			if (!string.IsNullOrEmpty(csv))
			{
				foreach (var column in csv.Split(','))
				{
					if (column == "")
					{
						ret.Add(null);
					}
					else
					{
						int i = 0;
						if (int.TryParse(column, out i))
						{
							ret.Add(i);
						}
						else
						{
							ret.Add(null);
						}

					}
				}
			}
			return ret;
		}
		/// <summary>
		/// Returns an empty list for a missing or empty element; otherwise columns are split on
		/// commas without trimming, so "ja-JP,en-US" gives two entries.
		/// </summary>
		public List<string> DecodeLanguage(XElement element)
		{
			var ret = new List<string>();
			if (element == null)
			{
				return ret;
			}
			var csv = (string)element;
			if (!string.IsNullOrEmpty(csv))
			{
				var columns = csv.Split(',');
				ret.AddRange(columns);
			}
			return ret;

		}

		/// <summary>
		/// Unlike the other decoders, a missing element gives null rather than an empty collection.
		/// </summary>
		public Dictionary<string, Nullable<double>> DecodeWeight(XElement element)
		{
			if (element == null)
			{
				return null;
			}
			// Each Weight child maps its Language attribute, or "" when absent, to its value;
			// empty text gives null, other text is converted to double and throws if not numeric,
			// and two children with the same language make ToDictionary throw.
			return element.Elements("Weight").Select(weight =>
			{
				var lang = (string)weight.Attribute("Language");
				if (lang == null)
				{
					lang = "";
				}
				return new
				{
					Language = lang,
					Weight = ((string)weight) == "" ? null : (Nullable<double>)weight,
				};
			}).ToDictionary(x => x.Language, x => x.Weight);
		}

	}
}
