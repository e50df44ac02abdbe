namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// Adds a factory of child controllers to the factory a builder makes for a model.
	/// </summary>
	public interface IControllerFactoryBinding
	{
		bool CanRegisterControllerFactory(ControllerFactoryBindingContext context);

		void RegisterControllerFactory(ControllerFactoryBindingContext context);
	}
}
