/*
 * Creates a controller for a model, using the given service provider.
 */
using System;

namespace SelleZo.Sequence.Client.Controllers
{
	public interface IControllerFactory
	{
		Controller CreateController(object model, IServiceProvider provider);
	}
}
