/*
 * Fills a WordSourceLocal from a word file root element already loaded in memory. It rejects a
 * Version above 2, copies the metadata and maps the two display language names to culture codes.
 * Unless only metadata is wanted, it turns each Part into a group of words and validates the
 * result with Check.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using System.IO;

namespace com.garvilin.WeatherTyping.model.word
{
	public class WordSourceLocalReaderV2File : IWordSourceReader
	{
		private static readonly int xml_version = 2;
		private XElement _root = null;

		public WordSourceLocalReaderV2File(XElement root)
		{
			_root = root;
		}

		public WordSource Read(bool onlyMeta, WordSource oldWordSource)
		{
			// An existing WordSourceLocal is reused and overwritten; any other or null source is
			// replaced by a new one.
			var wordSource = oldWordSource as WordSourceLocal;
			if (wordSource == null)
			{
				wordSource = new WordSourceLocal();
			}

			// バージョンが現在より大きいデータは読めないのでエラー表示して終わる
			if ((int)_root.Attribute("Version") > xml_version)
			{
				throw new IOException(ResourceManager.Instance.GetString("ErrorWordNew"));
			}

			wordSource.Name = (string)_root.Element("Name") ?? "";
			wordSource.Author = (string)_root.Element("Author") ?? "";
			wordSource.Language = (string)_root.Element("Language") ?? "";
			wordSource.Memo = (string)_root.Element("Memo") ?? "";
			wordSource.Signature = (string)_root.Element("Signature") ?? "";
			// Words is replaced even for a metadata-only read, so a reused source loses its
			// previous words.
			wordSource.Words = new System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<ISmartListItem>>();

			// For example, Language "English" becomes "en-US"; any other value passes unchanged.
			if (wordSource.Language == "日本語") wordSource.Language = "ja-JP";
			if(wordSource.Language == "English") wordSource.Language = "en-US";
			// メタデータのみなら、ここまで読み込みが終わったところでリターンする。
			if (onlyMeta)
			{
				return wordSource;
			}

			// Each word takes the already mapped Language, missing Display or Characters give
			// empty strings, and each Part becomes its own group in file order.
			foreach (var words in _root.Elements("Part").Select(parts => parts.Elements("Word").Select(word => new Words.Word
			{
				Language = wordSource.Language,
				Kanji = (string)word.Element("Display") ?? "", 
				Hira = (string)word.Element("Characters") ?? ""
			})))
			{
				var wordGroup = new System.Collections.ObjectModel.ObservableCollection<ISmartListItem>();
				wordSource.Words.Add(wordGroup);
				foreach (var word in words) wordGroup.Add(word);
			}

			// A validation failure is reported with the source name filled into the message.
			if (!wordSource.Check())
			{
				throw new System.Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), wordSource.Name));
			}

			return wordSource;
		}
	}
}
