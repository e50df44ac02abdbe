/*
 * Specializes the list box adapter in two places. A bindable-control action list is wrapped so
 * that it works against the list box's item container. A change to DataSourceID updates the items,
 * but only while the adapter manages its data source. The action-list override always hands its
 * result to the base filter, and the change handler always lets the base handler run first.
 */
using System.ComponentModel.Design;
using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public partial class ListBoxDesignerAdapter : RadListBoxDesignerAdapter
    {
        public ListBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
                
        }
        /// <summary>
        /// The type is matched by full name, so only that exact type is wrapped and subclasses are
        /// not. The wrapper receives this adapter, the list, and Control cast to
        /// ControlItemContainer, so Control must be one on this path.
        /// </summary>
        protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            if (actionList.GetType().FullName == typeof(SelleZo.Sequence.Web.UI.Design.BindableControlActionList).FullName)
            {
                return base.FilterActionList(new ControlItemContainerActionListWrapper(this, (SelleZo.Sequence.Web.UI.Design.BindableControlActionList)actionList, (SelleZo.Rad.Web.UI.ControlItemContainer)Control));
            }
            return base.FilterActionList(actionList);
        }

        /// <summary>
        /// The base handler runs first. The rest acts only on DataSourceID while
        /// AutoManageDataSource is true, and both values must be strings or null for the casts to
        /// work.
        /// </summary>
        protected internal override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            base.OnComponentChanged(sender, ce);
            if ((ce.Member != null) && (ce.Member.Name == "DataSourceID") && AutoManageDataSource)
            {
                // Example: if the ID changes from "Source1" to null or "",
                // DataSourceClearedCallback runs inside a designer transaction with an empty
                // description.
                if (string.IsNullOrEmpty((string)ce.NewValue))
                {
                    ControlDesigner.InvokeTransactedChange(Control, new TransactedChangeCallback(DataSourceClearedCallback), null, "");
                }

                // Example: if the ID changes from "" to "Source1", the existing choices are
                // cleared. A change from "A" to "B" does neither.
                if (AutoManageDataSource
                        && (string.IsNullOrEmpty((string)ce.OldValue) && !(string.IsNullOrEmpty((string)ce.NewValue))))
                {

                    ClearChoices();
                }

            }
        }
     
    }
}
