/*
 * Lists message box outcomes, with NotSet as the default zero value, kept distinct from None.
 */
namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
	public enum MessageBoxResult
	{
		NotSet,
		None,
		OK,
		Cancel,
		Abort,
		Retry,
		Ignore,
		Yes,
		No
	}
}
