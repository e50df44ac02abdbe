/*
 * Returns an edit context, passing the edited component out separately.
 */
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.ComponentModel
{
	public interface IWebRootDesigner
	{
		IComponentEditContext RequestEditContext(out object component);
	}
}
