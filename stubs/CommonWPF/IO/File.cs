// Stand-in for the maker's library (CommonWPF): file access.
using System;
using System.IO;

namespace com.garvilin.Common.IO
{
	/// <summary>
	/// ファイル
	/// </summary>
	public class File
	{
		/// <summary>
		/// フルパス
		/// </summary>
		public string Name { get; private set; }

		public File(string path)
		{
			Name = Path.GetFullPath(path);
		}

		/// <summary>
		/// 空のファイルを作成する
		/// </summary>
		public static File Create(string path)
		{
			using (System.IO.File.Create(path))
			{
			}
			return new File(path);
		}

		public bool IsExist()
		{
			return System.IO.File.Exists(Name);
		}

		public void Delete()
		{
			System.IO.File.Delete(Name);
		}

		/// <summary>
		/// 名前の変更（移動）。元のファイルがなければ IOException
		/// </summary>
		public void Rename(string newPath)
		{
			if (!IsExist())
			{
				throw new FileNotFoundException("File not found", Name);
			}
			var newName = Path.GetFullPath(newPath);
			System.IO.File.Move(Name, newName);
			Name = newName;
		}

		public Stream GetInputStream()
		{
			return new FileStream(Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		public Stream GetOutputStream()
		{
			var dir = Path.GetDirectoryName(Name);
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
			return new FileStream(Name, FileMode.Create, FileAccess.Write, FileShare.Read);
		}

		public DateTime UpdateTime()
		{
			return System.IO.File.GetLastWriteTime(Name);
		}
	}

	/// <summary>
	/// フォルダ
	/// </summary>
	public class Folder
	{
		public string Name { get; private set; }

		public Folder(string path)
		{
			Name = Path.GetFullPath(path);
		}

		public bool IsExist()
		{
			return Directory.Exists(Name);
		}

		public static Folder Create(string path)
		{
			Directory.CreateDirectory(path);
			return new Folder(path);
		}

		/// <summary>
		/// パターンに合うファイルをサブフォルダも含めて列挙する
		/// </summary>
		public System.Collections.Generic.List<File> ListFiles(string pattern)
		{
			var ret = new System.Collections.Generic.List<File>();
			if (!IsExist())
			{
				return ret;
			}
			foreach (var path in Directory.GetFiles(Name, pattern, SearchOption.AllDirectories))
			{
				ret.Add(new File(path));
			}
			return ret;
		}
	}
}
