/*
 * Turns an already parsed XML root into an InputKeyboardLocal, reusing the object passed in when
 * it is one, so a metadata-only read can later be completed in place. Read first rejects documents
 * whose format version attribute is newer than this reader knows. It then fills the metadata
 * fields and, on a full read, builds the key lines and key tops and links each key top back to its
 * line.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Diagnostics;

using com.garvilin.Common.Log;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.plugin.helper;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputKeyboardLocalReader : IInputKeyboardReader
    {
        /// <summary>
        /// Highest format version accepted; a root Version attribute above it makes Read throw, and
        /// a missing attribute counts as 1.
        /// </summary>
        static readonly int xml_version = 1;

        private XElement _root;

        public InputKeyboardLocalReader(XElement root)
        {
            _root = root;
        }

        // onlyMetaだと、基本情報の読み込みのみを行う
        public InputKeyboardImpl Read(bool onlyMeta, InputKeyboardImpl oldInputKeyboard)
        {
            // Reusing the earlier object makes a full read fill the same instance the caller
            // already holds; null or any other type gets a fresh instance.
            var inputKeyboard = oldInputKeyboard as InputKeyboardLocal;
            if (inputKeyboard == null)
            {
                inputKeyboard = new InputKeyboardLocal();
            }

            // Version identify
            var version = _root.Attribute("Version") != null ? (int)_root.Attribute("Version") : 1;
            // Version Check
            if (version > xml_version)
            {
                LogWriter.Instance.Out("Loading InputKeyboard error. version[" + version + "]", LogWriter.LogLevel.ERROR);
                throw new IOException(ResourceManager.Instance.GetString("ErrorInputKeyboardNew"));
            }

            // The Version element is the keyboard's own version, separate from the format
            // attribute checked above; a missing element gives 1, and missing text fields give an
            // empty string.
            inputKeyboard.Version = (_root.Element("Version") != null) ? (int)_root.Element("Version") : 1;
            inputKeyboard.Name = (string)_root.Element("Name") ?? "";
            inputKeyboard.Author = (string)_root.Element("Author") ?? "";
            inputKeyboard.Memo = (string)_root.Element("Memo") ?? "";
            inputKeyboard.Signature = (string)_root.Element("Signature") ?? "";

            // 基本情報読み込み部門
            // 署名情報がおかしくても読み込ませる
            if (onlyMeta)
            {
                // The layout is not touched here, so KeyLines keeps whatever the passed-in object
                // already held.
                return inputKeyboard;
            }

            try
            {
                inputKeyboard.KeyLines = new ObservableCollection<InputKeyboardImpl.KeyLine>
              (
                  from keyLine in _root.Element("KeyBoard").Elements("KeyLine")
                  select new InputKeyboardImpl.KeyLine
                  {
                      KeyTops = new ObservableCollection<InputKeyboardImpl.KeyTop>
                     (
                         from keyTop in keyLine.Elements("KeyTop")
                         select new InputKeyboardImpl.KeyTop
                         {
                             // Margin defaults to 0 and Width and Height to 1, but KeyCode has no
                             // default: a missing or unknown name makes Enum.Parse throw and fails
                             // the whole read.
                             Margin = (keyTop.Element("Margin") != null) ? (double)keyTop.Element("Margin") : 0,
                             Width = (keyTop.Element("Width") != null) ? (double)keyTop.Element("Width") : 1,
                             Height = (keyTop.Element("Height") != null) ? (double)keyTop.Element("Height") : 1,
                             KeyCode = (WTKeyCode)Enum.Parse(typeof(WTKeyCode), (string)keyTop.Element("KeyCode")),
                             IsHome = (keyTop.Element("IsHome") != null) ? (bool)keyTop.Element("IsHome") : false
                         }
                     )
                  }
              );

                // 各キーに所属する行を親として設定する
                foreach (var keyLine in inputKeyboard.KeyLines)
                {
                    foreach (var keyTop in keyLine.KeyTops)
                    {
                        // Parent is set in a second pass because the query initializer cannot
                        // refer to the KeyLine it is still building.
                        keyTop.Parent = keyLine;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogWriter.Instance.Out("Loading InputKeyboard error. " + ex.Message, LogWriter.LogLevel.ERROR);
                LogWriter.Instance.StackTrace(ex);
                // Every failure in the layout, including a missing KeyBoard element or a bad key
                // code, reaches the caller as a general Exception whose text is built from the
                // ErrorPluginLoad resource, the keyboard name and the cause.
                throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorPluginLoad"), inputKeyboard.Name, ex.Message));
            }
            return inputKeyboard;
        }

    }
}
