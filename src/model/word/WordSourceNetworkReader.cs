/*
 * Builds a WordSourceNetwork from the XML root of a word file that contains a URL element.
 * Metadata is always read. The URL is read and the signature checked only when full data is
 * requested.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.word {
	public class WordSourceNetworkReader : IWordSourceReader {
		private static readonly int xml_version = 2;

		private XElement _root;

		// 単語ファイルのリーダ
		public WordSourceNetworkReader(XElement root) {
			_root = root;
		}

		public WordSource Read(bool onlyMeta, WordSource oldWordSource) {
			var wordSource = oldWordSource as WordSourceNetwork;
			if (wordSource == null) {
				wordSource = new WordSourceNetwork();
			}
			// Files newer than version 2 are refused, and the int cast also throws when the
			// Version attribute is missing.
			if (((int)_root.Attribute("Version")) > xml_version) {
				throw new IOException(ResourceManager.Instance.GetString("ErrorWordNew"));
			}
			// A missing metadata element becomes an empty string.
			wordSource.Name = (string)_root.Element("Name") ?? "";
			wordSource.Author = (string)_root.Element("Author") ?? "";
			wordSource.Language = (string)_root.Element("Language") ?? "";
			wordSource.Memo = (string)_root.Element("Memo") ?? "";
			wordSource.Signature = (string)_root.Element("Signature") ?? "";

			// Language names written out as words are mapped to culture codes; any other value is
			// kept as given.
			if (wordSource.Language == "日本語")
				wordSource.Language = "ja-JP";
			else if (wordSource.Language == "English")
				wordSource.Language = "en-US";
			if (onlyMeta)
				return wordSource;

			wordSource.URL = (string)_root.Element("URL");
			// Check passes when no public key is known for the author; otherwise a failed
			// verification aborts, with the source's name in the message.
			if (!wordSource.Check()) {
				throw new System.Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCheck"), wordSource.Name));
			}
			return wordSource;
		}
	}
}
