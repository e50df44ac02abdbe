/*
 * Builds a controller factory in two steps. A subclass supplies the parent factory, and then every
 * binding in the context that accepts the shared binding context registers child factories into
 * it. When no binding registers anything, the parent is returned unchanged. Otherwise the result
 * wraps the parent, so each controller it creates gets one child controller per registered
 * factory, in registration order.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// Builds a factory whose controllers come from the parent factory, with one child controller
	/// from each factory the context's bindings register.
	/// </summary>
	public abstract class ControllerFactoryBuilder : IControllerFactoryBuilder
	{
		public abstract bool CanBuildControllerFactory(ControllerFactoryBuilderContext context);

		protected abstract IControllerFactory BuildParentControllerFactory(ControllerFactoryBuilderContext context);

		public IControllerFactory BuildControllerFactory(ControllerFactoryBuilderContext context)
		{
			IControllerFactory parent = BuildParentControllerFactory(context);

			// A single binding context is passed to every binding, so factories that earlier
			// bindings register stay in its Factories list.
			var bindingContext = new ControllerFactoryBindingContext(context.ModelType, context.ModelBuilderType);
			foreach (IControllerFactoryBinding binding in context.Bindings)
			{
				if (binding.CanRegisterControllerFactory(bindingContext))
					binding.RegisterControllerFactory(bindingContext);
			}

			if (bindingContext.Factories.Count == 0)
				return parent;

			// The factories are copied into a new list, so later changes to the binding context do
			// not alter the composite.
			return new CompositeControllerFactory(parent, new List<IControllerFactory>(bindingContext.Factories));
		}

		private sealed class CompositeControllerFactory : IControllerFactory
		{
			private readonly IControllerFactory parent;
			private readonly IList<IControllerFactory> children;

			internal CompositeControllerFactory(IControllerFactory parent, IList<IControllerFactory> children)
			{
				this.parent = parent;
				this.children = children;
			}

			public Controller CreateController(object model, IServiceProvider provider)
			{
				// The parent controller is created first. Each child is created with the same
				// model and provider and appended to the parent's Controllers.
				Controller controller = parent.CreateController(model, provider);
				foreach (IControllerFactory child in children)
				{
					controller.Controllers.Add(child.CreateController(model, provider));
				}
				return controller;
			}
		}
	}
}
