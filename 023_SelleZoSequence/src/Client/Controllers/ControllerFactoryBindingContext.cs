using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// What a binding sees of the model, and the child controller factories it registers; a
	/// factory registered first comes before those registered earlier.
	/// </summary>
	public class ControllerFactoryBindingContext
	{
		private readonly List<IControllerFactory> factories = new List<IControllerFactory>();

		public ControllerFactoryBindingContext(Type modelType, Type modelBuilderType)
		{
			ModelType = modelType;
			ModelBuilderType = modelBuilderType;
		}

		public Type ModelType { get; }

		public Type ModelBuilderType { get; }

		internal IList<IControllerFactory> Factories
		{
			get { return factories; }
		}

		public void RegisterFactoryFirst(IControllerFactory factory)
		{
			factories.Insert(0, factory);
		}
	}
}
