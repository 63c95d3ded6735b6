// Stand-in for the maker's library (CommonWPF): string resources of the registered loaders.
using System.Collections.Generic;
using System.Globalization;

namespace com.garvilin.Common.Resource
{
	/// <summary>
	/// リソースの読み出し口
	/// </summary>
	public interface IResourceLoader
	{
		string GetString(string key, CultureInfo culture);
	}

	/// <summary>
	/// 登録したローダから言語に合う文字列を引く
	/// </summary>
	public partial class ResourceManager
	{
		public static ResourceManager Instance { get; } = new ResourceManager();

		private readonly List<IResourceLoader> _loaders = new List<IResourceLoader>();
		private CultureInfo _culture;

		public void AddLoader(IResourceLoader loader)
		{
			lock (_loaders)
			{
				_loaders.Add(loader);
			}
		}

		/// <summary>
		/// 言語を設定する（null は OS の言語）
		/// </summary>
		public void SetLanguage(CultureInfo culture)
		{
			_culture = culture;
		}

		public string GetString(string key)
		{
			return GetString(key, null);
		}

		/// <summary>
		/// 文字列（culture が null なら現在の言語）。見つからなければ null
		/// </summary>
		public string GetString(string key, CultureInfo culture)
		{
			culture = culture ?? _culture ?? CultureInfo.CurrentUICulture;
			lock (_loaders)
			{
				foreach (var loader in _loaders)
				{
					var value = loader.GetString(key, culture);
					if (value != null)
					{
						return value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 現在の言語の表示フォント
		/// </summary>
		public System.Windows.Media.FontFamily Font
		{
			get
			{
				var culture = _culture ?? CultureInfo.CurrentUICulture;
				return new System.Windows.Media.FontFamily(culture.TwoLetterISOLanguageName == "ja" ? "Meiryo UI" : "Segoe UI");
			}
		}
	}

	/// <summary>
	/// .NET のリソース（resx）から読むローダ
	/// </summary>
	public class ResourceLoaderNET : IResourceLoader
	{
		private readonly System.Resources.ResourceManager _manager;

		public ResourceLoaderNET(string baseName, System.Reflection.Assembly assembly)
		{
			_manager = new System.Resources.ResourceManager(baseName, assembly);
		}

		public string GetString(string key, CultureInfo culture)
		{
			try
			{
				return _manager.GetString(key, culture);
			}
			catch (System.Resources.MissingManifestResourceException)
			{
				return null;
			}
		}
	}
}
