namespace SelleZo.Sequence.Web.Services
{
	/// <summary>
	/// Which side of a web service the proxy code is generated for; the values are those of
	/// <see cref="System.Web.Services.Description.ServiceDescriptionImportStyle"/>, to which the
	/// builder casts them.
	/// </summary>
	internal enum WebServiceType
	{
		Client = 0,
		Server = 1,
		ServerInterface = 2
	}
}
