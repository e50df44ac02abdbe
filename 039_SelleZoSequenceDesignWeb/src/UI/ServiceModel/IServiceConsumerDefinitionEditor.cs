using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// Base interface for classes that provide user interface to service consumer definitions that are part
	/// of the <see cref="ServiceConsumerCollection"/>.
	/// </summary>
	interface IServiceConsumerDefinitionEditor
	{
		/// <summary>
		/// The selected definition. Null if no definition has been selected.
		/// </summary>
		ServiceConsumerDefinition SelectedDefinition { get; }
	}
}
