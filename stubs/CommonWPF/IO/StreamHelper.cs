// Stand-in for the maker's library (CommonWPF): big-endian binary fields of messages and files.
using System.IO;
using System.Text;

namespace com.garvilin.Common.IO
{
	/// <summary>
	/// バイナリの読み書き（ビッグエンディアン、文字列とバイト列は長さ付き）
	/// </summary>
	public static class StreamHelper
	{
		public static void PutInt(BinaryWriter writer, int value)
		{
			writer.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
		}

		public static int GetInt(BinaryReader reader)
		{
			var b = ReadExact(reader, 4);
			return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
		}

		public static void PutShort(BinaryWriter writer, ushort value)
		{
			writer.Write(new byte[] { (byte)(value >> 8), (byte)value });
		}

		public static ushort GetShort(BinaryReader reader)
		{
			var b = ReadExact(reader, 2);
			return (ushort)((b[0] << 8) | b[1]);
		}

		/// <summary>
		/// UTF-8 の長さ付き文字列。null は空文字列として書く
		/// </summary>
		public static void PutString(BinaryWriter writer, string value)
		{
			PutBytes(writer, Encoding.UTF8.GetBytes(value ?? ""));
		}

		public static string GetString(BinaryReader reader)
		{
			return Encoding.UTF8.GetString(GetBytes(reader));
		}

		public static void PutBytes(BinaryWriter writer, byte[] value)
		{
			value = value ?? new byte[0];
			PutInt(writer, value.Length);
			writer.Write(value);
		}

		public static byte[] GetBytes(BinaryReader reader)
		{
			int length = GetInt(reader);
			if (length < 0)
			{
				throw new InvalidDataException("Negative length");
			}
			return ReadExact(reader, length);
		}

		private static byte[] ReadExact(BinaryReader reader, int length)
		{
			var b = reader.ReadBytes(length);
			if (b.Length != length)
			{
				throw new EndOfStreamException();
			}
			return b;
		}
	}
}
