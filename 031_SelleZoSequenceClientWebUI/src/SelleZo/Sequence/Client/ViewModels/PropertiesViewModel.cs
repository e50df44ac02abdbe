using System.Collections.Generic;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of a properties view: its title, its rows, and the controller whose views the
	/// View rows open. A new set of rows is announced through PropertyChanged ("Properties").
	/// </summary>
	public class PropertiesViewModel : ViewModel<IUIView>
	{
		private IList<PropertyData> properties;

		public PropertiesViewModel(IUIView view, Controller controller)
			: base(view)
		{
			Controller = controller;
		}

		public Controller Controller { get; }

		public string Title { get; set; }

		public IList<PropertyData> Properties
		{
			get { return properties; }
			set
			{
				properties = value;
				RaisePropertyChanged("Properties");
			}
		}
	}
}
