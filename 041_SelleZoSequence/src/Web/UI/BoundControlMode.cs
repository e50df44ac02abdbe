/*
 * Lists the modes of a bound control: read-only, edit, and insert.
 */
namespace SelleZo.Sequence.Web.UI;

public enum BoundControlMode
{
	ReadOnly,
	Edit,
	Insert
}
