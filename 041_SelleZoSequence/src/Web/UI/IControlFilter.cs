/*
 * Declares a filter that works on a web control it exposes.
 */
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI;

public interface IControlFilter
{
	Control Control
	{
		get;
	}
	void FilterControl();
}
