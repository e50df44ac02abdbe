/*
 * Supplies design-time behaviour for a RadGrid: it builds the template groups used for template
 * editing, adds a grid action list to the smart-tag panel, writes data key names back after a
 * schema refresh, and sizes the preview. TemplateGroups starts at the master table view and
 * recurses through detail tables, adding a group for each table's own templates, one for its edit
 * form, and one for each column. Template definitions and DataKeyNames target the edited component
 * (GridComponent), while the sample rows and the selected column check read the preview control
 * (Grid). Exceptions in template building and schema refresh are caught and, when the host offers
 * a debug service, reported through it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Design;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    public class RadGridDesigner : DataBoundControlDesigner
    {
        /// <summary>
        /// Template property names offered for every GridTemplateColumn; index 5, FilterTemplate,
        /// is the only one offered for other columns, so AddColumnsTemplateGroup depends on its
        /// position.
        /// </summary>
        private string[] columnTemplateNames;
        /// <summary>
        /// Template property names exposed on every GridTableView, master and detail alike;
        /// ItemTemplate and EditItemTemplate here resolve against the table view, not a column.
        /// </summary>
        private string[] gridViewTemplates;

        #region Ctor
        public RadGridDesigner()
            : base()
        {
            columnTemplateNames = new string[] { "ItemTemplate", "EditItemTemplate", "InsertItemTemplate", "HeaderTemplate", "FooterTemplate", "FilterTemplate" };
            gridViewTemplates = new string[] { "NoRecordsTemplate", "PagerTemplate", "CommandItemTemplate", "NestedViewTemplate", "ItemTemplate", "EditItemTemplate" };
        }
        #endregion

        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                try
                {

                    TemplateGroupCollection coll = base.TemplateGroups;

                    // The seed index "0" feeds detail-table naming: the first detail of the master
                    // gets the fallback name "0" and passes "0_0" on to its own details.
                    AddTableViewsTemplateGroups(coll, "MasterTableView", GridComponent.MasterTableView, "0");

                    return coll;

                }
                catch (Exception ex)
                {
                    // After reporting, control falls through to return the base groups without any
                    // grid-specific ones.
                    IComponentDesignerDebugService service = (IComponentDesignerDebugService)Component.Site.GetService(typeof(IComponentDesignerDebugService));

                    if (service != null)
                        service.Fail(String.Format("An exception was thrown when calling '{0}'. The exception message is:\n\n{1}", "RadGridDesigner.TemplateGroups", ex.Message));
                }

                return base.TemplateGroups;

            }
        }

        /// <summary>
        /// Groups are added in pre-order: the table's templates, its edit form, its columns, then
        /// each detail table in turn with all of its descendants before the next sibling.
        /// </summary>
        private void AddTableViewsTemplateGroups(TemplateGroupCollection templateGroups, string tableName, GridTableView tableView, string calcIndex)
        {
            templateGroups.Add(GetObjectTemplateGroup(tableName, tableView, gridViewTemplates));
            // The edit form gets its own group, named for example "MasterTableViewEditForm",
            // holding only FormTemplate, resolved against EditFormSettings rather than the table
            // view.
            templateGroups.Add(GetObjectTemplateGroup(tableName + "EditForm", tableView.EditFormSettings, new String[] { "FormTemplate" }));

            AddColumnsTemplateGroup(templateGroups, tableView, tableName);

            int count = 0;
            foreach (GridTableView detailTable in tableView.DetailTables)
            {
                // GetTableName receives the parent's calcIndex while the recursion receives
                // calcIndex + "_" + count, so for parent "0" the second detail table is named with
                // fallback "0" and passes "0_1" down.
                AddTableViewsTemplateGroups(templateGroups, GetTableName(detailTable, calcIndex), detailTable, calcIndex + "_" + count.ToString());
                count++;
            }

        }

        /// <summary>
        /// Each name in properties is used both as the definition name and as the template property
        /// looked up on gridObject; every definition gets its own TableItemStyle and allows data
        /// binding.
        /// </summary>
        private TemplateGroup GetObjectTemplateGroup(string templateGroupName, object gridObject, string[] properties)
        {
            TemplateGroup templateGroup = new TemplateGroup(templateGroupName);

            foreach (string property in properties)
            {
                TemplateDefinition templateDefinition = new TemplateDefinition(this, property, gridObject, property, new TableItemStyle());
                templateDefinition.SupportsDataBinding = true;

                templateGroup.AddTemplateDefinition(templateDefinition);
            }

            return templateGroup;
        }

        /// <summary>
        /// Adds exactly one group per column, whatever its type: template columns get all six
        /// column templates, other columns only FilterTemplate.
        /// </summary>
        private void AddColumnsTemplateGroup(TemplateGroupCollection templateGroups, GridTableView tableView, string tableName)
        {
            GridColumnCollection columns = tableView.Columns;
            int colsCount = columns.Count;

            if (colsCount > 0)
            {
                for (int i = 0; i < colsCount; i++)
                {
                    if (columns[i] is GridTemplateColumn)
                    {
                        string headerText = columns[i].HeaderText;
                        // i is the position among all columns, not only template columns, so a
                        // template column third in the list reads "MasterTableView: Column 2".
                        string templateGroupName = string.Format("{0}: Column {1}", tableName, i);

                        // Null or empty header text leaves the bare name; header "Price" gives
                        // "MasterTableView: Column 2 - Price".
                        if (headerText != null && headerText.Length > 0)
                        {
                            templateGroupName += " - " + headerText;
                        }

                        TemplateGroup templateGroup = new TemplateGroup(templateGroupName);

                        //Add columns templates
                        for (int templateNameIndex = 0; templateNameIndex < columnTemplateNames.Length; templateNameIndex++)
                        {
                            string templateName = columnTemplateNames[templateNameIndex];

                            TemplateDefinition templateDefinition = new TemplateDefinition(this, templateName, columns[i], templateName, new TableItemStyle());
                            templateDefinition.SupportsDataBinding = true;

                            templateGroup.AddTemplateDefinition(templateDefinition);
                        }

                        templateGroups.Add(templateGroup);
                    }
                    else
                    {
                        string headerText = columns[i].HeaderText;
                        string templateGroupName = String.Format("{0}: Column {1}", tableName, i);

                        if (headerText != null && headerText.Length > 0)
                        {
                            templateGroupName += " - " + headerText;
                        }

                        TemplateGroup templateGroup = new TemplateGroup(templateGroupName);

                        //Add filter template
                        string templateName = columnTemplateNames[5];//Filter

                        TemplateDefinition templateDefinition = new TemplateDefinition(this, templateName, columns[i], templateName, new TableItemStyle());
                        templateDefinition.SupportsDataBinding = true;

                        templateGroup.AddTemplateDefinition(templateDefinition);
                        templateGroups.Add(templateGroup);
                    }

                }
            }
        }

        /// <summary>
        /// Picks the first non-empty source: DataMember with no prefix, then DataSourceID, then
        /// HierarchyIndex, then calcIndex. Example: empty DataMember and DataSourceID "SqlDs2" give
        /// "Details, bound to SqlDs2"; all three empty and calcIndex "0_1" give "Detail table:
        /// 0_1".
        /// </summary>
        private string GetTableName(GridTableView tableView, string calcIndex)
        {
            string prefix = "";
            string tableName = tableView.DataMember;
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = tableView.DataSourceID;
                prefix = "Details, bound to ";
            }

            if (string.IsNullOrEmpty(tableName))
            {
                tableName = tableView.HierarchyIndex;
                prefix = "Detail table: ";
            }

            if (string.IsNullOrEmpty(tableName))
            {
                tableName = calcIndex;
                prefix = "Detail table: ";
            }

            return prefix + tableName;
        }

        /// <summary>
        /// The getter checks the stored name against the master table of the preview control only
        /// and returns empty when no such column exists, without clearing the stored value; the
        /// setter refreshes the design-time HTML.
        /// </summary>
        protected internal string SelectedColumnName
        {
            get
            {
                if (selectedColumnName == string.Empty)
                    return string.Empty;

                if (Grid.MasterTableView.GetColumnSafe(selectedColumnName) != null)
                {
                    return selectedColumnName;
                }

                return string.Empty;
            }

            set
            {
                selectedColumnName = value;
                UpdateDesignTimeHtml();
            }
        }

        public RadGrid Grid
        {
            get
            {
                // ViewControl is the control used for rendering in the designer; with
                // UsePreviewControl true it is a separate preview copy, so changes to it do not
                // reach the page.
                return (RadGrid)ViewControl;
            }
        }

        public RadGrid GridComponent
        {
            get
            {
                // The component actually being edited; template definitions and DataKeyNames are
                // set on this object.
                return (RadGrid)Component;
            }
        }

        /// <summary>
        /// Starts empty, so SelectedColumnName returns empty without a column lookup until a value
        /// is set.
        /// </summary>
        private string selectedColumnName = String.Empty;

        #region Actions
        /// <summary>
        /// Created once on first use by GridActions and reused on every later ActionLists call.
        /// </summary>
        private RadGridActionList gridActions;
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // A new collection is built on each call, with the base lists first and the grid
                // list last.
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);

                actionLists.Add(GridActions);

                return actionLists;
            }
        }

        private RadGridActionList GridActions
        {
            get
            {
                if (gridActions == null)
                    gridActions = new RadGridActionList(this);

                return gridActions;
            }

        }
        #endregion

        #region Instance Methods

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Turns on template editing, which makes the designer consult TemplateGroups.
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }


        public override String GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            // No editable region carries content: reads return empty and writes are ignored.
            return String.Empty;
        }


        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, String content)
        {
        }

        protected override void OnSchemaRefreshed()
        {
            // Runs the update inside a designer transaction named
            // "RadGrid_SchemaRefreshedTransaction", so the DataKeyNames change is grouped as one
            // undoable step.
            ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(SchemaRefreshedCallback), null, "RadGrid_SchemaRefreshedTransaction");
        }

        private bool SchemaRefreshedCallback(object context)
        {
            try
            {
                // Key names are taken from the target data source and written to the component,
                // not the preview control.
                GridComponent.MasterTableView.DataKeyNames = ControlDesignerHelper.GetDataKeyNamesFromTargetDataSource(this);
                return true;
            }
            catch (Exception ex)
            {
                IComponentDesignerDebugService service = (IComponentDesignerDebugService)Component.Site.GetService(typeof(IComponentDesignerDebugService));

                if (service != null)
                    service.Fail(String.Format("An exception was thrown when calling '{0}'. The exception message is:\n\n{1}", "RadGridDesigner.SchemaRefreshedCallback", ex.Message));
            }

            // Returning false after a failure cancels the transaction instead of committing it.
            return false;
        }
        #endregion

        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

        #region Public properties
        // This property specifies how many sample rows the hosting container should render for the view.
        protected override int SampleRowCount
        {
            get
            {
                // Five rows by default; with paging on, PageSize 10 gives 11 rows and PageSize 250
                // is capped to 101. PageSize 0 keeps 5.
                int sampleRows = 5;
                if (Grid.AllowPaging && Grid.PageSize != 0)
                    sampleRows = Math.Min(Grid.PageSize, 100) + 1;

                return sampleRows;
            }
        }
        #endregion

        /// <summary>
        /// Lets other code in the assembly trigger the same transacted schema refresh.
        /// </summary>
        internal void RefreshSchema()
        {
            OnSchemaRefreshed();
        }
    }
}
