// Stand-in for the maker's library (CommonWPF): an RGB colour.
using System.Globalization;

namespace com.garvilin.Common.Primitive
{
	/// <summary>
	/// RGB の色（文字列は RRGGBB）
	/// </summary>
	public class Color
	{
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }

		public Color(byte r, byte g, byte b)
		{
			R = r;
			G = g;
			B = b;
		}

		/// <param name="rgb">RRGGBB（先頭の # は無視）</param>
		public Color(string rgb)
		{
			int value = int.Parse(rgb.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			R = (byte)(value >> 16);
			G = (byte)(value >> 8);
			B = (byte)value;
		}

		public override string ToString()
		{
			return R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
		}
	}
}
