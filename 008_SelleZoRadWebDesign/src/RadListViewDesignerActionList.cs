/*
 * Supplies the smart-tag task list for a RadListView at design time: a client data source picker,
 * a paging toggle and, when a schema or DataSourceID exists, a command that opens the
 * configuration wizard. Each edit is routed through ControlDesigner.InvokeTransactedChange with a
 * callback, so the designer host records it as one transaction. The owning RadListViewDesigner
 * supplies the component, the schema lookup and the design-time HTML refresh. Items from the base
 * list are appended after this list's own items.
 */
using System;
using System.Web.UI.Design.WebControls;
using System.Resources;
using System.ComponentModel;
using SelleZo.Rad.Web.UI;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Web.UI;
using SelleZo.Rad.Web.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    class RadListViewDesignerActionList : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Kept so the wizard, the schema check and the HTML refresh can reach the designer itself,
        /// not just the component.
        /// </summary>
        private RadListViewDesigner _listViewDesigner;

        public RadListViewDesignerActionList(RadListViewDesigner radListViewDesigner)
            : base(radListViewDesigner, radListViewDesigner.Component)
        {
            _listViewDesigner = radListViewDesigner;
        }

        protected override string ProductName
        {
            get { return "ListView"; }
        }

        protected RadListView ListViewComponent
        {
            get { return _listViewDesigner.ListViewComponent; }
        }


        protected override bool EnableSkinChooser
        {
            get
            {
                return false;
            }
        }

        public bool EnablePaging
        {
            get
            {
                return ((RadListView)Component).AllowPaging;
            }
            set
            {
                // The previous cursor is restored in finally, so it comes back even if the
                // transaction throws.
                System.Windows.Forms.Cursor currentCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // The new value travels as the callback's context, and the empty string is the
                    // transaction description.
                    ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(EnablePagingCallback), value, string.Empty);
                }
                finally
                {
                    Cursor.Current = currentCursor;
                }
            }
        }

        protected void UpdateDesignTimeHtml()
        {
            _listViewDesigner.UpdateDesignTimeHtml();
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            items.Add(new DesignerActionPropertyItem("ClientDataSourceID",
                                   "ClientDataSourceID",
                                   "ClientDataSourceID",
                                   ""));
            items.Add(new DesignerActionHeaderItem("General Features:", "General"));
            items.Add(new DesignerActionPropertyItem("EnablePaging",
                       "Enable Paging",
                       "General",
                       String.Empty));

            // The wizard entry appears only when there is something to configure: a schema from
            // the designer or a non-empty DataSourceID.
            if (_listViewDesigner.GetDataSourceSchema() != null || !string.IsNullOrEmpty(ListViewComponent.DataSourceID))
            {
                items.Add(new DesignerActionMethodItem(this, "OpenEditor",
                               "Open Configuration Wizard",
                               "Properties",
                               "Allows setting the RadListView templates and settings"));
            }

            // Base items are copied after this list's own items, so they come last in the panel.
            CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        #region OpenEditor

        private bool OpenEditorCallback(object context)
        {
            bool refresh = false;

            // Any in-memory DataSource is dropped, and the ID is cleared and then reassigned only
            // when it was non-empty, before the wizard reads the binding.
            ListViewComponent.DataSource = null;
            string dataSourceId = ListViewComponent.DataSourceID;
            ListViewComponent.DataSourceID = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(dataSourceId))
                {
                    ListViewComponent.DataSourceID = dataSourceId;
                }

                RadListViewWizardForm wizardForm = new RadListViewWizardForm("Layout and Appearance", _listViewDesigner);

                // Only OK marks the transaction as a change; cancelling returns false, but the
                // design-time HTML is still refreshed.
                if (wizardForm.ShowDialog() == DialogResult.OK)
                {
                    refresh = true;
                }

                UpdateDesignTimeHtml();
            }
            catch (Exception ex)
            {
                // Exceptions from the wizard or refresh are shown in a message box instead of
                // propagating, and refresh stays false.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

            return refresh;
        }

        protected void OpenEditor()
        {
            ControlDesigner.InvokeTransactedChange(
                ListViewComponent,
                new TransactedChangeCallback(OpenEditorCallback),
                null,
                "OpenGridEditor");
        }

        #endregion

        protected bool EnablePagingCallback(object context)
        {
            // With no bool context the value flips the current setting; for example, AllowPaging
            // true and a null context gives false. A bool context overrides this.
            bool enablePaging = ((RadListView)Component).AllowPaging == false;
            if (context is bool)
            {
                enablePaging = (bool)context;
            }
            // Setting through the property descriptor instead of the property itself lets the
            // designer raise component change notifications for AllowPaging.
            TypeDescriptor.GetProperties(typeof(RadListView))["AllowPaging"].SetValue(Component, enablePaging);

            return true;
        }

        [TypeConverter(typeof(ClientDataSourceIDConverter))]
        public string ClientDataSourceID
        {
            // Reads through the designer's ListView, while the setter writes through Component in
            // the callback.
            get { return _listViewDesigner.ListView.ClientDataSourceID; }
            set
            {
                Cursor currentCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(ClientDataSourceIDCallback), value, "");
                }
                finally
                {
                    Cursor.Current = currentCursor;
                }
            }
        }

        protected bool ClientDataSourceIDCallback(object context)
        {
            // A context that is not a string becomes null, which clears ClientDataSourceID.
            String clientDataSourceID = context as String;

            RadListView component = this.Component as RadListView;
            if (component != null)
            {
                component.ClientDataSourceID = clientDataSourceID;
            }

            // Returns true even when Component is not a RadListView and nothing was changed.
            return true;
        }

    }
}
