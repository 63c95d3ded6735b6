// Stand-in for the maker's library (com.garvilin.Common.Util.ConfigWriterXML): writes a Config as XML.
// Sections and keys are attribute values, so they may hold spaces, colons and any character.
using System.IO;
using System.Xml;

namespace com.garvilin.Common.Util
{
	public class ConfigWriterXML
	{
		public void Write(Config config, TextWriter output)
		{
			using (XmlWriter writer = XmlWriter.Create(output, new XmlWriterSettings() { Indent = true }))
			{
				writer.WriteStartElement("Config");
				foreach (var section in config.Sections)
				{
					writer.WriteStartElement("Section");
					writer.WriteAttributeString("Name", section.Key);
					foreach (var item in section.Value)
					{
						writer.WriteStartElement("Item");
						writer.WriteAttributeString("Key", item.Key);
						writer.WriteAttributeString("Value", item.Value);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}
	}
}
