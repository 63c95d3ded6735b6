/*
 * Keeps one shared, observable list of input keyboards in step with the keyboard files installed
 * under the writable data folder, and loads a keyboard's full contents only when asked. Init adds
 * metadata-only entries for newly listed files and drops entries whose files are gone. LoadContent
 * later fills in one entry and marks it loaded once its signature passes. Both go through
 * CreateInputKeyboard, which parses the file as XML and hands the result to a reader. Find looks
 * an entry up by its author:name:version ID.
 */
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using System.Collections.ObjectModel;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.Common.Security;
using System;
using System.IO;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// 入力キーボードファクトリ。入力キーボードファイル一覧を保持する。
    /// </summary>
    class InputKeyboardFactory
    {
        /// <summary>
        /// When true, LoadContent sets IsLoaded without calling CheckSignature.
        /// </summary>
        public static bool IsDevMode = false;


        /// <summary>
        /// Observable, so each Add and Remove in Init raises a change notification. The static
        /// constructor creates the list empty, which lets Init be called repeatedly and apply only
        /// the differences.
        /// </summary>
        public static ObservableCollection<InputKeyboardImpl> InputKeyboards { get; set; }

        static InputKeyboardFactory()
        {
            InputKeyboards = new ObservableCollection<InputKeyboardImpl>();
        }

        /// <summary>
        /// 今あるファイルを読み込み、現状と差分があるなら更新する
        /// </summary>
        public static void Init()
        {
            try
            {
                List<string> paths = new List<string>();
                List<int> displayIndexs = new List<int>();
                // Fills paths with file names relative to the keyboard folder and displayIndexs
                // with positions in paths. Only those positions are added below, while removal
                // checks against every entry in paths.
                InputKeyboardLocal.GetInputKeyboardList(paths, displayIndexs);

                // Snapshot of the paths held before this call, so the list can be changed while it
                // is compared against its earlier state.
                List<string> oldList = new List<string>();
                foreach(InputKeyboardImpl keyboard in InputKeyboards)
                {
                    oldList.Add(keyboard.Path);
                }

                // インストールされているキーボードを一覧に追加
                foreach (int i in displayIndexs)
                {
                    string fullpath = Path.Combine(PathManager.GetWritePath(),
                        ResourceManager.Instance.GetString("FolderInputMethod"),
                        paths[i]);
                    // Paths compare case-insensitively, so an entry already held under a
                    // differently cased path is not added twice.
                    if (oldList.Where(x => string.Compare(x, fullpath, true) == 0).Count() == 0)
                    {
                        // Only metadata is read here (onlyMeta true). A result that is not an
                        // InputKeyboardLocal is skipped.
                        InputKeyboardLocal keyboard = CreateInputKeyboard(fullpath, true) as InputKeyboardLocal;
                        if (keyboard != null)
                        {
                            InputKeyboards.Add(keyboard);
                        }
                    }
                }
                // 一覧にあってディレクトリに無いキーボードを一覧から削除
                foreach (string inputkeyboard in oldList)
                {
                    if (paths.Where(x => string.Compare(Path.Combine(PathManager.GetWritePath(),
                        ResourceManager.Instance.GetString("FolderInputMethod"),
                        x), inputkeyboard, true) == 0).Count() == 0)
                    {
                        // The entries of oldList were copied from Path, so an exact match exists
                        // and First finds it.
                        InputKeyboardImpl keyboard = InputKeyboards.Where(x => x.Path == inputkeyboard).First();
                        InputKeyboards.Remove(keyboard);
                    }
                }
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("Can't read keyboard:" + PathManager.GetWritePath(), LogWriter.LogLevel.ERROR);
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);
                LogWriter.Instance.StackTrace(e);
                // The error is logged with the folder and rethrown. Entries added or removed
                // before the failure stay in the list.
                throw;
            }
        }

        /// <summary>
        /// キーボードの情報を読み込む
        /// </summary>
        /// <param name="keyboard"></param>
        public static void LoadContent(InputKeyboardImpl keyboard)
        {
            // Returns at once for a loaded keyboard, so repeated calls do not read the file again.
            if (keyboard.IsLoaded) return;

            // Reads the full file (onlyMeta false) and passes this keyboard to the reader. The
            // returned instance is not used here.
            CreateInputKeyboard(keyboard.Path, false, keyboard);

            // 署名チェック
            if (!IsDevMode && !keyboard.CheckSignature())
            {
                LogWriter.Instance.Out("Invalid signature Keyboard:" + keyboard.Name, LogWriter.LogLevel.ERROR);
                // IsLoaded stays false after a failed check, so a later call reads the file and
                // checks again.
                return;
            }

            keyboard.IsLoaded = true;
        }

        private static InputKeyboardImpl CreateInputKeyboard(string path, bool onlyMeta, InputKeyboardImpl oldInputKeyboard = null)
        {
            try
            {
                IInputKeyboardReader reader = null;
                using (Stream stream = new com.garvilin.Common.IO.File(path).GetInputStream())
                {
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    // The whole document is parsed into memory before the stream is disposed, so
                    // Read works only on the parsed XML.
                    reader = new InputKeyboardLocalReader(XElement.Load(stream));
                }

                InputKeyboardImpl inputKeyboard = reader.Read(onlyMeta, oldInputKeyboard);
                // Path is set to the full path given, which is the value Init compares against.
                inputKeyboard.Path = path;

                return inputKeyboard;
            }
            catch (System.IO.IOException ioe)
            {
                LogWriter.Instance.Out(ioe.Message, LogWriter.LogLevel.ERROR);
                throw ioe;
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);
                // Any failure other than an IOException, including malformed XML, reaches the
                // caller as the localized corrupt-keyboard message. The original message goes only
                // to the log.
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputKeyboardCorrupt") + 0);
            }
        }


        public static InputKeyboardImpl Find(string author, string name, int version)
        {
            InputKeyboardImpl inputKeyboard = null;
            IEnumerable<InputKeyboardImpl> list = InputKeyboards.Where(x => x.ID == author + ":" + name + ":" + version);
            // Returns null both when no keyboard has the ID and when more than one does.
            if (list.Count() == 1)
            {
                inputKeyboard = list.First();
            }
            return inputKeyboard;
        }
    }
}
