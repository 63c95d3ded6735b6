// Stand-in for the maker's library (CommonWPF): the typing-game part, com.garvilin.CommonWT.
namespace com.garvilin.CommonWT
{
	public static class CommonWT
	{
		/// <summary>
		/// Called at start-up after CommonWPF.Init. The program takes its strings and settings from
		/// its own resources and config, which it registers itself right after this call, so nothing
		/// of this part needs setting up here.
		/// </summary>
		public static void Init()
		{
		}
	}
}
