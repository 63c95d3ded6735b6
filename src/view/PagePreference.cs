/*
 * A preferences page whose only option is a language combo box. The page is created once and
 * cached, and Reconstruct drops it so the next Instance call builds a fresh one. The constructor
 * fills PreferenceMenus before setting DataContext, because the collection is not announced as a
 * property change. OnKey, the OK click and OnCommand all lead to Back, which writes the selected
 * language name to the config, plays a click sound and goes to the title page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view
{
	public partial class PagePreference : PageBase, INotifyPropertyChanged, IKeyboardListener
	{
		// プロパティ変更通知
		public event PropertyChangedEventHandler PropertyChanged;

		// 環境設定の項目
		public ObservableCollection<MenuItemBase> PreferenceMenus { get; set; }

		// タイトル画像
		public Uri TitleImage
		{
			get
			{
				// The image file name is itself a resource string, so each language can have its
				// own title picture.
				return new Uri("pack://application:,,,/resource/Image/" + ResourceManager.Instance.GetString("ImagePreference"));
			}
		}

		// 環境設定の説明
		private String _description = "";
		public String Description
		{
			get { return _description; }
			set
			{
				_description = value;
				// Raising the event lets the bound description text refresh after each assignment.
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("Description"));
				}
			}
		}

		// コマンド
		public enum Command
		{
			Back,	// 決定
		}

		// コンストラクタ
		private PagePreference()
		{
			InitializeComponent();

			// sizeの反映
			WeatherTypingConfig.Instance.SizeManager.SplitterInit(Preference);

			// Preference
			PreferenceMenus = new ObservableCollection<MenuItemBase>();
			{
				// 現在の言語
				ObservableCollection<MenuItemComboBox.Item> items = new ObservableCollection<MenuItemComboBox.Item>();
				items.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString("PreferenceLanguageJapanese") });
				items.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString("PreferenceLanguageEnglish") });
				MenuItemComboBox.Item selected = null;

				// The stored language is compared with the localized display names, because Back
				// saves the display name. The language is preselected only when exactly one name
				// matches.
				var matches = items.Where(x => { return x.Name == WeatherTypingConfig.Instance.Language; });
				if (matches.Count() == 1)
				{
					selected = matches.First();
				}
				PreferenceMenus.Add(new MenuItemComboBox
				{
					ID = "Language",
					Name = ResourceManager.Instance.GetString("PreferenceMenuLanguage"),
					Description = ResourceManager.Instance.GetString("PreferenceMenuLanguageDescription"),
					Items = items,
					Selected = selected,
					ComboChanged = OnPreferenceSelected,
					Text = selected.Name,
				});
			}
			// PreferenceMenus は変更通知しないので、作り終えてから結び付ける
			DataContext = this;
		}

		#region Event

		// キー押下処理
		public bool OnKey( int key )
		{
			// O and X both lead to Back. The method returns true for every key, including keys it
			// ignores.
			if ( key == (int)StateMachine.Key.O )
			{
				OnCommand( Command.Back );
			}
			else if ( key == (int)StateMachine.Key.X )
			{
				OnCommand( Command.Back );
			}
			return true;
		}

		// クリックイベント
		private void OnClickOK(object sender, RoutedEventArgs e)
		{
			OnCommand( Command.Back );
		}

		// コマンド
		public void OnCommand( Command command )
		{
			// 決定
			if ( command == Command.Back )
			{
				// Index 0 is the language combo box, the first and only item the constructor adds.
				MenuItemComboBox item = PreferenceMenus[0] as MenuItemComboBox;
				WeatherTypingConfig.Instance.Language = item.Selected.Name;
				WeatherTypingApplication.Instance.PlaySound("click");
				WeatherTypingApplication.Instance.Navigate( PageTitle.Instance() );
			}
		}

		// 分割線更新
		private void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
		{
			WeatherTypingConfig.Instance.SizeManager.SplitterUpdate( Preference );
		}

		// 選択
		private void OnPreferenceSelected(object sender, SelectionChangedEventArgs e)
		{
			MenuItemBase item = _preferenceItems.SelectedItem as MenuItemBase;
			// The menu item's text comes first, and the chosen option's text is added on a new
			// line. A combo box set by its binding calls this before any row is selected.
			Description = item?.Description;

			if (item is MenuItemComboBox && (item as MenuItemComboBox).Selected != null)
			{
				Description = Description + Environment.NewLine + (item as MenuItemComboBox).Selected.Description;
			}

			// An empty RemovedItems means an initial selection rather than a user change, so only
			// the description is updated.
			if (e.RemovedItems.Count == 0)
			{
				return;
			}


			if (sender is ComboBox)
			{
				// A change made inside a row's combo box also selects that row in the list, so the
				// description and highlight follow the combo box in use.
				MenuItemComboBoxUI parent = VisualHelper.FindVisualParent<MenuItemComboBoxUI>(sender as ComboBox);
				if (parent != null)
				{
					_preferenceItems.SelectedItem = parent.DataContext;
				}
			}
		}
		#endregion
		#region Static Member

		// インスタンス
		private static PagePreference _instance;

		// 再構築
		public static void Reconstruct()
		{
			// The next Instance call then rebuilds the page, reading the resource strings again.
			_instance = null;
		}

		// インスタンス取得
		public static PagePreference Instance()
		{
			if ( _instance == null )
			{
				_instance = new PagePreference();
			}
			return _instance;
		}
		#endregion
	}
}
