// Stand-in for the maker's library (CommonWPF): a settings row that offers a choice in a combo box.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Shown by MenuItemComboBoxUI. ComboChanged and TextChanged are called with the ComboBox as
	/// sender, after Selected and Text hold the new values.
	/// </summary>
	public class MenuItemComboBox : MenuItemBase
	{
		public class Item
		{
			public virtual string Name { get; set; }
			public virtual string Description { get; set; }
		}

		private ObservableCollection<Item> _items;
		public ObservableCollection<Item> Items
		{
			get { return _items; }
			set { _items = value; CallPropertyChanged("Items"); }
		}

		private Item _selected;
		public Item Selected
		{
			get { return _selected; }
			set { _selected = value; CallPropertyChanged("Selected"); }
		}

		private string _text;
		/// <summary>
		/// The text in the box: the selected item's name, or what the user typed when IsEditable.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = value; CallPropertyChanged("Text"); }
		}

		private bool _isEditable;
		public bool IsEditable
		{
			get { return _isEditable; }
			set { _isEditable = value; CallPropertyChanged("IsEditable"); }
		}

		public SelectionChangedEventHandler ComboChanged { get; set; }

		public TextChangedEventHandler TextChanged { get; set; }
	}
}
