/*
 * Names two ID token claims, at_hash and nonce, as string constants.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.OpenIdRecommendation
{
	public class Claims
	{
		public const string AtHash = "at_hash";
		public const string Nonce = "nonce";
	}
}
