// Stand-in for the maker's library (CommonWPF): an ICommand made of two delegates.
using System;
using System.Windows.Input;

namespace com.garvilin.Common.UI
{
	public class DelegateCommand : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;

		/// <param name="execute">run by Execute</param>
		/// <param name="canExecute">null means always executable</param>
		public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			_execute?.Invoke(parameter);
		}
	}
}
