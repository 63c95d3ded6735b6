// Stand-in for the maker's library (CommonWPF): the view of a MenuItemComboBox (its DataContext),
// built in code: the row's name and a ComboBox bound to the item.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace com.garvilin.Common.UI
{
	public class MenuItemComboBoxUI : UserControl
	{
		private readonly ComboBox _combo;

		public MenuItemComboBoxUI()
		{
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

			var label = new TextBlock { Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
			label.SetBinding(TextBlock.TextProperty, new Binding("Name"));
			grid.Children.Add(label);

			_combo = new ComboBox { Margin = new Thickness(4), DisplayMemberPath = "Name" };
			TextSearch.SetTextPath(_combo, "Name");
			_combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Items"));
			_combo.SetBinding(Selector.SelectedItemProperty, new Binding("Selected") { Mode = BindingMode.TwoWay });
			_combo.SetBinding(ComboBox.IsEditableProperty, new Binding("IsEditable"));
			_combo.SetBinding(ComboBox.TextProperty, new Binding("Text") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			_combo.SetBinding(UIElement.IsEnabledProperty, new Binding("Editable"));
			_combo.SelectionChanged += OnSelectionChanged;
			_combo.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
			Grid.SetColumn(_combo, 1);
			grid.Children.Add(_combo);

			Content = grid;
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			MenuItemComboBox item = DataContext as MenuItemComboBox;
			item?.ComboChanged?.Invoke(_combo, e);
			// the list around the row must not take the combo box's change for its own
			e.Handled = true;
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			MenuItemComboBox item = DataContext as MenuItemComboBox;
			item?.TextChanged?.Invoke(_combo, e);
		}
	}
}
