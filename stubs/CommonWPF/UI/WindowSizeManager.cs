// Stand-in for the maker's library (CommonWPF): keeps the sizes of the window, of the grids with
// splitters and of the list columns in the program's config.
// No field holds a WPF control type: the config code that loads this class also runs without WPF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.garvilin.Common.Util;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// The program registers each window, grid and list (by its x:Name) with its default sizes,
	/// then ReadConfig takes the stored sizes over them. The Init methods apply the sizes to a
	/// control, the Update methods take its current sizes; WriteConfig stores them. A size list
	/// is applied or taken only where its count matches the control's; nothing here throws.
	/// </summary>
	public class WindowSizeManager
	{
		public class WindowInformation
		{
			public string WindowName { get; set; }
			public Rect PosAndSize { get; set; }
		}

		/// <summary>
		/// Star weights of a grid's columns and rows; null = a definition that keeps its own size.
		/// </summary>
		public class SplitterInformation
		{
			public string GridName { get; set; }
			public List<double?> Widths { get; set; }
			public List<double?> Heights { get; set; }
		}

		public class Column
		{
			public double Width { get; set; }
		}

		public class ColumnInformation
		{
			public string SmartListViewName { get; set; }
			public List<Column> ColumnInfo { get; set; }
		}

		private readonly Config _config;
		private readonly string _section;

		public List<WindowInformation> Windows { get; private set; }
		public List<SplitterInformation> Splitters { get; private set; }
		public List<ColumnInformation> Columns { get; private set; }

		/// <param name="config">where the sizes are kept</param>
		/// <param name="section">config section of the sizes</param>
		public WindowSizeManager(Config config, string section)
		{
			_config = config;
			_section = section;
			Windows = new List<WindowInformation>();
			Splitters = new List<SplitterInformation>();
			Columns = new List<ColumnInformation>();
		}

		#region config
		public void ReadConfig()
		{
			foreach (WindowInformation info in Windows)
			{
				List<double?> values = Parse(_config.GetString(_section, "Window_" + info.WindowName, null));
				if (values != null && values.Count == 4 && values.All(x => x.HasValue) && values[2] > 0 && values[3] > 0)
				{
					info.PosAndSize = new Rect(values[0].Value, values[1].Value, values[2].Value, values[3].Value);
				}
			}
			foreach (SplitterInformation info in Splitters)
			{
				info.Widths = Read("Splitter_" + info.GridName + "_Widths", info.Widths);
				info.Heights = Read("Splitter_" + info.GridName + "_Heights", info.Heights);
			}
			foreach (ColumnInformation info in Columns)
			{
				List<double?> stored = Read("Column_" + info.SmartListViewName,
					info.ColumnInfo?.Select(x => (double?)x.Width).ToList());
				if (info.ColumnInfo != null && stored != null)
				{
					for (int i = 0; i < stored.Count; i++)
					{
						if (stored[i] > 0)
						{
							info.ColumnInfo[i].Width = stored[i].Value;
						}
					}
				}
			}
		}

		public void WriteConfig()
		{
			foreach (WindowInformation info in Windows)
			{
				Rect r = info.PosAndSize;
				if (!r.IsEmpty)
				{
					_config.SetString(_section, "Window_" + info.WindowName, Format(new double?[] { r.X, r.Y, r.Width, r.Height }));
				}
			}
			foreach (SplitterInformation info in Splitters)
			{
				if (info.Widths != null)
				{
					_config.SetString(_section, "Splitter_" + info.GridName + "_Widths", Format(info.Widths));
				}
				if (info.Heights != null)
				{
					_config.SetString(_section, "Splitter_" + info.GridName + "_Heights", Format(info.Heights));
				}
			}
			foreach (ColumnInformation info in Columns)
			{
				if (info.ColumnInfo != null)
				{
					_config.SetString(_section, "Column_" + info.SmartListViewName, Format(info.ColumnInfo.Select(x => (double?)x.Width)));
				}
			}
		}

		/// <summary>
		/// The stored list when it parses and has as many entries as the registered one, else the
		/// registered one.
		/// </summary>
		private List<double?> Read(string key, List<double?> registered)
		{
			if (registered == null)
			{
				return null;
			}
			List<double?> stored = Parse(_config.GetString(_section, key, null));
			if (stored == null || stored.Count != registered.Count)
			{
				return registered;
			}
			return stored;
		}

		/// <summary>
		/// "5,,2" gives 5, null, 2; null when the text is missing or a number does not parse.
		/// </summary>
		private static List<double?> Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			var values = new List<double?>();
			foreach (string part in text.Split(','))
			{
				if (part.Trim() == "")
				{
					values.Add(null);
					continue;
				}
				double value;
				if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
					|| double.IsNaN(value) || double.IsInfinity(value))
				{
					return null;
				}
				values.Add(value);
			}
			return values;
		}

		private static string Format(IEnumerable<double?> values)
		{
			return string.Join(",", values.Select(x => x.HasValue ? x.Value.ToString("R", CultureInfo.InvariantCulture) : ""));
		}
		#endregion

		#region window
		public void WindowInit(Window window)
		{
			WindowInformation info = Windows.FirstOrDefault(x => x.WindowName == window.Name);
			if (info == null || info.PosAndSize.IsEmpty || info.PosAndSize.Width <= 0 || info.PosAndSize.Height <= 0)
			{
				return;
			}
			Rect r = info.PosAndSize;
			window.Width = r.Width;
			window.Height = r.Height;
			var screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
				SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
			// a place on no screen (a monitor since removed) is left to the system
			if (screen.IntersectsWith(r))
			{
				window.WindowStartupLocation = WindowStartupLocation.Manual;
				window.Left = r.X;
				window.Top = r.Y;
			}
		}

		public void WindowUpdate(Window window)
		{
			WindowInformation info = Windows.FirstOrDefault(x => x.WindowName == window.Name);
			if (info == null)
			{
				return;
			}
			Rect r = window.WindowState == WindowState.Normal
				? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
				: window.RestoreBounds;
			if (!r.IsEmpty && r.Width > 0 && r.Height > 0 && !double.IsNaN(r.X) && !double.IsNaN(r.Y))
			{
				info.PosAndSize = r;
			}
		}
		#endregion

		#region splitter
		/// <summary>
		/// Gives the grid's star columns and rows their stored weights.
		/// </summary>
		public void SplitterInit(Grid grid)
		{
			SplitterInformation info = Splitters.FirstOrDefault(x => x.GridName == grid.Name);
			if (info == null)
			{
				return;
			}
			if (info.Widths != null && info.Widths.Count == grid.ColumnDefinitions.Count)
			{
				for (int i = 0; i < info.Widths.Count; i++)
				{
					if (info.Widths[i] > 0 && grid.ColumnDefinitions[i].Width.IsStar)
					{
						grid.ColumnDefinitions[i].Width = new GridLength(info.Widths[i].Value, GridUnitType.Star);
					}
				}
			}
			if (info.Heights != null && info.Heights.Count == grid.RowDefinitions.Count)
			{
				for (int i = 0; i < info.Heights.Count; i++)
				{
					if (info.Heights[i] > 0 && grid.RowDefinitions[i].Height.IsStar)
					{
						grid.RowDefinitions[i].Height = new GridLength(info.Heights[i].Value, GridUnitType.Star);
					}
				}
			}
		}

		/// <summary>
		/// Takes the laid-out sizes of the grid's star columns and rows as their weights.
		/// </summary>
		public void SplitterUpdate(Grid grid)
		{
			SplitterInformation info = Splitters.FirstOrDefault(x => x.GridName == grid.Name);
			if (info == null)
			{
				return;
			}
			if (info.Widths != null && info.Widths.Count == grid.ColumnDefinitions.Count)
			{
				for (int i = 0; i < info.Widths.Count; i++)
				{
					ColumnDefinition definition = grid.ColumnDefinitions[i];
					if (info.Widths[i] != null && definition.Width.IsStar && definition.ActualWidth > 0)
					{
						info.Widths[i] = definition.ActualWidth;
					}
				}
			}
			if (info.Heights != null && info.Heights.Count == grid.RowDefinitions.Count)
			{
				for (int i = 0; i < info.Heights.Count; i++)
				{
					RowDefinition definition = grid.RowDefinitions[i];
					if (info.Heights[i] != null && definition.Height.IsStar && definition.ActualHeight > 0)
					{
						info.Heights[i] = definition.ActualHeight;
					}
				}
			}
		}
		#endregion

		#region column
		public void ColumnInit(SmartListView view)
		{
			ColumnInformation info = Columns.FirstOrDefault(x => x.SmartListViewName == view.Name);
			if (info == null || info.ColumnInfo == null || info.ColumnInfo.Count != view.Columns.Count)
			{
				return;
			}
			for (int i = 0; i < info.ColumnInfo.Count; i++)
			{
				if (info.ColumnInfo[i].Width > 0)
				{
					view.Columns[i].Width = info.ColumnInfo[i].Width;
				}
			}
		}

		public void ColumnUpdate(SmartListView view)
		{
			ColumnInformation info = Columns.FirstOrDefault(x => x.SmartListViewName == view.Name);
			if (info == null || info.ColumnInfo == null || info.ColumnInfo.Count != view.Columns.Count)
			{
				return;
			}
			for (int i = 0; i < info.ColumnInfo.Count; i++)
			{
				if (view.Columns[i].ActualWidth > 0)
				{
					info.ColumnInfo[i].Width = view.Columns[i].ActualWidth;
				}
			}
		}
		#endregion
	}
}
