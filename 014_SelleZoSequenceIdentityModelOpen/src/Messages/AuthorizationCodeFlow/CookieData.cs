/*
 * Holds a state and nonce pair as two plain string properties.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	class CookieData
	{
		public string State { get; set; }
		public string Nonce { get; set; }
	}
}
