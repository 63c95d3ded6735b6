/*
 * Supplies words fetched over HTTP from URL as XML instead of storing them in the file.
 * NextWordAsync walks a cached list through an enumerator. It fetches a fresh list whenever the
 * list is used up or was cleared, so every pass starts with a new request. The synchronous
 * NextWord is not supported. GetBinary yields bytes built from Name, Author and URL.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq; 
using System.Linq; 
using System.Collections.Generic;
using com.garvilin.Common.Net; 
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using static com.garvilin.WeatherTyping.model.word.Words;
using System.Resources;
using com.garvilin.Common.Resource;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model.word
{
	/// <summary>
	/// ネットワークから入手したワードワードを扱うクラスです。
	/// この場合、ファイルに書かれているのはURLで、ネットワークから取ってきたワード事態は、
	/// ファイルには保存されません。
	/// </summary>
	public class WordSourceNetwork : WordSource
	{
		public string URL
		{
			get;
			set;
		}

		private List<Word> Words
		{
			get;
			set;
		}

		/// <summary>
		/// Null means nothing has been loaded yet or Clear was called, and NextWordAsync then
		/// loads.
		/// </summary>
		private IEnumerator<Word> _current = null;

		public WordSourceNetwork()
		{
			Words = new List<Word>();
		}

		public override Word NextWord()
		{
			throw new NotSupportedException();
		}
		public override async Task<Word> NextWordAsync()
		{
			// 終了している場合は、再度ロードする。
			if (_current == null || !_current.MoveNext())
			{
				await LoadWord();

				_current = this.Words.GetEnumerator();
				// A response with no word elements leaves the list empty and ends in this error.
				if (!_current.MoveNext())
				{
					// ないことはありえないはず。
					throw new Exception(Common.Resource.ResourceManager.Instance.GetString("ErrorMakeWord"));
				}
			}

			return _current.Current;
		}

		// 独自クリア
		public override void Clear()
		{
			Words.Clear();
			_current = null;
		}


		public override byte[] GetBinary()
		{
			var sb = new StringBuilder();
			// 作った順
			sb.Append(Name + " ");
			sb.Append(Author + " ");
			sb.Append(URL + " ");
			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		private async Task LoadWord()
		{
			// クリアしてからロード開始
			Clear();

			// The exception raised on a failed request is also caught below, so the caller always
			// receives the ErrorMakeWord message and the HTTP message appears only in the log.
			try
			{
				var http = WeatherTypingApplication.Instance.Http;
				http.Init();
				// Requests XML; the body in ResData is re-encoded as UTF-8 before parsing.
				http.Accept = "application/xml";
				if (!await http.Execute(URL, "GET"))
				{
					Common.Log.LogWriter.Instance.Out("WordSourceNetwork.LoadWord: " + http.Message, com.garvilin.Common.Log.LogWriter.LogLevel.ERROR);
					// エラー時は例外を発行（呼び元に返されるように）
					// 処理は呼び元で。
					throw new Exception(http.Message);
				}

				using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(http.ResData)))
				{
					// Only direct word children of the root are read; a missing display or
					// characters element leaves Kanji or Hira null, and every word is marked
					// ja-JP.
					var words = XElement.Load(ms).Elements("word").Select(e =>
						new Words.Word
						{
							Language = "ja-JP",
							Kanji = (string)e.Element("display"),
							Hira = (string)e.Element("characters")
						}
					);
					// AddRange runs the lazy projection, so the element conversions also happen
					// inside the try.
					Words.AddRange(words);
				}
			}
			catch (Exception)
			{
				throw new Exception(Common.Resource.ResourceManager.Instance.GetString("ErrorMakeWord"));
			}
		}
	}
}
