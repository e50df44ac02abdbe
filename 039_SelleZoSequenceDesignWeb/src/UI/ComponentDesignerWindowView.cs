/*
 * Designer view shown as an application window: subclasses supply the window, and SaveTo is
 * overridden to do nothing.
 */
using SelleZo.Sequence.Design.Web.UI.Shell;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
	public abstract class ComponentDesignerWindowView<T> : ComponentDesignerView<T>, IComponentWindowView
	{
		public abstract ApplicationWindow Window
		{            
            get;
		}

		public override void SaveTo(T component)
		{
			// Does nothing
		}
	}
}
