/*
 * Provides design-time support for RadODataDataSource: a preview control and a smart-tag list
 * whose first entry opens the configuration wizard. The items from the base list follow that
 * entry. The action list turns off the skin chooser and reports an empty skin. ShowWizard opens
 * the wizard modally at a named step, and the smart tag opens it at "Define Models". FilterEntry
 * compares field name, operator and value for equality.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Web.UI;
using System.Runtime.CompilerServices;

namespace SelleZo.Rad.Web.Design
{
    public class RadODataSourceActionList : RadWebControlDesignerActionList
    {
        private readonly RadODataSourceDesigner _designer;

        protected override bool EnableSkinChooser
        {
            // Together with the empty Skin below, no skin choice is offered for this control.
            get { return false; }
        }

        public override string Skin
        {
            get { return string.Empty; }
        }

        public RadODataSourceActionList(RadODataSourceDesigner designer, IComponent component): base(designer, component)
        {
            _designer = designer;
        }

        /// <summary>
        /// Gets the sorted action list items.
        /// </summary>
        /// <returns>Returns a collection of DesignerActionItem objects.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // Added before the base items are copied in, so the wizard entry comes first.
            items.Add(new DesignerActionMethodItem(this, "ShowWizard", "Open Configuration Wizard"));
            
            CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        /// <summary>
        /// Shows the configuration wizard.
        /// </summary>
        protected void ShowWizard()
        {
            // The string names the wizard step to open.
            _designer.ShowWizard("Define Models");
        }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        protected override string ProductName
        {
            get
            {
                return "ODataDataSource";
            }
        }
    }

    public class RadODataSourceDesigner : System.Web.UI.Design.ControlDesigner
    {
        public RadODataDataSource DataSourceComponent
        {
            // Returns null when the designed component is not a RadODataDataSource.
            get { return Component as RadODataDataSource; }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionListsCollectors = new DesignerActionListCollection();

                // Own list first, then the base lists, so these actions lead the smart-tag panel.
                actionListsCollectors.Add(new RadODataSourceActionList(this, this.Component));

                // Add the existing DesignerActionList objects to the list.
                actionListsCollectors.AddRange(base.ActionLists);

                // Return the combined DesignerActionListCollection.
                return actionListsCollectors;
            }
        }
        public void ShowWizard(string slectedStep)
        {
            // The dialog result is not inspected, and the call is not wrapped in
            // InvokeTransactedChange.
            new ODataSourceWizardForm(slectedStep, this).ShowDialog();
        }
    }

    class FilterEntry
    {
        public string FieldName { get; set; }
        public string Operator { get; set; }

        public string Value { get; set; }

        public override bool Equals(object obj)
        {
            var owner = obj as FilterEntry;
            if (owner == null)
                return false;

            // String == is ordinal and case-sensitive, and two null fields count as equal.
            return owner.Value == this.Value &&
              owner.Operator == this.Operator &&
              owner.FieldName == this.FieldName;
        }
        public override int GetHashCode()
        {
            // A constant hash keeps equal entries hashing alike; in hashed collections every entry
            // shares one bucket, so lookups fall back to Equals.
            return -1;
        }
    }
}
