using System;

namespace FTM.Shared
{
	/// <summary>
	/// A RelayCommand whose CanExecute WPF asks again on every requery (CommandManager).
	/// </summary>
	public class RelayCommandEx : RelayCommand
	{
		public RelayCommandEx(Action execute, Func<bool> canExecute)
			: base(execute, canExecute)
		{
		}
	}
}
