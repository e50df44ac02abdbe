/*
 * Lets the designer treat a form control as a form view whose adapter always reports that it is a
 * container control. It changes nothing else from FormViewDesignerAdapter.
 */
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    internal class FormDesignerAdapter : FormViewDesignerAdapter
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can build the adapter, such
        /// as FormDesignerAdapterProvider.
        /// </summary>
        internal FormDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        /// <summary>
        /// This override has no condition, so every form control reports itself as a container.
        /// </summary>
        internal override bool IsContainerControl
        {
            get
            {
                return true;
            }
        }
    }
}
