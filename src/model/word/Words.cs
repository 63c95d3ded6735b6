/*
 * Wraps the selected WordSource: Init sets it, and NextWord and the name properties forward to it,
 * so Init must be called before them. The nested Word holds one entry as kanji text plus its
 * reading, with change notification for UI binding. WordSelector compares two words by those two
 * strings.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model.word {
	public class Words {
		private WordSource _source;

		public string WordName { get { return _source.Name; } }

		public string WordAuthor { get { return _source.Author; } }

		public string WordLanguage { get { return _source.Language; } }
		public class Word : ISmartListItem, INotifyPropertyChanged {
			public event PropertyChangedEventHandler PropertyChanged;
			string _kanji = "";
			public string _hira = "";
			private string _language;

			public string Language {
				get { return _language; }
				set {
					_language = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("Language"));
				}
			}

			public string Kanji {
				get { return _kanji; }
				set {
					_kanji = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("Kanji"));
				}
			}

			public string Hira {
				get { return _hira; }
				set {
					_hira = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("Hira"));
				}
			}

		}

		public class WordSelector : IEqualityComparer<Word> {
			public bool Equals(Word x, Word y) {
				// Equality is case-sensitive, while the hash lowercases both strings. Equal words
				// still hash alike, and words differing only in case share a hash but stay
				// unequal. A null Kanji or Hira throws in GetHashCode.
				return x.Kanji == y.Kanji && x.Hira == y.Hira;
			}
			public int GetHashCode(Word obj) {
				return obj.Kanji.ToLower().GetHashCode() + obj.Hira.ToLower().GetHashCode();
			}
		}

		public Words() {
		}

		public void Init(WordSource source) {
			_source = source;
		}

		public async Task<Word> NextWord() {
			// Awaits the source's async method; local sources complete at once.
			return await _source.NextWordAsync();
		}

		public void Clear() {
			// Does nothing if Init has not set a source.
			if (_source != null) _source.Clear();
		}
	}


}
