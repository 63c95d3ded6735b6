/*
 * Reads the version 1 plain-text word file format into a WordSourceLocal. The encoding is guessed
 * from the first 100 bytes. Lines are then taken in pairs, kanji and then reading, and a blank
 * line in place of a kanji line moves on to the next part. The name comes from the file name and
 * the language from the current UI culture.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace com.garvilin.WeatherTyping.model.word {
	public class WordSourceLocalReaderV1File : IWordSourceReader {
		private com.garvilin.Common.IO.File _file;
		// 単語ファイルのリーダ
		public WordSourceLocalReaderV1File(com.garvilin.Common.IO.File file) {
			_file = file;
		}

		public WordSource Read(bool onlyMeta, WordSource oldWordSource) {
			// Reuses the passed source only if it is a WordSourceLocal; in either case its words
			// are replaced.
			var wordSource = oldWordSource as WordSourceLocal;
			if (wordSource == null) {
				wordSource = new WordSourceLocal();
			}

			try {
				wordSource.Name = System.IO.Path.GetFileNameWithoutExtension(_file.Name);
				wordSource.Words =
						new ObservableCollection<ObservableCollection<ISmartListItem>>();
				wordSource.Language = CultureInfo.CurrentUICulture.Name;
				// With onlyMeta the words collection stays empty and the file is not opened.
				if (onlyMeta)
					return wordSource;
				string line;


				byte[] head = new byte[100];
				int readLength = 0;
				using (var input = _file.GetInputStream()) {
					readLength = input.Read(head, 0, head.Length);
				}
				Encoding enc = EncodeDetector.Detect(head, readLength);
				if (enc == null) {
					// An encoding that cannot be detected is reported as corrupt, with "0" as the
					// position.
					throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCorrupt"), _file.Name, "0"));
				}
				int part = 0;
				using (var s = _file.GetInputStream()) {
					using (var r = new StreamReader(s, enc)) {
						// lNo counts the lines read so far and goes into the corrupt-file message.
						int lNo = 0;
						while ((line = r.ReadLine()) != null) {
							lNo++;
							if (line.Equals(string.Empty)) {
								part++;
								continue;
							}
							var w = new Words.Word();
							w.Language = wordSource.Language;
							w.Kanji = line;
							line = r.ReadLine();
							// A kanji line at the end of the file with no line after it is an
							// error.
							if (line == null)
								throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorWordCorrupt"), _file.Name, lNo));
							lNo++;
							// An empty line where a reading is expected ends the reading, and the
							// pending word is dropped.
							if (line.Equals(string.Empty))
								break;
							w.Hira = line;
							// A part's collection is created when its first word arrives.
							if (wordSource.Words.Count <= part)
								wordSource.Words.Add(new ObservableCollection<ISmartListItem>());
							wordSource.Words[part].Add(w);
						}
					}
				}
				return wordSource;
			}
			catch (IOException e) {
				Common.Log.LogWriter.Instance.Out(e.Message);
				throw e;
			}
		}
	}

}
