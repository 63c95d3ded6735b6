/*
 * Turns a parsed input-method XML root into an InputMethodLocal, reusing the passed object when it
 * is one, so a metadata-only read can later be completed on the same instance. It rejects format
 * versions newer than it knows and reads name, author, languages, memo, signature and per-language
 * weights. A full read also takes the module and class names of the key filter and input filter,
 * plus the key map planes.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Diagnostics;

using com.garvilin.Common.Log;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.plugin.helper;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputMethodLocalReader : IInputMethodReader
    {
        /// <summary>
        /// Highest format version accepted; a missing root Version attribute counts as 1.
        /// </summary>
        static readonly int xml_version = 1;

        private XElement _root;

        public InputMethodLocalReader( XElement root )
        {
            _root = root;
        }

        // onlyMetaだと、基本情報の読み込みのみを行う
        public InputMethod Read(bool onlyMeta, InputMethod oldInputMethod)
        {
            var inputMethod = oldInputMethod as InputMethodLocal;
            if (inputMethod == null)
            {
                inputMethod = new InputMethodLocal();
            }

            // Version identify
            var version = _root.Attribute("Version") != null ? (int)_root.Attribute("Version") : 1;
            // Version Check
            if (version > xml_version)
			{
                LogWriter.Instance.Out("Loading InputMethod error. version[" + version + "]", LogWriter.LogLevel.ERROR);
                throw new IOException(ResourceManager.Instance.GetString("ErrorInputMethodNew"));
			}

			inputMethod.Version = (_root.Element("Version") != null)? (int)_root.Element("Version") : 1;
			inputMethod.Name = (string)_root.Element("Name") ?? "";
			inputMethod.Author = (string)_root.Element("Author") ?? "";
			// Language is split on commas with empty entries dropped and no trimming, so "ja,,en"
			// gives ja and en, "ja, en" gives "ja" and " en", and a missing element gives an empty
			// list.
			inputMethod.Language = ((string)_root.Element("Language") ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			inputMethod.Memo = (string)_root.Element("Memo") ?? "";
			inputMethod.Signature = (string)_root.Element("Signature") ?? "";
			// Each Weight element maps its Language attribute, or an empty string when absent, to
			// its numeric text, or to null when the text is empty. Two elements with the same
			// language make ToDictionary throw before the try block, so that error reaches the
			// caller unwrapped.
			inputMethod.Weight = _root.Elements("Weight").Select(weight =>
			{
				var language = (string)weight.Attribute("Language");
				if (language == null)
				{
					language = "";
				}
				return new
					{
						Language = language,
						Weight = (((string)weight).Equals("") ? null : (double?)weight)
					};
			}).ToDictionary(x => x.Language, x => x.Weight);

            // 基本情報読み込み部門
            // 署名情報がおかしくても読み込ませる
            if (onlyMeta)
            {
                return inputMethod;
            }

            try
            {
                // 入力方式識別モジュールの読み込み
                var keyFilter = _root.Element("KeyFilter");
                // When KeyFilter or InputFilter is absent, the module and class fields keep their
                // previous values, which are null on a fresh object.
                if (keyFilter != null)
                {
                    inputMethod.KeyFilterModule = (string)keyFilter.Element("Module");
                    inputMethod.KeyFilterName = (string)keyFilter.Element("Name");
                }

                // 入力方式モジュールの読み込み
                var inputFilter = _root.Element("InputFilter");
                if (inputFilter != null)
                {
                    inputMethod.InputFilterModule = (string)inputFilter.Element("Module");
                    inputMethod.InputFilterName = (string)inputFilter.Element("Name");
                }

                // キーマップ格納
                // 読み込み
                inputMethod.InputFilterKeyMaps =
                    (from plane in _root.Element("KeyMaps").Elements("Plane")
                     select
                         (from keyMap in plane.Elements("KeyMap")
                          select new KeyMap
                          {
                              // KeyMaps is required, and each Plane becomes a list of key maps in
                              // document order. PhysicalKeyCode is a comma-separated list of key
                              // code names that CombineKeys merges into one value, and
                              // VirtualKeyCode contributes only its first character, so empty or
                              // missing text throws.
                              PhysicalKey = KeyCodeHelper.CombineKeys(((string)keyMap.Element("PhysicalKeyCode")).Split(',').Select(x => (WTKeyCode)Enum.Parse(typeof(WTKeyCode), x))),
                              VirtualKey = ((string)keyMap.Element("VirtualKeyCode")).ToCharArray()[0]
                          }
                         ).ToList()
                     ).ToList();
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Out("Loading InputMethod error. " + ex.Message, LogWriter.LogLevel.ERROR);
                LogWriter.Instance.StackTrace(ex);
                // Failures in the filter and key map section are rethrown as a general Exception
                // carrying the method name and the cause.
                throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorPluginLoad"), inputMethod.Name, ex.Message));
            }
            return inputMethod;
        }

    }
}
