/*
 * Backs a player row on the rule screen. Setting the name raises both PropertyChanged and a
 * synthetic TextChanged event. The color is exposed both as a Color and as an index into the
 * configured default colors, from which the picker's brushes are built.
 */
using Color = com.garvilin.Common.Primitive.Color;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.garvilin.WeatherTyping.control
{
	/// <summary>
	/// ルール画面のプレイヤー項目（名前と色）
	/// </summary>
	public class MenuItemPlayer : MenuItemBase
	{
		private string _playerName = "";

		public string PlayerName
		{
			get { return _playerName; }
			set
			{
				_playerName = value;
				CallPropertyChanged("PlayerName");
				// OKボタンの有効判定のため、名前の変更を知らせる
				TextChanged?.Invoke(this, new TextChangedEventArgs(TextBox.TextChangedEvent, UndoAction.None));
			}
		}

		public string PlayerNameWatermark { get; set; }

		public Color PickedColor { get; set; }

		public TextChangedEventHandler TextChanged { get; set; }

		/// <summary>
		/// 選べる色（WeatherTypingConfig.DefaultColors の順）
		/// </summary>
		public List<Brush> Colors
		{
			// A new list is built on every read, and only R, G and B are used.
			get { return WeatherTypingConfig.Instance.DefaultColors.Select(c => (Brush)new SolidColorBrush(System.Windows.Media.Color.FromRgb(c.R, c.G, c.B))).ToList(); }
		}

		/// <summary>
		/// 選んだ色の位置（DefaultColors にない色なら -1）
		/// </summary>
		public int PickedColorIndex
		{
			// Colors are compared by their string form; with no picked color nothing matches and
			// the result is -1.
			get { return WeatherTypingConfig.Instance.DefaultColors.FindIndex(c => PickedColor != null && c.ToString() == PickedColor.ToString()); }
			set
			{
				// Negative indexes, such as -1 for no selection, leave the color unchanged.
				if (value >= 0)
				{
					PickedColor = WeatherTypingConfig.Instance.DefaultColors[value];
				}
			}
		}
	}
}
