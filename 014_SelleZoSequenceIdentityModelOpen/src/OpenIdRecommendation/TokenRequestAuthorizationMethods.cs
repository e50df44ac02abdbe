/*
 * Gives string constants for client authentication method names, plus client_assertion_type, which
 * is a request parameter name rather than a method.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.OpenIdRecommendation
{
	public class TokenRequestAuthorizationMethods
	{
		public const string ClientSecretBasic = "client_secret_basic";
		public const string ClientSecretPost = "client_secret_post";
		public const string ClientSecretJwt = "client_secret_jwt";
		public const string PrivateKeyJwt = "private_key_jwt";
		public const string ClientAssertionType = "client_assertion_type";
	}
}
