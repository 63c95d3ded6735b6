// Stand-in for the maker's library (com.garvilin.Common.Sound.Sound): a sound made from a file,
// played without blocking the caller.
using com.garvilin.Common.IO;

namespace com.garvilin.Common.Sound
{
	public abstract class Sound
	{
		/// <summary>
		/// ファイルから音を作る
		/// </summary>
		public abstract void Create(File file);

		/// <summary>
		/// 再生 (鳴っている音は最初からやり直す)
		/// </summary>
		public abstract void Play();
	}
}
