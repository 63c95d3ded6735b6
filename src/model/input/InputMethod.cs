/*
 * Base class for an input method that holds its descriptive properties, raises change
 * notifications for them, checks that the required parts are present, signs and verifies its
 * content, and estimates a typing weight per language. Signing and verification hash plugin
 * filters through the static GetBinary overloads, which combine a filter's name, author and
 * version with the IL of its methods. Subclasses supply GetBinary() for the whole method.
 * CalcWeight feeds words from per-language word files through InputFilter into automata and uses
 * CountAutomaton to count key presses. It reuses one custom object, created on the first call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.model.word;
using static com.garvilin.WeatherTyping.model.word.Words;
using com.garvilin.WeatherTyping.plugin.input;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// 入力方式情報のリード専用クラス
    /// </summary>
    public abstract class InputMethod : INotifyPropertyChanged
    {
        /// <summary>
        /// Pairs a language tag with the word file used to measure that language and the base point
        /// that CalcWeight scales by the measured press count.
        /// </summary>
        private class WeightDatabase
        {
            public string Language { get; set; }
            public string Word { get; set; }
            public double BasePoint { get; set; }
        }

        // リストにしてプロパティからの固定ポイントを取り出せるようにする
        private List<WeightDatabase> _weightWords = new List<WeightDatabase> { 
            new WeightDatabase { Language = "en-US", Word = "word1en.xml", BasePoint = 22.9},
            new WeightDatabase { Language = "ja-JP", Word = "word4jp.xml", BasePoint = 21.1},
        };

        int _version;
        List<string> _language;

        /// <summary>
        /// インタフェースを実装
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        // 入力方式ファイルの相対パス
        public string Path { get; set; }

        // プロパティ情報を読み込んだか
        public bool IsLoaded { get; set; }

        public InputMethod()
        {
            IsLoaded = false; // プロパティ情報の読み込みは初期状態で行われていない
        }

        /// <summary>
        /// The setter stores the value and then raises PropertyChanged with the property name if
        /// anyone is subscribed. Name, Author, Language and Memo follow the same pattern.
        /// </summary>
        public int Version { get { return _version; }
            set
            {
                _version = value;
                if(PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Version"));
            }
        }

        private string _name = "";
        private string _author = "";
        private string _memo = "";
        /// <summary>
        /// Number of words fed through the input filter for each supported keyboard in CalcWeight.
        /// </summary>
        private const int WordCount = 250;

        public string Name { get { return _name; }
            set
            {
                _name = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public string Author { get { return _author; }
            set
            {
                _author = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Author"));
            }
        }

        /// <summary>
        /// For example, Author "a", Name "b" and Version 3 give "a:b:3". ID raises no notification
        /// of its own when its parts change.
        /// </summary>
        public string ID
        {
            get { return Author + ":" + Name + ":" + Version; }
        }

        public List<string> Language
        {
            get { return _language; }
            set
            {
                _language = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Language"));
            }
        }

        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Memo"));
            }
        }

        /// <summary>
        /// Text that CheckSignature verifies against GetBinary() using the author's public key.
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// Language tags mapped to weights. CalcWeight returns a dictionary of the same shape, with
        /// null for a language it could not measure.
        /// </summary>
        public Dictionary<string, double?> Weight { get; set; }

        /// <summary>
        /// Signs the binary that the subclass produces for the whole input method.
        /// </summary>
        public string Sign(Signature key)
        {
            return key.Sign(GetBinary());
        }

        public string SignKeyFilter(Signature key)
        {
            // Hashes the key filter and returns null instead of a signature when no binary is
            // produced.
            byte[] bin = GetBinary(KeyFilter);
            if(bin == null)
            {
                return null;
            }
            return key.Sign(bin);
        }

        public string SignInputFilter(Signature key)
        {
            byte[] bin = GetBinary(InputFilter);
            if (bin == null)
            {
                return null;
            }
            return key.Sign(bin);
        }

        /// <summary>
        /// Checks the parts in order and stops at the first missing one, logging which it is.
        /// Version 0 passes; only a negative version fails. Language and Weight must not be null,
        /// since Count() is called on both.
        /// </summary>
        public bool CheckInputMethod()
        {
            if (string.IsNullOrEmpty(Name))
            {
                LogWriter.Instance.Out("Loading InputMethod error. No Name.", LogWriter.LogLevel.ERROR);
                return false;
            }

            if (string.IsNullOrEmpty(Author))
            {
                LogWriter.Instance.Out("Loading InputMethod error. " + Name + ":No Author.", LogWriter.LogLevel.ERROR);
                return false;
            }

            if (Version < 0)
            {
                LogWriter.Instance.Out("Loading InputMethod error. " + Name + ":No Version.", LogWriter.LogLevel.ERROR);
                return false;
            }

            if (Language.Count() == 0)
            {
                LogWriter.Instance.Out("Loading InputMethod error. " + Name + ":No Language.", LogWriter.LogLevel.ERROR);
                return false;
            }

            if (Weight.Count() == 0)
            {
                LogWriter.Instance.Out("Loading InputMethod error. " + Name + ":No Weight.", LogWriter.LogLevel.ERROR);
                return false;
            }

            if (KeyFilter == null)
            {
                LogWriter.Instance.Out("Loading InputMethod error. " + Name + ":No KeyFilter.", LogWriter.LogLevel.ERROR);
                return false;
            }

            if (InputFilter == null)
            {
                LogWriter.Instance.Out("Loading InputMethod error. " + Name + ":No InputFilter.", LogWriter.LogLevel.ERROR);
                return false;
            }
			
            return true;
        }

        public bool CheckSignature()
        {
            Signature key = KnownSignature.GetPublicKey(Author);

            if (key == null)
            {
                LogWriter.Instance.Out("Loading InputMethod: Unknown Author:" + Author, LogWriter.LogLevel.ERROR);
                // With an unknown author, the result is simply the dev-mode flag of
                // InputMethodFactory.
                return InputMethodFactory.IsDevMode;
            }

            // In dev mode the signature is not verified at all, so any author with a known key
            // passes.
            if (!InputMethodFactory.IsDevMode && !key.Verify(GetBinary(), Signature))
            {
                LogWriter.Instance.Out("Loading InputMethod error. Invalid signature", LogWriter.LogLevel.ERROR);
                return false;
            }

            return true;
        }

        public string KeyFilterModule { get; set; }
        public string KeyFilterName { get; set; }

        public IKeyFilter KeyFilter { get; set; }

        public string InputFilterModule { get; set; }
        public string InputFilterName { get; set; }
        public List<List<KeyMap>> InputFilterKeyMaps { get; set; }

        public IInputFilter InputFilter { get; set; }

        /// <summary>
        /// Returns the SHA-256 hash of the filter's name, author and version, each followed by a
        /// space and UTF-8 encoded, then the IL bytes of the public methods declared directly on
        /// its runtime type. Inherited methods are left out.
        /// </summary>
        public static byte[] GetBinary(IKeyFilter keyFilter)
        {
            MemoryStream stream = new MemoryStream();

            // Add Metadata
            StringBuilder meta = new StringBuilder();
            meta.Append(keyFilter.Name + " ");
            meta.Append(keyFilter.Author + " ");
            meta.Append(keyFilter.Version + " ");
            byte[] metaBytes = Encoding.UTF8.GetBytes(meta.ToString());
            stream.Write(metaBytes, 0, metaBytes.Length);

            Type t = keyFilter.GetType();
            if (t != null)
            {
                // Sorting by name fixes the order in which method bodies are hashed, so the hash
                // does not depend on the order reflection returns them in.
                foreach (MethodInfo mi in t.GetMethods().Where(x => x.DeclaringType == t).OrderBy(x => x.Name).Select(x => x))
                {
                    byte[] buffer = mi.GetMethodBody().GetILAsByteArray(); 
                    stream.Write(buffer, 0, buffer.Length);
                }
            }
            stream.Flush();
            // Rewinds the stream so ComputeHash reads from the first byte.
            stream.Seek(0, SeekOrigin.Begin);

            SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();

            byte[] hash = sha256.ComputeHash(stream);
            sha256.Dispose();
            return hash;
        }

        /// <summary>
        /// Same hashing as the IKeyFilter overload, applied to an input filter.
        /// </summary>
        public static byte[] GetBinary(IInputFilter inputFilter)
        {
            MemoryStream stream = new MemoryStream();
            
            // Add Metadata
            StringBuilder meta = new StringBuilder();
            meta.Append(inputFilter.Name + " ");
            meta.Append(inputFilter.Author + " ");
            meta.Append(inputFilter.Version + " ");
            byte[] metaBytes = Encoding.UTF8.GetBytes(meta.ToString());
            stream.Write(metaBytes, 0, metaBytes.Length);

            Type t = inputFilter.GetType();
            if (t != null)
            {
                foreach (MethodInfo mi in t.GetMethods().Where(x => x.DeclaringType == t).OrderBy(x => x.Name).Select(x => x))
                {
                    byte[] buffer = mi.GetMethodBody().GetILAsByteArray(); 
                    stream.Write(buffer, 0, buffer.Length);
                }
            }
            stream.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();

            byte[] hash = sha256.ComputeHash(stream);
            sha256.Dispose();
            return hash;
        }

        public abstract byte[] GetBinary();

        public Dictionary<string, double?> CalcWeight()
        {
            Dictionary<string, double?> weight = new Dictionary<string, double?>();
            // The custom object is created on the first call and cached in _custom for every later
            // call.
            if (_custom == null)
            {
                _custom = InputFilter.CreateInputCustom();
                // It must derive from MarshalByRefObject. Otherwise the cache is cleared, so the
                // next call tries again, and an error is thrown.
                if (!(_custom is System.MarshalByRefObject))
                {
                    LogWriter.Instance.Out("Application: Plugin custom is not MarshalByRefObject[" + Name + "]", LogWriter.LogLevel.ERROR);
                    _custom = null;
                    throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorPluginSecurity"), Name));
                }
            }

            try
            {
                foreach (WeightDatabase db in _weightWords)
                {
                    // Only languages present both in _weightWords and in Language get an entry.
                    // Other languages are absent from the result.
                    if (Language.Contains(db.Language))
                    {
                        string filepath = System.IO.Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderWord"), db.Word);
                        // One word source per language is shared by all keyboards, so each
                        // keyboard draws its words through further NextWord calls on the same
                        // source.
                        WordSource wordSource = new WordSourceFactory().CreateWordSource(filepath, false);

                        int totalPushCount = 0;
                        int wordCount = 0;
                        bool isError = false;
                        foreach (InputKeyboard keyboard in InputFilter.SupportedKeyboard)
                        {
                            for(int i = 0; i < WordCount; i++)
                            {
                                Word word = wordSource.NextWord();
                                try
                                {
                                
                                    // 入力
                                
                                    InputAutomaton root = InputFilter.ToAutomaton(word.Hira, keyboard);
                                    if (root == null)
                                    {
                                        LogWriter.Instance.Out("Cannot calculate weight. InputFilter does not work.", LogWriter.LogLevel.ERROR);
                                        isError = true;
                                        // break leaves only this keyboard's word loop. The
                                        // remaining keyboards are still measured, but isError
                                        // makes the language's result null.
                                        break;
                                    }

                                

                                    int count = CountAutomaton(root, _custom);
                                    if (count == 0)
                                    {
                                        LogWriter.Instance.Out("Cannot calculate weight. InputFilter does not work.", LogWriter.LogLevel.ERROR);
                                        isError = true;
                                        break;
                                    }

                                    totalPushCount += count;

                                    // Clears InputAutomaton's static state before the next word is
                                    // converted.
                                    InputAutomaton.Clear();
                                }
                                catch (System.Security.SecurityException se)
                                {
                                    LogWriter.Instance.Out("Security error:" + se.Message, LogWriter.LogLevel.ERROR);
                                    LogWriter.Instance.StackTrace(se);
                                    // A security error aborts the whole calculation, while other
                                    // errors only mark the current language as failed.
                                    throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorPluginSecurity"), Name) + "\n" + se.Message);
                                }
                                catch (System.Exception e)
                                {
                                    LogWriter.Instance.Out("Calc weight error:" + e.Message, LogWriter.LogLevel.ERROR);
                                    LogWriter.Instance.StackTrace(e);
                                    isError = true;
                                    break;
                                }
                            }
                            // Added even when the word loop stopped early, since that case ends as
                            // null anyway.
                            wordCount += WordCount;

                        }
                        if (!isError)
                        {
                            // Rounds to one decimal. With one keyboard, wordCount is 250. If those
                            // words took 1000 presses and BasePoint is 22.9, then 10*250*22.9/1000
                            // = 57.25; adding 0.5 gives 57.75, which floors to 57, giving 5.7.
                            weight[db.Language] = Math.Floor(10 * wordCount * db.BasePoint / totalPushCount + 0.5) / 10;
                        }
                        else
                        {
                            weight[db.Language] = null;
                        }

                    }
                }
            }
            catch (System.Exception e)
            {
                LogWriter.Instance.Out("InputMethod[" + ID + "]", LogWriter.LogLevel.ERROR);
                LogWriter.Instance.Out("Calc weight error:" + e.Message, LogWriter.LogLevel.ERROR);
                LogWriter.Instance.StackTrace(e);
                // Logs the method's ID with the error, then rethrows it to the caller.
                throw e;
            }

            return weight;
        }

        private IInputCustom _custom = null;

        /// <summary>
        /// Walks from root until an accepting state. At each state it takes the last connection
        /// whose flags custom reports as set, or else the first connection, and counts one input
        /// per step. A root that already accepts yields 0, which CalcWeight treats as failure.
        /// </summary>
        public int CountAutomaton(InputAutomaton root, IInputCustom custom)
        {

            int count = 0;
            InputAutomaton now = root;
            while (!now.IsAccept())
            {
                KeyValuePair<int, InputAutomaton.Connect>? selected = null;
                foreach (KeyValuePair<int, InputAutomaton.Connect> connect in now.GetConnect())
                {
                    if (custom.IsSet(connect.Value.Flags))
                    {
                        selected = connect;
                    }
                }
                if (selected == null)
                {
                    // First throws if a non-accepting state has no connections.
                    selected = now.GetConnect().First();
                }
                int code = selected.Value.Key;
                bool isWait = false;
                now = now.Input(code, out isWait);
                count++;
            }
            return count;
        }

    }
}
