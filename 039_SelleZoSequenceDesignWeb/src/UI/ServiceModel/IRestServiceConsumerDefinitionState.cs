using System.Web.Services.Description;
using System.Xml.Serialization;

using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// Base interface for classes that hold all user input state when using a service description.
	/// </summary>
	interface IRestServiceConsumerDefinitionState
	{
		/// <summary>
		/// Gets or sets the service description.
		/// </summary>
		ServiceDescription ServiceDescription { get; set; }

		/// <summary>
		/// Gets the service consumer definition.
		/// </summary>
		ServiceConsumerDefinition Definition { get; }

		/// <summary>
		/// Gets the target namespace containing the types from which to consume the service.
		/// </summary>
		string TargetNamespace { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is new.
		/// </summary>
		bool IsNew { get; } 
	}
}
