// Stand-in for the maker's library (CommonWPF): a list of rows with typed columns (a ListView with
// a GridView), built in code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Shows ItemsSource in the columns given to Init. DefaultSort (a property path) sorts the rows,
	/// highest first. A column on "Rank" shows the row's rank:
	/// its place in the list, rows with the same DefaultSort value sharing one.
	/// After Init, once laid out, InitCallback and then UpdateCallback are raised; UpdateCallback
	/// again after a column width changed.
	/// </summary>
	public class SmartListView : UserControl
	{
		public enum ColumnType
		{
			Text,
			Number,
			Date,
			DateTime,
			Edit,
			Link,
			Custom,
		}

		public class ColumnInfo
		{
			public ColumnType type { get; set; }
			/// <summary>Path (dotted) of the shown value.</summary>
			public string PropertyName { get; set; }
			/// <summary>Path of a Common.Primitive.Color drawn as the text colour, or null.</summary>
			public string PropertyColor { get; set; }
			/// <summary>Link column: path of the link target; an empty target disables the link.</summary>
			public string PropertyLink { get; set; }
			public string HeaderName { get; set; }
			/// <summary>Style of the GridViewColumnHeader (or of a TextBlock header).</summary>
			public Style HeaderStyle { get; set; }
			/// <summary>Style of the cell's TextBlock (its TextBox for Edit), where it fits.</summary>
			public Style ContentStyle { get; set; }
			/// <summary>Edit column: most characters, 0 = no limit.</summary>
			public int MaxLength { get; set; }
			/// <summary>Link column: Click handler, called with the Hyperlink as sender.</summary>
			public RoutedEventHandler LinkHandler { get; set; }
		}

		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
			"ItemsSource", typeof(IEnumerable), typeof(SmartListView),
			new PropertyMetadata(null, (d, e) => ((SmartListView)d).OnItemsSourceChanged((IEnumerable)e.NewValue)));

		/// <summary>Bumped when the ranks are computed again, so the rank cells read them anew.</summary>
		private static readonly DependencyProperty RankVersionProperty = DependencyProperty.Register(
			"RankVersion", typeof(int), typeof(SmartListView), new PropertyMetadata(0));

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>Path of the value the rows are sorted by (descending), null = as given.</summary>
		public string DefaultSort { get; set; }

		public ListView View { get; private set; }

		public IList SelectedItems
		{
			get { return View.SelectedItems; }
		}

		public event Action<SmartListView> InitCallback;
		public event Action<SmartListView> UpdateCallback;
		/// <summary>(row, PropertyName, old text, new text) after an Edit cell wrote its value.</summary>
		public event Action<ISmartListItem, string, string, string> EditCallback;
		public event SelectionChangedEventHandler SelectionChanged;

		private readonly GridView _grid = new GridView();
		private readonly Dictionary<object, int> _ranks = new Dictionary<object, int>();
		private readonly DependencyPropertyDescriptor _widthDescriptor =
			DependencyPropertyDescriptor.FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn));
		private bool _updatePending;
		private bool _hasRankColumn;

		public SmartListView()
		{
			var itemStyle = new Style(typeof(ListViewItem));
			itemStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
			View = new ListView { View = _grid, SelectionMode = SelectionMode.Extended, ItemContainerStyle = itemStyle };
			View.SelectionChanged += (s, e) =>
			{
				if (e.OriginalSource == View)
				{
					SelectionChanged?.Invoke(this, e);
				}
			};
			((INotifyCollectionChanged)View.Items).CollectionChanged += (s, e) => ComputeRanks();
			Content = View;
		}

		/// <summary>
		/// Sets the columns, replacing those of an earlier call.
		/// </summary>
		public void Init(ObservableCollection<ColumnInfo> columns)
		{
			foreach (GridViewColumn old in _grid.Columns)
			{
				_widthDescriptor.RemoveValueChanged(old, OnColumnWidthChanged);
			}
			_grid.Columns.Clear();
			_hasRankColumn = false;

			foreach (ColumnInfo info in columns)
			{
				_hasRankColumn |= info.PropertyName == "Rank";
				var column = new GridViewColumn { CellTemplate = CellTemplate(info) };
				Style header = info.HeaderStyle;
				if (header != null && header.TargetType.IsAssignableFrom(typeof(GridViewColumnHeader)))
				{
					column.HeaderContainerStyle = header;
					column.Header = info.HeaderName;
				}
				else if (header != null && header.TargetType.IsAssignableFrom(typeof(TextBlock)))
				{
					column.Header = new TextBlock { Text = info.HeaderName, Style = header };
				}
				else
				{
					column.Header = info.HeaderName;
				}
				_widthDescriptor.AddValueChanged(column, OnColumnWidthChanged);
				_grid.Columns.Add(column);
			}

			ApplySort();
			ComputeRanks();

			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				InitCallback?.Invoke(this);
				UpdateCallback?.Invoke(this);
			}));
		}

		/// <summary>
		/// Sorts and ranks the rows again after their values changed.
		/// </summary>
		public void UpdateRank()
		{
			View.Items.Refresh();
			ComputeRanks();
		}

		internal GridViewColumnCollection Columns
		{
			get { return _grid.Columns; }
		}

		private void OnItemsSourceChanged(IEnumerable items)
		{
			View.ItemsSource = items;
			ApplySort();
			ComputeRanks();
		}

		private void ApplySort()
		{
			if (string.IsNullOrEmpty(DefaultSort) || View.ItemsSource == null)
			{
				return;
			}
			using (View.Items.DeferRefresh())
			{
				View.Items.SortDescriptions.Clear();
				View.Items.SortDescriptions.Add(new SortDescription(DefaultSort, ListSortDirection.Descending));
			}
		}

		private void ComputeRanks()
		{
			_ranks.Clear();
			if (!_hasRankColumn)
			{
				return;
			}
			int index = 0;
			int rank = 0;
			object previous = null;
			foreach (object item in View.Items)
			{
				index++;
				object value = string.IsNullOrEmpty(DefaultSort) ? null : GetPath(item, DefaultSort);
				if (index == 1 || value == null || !value.Equals(previous))
				{
					rank = index;
				}
				previous = value;
				_ranks[item] = rank;
			}
			SetValue(RankVersionProperty, (int)GetValue(RankVersionProperty) + 1);
		}

		private void OnColumnWidthChanged(object sender, EventArgs e)
		{
			if (_updatePending)
			{
				return;
			}
			_updatePending = true;
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				_updatePending = false;
				UpdateCallback?.Invoke(this);
			}));
		}

		private DataTemplate CellTemplate(ColumnInfo info)
		{
			var factory = new FrameworkElementFactory(typeof(Cell));
			// a plain object: a template keeps no control as a property value
			factory.SetValue(Cell.SetupProperty, new CellSetup { Owner = this, Column = info });
			var template = new DataTemplate { VisualTree = factory };
			template.Seal();
			return template;
		}

		private static object GetPath(object item, string path)
		{
			object current = item;
			foreach (string name in path.Split('.'))
			{
				if (current == null)
				{
					return null;
				}
				PropertyInfo property = current.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (property == null)
				{
					return null;
				}
				current = property.GetValue(current, null);
			}
			return current;
		}

		internal sealed class CellSetup
		{
			public SmartListView Owner;
			public ColumnInfo Column;
		}

		/// <summary>
		/// One cell: builds its control from the column when the template creates it.
		/// </summary>
		internal sealed class Cell : ContentControl
		{
			public static readonly DependencyProperty SetupProperty = DependencyProperty.Register(
				"Setup", typeof(CellSetup), typeof(Cell), new PropertyMetadata(null, (d, e) => ((Cell)d).Build()));

			private string _oldText;

			public Cell()
			{
				Focusable = false;
				HorizontalContentAlignment = HorizontalAlignment.Stretch;
			}

			private SmartListView Owner
			{
				get { return ((CellSetup)GetValue(SetupProperty))?.Owner; }
			}

			private ColumnInfo Column
			{
				get { return ((CellSetup)GetValue(SetupProperty))?.Column; }
			}

			private void Build()
			{
				ColumnInfo info = Column;
				if (info == null)
				{
					return;
				}
				FrameworkElement element;
				switch (info.type)
				{
					case ColumnType.Edit:
						element = BuildEdit(info);
						break;
					case ColumnType.Link:
						element = BuildLink(info);
						break;
					default:
						element = BuildText(info);
						break;
				}
				if (!string.IsNullOrEmpty(info.PropertyColor))
				{
					element.SetBinding(TextElement.ForegroundProperty, new Binding(info.PropertyColor) { Converter = ColorConverter.Instance });
				}
				if (info.ContentStyle != null && info.ContentStyle.TargetType.IsInstanceOfType(element))
				{
					element.Style = info.ContentStyle;
				}
				Content = element;
			}

			private FrameworkElement BuildText(ColumnInfo info)
			{
				var text = new TextBlock();
				if (info.type == ColumnType.Number)
				{
					text.TextAlignment = TextAlignment.Right;
				}
				if (info.PropertyName == "Rank")
				{
					var rank = new MultiBinding { Converter = new RankConverter(Owner) };
					rank.Bindings.Add(new Binding());
					rank.Bindings.Add(new Binding { Source = Owner, Path = new PropertyPath(RankVersionProperty) });
					text.SetBinding(TextBlock.TextProperty, rank);
					return text;
				}
				var binding = new Binding(info.PropertyName) { Mode = BindingMode.OneWay };
				if (info.type == ColumnType.Date)
				{
					binding.StringFormat = "d";
				}
				else if (info.type == ColumnType.DateTime)
				{
					binding.StringFormat = "g";
				}
				text.SetBinding(TextBlock.TextProperty, binding);
				return text;
			}

			private FrameworkElement BuildLink(ColumnInfo info)
			{
				var run = new Run();
				run.SetBinding(Run.TextProperty, new Binding(info.PropertyName) { Mode = BindingMode.OneWay });
				var link = new Hyperlink(run);
				if (!string.IsNullOrEmpty(info.PropertyLink))
				{
					link.SetBinding(ContentElement.IsEnabledProperty, new Binding(info.PropertyLink) { Converter = NotEmptyConverter.Instance });
				}
				if (info.LinkHandler != null)
				{
					link.Click += info.LinkHandler;
				}
				var text = new TextBlock();
				text.Inlines.Add(link);
				return text;
			}

			/// <summary>
			/// The text goes to the row when the box loses the focus or on Enter; Escape restores it.
			/// </summary>
			private FrameworkElement BuildEdit(ColumnInfo info)
			{
				var box = new TextBox { MaxLength = Math.Max(0, info.MaxLength) };
				box.SetBinding(TextBox.TextProperty, new Binding(info.PropertyName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit });
				box.GotKeyboardFocus += (s, e) => _oldText = box.Text;
				box.LostKeyboardFocus += (s, e) =>
				{
					Commit(box, info);
					_oldText = null;
				};
				box.PreviewKeyDown += (s, e) =>
				{
					if (e.Key == Key.Enter)
					{
						Commit(box, info);
						e.Handled = true;
					}
					else if (e.Key == Key.Escape)
					{
						box.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
						e.Handled = true;
					}
				};
				return box;
			}

			private void Commit(TextBox box, ColumnInfo info)
			{
				string newText = box.Text;
				if (_oldText == null || newText == _oldText)
				{
					return;
				}
				box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
				string oldText = _oldText;
				_oldText = newText;
				Owner?.EditCallback?.Invoke(box.DataContext as ISmartListItem, info.PropertyName, oldText, newText);
			}
		}

		/// <summary>
		/// The rank the list computed for the row.
		/// </summary>
		private sealed class RankConverter : IMultiValueConverter
		{
			private readonly SmartListView _owner;

			public RankConverter(SmartListView owner)
			{
				_owner = owner;
			}

			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				object item = values[0];
				if (item == null || item == DependencyProperty.UnsetValue)
				{
					return "";
				}
				int rank;
				return _owner != null && _owner._ranks.TryGetValue(item, out rank) ? rank.ToString(culture) : "";
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Common.Primitive.Color to a brush; anything else leaves the colour as styled.
		/// </summary>
		private sealed class ColorConverter : IValueConverter
		{
			public static readonly ColorConverter Instance = new ColorConverter();

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				var color = value as Primitive.Color;
				if (color == null)
				{
					return DependencyProperty.UnsetValue;
				}
				var brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
				brush.Freeze();
				return brush;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		private sealed class NotEmptyConverter : IValueConverter
		{
			public static readonly NotEmptyConverter Instance = new NotEmptyConverter();

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value != null && value.ToString() != "";
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
	}
}
