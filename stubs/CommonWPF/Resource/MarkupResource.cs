// Stand-in for the maker's library (CommonWPF): XAML access to the resource strings
// ({ns:MarkupResource Key}) and the font of the current language.
using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Media;

namespace com.garvilin.Common.Resource
{
	[MarkupExtensionReturnType(typeof(string))]
	public class MarkupResource : MarkupExtension
	{
		public MarkupResource()
		{
		}

		public MarkupResource(string key)
		{
			Key = key;
		}

		[ConstructorArgument("key")]
		public string Key { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return ResourceManager.Instance.GetString(Key);
		}
	}

	public partial class ResourceManager
	{
		/// <summary>
		/// The UI font for the language the resources are set to (computed on each read, so no
		/// WPF type is held in a field).
		/// </summary>
		public FontFamily Font
		{
			get
			{
				CultureInfo culture = Properties.Resources.Culture ?? CultureInfo.CurrentUICulture;
				if (culture.TwoLetterISOLanguageName == "ja")
				{
					return new FontFamily("Meiryo UI, Yu Gothic UI, MS UI Gothic");
				}
				return new FontFamily("Segoe UI");
			}
		}
	}
}
