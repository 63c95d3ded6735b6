/*
 * Serializes an InputKeyboardLocal to XML through the output stream of the file given at
 * construction. The root carries the format version attribute, the metadata, a signature computed
 * from the passed key, and the key lines with their key tops. Key tops whose code is None are left
 * out, and sizes are written with one decimal place.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;

using com.garvilin.Common.Log;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.model.input
{
    public class InputKeyboardLocalWriter : IInputKeyboardWriter
    {
        /// <summary>
        /// Written to the root Version attribute; it has the same value as the highest version the
        /// keyboard reader accepts.
        /// </summary>
        static readonly int xml_version = 1;
        private com.garvilin.Common.IO.File _file;

        public InputKeyboardLocalWriter(com.garvilin.Common.IO.File file)
        {
            _file = file;
        }

        public void Write(InputKeyboardImpl inputKeyboard, Signature key)
        {
            var keyboard = inputKeyboard as InputKeyboardLocal;

        
            try
            {
                using (var stream = _file.GetOutputStream())
                {
                    // The signature is computed from the key at write time, not copied from the
                    // Signature field. Sizes are floored to one decimal and printed with the
                    // invariant culture, so a width of 1.27 is stored as "1.2" with a period on
                    // any locale.
                    var document = new XDocument
                    (
                        new XDeclaration("1.0", "UTF-8", "yes"),

                        new XElement("InputKeyboard",

                            new XAttribute("Version", xml_version),
                            new XElement("Version", keyboard.Version),
                            new XElement("Name", keyboard.Name),
                            new XElement("Author", keyboard.Author),
                            new XElement("Memo", keyboard.Memo),
                            new XElement("Signature", keyboard.Sign(key)),

                            new XElement("KeyBoard",
                                from line in keyboard.KeyLines
                                select new XElement("KeyLine",
                                    from keyTop in  line.KeyTops.Where(x => (x.KeyCode != WTKeyCode.None))
                                    select new XElement("KeyTop",
                                        new XElement("KeyCode", keyTop.KeyCode),
                                        new XElement("Margin", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", Math.Floor(keyTop.Margin*10)/10)),
                                        new XElement("Width", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", Math.Floor(keyTop.Width*10)/10)),
                                        new XElement("Height", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", Math.Floor(keyTop.Height*10)/10)),
                                        new XElement("IsHome", keyTop.IsHome)
                                        )
                                    )
                                )
                            )
                        );

                    // Save runs inside the using block, so the stream is disposed when it finishes
                    // or throws.
                    document.Save(stream);
                }
            }
            catch (IOException ex)
            {
                LogWriter.Instance.Out(ex.Message, LogWriter.LogLevel.ERROR);
                // Only IOException is caught and rewrapped with the keyboard name; other
                // exceptions from building the document pass through unchanged.
                throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorPluginLoad"), inputKeyboard.Name, ex.Message));
            }
        }

    }
}
