// Stand-in for the maker's library (CommonWPF): the per-user folder the program writes to.
using System;
using System.IO;

namespace com.garvilin.Common.IO
{
	public static class PathManager
	{
		/// <summary>
		/// 書き込み先の上書き（null なら利用者ごとの既定）
		/// </summary>
		public static string WritePath { get; set; }

		/// <summary>
		/// 書き込み可能なフォルダ（末尾に区切りなし、存在を保証）
		/// </summary>
		public static string GetWritePath()
		{
			var path = WritePath ?? Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Garvilin", "WeatherTyping");
			path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
