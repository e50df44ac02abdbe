/*
 * Base adapter for Rad item-container controls. It adds Enabled, TabIndex, ToolTip and Visible to
 * the basic properties and swaps chosen designer action lists for wrappers: the framework's
 * data-bound list gets a client-side confirmation when data fields are set, and the combo box list
 * gets a client handler on EditItems. Its helpers clear the static Items and reset the data
 * fields; all casts expect Control to be a ControlItemContainer.
 */
using System;
using System.Web.UI.Design.WebControls;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.ComponentModel.Design;
using System.Reflection;
using System.Collections;
using SelleZo.Sequence.Forms.Design;
using System.Text;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public abstract class RadControlItemContainerDesignerAdpater : RadDataBoundControlDesignerAdapter
    {
        public RadControlItemContainerDesignerAdpater(System.Web.UI.Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        /// <summary>
        /// Removes the container's static items, as the list controls' adapter does when a data
        /// source is bound: fixed and bound items are never mixed.
        /// </summary>
        protected void ClearChoices()
        {
            // Items is read through TypeDescriptor rather than a typed property; a value that is
            // not an IList is skipped by the as-cast.
            IList items = System.ComponentModel.TypeDescriptor.GetProperties(Control)["Items"].GetValue(Control) as IList;
            if (items != null)
            {
                items.Clear();
            }
        }

        /// <summary>
        /// Run as a designer transaction when the data source is removed: the text and value fields
        /// named the removed source's fields, so they are cleared.
        /// </summary>
        protected bool DataSourceClearedCallback(object context)
        {
            UI.ControlItemContainer container = (UI.ControlItemContainer)this.Control;
            container.DataTextField = string.Empty;
            container.DataValueField = string.Empty;
            // Returning true tells the designer transaction to commit the two cleared fields.
            return true;
        }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }

        protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            // The checks run in order and the first match wins; lists matching none go to the base
            // adapter.
            Type type = actionList.GetType();

            // The framework list is recognised by full name plus the assembly holding
            // DataBoundControlDesigner, so a same-named type from another assembly is not matched.
            if (type.FullName == "System.Web.UI.Design.WebControls.DataBoundControlActionList" && type.Assembly == typeof(DataBoundControlDesigner).Assembly)
            {
                return new DataBoundRadControlItemContainerActionListWrapper(this, actionList, (UI.ControlItemContainer)this.Control);
            }
            if (type == typeof(ControlItemContainerActionList))
            {
                // The identity selector passes this list's items through unchanged.
                return new DesignerActionListWrapper(actionList, d => d);
            }
            // Matched by full type name rather than by type identity.
            if (type.FullName == typeof(RadComboBoxActionList).FullName)
            {
                return new ControlItemContainerActionListWrapper(this, (RadComboBoxActionList)actionList, (UI.ControlItemContainer)this.Control);
            }

            return base.FilterActionList(actionList);
        }

        /// <summary>
        /// Wraps the combo box action list so that its EditItems entry carries a client-side
        /// handler.
        /// </summary>
        class ControlItemContainerActionListWrapper : DesignerActionListWrapper
        {
            private RadComboBoxActionList actionList;
            RadControlItemContainerDesignerAdpater adapter;

            public ControlItemContainerActionListWrapper(RadControlItemContainerDesignerAdpater adapter, RadComboBoxActionList actionList, UI.ControlItemContainer control)
                : base(actionList)
            {
                this.actionList = actionList;
                this.adapter = adapter;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var actionItems = actionList.GetSortedActionItems();

                foreach (DesignerActionItem actionItem in actionItems)
                {
                    // Only method items named EditItems are changed; the rest come back as the
                    // wrapped list produced them.
                    if (actionItem is DesignerActionMethodItem && ((DesignerActionMethodItem)actionItem).MemberName == "EditItems")
                    {
                        // For an adapter Id of "Combo1" this stores
                        // javascript:editControlItems("Combo1");.
                        actionItem.Properties["OnClientEvent"] = string.Format("javascript:editControlItems(\"{0}\");", adapter.Id);
                    }

                }
                return actionItems;
            }
        }

        /// <summary>
        /// Wraps the framework's data-bound action list so its property actions are guarded by a
        /// client-side check built from the container's data fields.
        /// </summary>
        class DataBoundRadControlItemContainerActionListWrapper : DataBoundControlDesignerActionListWrapper
        {
            UI.ControlItemContainer controlItemContainer;

            public DataBoundRadControlItemContainerActionListWrapper(RadControlItemContainerDesignerAdpater adapter, DesignerActionList actionList, UI.ControlItemContainer controlItemContainer)
                : base(adapter, actionList)
            {
                this.controlItemContainer = controlItemContainer;
            }

            protected UI.ControlItemContainer ControlItemContainer
            {
                get
                {
                    return controlItemContainer;
                }
            }

            /// <summary>
            /// Returns JavaScript source for a function, not a result: if DataTextField or
            /// DataValueField is non-empty the function returns the user's confirm answer,
            /// otherwise true. DataTextField "Name" with an empty DataValueField takes the confirm
            /// branch.
            /// </summary>
            protected override string GetClientDesignerActionStateCallback(DesignerActionPropertyItem actionItem)
            {
                StringBuilder sb = new StringBuilder();
                bool isDataTextFieldUsed = !String.IsNullOrEmpty(ControlItemContainer.DataTextField);
                bool isDataValueFieldUsed = !String.IsNullOrEmpty(ControlItemContainer.DataValueField);

                sb.Append("function(){ ");
                if (isDataTextFieldUsed || isDataValueFieldUsed)
                {
                    // The C# \\n becomes \n inside the JavaScript string, splitting the dialog
                    // message onto two lines.
                    sb.Append("return confirm(\"The data text field and data value field do not match the data source.\\nDo you want to set a new data text field and data value field?\");");
                }
                else
                {
                    sb.Append(" return true; ");
                }
                sb.Append(" }");

                return sb.ToString();
            }
        }
    }
}
