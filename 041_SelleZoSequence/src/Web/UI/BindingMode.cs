/*
 * Lists binding directions: two-way, one-way, or one-way to source.
 */
namespace SelleZo.Sequence.Web.UI;

public enum BindingMode
{
	TwoWay,
	OneWay,
	OneWayToSource
}
