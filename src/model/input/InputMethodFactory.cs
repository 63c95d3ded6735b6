/*
 * Keeps the shared, static list of input methods found in the input-method folder and loads their
 * plugin filters on demand. Init registers each plugin file in DllInfos, adds methods for
 * definition files not yet listed by reading only their metadata, and drops listed methods whose
 * file is gone. LoadContent later completes the full read into the same object, records hashes of
 * the two plugin files it names, and creates the key filter and input filter from them. Unless
 * IsDevMode is set, it then clears both filters if the signature check fails. Find and LoadContent
 * work on the list Init fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.input
{
    class InputMethodFactory
    {
        /// <summary>
        /// Per-plugin-file record keyed by full path; Hash starts null and is filled the first time
        /// a method naming that file is loaded.
        /// </summary>
        public class DllInfo
        {
            public string Hash { get; set; }
            public bool IsUsed { get; set; }
        }

        /// <summary>
        /// When true, LoadContent keeps the filters even if the signature check fails.
        /// </summary>
        public static bool IsDevMode = false;
        public static ObservableCollection<InputMethod> InputMethods
        {
            get;
            set;
        }
        public static Dictionary<string, DllInfo> DllInfos
        {
            get;
            set;
        }

        static InputMethodFactory()
        {
            InputMethods = new ObservableCollection<InputMethod>();
            DllInfos = new Dictionary<string, DllInfo>();
        }

        public static void Init()
        {
            // PluginLoader is initialized with the title resource and the same folder the plugin
            // files are listed from below.
            PluginLoader.Init( ResourceManager.Instance.GetString("Title"), Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod")));

            // 辞書登録
            foreach (var path in Directory.GetFiles(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod")), "*." + ResourceManager.Instance.GetString("PluginExt")))
            {
                // Repeated Init calls keep existing entries, so hashes computed earlier survive.
                if (!DllInfos.ContainsKey(path))
                {
                    DllInfos.Add(path, new DllInfo(){ Hash = null, IsUsed = false});
                }
            }


            // 新規をリストに加える
            var filenames = new List<string>();
            var indexMap  = new List<int>();
            // indexMap holds indexes into filenames in the sorter's order, so new methods are
            // appended in that order.
            InputMethodLocal.GetInputMethodList(filenames, indexMap);

            var nowInputMethodPaths = new List<string>();
            foreach (var inputMethod in InputMethods)
            {
                nowInputMethodPaths.Add(inputMethod.Path);
            }
            foreach (int i in indexMap)
            {
                var newPath = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"), filenames[i]);
                // Paths are compared ignoring case, so a method already listed under different
                // casing is not added twice.
                if (nowInputMethodPaths.Where(x=> (string.Compare(x, newPath, true) == 0)).Count() == 0)
                {
                    try
                    {
                        // Only metadata is read here; filters and key maps wait for LoadContent. A
                        // file that fails to read is skipped, and Init carries on with the rest.
                        var newInputMethod = CreateInputMethod(newPath, true) as InputMethodLocal;
                        if (newInputMethod != null)
                        {
                            InputMethods.Add(newInputMethod);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // 無くなったものを除去
            foreach (var nowInputMethodPath in nowInputMethodPaths)
            {
                // A listed method is removed when no current file name, combined with the folder,
                // matches its path ignoring case.
                if (filenames.Where(x =>
                {
                    return  (string.Compare(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"), x), nowInputMethodPath, true) == 0);
                }).Count() == 0)
                {
                    // 配布されていない
                    var removeInputMethod = InputMethods.Where(x => x.Path == nowInputMethodPath).First();
                    InputMethods.Remove(removeInputMethod);
                }
            }
        }
        
        public static void LoadContent(InputMethod inputMethod)
        {
            // A method whose load failed keeps IsLoaded false, so each later call repeats the
            // whole sequence.
            if (inputMethod.IsLoaded)
            {
                return;
            }

            // Passing the method as the old object makes the reader fill the instance held in
            // InputMethods rather than return a new one.
            CreateInputMethod(inputMethod.Path, false, inputMethod);

            var hash = new FileHash();
            var path = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"), inputMethod.KeyFilterModule + "." + ResourceManager.Instance.GetString("PluginExt"));
            // The module name plus "." and the PluginExt resource, under the folder, must be a key
            // Init registered, so a plugin file added after the last Init is treated as missing.
            if (DllInfos.ContainsKey(path))
            {
                if (DllInfos[path].Hash == null)
                {
                    // The hash is computed once per file and then kept for every method that names
                    // the same file.
                    DllInfos[path].Hash = hash.GetHash(new com.garvilin.Common.IO.File(path));
                }
            }
            else
            {
                // モジュールなし
                inputMethod.KeyFilter = null;
                LogWriter.Instance.Out("No plugin module: " + path, LogWriter.LogLevel.ERROR);
                return;
            }

            path = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"), inputMethod.InputFilterModule + "." + ResourceManager.Instance.GetString("PluginExt"));
            if (DllInfos.ContainsKey(path))
            {
                if (DllInfos[path].Hash == null)
                {
                    DllInfos[path].Hash = hash.GetHash(new com.garvilin.Common.IO.File(path));
                }
            }
            else
            {
                // モジュールなし
                inputMethod.InputFilter = null;
                LogWriter.Instance.Out("No plugin module: " + path, LogWriter.LogLevel.ERROR);
                // Returning here leaves IsLoaded false, so a later call tries again.
                return;
            }

            // モジュール作成
            inputMethod.KeyFilter = (IKeyFilter)PluginLoader.LoadPlugin(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"), inputMethod.KeyFilterModule + "." + ResourceManager.Instance.GetString("PluginExt")), "com.garvilin.WeatherTyping.plugin.input.IKeyFilter", inputMethod.KeyFilterName, true);
            if (inputMethod.KeyFilter != null)
            {
                inputMethod.KeyFilter.InputMethodInfo(inputMethod.Author, inputMethod.Name, inputMethod.Version);
            }

            // モジュール作成
            inputMethod.InputFilter = (IInputFilter)PluginLoader.LoadPlugin(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderInputMethod"), inputMethod.InputFilterModule + "." + ResourceManager.Instance.GetString("PluginExt")), "com.garvilin.WeatherTyping.plugin.input.IInputFilter", inputMethod.InputFilterName, true);
            if (inputMethod.InputFilter != null)
            {
                // Key maps must be assigned before InitKeyMap runs, because that call is the step
                // that sets up the filter's key mapping.
                inputMethod.InputFilter.KeyMaps = inputMethod.InputFilterKeyMaps;
                inputMethod.InputFilter.InputMethodInfo(inputMethod.Author, inputMethod.Name, inputMethod.Version);
                inputMethod.InputFilter.InitKeyMap();
            }

            // 署名チェック
            if (!IsDevMode)
            {
                // On failure both filters are cleared and IsLoaded stays false, so the method is
                // retried on the next call.
                if (!inputMethod.CheckSignature())
                {
                    LogWriter.Instance.Out("Invalid signature InputMethod:" + inputMethod.Name, LogWriter.LogLevel.ERROR);
                    inputMethod.KeyFilter = null;
                    inputMethod.InputFilter = null;
                    return;
                }
            }

            // ロードフラグセット
            inputMethod.IsLoaded = true;
        }

        private static InputMethod CreateInputMethod(string path, bool onlyMeta, InputMethod oldInputMethod = null)
        {
            try
            {
                IInputMethodReader reader = null;
                using (System.IO.Stream stream = new com.garvilin.Common.IO.File(path).GetInputStream())
                {
                    // PreserveWhitespace keeps whitespace-only element text, which would otherwise
                    // be dropped, so a value such as a VirtualKeyCode made of a single space
                    // survives parsing.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    reader = new InputMethodLocalReader(System.Xml.Linq.XElement.Load(stream, System.Xml.Linq.LoadOptions.PreserveWhitespace));
                }
                var inputMethod = reader.Read(onlyMeta, oldInputMethod);
                // Path is set here because the reader sees only the XML, not the file it came
                // from.
                inputMethod.Path = path;
                return inputMethod;
            }
            catch (System.IO.IOException ex)
            {
                LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.ERROR);
                // IOException, including the reader's too-new-version error, is passed on
                // unchanged; any other failure becomes the corrupt-file message with "0" appended.
                throw ex;
            }
            catch (System.Exception ex)
            {
                LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.ERROR);
                throw new Exception(ResourceManager.Instance.GetString("ErrorInputMethodCorrupt") + "0");
            }
        }

        public static InputMethod Find(string author, string name, int version)
        {
            InputMethod inputMethod = null;
            // ID is compared with author, name and version joined by colons, for example "a:b:2".
            // No match, or more than one, returns null.
            var selected = InputMethods.Where(x => (x.ID == author + ":" + name + ":" + version));
            if (selected.Count() == 1)
            {
                inputMethod = selected.First();
            }
            return inputMethod;
        }
    }
}
