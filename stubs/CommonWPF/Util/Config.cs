// Stand-in for the maker's library (com.garvilin.Common.Util.Config): a section/key/value store
// of the user's settings, read and written by ConfigReaderXML and ConfigWriterXML.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace com.garvilin.Common.Util
{
	public class Config
	{
		/// <summary>
		/// セクション → (キー → 値)
		/// </summary>
		internal Dictionary<string, Dictionary<string, string>> Sections { get; } = new Dictionary<string, Dictionary<string, string>>();

		public string GetString(string section, string key, string defaultValue)
		{
			Dictionary<string, string> items;
			string value;
			if (Sections.TryGetValue(section, out items) && items.TryGetValue(key, out value))
				return value;
			return defaultValue;
		}

		public void SetString(string section, string key, string value)
		{
			Dictionary<string, string> items;
			if (!Sections.TryGetValue(section, out items))
			{
				items = new Dictionary<string, string>();
				Sections[section] = items;
			}
			items[key] = value ?? "";
		}

		public void Remove(string section, string key)
		{
			Dictionary<string, string> items;
			if (Sections.TryGetValue(section, out items))
				items.Remove(key);
		}

		public string GetPassword(string section, string key, string defaultValue)
		{
			return GetString(section, key, defaultValue);
		}

		public void SetPassword(string section, string key, string value)
		{
			SetString(section, key, value);
		}

		public bool GetBool(string section, string key, bool defaultValue)
		{
			bool result;
			return bool.TryParse(GetString(section, key, null), out result) ? result : defaultValue;
		}

		public void SetBool(string section, string key, bool value)
		{
			SetString(section, key, value.ToString());
		}

		public int GetInt(string section, string key, int defaultValue)
		{
			int result;
			return int.TryParse(GetString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public void SetInt(string section, string key, int value)
		{
			SetString(section, key, value.ToString(CultureInfo.InvariantCulture));
		}

		public double GetDouble(string section, string key, double defaultValue)
		{
			double result;
			return double.TryParse(GetString(section, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public void SetDouble(string section, string key, double value)
		{
			SetString(section, key, value.ToString("R", CultureInfo.InvariantCulture));
		}
	}
}
