using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// The model type (ActivityInstance, TaskInstance...) and the type that made the model (the
	/// activity type) a factory is built for, and the bindings registered while building it.
	/// </summary>
	public class ControllerFactoryBuilderContext
	{
		private readonly List<IControllerFactoryBinding> bindings = new List<IControllerFactoryBinding>();

		public ControllerFactoryBuilderContext(Type modelType, Type modelBuilderType)
		{
			ModelType = modelType;
			ModelBuilderType = modelBuilderType;
		}

		public Type ModelType { get; }

		public Type ModelBuilderType { get; }

		internal IList<IControllerFactoryBinding> Bindings
		{
			get { return bindings; }
		}

		public void RegisterBinding(IControllerFactoryBinding binding)
		{
			bindings.Add(binding);
		}
	}
}
