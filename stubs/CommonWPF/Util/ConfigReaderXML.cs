// Stand-in for the maker's library (com.garvilin.Common.Util.ConfigReaderXML): reads into a Config
// the XML that ConfigWriterXML writes.
using System.IO;
using System.Xml.Linq;

namespace com.garvilin.Common.Util
{
	public class ConfigReaderXML
	{
		public void Read(Config config, TextReader input)
		{
			XDocument document = XDocument.Load(input);
			foreach (XElement section in document.Root.Elements("Section"))
			{
				string name = (string)section.Attribute("Name");
				foreach (XElement item in section.Elements("Item"))
				{
					config.SetString(name, (string)item.Attribute("Key"), (string)item.Attribute("Value"));
				}
			}
		}
	}
}
