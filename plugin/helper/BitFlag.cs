using System;

namespace com.garvilin.WeatherTyping.plugin.helper
{
	/// <summary>
	/// オプションのビットの組（値として扱う）。Count はオプションの数
	/// </summary>
	[Serializable]
	public struct BitFlag
	{
		private readonly int _count;

		public BitFlag(int count)
		{
			_count = count;
			Bits = 0;
		}

		public long Bits { get; set; }

		public int Count()
		{
			return _count;
		}

		/// <summary>
		/// flags のビットを立てる
		/// </summary>
		public void Set(BitFlag flags)
		{
			Bits |= flags.Bits;
		}

		/// <summary>
		/// flags のビットのどれかが立っているか
		/// </summary>
		public bool IsSet(BitFlag flags)
		{
			return (Bits & flags.Bits) != 0;
		}
	}
}
