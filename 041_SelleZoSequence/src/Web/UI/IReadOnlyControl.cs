/*
 * Declares a control that can be made read-only.
 */
namespace SelleZo.Sequence.Web.UI;

public interface IReadOnlyControl
{
	void EnsureReadOnly();
}
