/*
 * Keeps a local word list in memory as an ordered list of parts, each a collection of words.
 * NextWord builds one word by drawing a random entry from every non-empty part and concatenating
 * the picks in part order. GetBinary flattens the metadata and all words into bytes for signing,
 * and GetWordList lists the word folder's files for the factory.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model.word {
	public class WordSourceLocal : WordSource {
		/// <summary>
		/// The outer index is the part; the inner items must be Words.Word, because NextWord and
		/// GetBinary cast to it.
		/// </summary>
		public ObservableCollection<ObservableCollection<ISmartListItem>> Words { get; set; }

		public WordSourceLocal()
			: base() {
			Words = new ObservableCollection<ObservableCollection<ISmartListItem>>();
		}
		/// <summary>
		/// Lists the .txt files, then the .xml files. filenames receives paths relative to the word
		/// folder in that listing order, while FolderSort fills indexMap from the full file names.
		/// </summary>
		public static void GetWordList(List<string> filenames, List<int> indexMap) {
			string root = PathManager.GetWritePath();
			Folder folder = new Folder(System.IO.Path.Combine(root, ResourceManager.Instance.GetString("FolderWord")));
			var files = folder.ListFiles("*.txt").Concat(folder.ListFiles("*.xml"));
			var folders = new List<int>();
			new FolderSort('\\', true, false).Sort(files.Select(x => x.Name).ToList(), indexMap, folders);
			foreach (var f in files) {
				int pathCount = root.Split(System.IO.Path.DirectorySeparatorChar).Count();
				// Drops the root's segments plus one more, the word folder itself: with root
				// C:\A\B (3 segments), C:\A\B\Word\sub\x.txt keeps sub\x.txt.
				string name = System.IO.Path.Combine(f.Name.Split(System.IO.Path.DirectorySeparatorChar).Where((x, index) => index > pathCount).ToArray());
				filenames.Add(name);
			}
		}
		public override void Clear() {
			Words.Clear();
		}

		public override Words.Word NextWord() {
			Words.Word nextWord = new Words.Word();
			foreach (ObservableCollection<ISmartListItem> part in Words) {
				if (part.Count == 0)
					continue;
				// Each part draws a fresh value from the native random function, and a nonzero
				// return code aborts with an error.
				ulong seed = 0;
				long ret = com.garvilin.Common.CommonNative.Instance.Functions.random(ref seed);
				if (ret != 0) {
					LogWriter.Instance.Out("WordSourceLocal: rand error[" + ret.ToString("x") + "]");
					throw new System.Exception(ResourceManager.Instance.GetString("ErrorMakeWord"));
				}
				// For example, parts [[a,b],[c]] with draws 5 and 7 pick index 1 and then index 0,
				// appending b and then c to both Hira and Kanji.
				int i = (int)(seed % (ulong)part.Count);
				nextWord.Language = Language;
				nextWord.Hira += ((Words.Word)part[i]).Hira;
				nextWord.Kanji += ((Words.Word)part[i]).Kanji;
			}
			// If every part is empty, the result has empty text and a null Language.
			return nextWord;
		}

		public override Task<Words.Word> NextWordAsync() {
			return Task.FromResult<Words.Word>(NextWord());
		}

		public int GetParts() {
			return Words.Count;
		}

		public int GetPartWords(int part) {
			return Words[part].Count;
		}

		/// <summary>
		/// Produces "Name Author kanji hira kanji hira … " with a space after each item, e.g. "N A
		/// 漢 かん "; signatures cover this exact spacing and order.
		/// </summary>
		public override byte[] GetBinary() {
			StringBuilder buf = new StringBuilder();
			buf.Append(Name + " ");
			buf.Append(Author + " ");
			foreach (ObservableCollection<ISmartListItem> part in Words) {
				foreach (ISmartListItem w in part) {
					Words.Word word = w as Words.Word;
					buf.Append(word.Kanji + " ");
					buf.Append(word.Hira + " ");
				}
			}
			return Encoding.UTF8.GetBytes(buf.ToString());
		}
	}

}
