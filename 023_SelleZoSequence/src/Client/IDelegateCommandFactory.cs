using System;

namespace SelleZo.Sequence.Client
{
	/// <summary>
	/// The container's service that makes the commands of the view models; a named command is one
	/// that controllers also serve through GetCommand.
	/// </summary>
	public interface IDelegateCommandFactory
	{
		IDelegateCommand CreateCommand(Action<object> execute, Func<object, bool> canExecute);

		IDelegateCommand CreateCommand(string name, Action<object> execute, Func<object, bool> canExecute);
	}

	/// <summary>
	/// The factory a host registers in its container.
	/// </summary>
	public class DelegateCommandFactory : IDelegateCommandFactory
	{
		public IDelegateCommand CreateCommand(Action<object> execute, Func<object, bool> canExecute)
		{
			return CreateCommand(null, execute, canExecute);
		}

		public IDelegateCommand CreateCommand(string name, Action<object> execute, Func<object, bool> canExecute)
		{
			return new DelegateCommand(name, execute, canExecute);
		}
	}
}
