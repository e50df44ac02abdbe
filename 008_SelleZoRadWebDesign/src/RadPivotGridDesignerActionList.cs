/*
 * Smart-tag actions for RadPivotGrid: a field editor, the configuration wizard, and on/off
 * switches for paging, sorting and vertical scrolling, followed by the base class's items. Each
 * action makes its change inside a designer transaction, so it undoes as one step and is discarded
 * when the callback returns false. Setters pass the new value as the transaction context, and the
 * callbacks toggle the current value when no bool arrives. The pivot grid designer does the editor
 * and preview work.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Web.UI.Design.WebControls;
using System.Windows.Forms.Design;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;
using System.Windows.Forms;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RadPivotGridDesignerActionList : RadWebControlDesignerActionList
    {
        /// <devdoc>
        /// Designer for the grid control.
        /// </devdoc>
        private RadPivotGridDesigner _pivotGridDesigner;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of RadPivotGridDesignerActionList.
        /// </summary>
        public RadPivotGridDesignerActionList(RadPivotGridDesigner pivotGridDesigner)
            : base((DataBoundControlDesigner)pivotGridDesigner, pivotGridDesigner.Component)
        {
            _pivotGridDesigner = pivotGridDesigner;
        }

        #endregion

        protected override string ProductName
        {
            get
            {
                return "PivotGrid";
            }
        }

        protected SelleZo.Rad.Web.UI.RadPivotGrid PivotGridComponent
        {
            get
            {
                return _pivotGridDesigner.PivotGridComponent;
            }
        }

        protected override bool EnableSkinChooser 
        {
            get
            {
                return true;
            }
        }

        #region Action List Items

        /// <summary>
        /// Items appear in this order, with the base items after them. Method and property items
        /// are bound by member name through reflection, so renaming EditFields, OpenEditorCommand,
        /// EnablePaging, EnableSorting or AllowVerticalScroll without updating these strings breaks
        /// the panel.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

            actionItems.Add(new DesignerActionMethodItem(this, "EditFields", "Edit Fields"));

            actionItems.Add(new DesignerActionMethodItem(this, "OpenEditorCommand", "Open Configuration Wizard", "Properties", "Allows setting the RadPivotGrid templates and settings"));
            actionItems.Add(new DesignerActionHeaderItem("General Features:", "General"));
            actionItems.Add(new DesignerActionPropertyItem("EnablePaging", "Enable Paging", "General", string.Empty));
            actionItems.Add(new DesignerActionPropertyItem("EnableSorting", "Enable Sorting", "General", string.Empty));
            actionItems.Add(new DesignerActionPropertyItem("AllowVerticalScroll", "Allow Vertical Scroll", "General", string.Empty));

            CopyActionItemsTo(base.GetSortedActionItems(), actionItems);

            return actionItems;
        }

        /// <summary>
        /// The callback always returns true, so the editor's transaction is always committed.
        /// </summary>
        protected void EditFields()
        {
            System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(base.Component, new TransactedChangeCallback(this.EditFieldsCallback), null, "EditFields");
        }

        private bool EditFieldsCallback(object context)
        {
            _pivotGridDesigner.ShowRadFilterFieldsCollectionEditor();
            return true;
        }

        /// <summary>
        /// Gets or sets the bool value indicating whether paging is allowed on the RadPivotGrid control.
        /// </summary>
        public bool EnablePaging
        {
            get
            {
                return this.PivotGridComponent.AllowPaging;
            }
            // Shows a wait cursor during the change and restores the previous cursor even if the
            // change throws.
            set
            {
                Cursor originalCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // The setter's value reaches EnablePagingCallback as the transaction context.
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange((IComponent)this.PivotGridComponent, new TransactedChangeCallback(this.EnablePagingCallback), value, "");
                }
                finally
                {
                    Cursor.Current = originalCursor;
                }
            }
        }

        /// <summary>
        /// A bool context, e.g. false from the setter, is used as given; anything else flips the
        /// current AllowPaging. Writing through the property descriptor raises the component change
        /// notifications that a plain assignment would not.
        /// </summary>
        protected bool EnablePagingCallback(object context)
        {
            bool value = !this.PivotGridComponent.AllowPaging;
            if (context is bool)
            {
                value = (bool)context;
            }
            System.ComponentModel.TypeDescriptor.GetProperties(typeof(SelleZo.Rad.Web.UI.RadPivotGrid))["AllowPaging"].SetValue(this.PivotGridComponent, value);
            return true;
        }

        /// <summary>
        /// Gets or sets the bool value indicating whether sorting is allowed on the RadPivotGrid control.
        /// </summary>
        public bool EnableSorting
        {
            get
            {
                return this.PivotGridComponent.AllowSorting;
            }
            set
            {
                Cursor originalCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange((IComponent)this.PivotGridComponent, new TransactedChangeCallback(this.EnableSortingCallback), value, "");
                }
                finally
                {
                    Cursor.Current = originalCursor;
                }
            }

        }

        /// <summary>
        /// Same rule as EnablePagingCallback, applied to AllowSorting.
        /// </summary>
        protected bool EnableSortingCallback(object context)
        {
            bool value = !this.PivotGridComponent.AllowSorting;
            if (context is bool)
            {
                value = (bool)context;
            }
            System.ComponentModel.TypeDescriptor.GetProperties(typeof(SelleZo.Rad.Web.UI.RadPivotGrid))["AllowSorting"].SetValue(this.PivotGridComponent, value);
            return true;
        }

        /// <summary>
        /// Gets or sets the bool value indicating whether vertical scroll is allowed on the RadPivotGrid control.
        /// </summary>
        public bool AllowVerticalScroll
        {
            get
            {
                return ((SelleZo.Rad.Web.UI.RadPivotGrid)Component).ClientSettings.Scrolling.AllowVerticalScroll;
            }
            set
            {
                Cursor originalCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(EnableScrollingCallback), value, "");
                }
                finally
                {
                    Cursor.Current = originalCursor;
                }
            }
        }

        /// <summary>
        /// Same rule for vertical scrolling, but the value is assigned directly on the nested
        /// ClientSettings object rather than through a property descriptor.
        /// </summary>
        protected bool EnableScrollingCallback(object context)
        {
            bool value = !((SelleZo.Rad.Web.UI.RadPivotGrid)Component).ClientSettings.Scrolling.AllowVerticalScroll;
            if (context is bool)
            {
                value = (bool)context;
            }
            PivotGridComponent.ClientSettings.Scrolling.AllowVerticalScroll = value;
            return true;
        }

        /// <summary>
        /// DataSource is nulled before DataSourceID is read, then DataSourceID is blanked and put
        /// back when it is non-empty. The result is true only when the wizard closes with OK, so
        /// cancelling rolls the transaction back. An exception is shown in a message box and also
        /// yields false.
        /// </summary>
        private bool OpenEditorCallback(object context)
        {
            bool updated = false;
            // do NOT use default data if we already have a data source
            PivotGridComponent.DataSource = null;

            // if set, restore DataSourceID
            // needs to be done after setting DataSource to null
            string oldDataSourceID = PivotGridComponent.DataSourceID;
            PivotGridComponent.DataSourceID = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(oldDataSourceID))
                {
                    PivotGridComponent.DataSourceID = oldDataSourceID;
                }

                if (new RadPivotGridWizardForm("Layout and Appearance", _pivotGridDesigner).ShowDialog() == DialogResult.OK)
                {
                    updated = true;
                }

                UpdateDesignTimeHtml();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            return updated;
        }

        /// <summary>
        /// Opens the configuration wizard.
        /// </summary>
        protected void OpenEditorCommand()
        {
            // The transaction appears as OpenGridEditor in the undo history.
            System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(PivotGridComponent, new TransactedChangeCallback(this.OpenEditorCallback), null, "OpenGridEditor");
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Asks the designer to re-render the preview.
        /// </summary>
        protected void UpdateDesignTimeHtml()
        {
            _pivotGridDesigner.UpdateDesignTimeHtml();
        }
        #endregion
    }
}
