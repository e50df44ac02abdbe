namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
	/// <summary>
	/// Provides the base interface for credential editors.
	/// </summary>
	public interface ICredentialEditor
	{
		/// <summary>
		/// Gets or sets the credential to edit.
		/// </summary>
		SelleZo.Sequence.Security.ICredential Credential { get; set; }

		/// <summary>
		/// Saves the edited credential and returns the updated credential object.
		/// </summary>
		/// <returns>The updated credential object.</returns>
		SelleZo.Sequence.Security.ICredential Save();
	}
}
