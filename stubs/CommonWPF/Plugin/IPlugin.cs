// Stand-in for the maker's library (CommonWPF): what every plug-in tells about itself.
namespace com.garvilin.Common.Plugin
{
	/// <summary>
	/// プラグイン
	/// </summary>
	public interface IPlugin
	{
		string Name { get; }
		string Author { get; }
		int Version { get; }
	}
}
