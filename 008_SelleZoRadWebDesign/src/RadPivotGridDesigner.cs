/*
 * Design-time support for RadPivotGrid: the designer renders a preview from generated sample rows,
 * reacts to schema changes inside designer transactions, and opens a collection editor for the
 * grid's Fields. The sample table has one column per field's DataField, so the preview follows the
 * configured fields rather than live data. RadPivotGridTypeDescriptorContext carries the component
 * and the designer into the field editor. The designer itself acts as the editor's
 * IWindowsFormsEditorService and routes its dialogs through the host's IUIService.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms.Design;
using System.Collections;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using SelleZo.Rad.Web.UI;
using System.Linq;
using Data = System.Data;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Context handed to the field editor. Instance is the grid, PropertyDescriptor is its Fields
    /// property, OnComponentChanged does nothing, and OnComponentChanging always allows the edit.
    /// </summary>
    class RadPivotGridTypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
    {
    private IComponent _instance;
    private RadPivotGridDesigner _designer;

    public RadPivotGridTypeDescriptorContext(IComponent instance, RadPivotGridDesigner designer)
    {
        _instance = instance;
        _designer = designer;
    }

    #region ITypeDescriptorContext Members
    public void OnComponentChanged() { }
    public IContainer Container 
    {
        get { return _instance.Site.Container; }
    }
    public bool OnComponentChanging()
    {
        return true;
    }

    public object Instance
    {
        get { return _instance; }
    }
    public PropertyDescriptor PropertyDescriptor
    {
        get { return TypeDescriptor.GetProperties(_instance)["Fields"]; }
    }

    #endregion

    #region IServiceProvider Members

    /// <summary>
    /// Answers editor-service requests with the designer, so dialogs go through its ShowDialog;
    /// every other service comes from the component's site.
    /// </summary>
    public object GetService(Type serviceType)
    {
        if (serviceType == typeof(IWindowsFormsEditorService))
        {
            return _designer;
        }

        return _instance.Site.GetService(serviceType);
    }

        #endregion
    }
    public class RadPivotGridDesigner : DataBoundControlDesigner, IWindowsFormsEditorService
    {
        private bool _ignoreSchemaRefreshedEvent;
        private SelleZo.Rad.Web.UI.RadPivotGrid radPivotGrid;
        /// <summary>
        /// The component that sits on the page. PivotGrid below returns ViewControl, which is a
        /// separate preview instance because UsePreviewControl is true, so lasting changes go
        /// through this property.
        /// </summary>
        protected internal SelleZo.Rad.Web.UI.RadPivotGrid PivotGridComponent
        {
            get
            {
                return (SelleZo.Rad.Web.UI.RadPivotGrid)Component;
            }
        }


        public SelleZo.Rad.Web.UI.RadPivotGrid PivotGrid
        {
            get
            {
                return (SelleZo.Rad.Web.UI.RadPivotGrid)ViewControl;
            }
        }

        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Built fresh on each read: the base lists come first, then this grid's own list.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                this.PopulateActionLists(actionLists);

                return actionLists;
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            this.radPivotGrid = component as SelleZo.Rad.Web.UI.RadPivotGrid;
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        public virtual void PopulateActionLists(DesignerActionListCollection actionLists)
        {
            actionLists.Add(new RadPivotGridDesignerActionList(this));
        }

        /// <summary>
        /// GeneratedSampleData's loop starts at 1, so it makes one row fewer than this number.
        /// Default 5 gives 4 rows; paging with PageSize 10 gives 11, which is 10 rows or one page;
        /// PageSize 500 is capped to 101, which is 100 rows.
        /// </summary>
        protected override int SampleRowCount
        {
            get
            {
                int itemCount = 5;
                if (PivotGrid.AllowPaging && PivotGrid.PageSize != 0)
                {
                    itemCount = Math.Min(PivotGrid.PageSize, 100) + 1;
                }

                return itemCount;
            }
        }

        /// <summary>
        /// No editable regions are offered: content that is set is ignored, and the content read
        /// back is empty.
        /// </summary>
        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
        {
        }
        public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            return string.Empty;
        }

        /// <summary>
        /// Skipped in template mode and while SchemaRefreshedCallback is running, so a refresh
        /// raised by its own changes starts no nested transaction. The wait cursor is restored even
        /// if the change throws.
        /// </summary>
        protected override void OnSchemaRefreshed()
        {
            if (!InTemplateMode && !_ignoreSchemaRefreshedEvent)
            {
                // Repopulate data for the mapped columns
                Cursor originalCursor = Cursor.Current;
                try
                {
                    // show the user something is happening
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(SchemaRefreshedCallback), null, "RadPivotGrid_SchemaRefreshedTransaction");
                    UpdateDesignTimeHtml();
                } 
                finally 
                {
                    Cursor.Current = originalCursor;
                }
            }
        }

        internal IDataSourceViewSchema GetDataSourceSchema()
        {
            DesignerDataSourceView view = DesignerView;
            if (view != null)
            {
                return view.Schema;
            }

            return null;
        }

        /// <summary>
        /// The flag holds only while the callback runs and is cleared in finally. The schema is
        /// applied only when a DataSourceID is set and a schema is available. Returning true lets
        /// the transaction commit.
        /// </summary>
        private bool SchemaRefreshedCallback(object context)
        {
            _ignoreSchemaRefreshedEvent = true;
            try
            {
                IDataSourceViewSchema schema = GetDataSourceSchema();
                if ((DataSourceID.Length > 0) && (schema != null))
                {
                    ApplySchemaOnTableView(PivotGridComponent, schema);
                }

                return true;
            }
            finally
            {
                _ignoreSchemaRefreshedEvent = false;
            }
        }

        /// <summary>
        /// Gathers the names of bindable primary-key fields; a null or empty schema does nothing.
        /// </summary>
        private void ApplySchemaOnTableView(RadPivotGrid pivotGrid, IDataSourceViewSchema schema)
        {

            if (schema != null)
            {
                IDataSourceFieldSchema[] properties = schema.GetFields();
                ArrayList keyNames = new ArrayList();
                if ((properties != null) && (properties.Length != 0))
                {
                    foreach (IDataSourceFieldSchema property in properties)
                    {
                        if (RadListView.IsBindableType(property.DataType))
                        {

                            string name = property.Name;

                            // If it is a primary key, we will put it into keyMaps
                            if (property.PrimaryKey)
                            {
                                keyNames.Add(name);
                            }
                        }
                    }
                    int keyCount = keyNames.Count;
                    if (keyCount > 0)
                    {
                        string[] keyNameArray = new string[keyCount];
                        keyNames.CopyTo(keyNameArray, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps in the sample source and clears DataSourceID so that DataBind uses DataSource.
        /// Both values are restored in finally, even if binding throws. When the sample source is
        /// null, nothing is bound.
        /// </summary>
        protected override void DataBind(BaseDataBoundControl dataBoundControl) 
        {
            IEnumerable dataSource = GetDesignTimeDataSource();
            string oldDataSourceID = dataBoundControl.DataSourceID;
            object oldDataSource = dataBoundControl.DataSource;

            // temporarily set the dummy data source
            dataBoundControl.DataSource = dataSource;
            dataBoundControl.DataSourceID = string.Empty;

            try
            {
                if (dataSource != null)
                {
                    dataBoundControl.DataBind();
                }
            }
            finally
            {
                // restore the old data source and ID
                dataBoundControl.DataSource = oldDataSource;
                dataBoundControl.DataSourceID = oldDataSourceID;
            }
        }

        public override string GetDesignTimeHtml() 
        {
            return base.GetDesignTimeHtml();
        }

        /// <summary>
        /// Prefers the rows generated from Fields. Falls back to the base sample source when that
        /// result is a collection with no rows, e.g. when SampleRowCount is 1 or less.
        /// </summary>
        protected override IEnumerable GetDesignTimeDataSource()
        {
            IEnumerable fakeDataSource = null;
            DesignerDataSourceView view = DesignerView;
            fakeDataSource = GeneratedSampleData(SampleRowCount);
            if (fakeDataSource != null)
            {
                ICollection rows = fakeDataSource as ICollection;
                if (rows == null || rows.Count > 0)
                {
                    return fakeDataSource;
                }
            }

            return GetSampleDataSource();
        }

        /// <summary>
        /// A column is added once per distinct DataField: int for aggregate fields, string for the
        /// others. Row i, for i from 1 to itemCount-1, holds i in aggregate columns and the field
        /// name plus i elsewhere, e.g. Region3 for a field bound to Region in row 3.
        /// </summary>
        protected IEnumerable GeneratedSampleData(int itemCount)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            List<string> pkColumnNames = new List<string>();

            foreach (PivotGridField field in PivotGrid.Fields)
            {
                if (!dt.Columns.Contains(field.DataField))
                {
                    pkColumnNames.Add(field.DataField);
                    if (field is PivotGridAggregateField)
                    {
                        dt.Columns.Add(field.DataField, typeof(int));
                    }
                    else
                    {
                        dt.Columns.Add(field.DataField, typeof(string));
                    }
                }
            }

            try
            {
                for (int i = 1; i < itemCount; i++)
                {
                    Data.DataRow row = dt.NewRow();
                    //construct a new row by filling in sample data for each column
                    foreach (PivotGridField field in PivotGrid.Fields)
                    {
                        if (field is PivotGridAggregateField)
                        {
                            row[field.DataField] = i;
                        }
                        else
                        {
                            row[field.DataField] = field.DataField + i.ToString();
                        }
                    }
                    //add the new row to the data table
                    dt.Rows.Add(row);
                }
            }
            catch(System.ArgumentException)
            {
                // If filling fails because some field has no DataField, the failure is reported as
                // a PivotGridException; otherwise the rows added so far are returned.
                foreach (PivotGridField field in PivotGrid.Fields)
                {
                    if (string.IsNullOrEmpty(field.DataField))
                    {
                        throw new PivotGridException("All fields need to have set valid DataField");
                    }
                }
            }

            return dt.DefaultView;
        }

        /// <summary>
        /// The context passed to the editor also serves as its service provider, which hands back
        /// this designer for editor-service requests.
        /// </summary>
        public void ShowRadFilterFieldsCollectionEditor()
        {
            RadPivotGridFieldEditorForm fieldEditor = new RadPivotGridFieldEditorForm(typeof(SelleZo.Rad.Web.UI.PivotGridFieldsCollection), this.radPivotGrid, "RadPivotGrid");
            RadPivotGridTypeDescriptorContext context = new RadPivotGridTypeDescriptorContext(this.Component, this);
            try
            {
                fieldEditor.EditValue(context, context, this.radPivotGrid.Fields);
            }
            catch (Exception)
            {
            }

        }

        #region IWindowsFormsEditorService

        /// <summary>
        /// Drop-down editing is not supported; both drop-down members do nothing.
        /// </summary>
        public void CloseDropDown()
        {
            // nothing
        }

        public void DropDownControl(System.Windows.Forms.Control control)
        {
            // nothing
        }

        /// <summary>
        /// Dialogs are shown through the host's IUIService, so the design environment owns them.
        /// </summary>
        public DialogResult ShowDialog(Form dialog)
        {
            IUIService uiService = (IUIService)this.Component.Site.GetService(typeof(IUIService));
            return uiService.ShowDialog(dialog);
        }

        #endregion
    }
}
