namespace SelleZo.Sequence.Client.Views
{
	/// <summary>
	/// A view a controller offers: its name and the command that shows it.
	/// </summary>
	public class UIViewDescriptor
	{
		public UIViewDescriptor(string name, IDelegateCommand<bool> viewCommand)
		{
			Name = name;
			ViewCommand = viewCommand;
		}

		public string Name { get; }

		public IDelegateCommand<bool> ViewCommand { get; }
	}
}
