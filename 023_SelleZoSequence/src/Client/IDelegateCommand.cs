namespace SelleZo.Sequence.Client
{
	/// <summary>
	/// A command a view runs for its model (submit, fetch, return...); CanExecute says whether it
	/// may run now.
	/// </summary>
	public interface IDelegateCommand
	{
		bool CanExecute(object parameter);

		void Execute(object parameter);
	}

	/// <summary>
	/// A command with a typed argument; the view commands take the postback flag.
	/// </summary>
	public interface IDelegateCommand<T>
	{
		bool CanExecute(T parameter);

		void Execute(T parameter);
	}
}
