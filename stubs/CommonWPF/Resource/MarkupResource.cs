// Stand-in for the maker's library (CommonWPF): XAML access to the resource strings
// ({ns:MarkupResource Key}).
using System;
using System.Windows.Markup;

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
}
