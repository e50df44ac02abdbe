using System.ComponentModel;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of a view: it becomes the view's data context when it is made.
	/// </summary>
	public abstract class ViewModel<TView> : INotifyPropertyChanged where TView : IUIView
	{
		protected ViewModel(TView view)
		{
			View = view;
			if (view != null)
			{
				view.DataContext = this;
			}
		}

		public TView View { get; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
