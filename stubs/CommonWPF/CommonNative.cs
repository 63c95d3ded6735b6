// Plain stand-in for the maker's native layer (CommonWPF): no native code is loaded. The file filter is a
// reversible copy, the check is a SHA-256 of the bytes and random is a PRNG. The keyboard part is in
// CommonNativeKeyboard.cs.
using System;
using System.Security.Cryptography;

namespace com.garvilin.Common
{
	public partial class CommonNative
	{
		/// <summary>
		/// 種類2のチェックのバイト数
		/// </summary>
		public const int CheckSize = 16;

		public static CommonNative Instance { get; set; } = new CommonNative();

		public FunctionTable Functions { get; } = new FunctionTable();

		public void Initialize()
		{
		}

		public delegate long FilterFunction(int type, byte[] src, long srcLength, byte[] dst, ref long dstLength, bool encode);
		public delegate long CheckFunction(int type, byte[] data, long length, byte[] check, long checkLength);
		public delegate long RandomFunction(ref ulong value);

		/// <summary>
		/// ネイティブ関数の表
		/// </summary>
		public partial class FunctionTable
		{
			/// <summary>
			/// 変換（dst が null なら必要なサイズだけを返す）
			/// </summary>
			public FilterFunction Filter = (int type, byte[] src, long srcLength, byte[] dst, ref long dstLength, bool encode) =>
			{
				if (src == null || srcLength < 0 || srcLength > src.Length)
				{
					return 0x80000001L;
				}
				if (dst != null)
				{
					if (dst.Length < srcLength)
					{
						return 0x80000002L;
					}
					Array.Copy(src, dst, srcLength);
				}
				dstLength = srcLength;
				return 0;
			};

			/// <summary>
			/// データのチェック値（種類1は4バイト、種類2は CheckSize バイト）
			/// </summary>
			public CheckFunction getCheck = (int type, byte[] data, long length, byte[] check, long checkLength) =>
			{
				int size = type == 1 ? 4 : CheckSize;
				if (data == null || check == null || length < 0 || length > data.Length || checkLength < size || check.Length < size)
				{
					return 0x80000001L;
				}
				using (var sha = SHA256.Create())
				{
					var hash = sha.ComputeHash(data, 0, (int)length);
					Array.Copy(hash, check, size);
				}
				return 0;
			};

			/// <summary>
			/// 乱数
			/// </summary>
			public RandomFunction random = (ref ulong value) =>
			{
				var b = new byte[8];
				lock (_rng)
				{
					_rng.GetBytes(b);
				}
				value = BitConverter.ToUInt64(b, 0);
				return 0;
			};

			private static readonly RandomNumberGenerator _rng = RandomNumberGenerator.Create();
		}
	}
}
