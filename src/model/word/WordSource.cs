/*
 * Defines the abstract base for word lists and the factory that finds and loads them. WordSource
 * holds metadata bound by the UI and raises PropertyChanged on each set. It signs or verifies its
 * content through the byte form each subclass produces in GetBinary. WordSourceFactory keeps one
 * static observable collection of sources. Init reconciles that collection with the files in the
 * word folder, and CreateWordSource picks a reader by sniffing the first bytes of a file.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.word {
	/// <summary>
	/// 単語リストのソースです。
	/// また、GUIでドラッグ＆ドロップのオブジェクトとしても使われ、
	/// GUIで関連付けできるようにINotifyPropertyChangedをインプリメントします。
	/// </summary>
	public abstract class WordSource : INotifyPropertyChanged {
		/// <summary>
		/// Metadata fields start as empty strings, so they read as non-null until a setter assigns
		/// something else.
		/// </summary>
		private string _name = "";
		private string _author = "";
		private string _language = "";
		private string _memo = "";

		public abstract Words.Word NextWord();
		public abstract Task<Words.Word> NextWordAsync();

		// GUI用
		public event PropertyChangedEventHandler PropertyChanged;

		public string Path { get; set; }
		public DateTime Update { get; set; }

		public string Name {
			get { return _name; }
			// The event is raised after every assignment, even when the value does not change.
			set {
				_name = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Name"));
			}
		}
		public string Author {
			get { return _author; }
			set {
				_author = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Author"));
			}
		}
		public string Language {
			get { return _language; }
			set {
				_language = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Language"));
			}
		}
		public string Memo {
			get { return _memo; }
			set {
				_memo = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Memo"));
			}
		}

		// pemプロパティに公開鍵でエンコードしたBASE64されたシグネチャ
		public string Signature { get; set; }

		/// <summary>
		/// Signs the subclass's GetBinary bytes; Check verifies the same bytes, so any change to a
		/// GetBinary layout invalidates existing signatures.
		/// </summary>
		public string Sign(Signature key) {
			return key.Sign(GetBinary());
		}

		public bool Check() {
			// The key is looked up by the Author text, so a source is verified only when its
			// author matches a known key.
			var publicKey = KnownSignature.GetPublicKey(Author);
			if (publicKey == null) {
				// 公開鍵が見つからないときは、不明な作者から取得したデータソースとみなして、実行を許可する。
				return true;
			}
			return publicKey.Verify(GetBinary(), Signature);
		}

		public abstract void Clear();

		public abstract byte[] GetBinary();
	}

	public class WordSourceFactory {
		/// <summary>
		/// Shared list of the loaded sources; Init adds and removes entries in place so that bound
		/// views see each change.
		/// </summary>
		static public ObservableCollection<WordSource> Words { get; set; }

		static WordSourceFactory() {
			Words = new ObservableCollection<WordSource>();
		}

		/// <summary>
		/// Paths are compared case-insensitively. Each file in the word folder that has no matching
		/// entry is loaded metadata-only and added. Then each existing entry whose path matches no
		/// file is removed. indexMap, filled alongside filenames, supplies the indices into
		/// filenames and so sets the order in which new entries are added.
		/// </summary>
		public static void Init() {
			List<string> filenames = new List<string>();
			List<int> indexMap = new List<int>();
			WordSourceLocal.GetWordList(filenames, indexMap);
			List<string> currentFile = new List<string>();
			foreach (var w in Words) currentFile.Add(w.Path);
			WordSourceFactory factory = new WordSourceFactory();
			foreach (int i in indexMap) {
				string fileName = System.IO.Path.Combine(com.garvilin.Common.IO.PathManager.GetWritePath(),
					ResourceManager.Instance.GetString("FolderWord"), filenames[i]);
				if (currentFile.Where(x => string.Compare(x, fileName, true) == 0).Count() == 0) {
					// Only local sources are added here; a file that loads as another kind is
					// skipped.
					if (factory.CreateWordSource(fileName, true) is WordSourceLocal) {
						Words.Add(factory.CreateWordSource(fileName, true) as WordSourceLocal);
					}
				}
			}
			foreach (var name in currentFile) {
				if (filenames.Where(x => string.Compare(System.IO.Path.Combine(com.garvilin.Common.IO.PathManager.GetWritePath(),
					ResourceManager.Instance.GetString("FolderWord"), x), name, true) == 0).Count() == 0) {
					WordSource ws = Words.Where(x => x.Path == name).First();
					Words.Remove(ws);
				}
			}
		}

		/// <summary>
		/// onlyMeta asks the reader for metadata without the words; oldWordSource lets a reader
		/// refill an existing object of its own type instead of creating a new one.
		/// </summary>
		public WordSource CreateWordSource(string path, bool onlyMeta, WordSource oldWordSource = null) {
			try {
				IWordSourceReader reader = null;
				var file = new com.garvilin.Common.IO.File(path);
				byte[] head = new byte[4];
				using (var input = file.GetInputStream()) {
					input.Read(head, 0, 4);
					// A UTF-8 byte order mark followed by '<' marks an XML file. Anything else,
					// including a file shorter than four bytes, is read as the version 1 text
					// format.
					if (head.SequenceEqual(new byte[] { 0xef, 0xbb, 0xbf, (byte)'<' })) {
						// Rewinds so that the XML parser sees the document from its first byte,
						// BOM included.
						input.Seek(0, SeekOrigin.Begin);
						XElement e = XElement.Load(input);
						// An XML root with a URL element is a network source; otherwise it is a
						// local version 2 file.
						if (e.Element("URL") != null) {
							reader = new WordSourceNetworkReader(e);
						}
						else {
							reader = new WordSourceLocalReaderV2File(e);
						}
					}
					else {
						reader = new WordSourceLocalReaderV1File(file);
					}
				}
				WordSource wordSource = reader.Read(onlyMeta, oldWordSource);
				// Path and update time are set after reading, so they overwrite anything the
				// reader put there.
				wordSource.Path = path;
				wordSource.Update = file.UpdateTime();
				return wordSource;
			}
			catch (IOException e) {
				// Errors are logged and rethrown, so callers still receive the failure.
				LogWriter.Instance.Out(e.Message);
				throw e;
			}
			catch (Exception e) {
				LogWriter.Instance.Out(e.Message);
				throw e;
			}
		}
	}

}
