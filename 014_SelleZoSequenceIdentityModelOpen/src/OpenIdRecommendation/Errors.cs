/*
 * Declares an empty class Errors with no members or behaviour.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.OpenIdRecommendation
{
	class Errors
	{
	}
}
