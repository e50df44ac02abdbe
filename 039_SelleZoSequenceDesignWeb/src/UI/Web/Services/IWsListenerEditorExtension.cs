namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
	using SelleZo.Sequence.Design.Web.UI.Xml.Schemas;

	/// <summary>
	/// Provides the interface for web service listener editor extensions.
	/// The purpose of the extension is to be called by the web service listener
	/// editor when the user selected the "Add" button to create a new WS
	/// listener editor. 
	/// </summary>
	public interface IWsListenerEditorExtension
	{
		/// <summary>
		/// Can be used to add additional meta data to the generated web service interface,
		/// such as a custom web service method.
		/// </summary>
		/// <remarks>
		/// It is up to the client to ensure proper schema documents are in the <see cref="System.Web.Services.Description.ServiceDescription.Schemas"/>
		/// collection.
		/// </remarks>
		/// <param name="description">The service description that is being created.</param>
		void OnCreateServiceDescription(System.Web.Services.Description.ServiceDescription description);

		/// <summary>
		/// Can be used to alter the specified <paramref name="overrides">read-only overrides object</paramref>.
		/// </summary>
		/// <param name="targetNamespace">The requested target namespace.</param>
		/// <param name="overrides">The overrides object read-only overrides object.</param>
		void OnResetXmlSchemaObjectReadOnlyOverrides(string targetNamespace, XmlSchemaObjectReadOnlyOverrides overrides);
	}
}
