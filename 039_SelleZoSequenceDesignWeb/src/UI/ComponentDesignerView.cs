/*
 * Base user control for editing a component of type T. It finds the designer host through its
 * containing page and casts the designer's component to T. The untyped
 * IComponentDesignerView.SaveTo is routed to the typed abstract SaveTo that subclasses implement.
 */
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
	public abstract class ComponentDesignerView<T> : SequenceUserControl, IComponentDesignerView
	{
        protected ComponentDesignerView()
        {
        }

		public ComponentDesignerHost Host
		{
			get
			{
				// Null when the containing page is not an IComponentPage; Designer and Component
				// read through this value without a null check.
				return (this.Page as IComponentPage)?.Host;
			}
		}

		public SelleZo.Sequence.ComponentModel.IWebDesigner Designer
		{
			get
			{
				return Host.Designer;
			}
		}

		public T Component
		{
			get
			{
				return (T)Designer.Component;
			}
		}

		protected bool Initialized
		{
			get
			{
                // Kept in view state, so a subclass's flag set on the first request is still set
                // on later postbacks of the same page.
                return this.ViewState.Get<bool>("Initialized");
            }
			set
			{
                this.ViewState.Set<bool>("Initialized", value);
            }
		}

        public abstract void SaveTo(T component);

        void IComponentDesignerView.SaveTo(object component)
        {
            // Casts the untyped argument to T; an object of another type makes the cast throw.
            this.SaveTo((T)component);
        }
    }
}
