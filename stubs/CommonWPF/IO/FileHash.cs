// Stand-in for the maker's library (CommonWPF): hash of a file's content.
using System;
using System.Security.Cryptography;

namespace com.garvilin.Common.IO
{
	/// <summary>
	/// ファイル内容の SHA-256（16進文字列）
	/// </summary>
	public class FileHash
	{
		public string GetHash(File file)
		{
			using (var stream = file.GetInputStream())
			using (var sha = SHA256.Create())
			{
				return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
			}
		}
	}
}
