// Stand-in for the maker's library (CommonWPF): walks the visual tree.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace com.garvilin.Common.UI
{
	public static class VisualHelper
	{
		/// <summary>
		/// The nearest ancestor of type T, or null. Starts from a content element (a Hyperlink) too,
		/// through its logical parent.
		/// </summary>
		public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
		{
			DependencyObject current = GetParent(child);
			while (current != null)
			{
				if (current is T found)
				{
					return found;
				}
				current = GetParent(current);
			}
			return null;
		}

		/// <summary>
		/// The first descendant of type T, depth first, or null.
		/// </summary>
		public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
		{
			if (parent == null || !(parent is Visual || parent is Visual3D))
			{
				return null;
			}
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				if (child is T found)
				{
					return found;
				}
				T descendant = FindVisualChild<T>(child);
				if (descendant != null)
				{
					return descendant;
				}
			}
			return null;
		}

		private static DependencyObject GetParent(DependencyObject element)
		{
			if (element == null)
			{
				return null;
			}
			if (element is Visual || element is Visual3D)
			{
				return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
			}
			return LogicalTreeHelper.GetParent(element);
		}
	}
}
