/*
 * List of bindings for a control that only this assembly can create.
 */
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Web.UI
{
	public sealed class BindingCollection: Collection<BindingBase>
	{
		#region Constructors

		internal BindingCollection()
		{
		}

		#endregion
	}
}
