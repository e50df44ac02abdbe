namespace SelleZo.Sequence.Web.Services
{
	/// <summary>
	/// Implemented by the generated listener stubs: the activity metadata header of the current
	/// call, adapted from the SOAP header type the service description declares.
	/// </summary>
	public interface IWebServiceListenerActivityService
	{
		WebServiceListenerActivityMetadataHeaderAdapter ActivityMetadata { get; }
	}
}
