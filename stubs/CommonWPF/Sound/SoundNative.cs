// Stand-in for the maker's library (com.garvilin.Common.Sound.SoundNative): plays a WAV file through
// System.Media.SoundPlayer. A missing, empty or unreadable file plays nothing and throws nothing.
using System;
using System.IO;
using System.Media;

namespace com.garvilin.Common.Sound
{
	public class SoundNative : Sound
	{
		private SoundPlayer _player;

		public override void Create(com.garvilin.Common.IO.File file)
		{
			_player = null;
			try
			{
				MemoryStream data = new MemoryStream();
				using (Stream input = file.GetInputStream())
				{
					input.CopyTo(data);
				}
				if (data.Length == 0)
					return;
				data.Position = 0;
				SoundPlayer player = new SoundPlayer(data);
				player.Load();
				_player = player;
			}
			catch (Exception)
			{
				// 鳴らせない音は鳴らさない
			}
		}

		public override void Play()
		{
			try
			{
				if (_player != null)
					_player.Play();
			}
			catch (Exception)
			{
				// 再生できない環境では鳴らさない
			}
		}
	}
}
