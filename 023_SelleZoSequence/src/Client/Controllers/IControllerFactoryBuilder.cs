namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// Builds the controller factory of a model type; model builder types name their builder with
	/// a ComponentController attribute whose base type is this interface.
	/// </summary>
	public interface IControllerFactoryBuilder
	{
		bool CanBuildControllerFactory(ControllerFactoryBuilderContext context);

		IControllerFactory BuildControllerFactory(ControllerFactoryBuilderContext context);
	}
}
