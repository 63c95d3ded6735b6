// Stand-in for the maker's library (CommonWPF): a line chart drawn in code (OnRender).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace com.garvilin.Common.UI
{
	/// <summary>
	/// Draws Lines over a plot area that spans 0..MaxX and 0..MaxY: grid lines and labels at the
	/// LeftAxis and BottomAxis values, the left LeftAxisWidth pixels hold the left labels. Redraws on
	/// Update, on a change of Lines and on resize. Hovering a point shows its label beside it.
	/// </summary>
	public class LineChart : FrameworkElement
	{
		/// <summary>
		/// One line: Points[i] is drawn with Labels[i]; a null point leaves a gap.
		/// </summary>
		public class ChartLine
		{
			public ChartLine(LineChart owner)
			{
			}

			public List<Point?> Points { get; set; }
			public List<string> Labels { get; set; }
			public Brush PointBrush { get; set; }
			public Brush LineBrush { get; set; }
		}

		private const double BottomAxisHeight = 16;
		private const double PointRadius = 3;

		private string _hoverLabel;
		private Point _hoverPoint;

		public static readonly DependencyProperty LinesProperty = DependencyProperty.Register(
			"Lines", typeof(ObservableCollection<ChartLine>), typeof(LineChart),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnLinesChanged));

		public ObservableCollection<ChartLine> Lines
		{
			get { return (ObservableCollection<ChartLine>)GetValue(LinesProperty); }
			set { SetValue(LinesProperty, value); }
		}

		public List<double> LeftAxis { get; set; }
		public List<double> BottomAxis { get; set; }
		public double MaxX { get; set; }
		public double MaxY { get; set; }
		public double LeftAxisWidth { get; set; } = 40;

		public LineChart()
		{
			LeftAxis = new List<double>();
			BottomAxis = new List<double>();
		}

		/// <summary>
		/// Redraws after the axes or the lines were changed.
		/// </summary>
		public void Update()
		{
			InvalidateVisual();
		}

		private static void OnLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = (LineChart)d;
			if (e.OldValue is INotifyCollectionChanged oldLines)
			{
				oldLines.CollectionChanged -= chart.OnLinesCollectionChanged;
			}
			if (e.NewValue is INotifyCollectionChanged newLines)
			{
				newLines.CollectionChanged += chart.OnLinesCollectionChanged;
			}
		}

		private void OnLinesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			InvalidateVisual();
		}

		private Rect PlotArea
		{
			get
			{
				return new Rect(LeftAxisWidth, PointRadius,
					Math.Max(0, ActualWidth - LeftAxisWidth - PointRadius),
					Math.Max(0, ActualHeight - BottomAxisHeight - PointRadius));
			}
		}

		private Point ToScreen(Point value)
		{
			Rect area = PlotArea;
			double maxX = MaxX > 0 ? MaxX : 1;
			double maxY = MaxY > 0 ? MaxY : 1;
			return new Point(area.Left + value.X / maxX * area.Width, area.Bottom - value.Y / maxY * area.Height);
		}

		protected override void OnRender(DrawingContext dc)
		{
			Rect area = PlotArea;
			if (area.Width <= 0 || area.Height <= 0)
			{
				return;
			}
			dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));

			var gridPen = new Pen(Brushes.Gray, 0.5);
			var axisPen = new Pen(Brushes.Gray, 1);
			double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;

			foreach (double y in LeftAxis ?? new List<double>())
			{
				Point p = ToScreen(new Point(0, y));
				dc.DrawLine(gridPen, p, new Point(area.Right, p.Y));
				FormattedText text = Label(y.ToString(CultureInfo.CurrentCulture), dpi);
				dc.DrawText(text, new Point(Math.Max(0, area.Left - text.Width - 4), p.Y - text.Height / 2));
			}
			foreach (double x in BottomAxis ?? new List<double>())
			{
				Point p = ToScreen(new Point(x, 0));
				dc.DrawLine(gridPen, new Point(p.X, area.Top), p);
				FormattedText text = Label(x.ToString(CultureInfo.CurrentCulture), dpi);
				dc.DrawText(text, new Point(p.X - text.Width / 2, area.Bottom + 1));
			}
			dc.DrawLine(axisPen, area.BottomLeft, area.BottomRight);
			dc.DrawLine(axisPen, area.BottomLeft, area.TopLeft);

			if (Lines == null)
			{
				return;
			}
			foreach (ChartLine line in Lines)
			{
				if (line.Points == null)
				{
					continue;
				}
				var linePen = line.LineBrush != null ? new Pen(line.LineBrush, 2) : null;
				Point? previous = null;
				foreach (Point? value in line.Points)
				{
					if (value == null)
					{
						previous = null;
						continue;
					}
					Point p = ToScreen(value.Value);
					if (previous != null && linePen != null)
					{
						dc.DrawLine(linePen, previous.Value, p);
					}
					if (line.PointBrush != null)
					{
						dc.DrawEllipse(line.PointBrush, null, p, PointRadius, PointRadius);
					}
					previous = p;
				}
			}

			if (_hoverLabel != null)
			{
				FormattedText text = Label(_hoverLabel, dpi);
				text.SetForegroundBrush(Brushes.Black);
				var at = new Point(Math.Min(_hoverPoint.X + 6, Math.Max(0, ActualWidth - text.Width)), Math.Max(0, _hoverPoint.Y - text.Height - 6));
				dc.DrawRectangle(Brushes.White, axisPen, new Rect(at, new Size(text.Width, text.Height)));
				dc.DrawText(text, at);
			}
		}

		private static FormattedText Label(string text, double dpi)
		{
			return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
				new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
				10, Brushes.Gray, dpi);
		}

		/// <summary>
		/// Finds the labelled point under the pointer, for OnRender to show its label.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			string label = null;
			Point mouse = e.GetPosition(this);
			if (Lines != null)
			{
				foreach (ChartLine line in Lines)
				{
					if (line.Points == null || line.Labels == null)
					{
						continue;
					}
					for (int i = 0; i < line.Points.Count && i < line.Labels.Count; i++)
					{
						if (line.Points[i] != null && (ToScreen(line.Points[i].Value) - mouse).Length <= PointRadius * 2)
						{
							label = line.Labels[i];
							_hoverPoint = ToScreen(line.Points[i].Value);
						}
					}
				}
			}
			if (label == "")
			{
				label = null;
			}
			if (label != _hoverLabel)
			{
				_hoverLabel = label;
				InvalidateVisual();
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (_hoverLabel != null)
			{
				_hoverLabel = null;
				InvalidateVisual();
			}
		}
	}
}
