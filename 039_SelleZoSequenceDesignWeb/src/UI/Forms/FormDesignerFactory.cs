/*
 * Base for the factories that FormDesignerFactoryProvider asks, one after another, to build a
 * designer for a form page or a form field page. Returning false declines the page.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	/// <summary>
	/// Represents the FormDesigner factory base class.
	/// </summary>
	public abstract class FormDesignerFactory
	{
		protected FormDesignerFactory()
		{
		}

		public abstract bool TryCreate(FormPage page, out FormDesigner editor);

		public abstract bool TryCreate(FormFieldPage page, out FormDesigner editor);
	}
}
