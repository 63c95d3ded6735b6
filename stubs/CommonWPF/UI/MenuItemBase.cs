// Stand-in for the maker's library (CommonWPF): the model of one row of a settings menu.
using System.ComponentModel;

namespace com.garvilin.Common.UI
{
	public class MenuItemBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void CallPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Key of the row, free for the program's use.
		/// </summary>
		public string ID { get; set; }

		private string _name;
		public string Name
		{
			get { return _name; }
			set { _name = value; CallPropertyChanged("Name"); }
		}

		private string _description;
		public string Description
		{
			get { return _description; }
			set { _description = value; CallPropertyChanged("Description"); }
		}

		private bool _editable = true;
		/// <summary>
		/// false disables the row's controls.
		/// </summary>
		public bool Editable
		{
			get { return _editable; }
			set { _editable = value; CallPropertyChanged("Editable"); }
		}

		/// <summary>
		/// Free for the program's use.
		/// </summary>
		public object Tag { get; set; }
	}
}
