/*
 * Declares an extender that targets a control by its ID.
 */
namespace SelleZo.Sequence.Web.UI;

public interface IDataControlExtender
{
	string TargetControlID
	{
		get;
		set;
	}
}
