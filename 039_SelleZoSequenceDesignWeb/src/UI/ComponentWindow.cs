/*
 * Page that shows a component's designer window: it requests the designer's DesignerWindow view,
 * and WindowView returns that view as an IComponentWindowView, or null when it is some other kind.
 */
using SelleZo.Sequence.Design.Web.UI.Constants;
using System.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.ComponentModel;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
	public abstract class ComponentWindow<T> : ComponentPage<T>
	{
		public override WebDesignerWindowType WindowType
		{
			get
			{
				return WebDesignerWindowType.DesignerWindow;
			}
		}

		public IComponentWindowView WindowView
		{
			get
			{
				return this.View as IComponentWindowView;
			}
		}
	}
}
