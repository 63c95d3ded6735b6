/*
 * Loads a version-1 score history file into a History. The whole file is read into memory and
 * passed through the native Filter call, and the output is parsed as Shift_JIS CSV with ten
 * columns per row. Each row after the first becomes a ResultV1, which Convert checks by rebuilding
 * a byte buffer, passing it to the native getCheck call and comparing the result with the stored
 * Check column. Rows that pass become a HistoryItem with one local player and are inserted in file
 * order. A failed native call, an unparsable field, a check mismatch or an unknown input method
 * code throws and stops the read, and rows already inserted stay in the history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.model.input;

using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.model.history
{
	public class HistoryReaderV1 : IHistoryReader
	{
		/// <summary>
		/// Number of CSV columns expected per row; it is passed to CSVFile and compared with
		/// csv.Columns() before each row is parsed.
		/// </summary>
		private static readonly int COLUMNS = 10;
		public static readonly int RANK_DISPLAY = 50;

		/// <summary>
		/// Holds one row's values as parsed, before Convert maps them to a HistoryItem.
		/// </summary>
		public class ResultV1
		{
			public int Version
			{
				get;
				set;
			}

			public int WordCRC
			{
				get;
				set;
			}

			public string Name
			{
				get;
				set;
			}

			public DateTime Date
			{
				get;
				set;
			}

			public int Speed
			{
				get;
				set;
			}

			public int Accuracy
			{
				get;
				set;
			}

			public int Complete
			{
				get;
				set;
			}

			public int InputMethod
			{
				get;
				set;
			}

			/// <summary>
			/// Value read from column 8; Convert accepts the row only if getCheck() returns the
			/// same number.
			/// </summary>
			public int Check
			{
				get;
				set;
			}

			public int TotalPoint
			{
				get;
				set;
			}

			public int Words
			{
				get;
				set;
			}

			public ResultV1()
			{
			}

			/// <summary>
			/// Builds a buffer of twelve big-endian 4-byte integers (WordCRC, Speed, Accuracy,
			/// Complete, the six date parts, TotalPoint, Version), followed by the Shift_JIS bytes
			/// of Name, and passes it to the native getCheck. Stored Check values match only while
			/// this field order and encoding stay the same; Words and InputMethod are not included.
			/// </summary>
			public int getCheck()
			{
				byte[] nameB = Encoding.GetEncoding("Shift_JIS").GetBytes(Name);
				byte[] data = new byte[48 + nameB.Length];
				// Each value is split most significant byte first, so 0x12345678 gives the bytes
				// 12, 34, 56, 78.
				data[0] = (byte)(WordCRC >> 24);
				data[1] = (byte)((WordCRC & (256 * 256 * 255)) >> 16);
				data[2] = (byte)((WordCRC & (256 * 255)) >> 8);
				data[3] = (byte)((WordCRC & 255));
				data[4] = (byte)(Speed >> 24);
				data[5] = (byte)((Speed & (256 * 256 * 255)) >> 16);
				data[6] = (byte)((Speed & (256 * 255)) >> 8);
				data[7] = (byte)((Speed & 255));
				data[8] = (byte)(Accuracy >> 24);
				data[9] = (byte)((Accuracy & (256 * 256 * 255)) >> 16);
				data[10] = (byte)((Accuracy & (256 * 255)) >> 8);
				data[11] = (byte)((Accuracy & 255));
				data[12] = (byte)(Complete >> 24);
				data[13] = (byte)((Complete & (256 * 256 * 255)) >> 16);
				data[14] = (byte)((Complete & (256 * 255)) >> 8);
				data[15] = (byte)((Complete & 255));
				data[16] = (byte)(Date.Year >> 24);
				data[17] = (byte)((Date.Year & (256 * 256 * 255)) >> 16);
				data[18] = (byte)((Date.Year & (256 * 255)) >> 8);
				data[19] = (byte)((Date.Year & 255));
				data[20] = (byte)(Date.Month >> 24);
				data[21] = (byte)((Date.Month & (256 * 256 * 255)) >> 16);
				data[22] = (byte)((Date.Month & (256 * 255)) >> 8);
				data[23] = (byte)((Date.Month & 255));
				data[24] = (byte)(Date.Day >> 24);
				data[25] = (byte)((Date.Day & (256 * 256 * 255)) >> 16);
				data[26] = (byte)((Date.Day & (256 * 255)) >> 8);
				data[27] = (byte)((Date.Day & 255));
				data[28] = (byte)(Date.Hour >> 24);
				data[29] = (byte)((Date.Hour & (256 * 256 * 255)) >> 16);
				data[30] = (byte)((Date.Hour & (256 * 255)) >> 8);
				data[31] = (byte)((Date.Hour & 255));
				data[32] = (byte)(Date.Minute >> 24);
				data[33] = (byte)((Date.Minute & (256 * 256 * 255)) >> 16);
				data[34] = (byte)((Date.Minute & (256 * 255)) >> 8);
				data[35] = (byte)((Date.Minute & 255));
				data[36] = (byte)(Date.Second >> 24);
				data[37] = (byte)((Date.Second & (256 * 256 * 255)) >> 16);
				data[38] = (byte)((Date.Second & (256 * 255)) >> 8);
				data[39] = (byte)((Date.Second & 255));
				data[40] = (byte)(TotalPoint >> 24);
				data[41] = (byte)((TotalPoint & (256 * 256 * 255)) >> 16);
				data[42] = (byte)((TotalPoint & (256 * 255)) >> 8);
				data[43] = (byte)((TotalPoint & 255));
				data[44] = (byte)(Version >> 24);
				data[45] = (byte)((Version & (256 * 256 * 255)) >> 16);
				data[46] = (byte)((Version & (256 * 255)) >> 8);
				data[47] = (byte)((Version & 255));
				for (int i = 0; i < nameB.Length; i++)
				{
					data[48 + i] = nameB[i];
				}
				var check = new byte[4];
				// Uses mode 1 with a 4-byte output; any non-zero return is logged in hex and
				// raised as a load error.
				long ret = CommonNative.Instance.Functions.getCheck(1, data, data.Length, check, 4);
				if (ret != 0L)
				{
					LogWriter.Instance.Out("HistoryReaderV1:getCheck:" + ret.ToString("x"), LogWriter.LogLevel.ERROR);
					throw new Exception(ResourceManager.Instance.GetString("ErrorScoreLoad"));
				}
				// Reassembles the four output bytes big-endian, so bytes 01 02 03 04 give
				// 0x01020304.
				int result = 0;
				for (int i = 0; i < 4; i++)
				{
					result = result << 8;
					result += check[i];
				}
				return result;
			}
		}

		public async Task Read(History history, File file)
		{
			CSVFile csv = new CSVFile(COLUMNS);
			using (Stream sfile = file.GetInputStream())
			{
				// The whole stream is read with one call into a buffer sized from the stream's
				// Length.
				long len = sfile.Length;
				byte[] inBuf = new byte[len];
				sfile.Read(inBuf, 0, (int)len);
				byte[] outBuf = new byte[len];
				// The decoded output goes into a buffer the same size as the input. The length is
				// passed by ref, but the MemoryStream below still wraps all of outBuf.
				long ret = CommonNative.Instance.Functions.Filter(1, inBuf, len, outBuf, ref len, false);
				if (ret != 0L)
				{
					LogWriter.Instance.Out ("HistoryReaderV1:Read:" + ret.ToString ("x"), LogWriter.LogLevel.ERROR);
					throw new Exception( ResourceManager.Instance.GetString("ErrorScoreLoad"));
				}
				using (var ms = new MemoryStream (outBuf))
				{
					using (StreamReader reader = new StreamReader (ms, Encoding.GetEncoding ("Shift_JIS")))
					{
						await csv.Read (reader);
					}
				}
			}
			// An empty CSV adds nothing to the history.
			if (csv.Rows() == 0)
			{
				return;
			}
			// Starts at 1, so row 0 never becomes a result; i is also passed to Convert as the
			// item's No.
			for (int i = 1; i < csv.Rows(); i++)
			{
				// csv.Columns() takes no row index, so when it reports fewer than COLUMNS the
				// method returns and no further rows are read.
				if (csv.Columns() < HistoryReaderV1.COLUMNS)
				{
					return;
				}
				var result = new ResultV1();
				result.Version = Int32.Parse(csv.At(i,0));
				result.WordCRC = Int32.Parse(csv.At(i,1));
				result.Name = csv.At(i,2);
				result.Date = DateTime.Parse(csv.At(i,3));
				result.Speed = Int32.Parse(csv.At(i,4));
				result.Accuracy = Int32.Parse(csv.At(i,5));
				// Column 6 holds either "complete" or "complete/words".
				var completeAndWords = csv.At(i,6).Split(new System.Char[] { '/' });
				result.Complete = Int32.Parse(completeAndWords[0]);
				if (completeAndWords.Length > 1)
				{
					result.Words = Int32.Parse(completeAndWords[1]);
				}
				else
				{
					// Without a word count, Complete is rounded up to a multiple of ten: 23 gives
					// (23+9)/10*10 = 30, 20 stays 20, and 0 stays 0.
					result.Words = (result.Complete + 9) / 10 * 10;
				}
				result.TotalPoint = Int32.Parse(csv.At(i,7));
				result.Check = Int32.Parse(csv.At(i,8));
				result.InputMethod = Int32.Parse(csv.At(i,9));
				// Convert throws on a bad row, and rows inserted before it remain.
				history.Insert(Convert(result, i), false);
			}
		}

		private HistoryItem Convert(ResultV1 v1, int no)
		{
			// The row is rejected when the recomputed check differs from the stored one.
			if (v1.getCheck() != v1.Check)
			{
				throw new FormatException(ResourceManager.Instance.GetString("ErrorScoreLoad"));
			}
			var item = new HistoryItem();
			item.No = no;
			item.Version = v1.Version;
			// Formats WordCRC as eight hex digits, most significant byte first. BitConverter emits
			// uppercase with dashes; the dashes are removed and the comparisons below ignore case.
			// Each of three listed values gives the OfficialWord resource with a suffix from 1 to
			// 3 and language ja-JP, and any other value leaves name, author and language empty.
			var crcStr = BitConverter.ToString(new byte[]
			{
				(byte)(v1.WordCRC >> 24),
				(byte)((v1.WordCRC & (256 * 256 * 255)) >> 16),
				(byte)((v1.WordCRC & (256 * 255)) >> 8),
				(byte)(v1.WordCRC & 255)}).Replace("-","");
			if (crcStr.Equals("0000cbf2", StringComparison.InvariantCultureIgnoreCase))
			{
				item.WordName = ResourceManager.Instance.GetString("OfficialWord")+"1";
				item.WordAuthor = KnownSignature.GarvilinSystem;
				item.WordLanguage = "ja-JP";
			}
			else if (crcStr.Equals("00004fb4", StringComparison.InvariantCultureIgnoreCase))
			{
				item.WordName = ResourceManager.Instance.GetString("OfficialWord")+"2";
				item.WordAuthor = KnownSignature.GarvilinSystem;
				item.WordLanguage = "ja-JP";
			}
			else if (crcStr.Equals("00007ac4", StringComparison.InvariantCultureIgnoreCase))
			{
				item.WordName = ResourceManager.Instance.GetString("OfficialWord")+"3";
				item.WordAuthor = KnownSignature.GarvilinSystem;
				item.WordLanguage = "ja-JP";
			}
			else
			{
				item.WordName = "";
				item.WordAuthor = "";
				item.WordLanguage = "";
			}
			item.Date = v1.Date;
			item.Words = v1.Words;
			// Rows of this format carry no per-word history, comment or replay, so these are set
			// empty.
			item.WordHistory = new List<string> ();
			item.Comment = "";
			item.Replay = "";
			var player = new HistoryItem.PlayerScore();
			item.PlayerScores.Add(player);
			player.PlayerType = "Local Player";
			player.Name = v1.Name;
			player.Color = new Common.Primitive.Color(245, 98, 5);
			player.Speed = v1.Speed;
			player.SpeedHistory = new List<int?>();
			player.Accuracy = v1.Accuracy;
			player.AccuracyHistory = new List<int?>();
			player.Complete = v1.Complete;
			player.CompleteHistory = new List<int>();
			player.Languages = new List<string>();
			string author = "";
			string name = "";
			// Codes 0 to 4 map to built-in input method names taken from resources; any other code
			// throws.
			switch(v1.InputMethod)
			{
				case 0:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString ("InputMethodQwerty") + "JP";
					break;
				case 1:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString ("InputMethodJISKana");
					break;
				case 2:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString ("InputMethodNICOLA");
					break;
				case 3:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString ("InputMethod50");
					break;
				case 4:
					author = KnownSignature.GarvilinSystem;
					name = ResourceManager.Instance.GetString ("InputMethodDvorak") + "JP";
					break;
				default:
					throw new FormatException( ResourceManager.Instance.GetString("ErrorScore"));

			}
			player.InputMethodAuthor = author;
			player.InputMethodName = name;
			player.InputMethodVersion = 2;
			// Finds the registered input method by author, name and version 1. The weight is
			// copied only when exactly one matches; otherwise InputMethodWeight keeps its default.
			var matches = from x in InputMethodFactory.InputMethods where x.Author == author && x.Name == name && x.Version == 1 select x;
			if (matches.Count() == 1)
			{
				player.InputMethodWeight = matches.First().Weight;
			}
			player.TotalPoint = v1.TotalPoint;
			// Computed last, after every item field and the player score have been set.
			item.Check = item.getCheckAll();
			return item;
		}
	}
}
