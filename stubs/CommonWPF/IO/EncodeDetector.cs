// Stand-in for the maker's library (CommonWPF): text encoding detection of old word files.
using System.Text;

namespace com.garvilin.Common.IO
{
	/// <summary>
	/// 先頭のバイト列から文字コードを推定する。分からなければ null
	/// </summary>
	public static class EncodeDetector
	{
		public static Encoding Detect(byte[] data, int length)
		{
			if (length >= 3 && data[0] == 0xef && data[1] == 0xbb && data[2] == 0xbf)
			{
				return new UTF8Encoding(true);
			}
			if (length >= 2 && data[0] == 0xff && data[1] == 0xfe)
			{
				return Encoding.Unicode;
			}
			if (length >= 2 && data[0] == 0xfe && data[1] == 0xff)
			{
				return Encoding.BigEndianUnicode;
			}
			for (int i = 0; i < length; i++)
			{
				if (data[i] == 0)
				{
					return null;
				}
			}
			if (IsUtf8(data, length))
			{
				return new UTF8Encoding(false);
			}
			if (IsShiftJis(data, length))
			{
				return Encoding.GetEncoding("Shift_JIS");
			}
			return null;
		}

		// 末尾で途切れた多バイト文字は妥当とみなす
		private static bool IsUtf8(byte[] data, int length)
		{
			int i = 0;
			while (i < length)
			{
				byte b = data[i];
				int follow = b < 0x80 ? 0 : (b & 0xe0) == 0xc0 ? 1 : (b & 0xf0) == 0xe0 ? 2 : (b & 0xf8) == 0xf0 ? 3 : -1;
				if (follow < 0)
				{
					return false;
				}
				for (int j = 1; j <= follow && i + j < length; j++)
				{
					if ((data[i + j] & 0xc0) != 0x80)
					{
						return false;
					}
				}
				i += follow + 1;
			}
			return true;
		}

		private static bool IsShiftJis(byte[] data, int length)
		{
			int i = 0;
			while (i < length)
			{
				byte b = data[i];
				if (b < 0x80 || (b >= 0xa1 && b <= 0xdf))
				{
					i++;
				}
				else if ((b >= 0x81 && b <= 0x9f) || (b >= 0xe0 && b <= 0xfc))
				{
					if (i + 1 < length && (data[i + 1] < 0x40 || data[i + 1] == 0x7f || data[i + 1] > 0xfc))
					{
						return false;
					}
					i += 2;
				}
				else
				{
					return false;
				}
			}
			return true;
		}
	}
}
