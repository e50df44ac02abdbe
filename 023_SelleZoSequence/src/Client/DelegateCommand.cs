/*
 * Commands that pass their parameter on to a delegate. The untyped command can take an optional
 * predicate that decides whether it may run; the typed command always may.
 */
using System;

namespace SelleZo.Sequence.Client
{
	/// <summary>
	/// Runs the given delegates; without a canExecute delegate the command can always run.
	/// </summary>
	internal sealed class DelegateCommand : IDelegateCommand
	{
		private readonly Action<object> execute;
		private readonly Func<object, bool> canExecute;

		internal DelegateCommand(string name, Action<object> execute, Func<object, bool> canExecute)
		{
			Name = name;
			this.execute = execute;
			this.canExecute = canExecute;
		}

		internal string Name { get; }

		public bool CanExecute(object parameter)
		{
			return canExecute == null || canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			// Execute does not consult CanExecute; callers choose whether to ask first.
			execute(parameter);
		}
	}

	internal sealed class DelegateCommand<T> : IDelegateCommand<T>
	{
		private readonly Action<T> execute;

		internal DelegateCommand(string name, Action<T> execute)
		{
			Name = name;
			this.execute = execute;
		}

		internal string Name { get; }

		public bool CanExecute(T parameter)
		{
			// Always true: this variant keeps no predicate, so the parameter is ignored.
			return true;
		}

		public void Execute(T parameter)
		{
			execute(parameter);
		}
	}
}
