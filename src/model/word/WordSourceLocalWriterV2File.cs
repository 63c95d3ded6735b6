/*
 * Writes a WordSourceLocal as a Version 2 XML word file. Each part is first sorted by reading in
 * place, then the parts become Part and Word elements. The signature computed with the given key
 * is stored beside the metadata. IO errors are logged and raised again.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using com.garvilin.Common.IO;
using com.garvilin.Common.Security;
using com.garvilin.Common.Log;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.model.word
{
	/// <summary>
	/// WordSourceWriterインターフェースが、ローカルのワードウェアハウスファイルへの書き込み（保存）
	/// </summary>
	public class WordSourceLocalWriterV2File : IWordSourceWriter
	{
		private static readonly int xml_version = 2;

		private File _file;

		/// <summary>
		/// あらたにWordSourceWriterLocalを作成する。
		/// </summary>
		/// <param name="file">ワードウェアハウスファイルストリームextensionは.wwh</param>
		public WordSourceLocalWriterV2File(File file)
		{
			_file = file;
		}

		/// <summary>
		/// ローカルのワードウェアハウスファイルにデータを書き込み（保存）ます。
		/// </summary>
		/// <param name="wordSource">書き込むデータを指定する</param>
		public void Write(WordSource wordSource,Signature key)
		{
			var ws = wordSource as WordSourceLocal;
			try
			{
				// JavaScriptでのParseのしやすさを考えてXMLに保存します。
				using (var fs = _file.GetOutputStream())
				{
					// 署名を保存する並び（読み順）で計算するため、先にパートを並べ替えます。
					foreach (var part in ws.Words)
					{
						// The sort reorders the source's own collections, so the caller also sees
						// the words in reading order after saving; for Hira "か","あ" the part
						// becomes "あ","か".
						var sorted = part.OrderBy(word => ((Words.Word)word).Hira).ToList();
						part.Clear();
						sorted.ForEach(part.Add);
					}
					// パートを変換します。
					var parts = ws.Words.Select(part =>
						new XElement("Part",
							part.OrderBy(word => ((Words.Word)word).Hira).Select(word =>
							new XElement("Word",
								new XElement("Display", ((Words.Word)word).Kanji),
								new XElement("Characters", ((Words.Word)word).Hira)
							))
						));

					var doc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
					doc.Add(new XElement("Words",
						new XAttribute("Version",xml_version),
						new XElement("Name",ws.Name),
						new XElement("Author",ws.Author),
						new XElement("Language",ws.Language),
						new XElement("Memo",ws.Memo),
						new XElement("Signature",ws.Sign(key)),
						parts
					));
					// Writes into the output stream opened above, which is closed when the using
					// block ends.
					doc.Save(fs);
				}
			}
			catch (System.IO.IOException ex)
			{
				LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.ERROR);
				throw ex;
			}
		}
	}
}
