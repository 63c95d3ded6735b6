/*
 * Serializes a local input method to XML in the file given at construction. It refreshes the
 * method's weights, builds the whole document in memory, and then saves it to the file's output
 * stream. IO failures are logged and rethrown as a general exception with a localized message;
 * other exceptions pass through unchanged.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping.plugin;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;
using System;
using System.IO;
using System.Linq;
using File = com.garvilin.Common.IO.File;
namespace com.garvilin.WeatherTyping.model.input
{
	public class InputMethodLocalWriter : IInputMethodWriter
	{
		/// <summary>
		/// Format version of the XML layout, written as the root Version attribute and kept apart
		/// from the method's own Version element.
		/// </summary>
		private static int xml_version = 1;

		private File _file;

		public InputMethodLocalWriter(File file)
		{
			_file = file;
		}

		public void Write(InputMethod inputMethod, Signature key)
		{
			InputMethodLocal method = inputMethod as InputMethodLocal;

			try
			{
				// Weights are recalculated first so the Weight elements written below match the
				// method's current data.
				method.Weight = method.CalcWeight();

				using(Stream stream = _file.GetOutputStream())
				{

					XDocument xdoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));

					PluginLoader.GetAssembly(method.KeyFilter.GetType().FullName);
					PluginLoader.GetAssembly(method.InputFilter.GetType().FullName);

					// Each weight becomes a Weight element keyed by language, with one decimal in
					// invariant culture (12.34 gives "12.3") or empty text when it has no value.
					// Key maps nest as Plane then KeyMap, with physical codes joined by commas and
					// the virtual key written as a character.
					xdoc.Add(new XElement("InputMethod",
						new XAttribute("Version", xml_version),
						new XElement("Version", method.Version),
						new XElement("Name", method.Name),
						new XElement("Author", method.Author),
						new XElement("Language", String.Join(",", method.Language)),
						new XElement("Memo", method.Memo),

						method.Weight.Select(x => new XElement("Weight",
							new XAttribute("Language", x.Key),
							x.Value.HasValue ? String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", x.Value): "")),																
						new XElement("Signature", method.Sign(key)),
						new XElement("KeyFilter",
							new XElement("Module", method.KeyFilterModule),
							new XElement("Name", method.KeyFilterName)),
						new XElement("InputFilter",
                        	new XElement("Module", method.InputFilterModule),
							new XElement("Name", method.InputFilterName)),
						new XElement("KeyMaps", method.InputFilter.KeyMaps.Select(plane => new XElement("Plane",
							plane.Select(keymap => new XElement("KeyMap", 
								new XElement("PhysicalKeyCode", String.Join(",", KeyCodeHelper.SplitKeys(keymap.PhysicalKey))),
								new XElement("VirtualKeyCode", (char)keymap.VirtualKey))))))));

                    xdoc.Save(stream);
				}

			}
			catch (IOException e)
			{
				LogWriter.Instance.Out(e.Message, LogWriter.LogLevel.ERROR);

				throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorPluginLoad"),	inputMethod.Name, e.Message));
			}							
		}
	}
}
