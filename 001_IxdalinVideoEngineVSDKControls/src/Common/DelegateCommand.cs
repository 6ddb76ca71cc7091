/*
 * Adapts a pair of delegates to WPF's ICommand so view models can bind controls to methods; with
 * no predicate, CanExecute is always true.
 */
using System;
using System.Windows.Input;

namespace Ixdalin.VideoEngine.VSDKControls.Common
{
	public class DelegateCommand : ICommand
	{
		#region Fields

		private Action<Object> _executeMethod;
		private Predicate<Object> _canExecuteMethod;

		#endregion

		#region Constructor

		public DelegateCommand(Action<Object> executeMethod, Predicate<Object> canExecuteMethod)
		{
			_executeMethod = executeMethod;
			_canExecuteMethod = canExecuteMethod;
		}

		#endregion

		#region ICommand implementation

		public event EventHandler CanExecuteChanged;

		public Boolean CanExecute(Object parameter)
		{
			return (_canExecuteMethod != null) ? _canExecuteMethod(parameter) : true;
		}

		public void Execute(Object parameter)
		{
			_executeMethod(parameter);
		}

		public void RaiseCanExecuteChanged()
		{
			// Bound controls re-query CanExecute only when this event is raised; the local copy
			// avoids a null call if a handler unsubscribes between the check and the call.
			EventHandler handler = CanExecuteChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
