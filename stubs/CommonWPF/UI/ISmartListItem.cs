// Stand-in for the maker's library (CommonWPF): marker of items shown in a SmartListView.
namespace com.garvilin.Common.UI
{
	public interface ISmartListItem
	{
	}
}
