/*
 * Holds an error state with a technical message and one for display.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	public class ErrorInfo
	{
		public eErrorState State { get; set; }
		public string ErrorMessage { get; set; }
		public string FriendlyErrorMessage { get; set; }
	}
}
