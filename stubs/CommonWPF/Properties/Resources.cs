// Stand-in for the maker's library (CommonWPF): the library's resource culture.
using System.Globalization;

namespace com.garvilin.Common.Properties
{
	public class Resources
	{
		public static CultureInfo Culture { get; set; }
	}
}
