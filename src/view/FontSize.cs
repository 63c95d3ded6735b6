/*
 * Holds one shared font scale factor and derives every text size used by the views from it.
 * Setting FontRate raises a change notification for each derived size and for itself, so bound
 * text resizes together.
 */
using System.ComponentModel;

namespace com.garvilin.WeatherTyping.view
{
	public class FontSize : INotifyPropertyChanged
	{
		public static FontSize Instance { get; private set; }
		/// <summary>
		/// The single shared instance is created before first use.
		/// </summary>
		static FontSize()
		{
			Instance = new FontSize();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public double FontRate
		{
			set
			{
				_fontRate = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MessageSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CountSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("KanjiSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HiraSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TypeSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerNormalSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PlayerSmallSize"));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FontRate"));
			}
			get
			{
				return _fontRate;
			}
		}
		public double _fontRate = 1.0;

		/// <summary>
		/// Each size is its base times the rate, truncated to int. For example, a rate of 1.5 gives
		/// MessageSize 60, HiraSize 27 and PlayerSmallSize 22.
		/// </summary>
		public int MessageSize { get { return (int)(40 * FontRate); } }

		public int CountSize { get { return (int)(60 * FontRate); } }

		public int KanjiSize { get { return (int)(28 * FontRate); } }

		public int HiraSize { get { return (int)(18 * FontRate); } }

		public int TypeSize { get { return (int)(26 * FontRate); } }

		public int PlayerNormalSize { get { return (int)(20 * FontRate); } }

		public int PlayerSmallSize { get { return (int)(15 * FontRate); } }
	}
}
