/*
 * Design-time designer for RadListView: it exposes the control's eleven templates for template
 * editing, adds an action list and reacts to schema changes in the data source. ListViewComponent
 * is the component being edited, while ListView is the ViewControl used for rendering, which is a
 * preview copy because UsePreviewControl returns true. When the schema refreshes outside template
 * mode, OnSchemaRefreshed runs SchemaRefreshedCallback inside a designer transaction. The callback
 * may ask the user before resetting DataKeyNames and then refills the keys from the schema's
 * primary keys. _ignoreSchemaRefreshedEvent stays set for the whole callback, so a refresh raised
 * by these changes does not re-enter it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using SelleZo.Rad.Web.UI;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.Design
{
    public class RadListViewDesigner : DataBoundControlDesigner
    {
        /// <summary>
        /// Template property names on RadListView. Each entry is used as both the definition name
        /// and the property name, so it must match a template property exactly.
        /// </summary>
        private readonly string[] _listViewTemplates = new string[] {
			"LayoutTemplate",
			"ItemTemplate",
			"AlternatingItemTemplate",
			"SelectedItemTemplate",
			"EditItemTemplate",
			"InsertItemTemplate",
			"ItemSeparatorTemplate",
			"EmptyDataTemplate",
			"EmptyItemTemplate",
			"GroupTemplate",
			"GroupSeparatorTemplate"
        };

        /// <summary>
        /// True only while SchemaRefreshedCallback runs; OnSchemaRefreshed does nothing while it is
        /// set.
        /// </summary>
        private bool _ignoreSchemaRefreshedEvent;

        /// <summary>
        /// The component on the design surface. Property changes such as DataKeyNames are made
        /// here, whereas ListView reads the preview control.
        /// </summary>
        protected internal RadListView ListViewComponent
        {
            [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
            get
            {
                return (RadListView)Component;
            }
        }

        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // Base actions come first, followed by whatever PopulateActionLists adds, so a
                // derived designer can extend the list by overriding that method.
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange( base.ActionLists );

                PopulateActionLists(actionLists);

                return actionLists;
            }
        }

        public override TemplateGroupCollection TemplateGroups
        {
            get
            {
                // If building the group throws, the error is shown in a message box and the base
                // groups are returned without the RadListView group.
                try
                {
                    TemplateGroupCollection coll = base.TemplateGroups;

                    AddListViewsTemplateGroups(coll, "RadListView", ListViewComponent);

                    return coll;
                }
                catch(Exception ex)
                {
                    MessageBox.Show(String.Format("Error creating template groups. Reason: {0}", ex));
                }

                return base.TemplateGroups;
            }
        }

        public RadListView ListView
        {
            get
            {
                return (RadListView)ViewControl;
            }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        protected override int SampleRowCount
        {
            get
            {
                // Gives 5 sample rows by default. With paging on, it gives one more than the page
                // size, with the page size capped at 100. Example: PageSize 10 gives 11 rows,
                // PageSize 500 gives 101, and PageSize 0 keeps 5.
                int pageSize = 5;

                if (ListView.AllowPaging && ListView.PageSize != 0)
                {
                    pageSize = Math.Min(ListView.PageSize, 100) + 1;
                }

                return pageSize;
            }
        }

        public override void Initialize( IComponent component )
        {
            base.Initialize( component );

            // Turns on template editing, which uses the groups supplied by TemplateGroups.
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        /// <summary>
        /// Adds the RadListView action list; the method is virtual, so a derived designer can
        /// change what is added.
        /// </summary>
        public virtual void PopulateActionLists(DesignerActionListCollection actionLists)
        {
            actionLists.Add(new RadListViewDesignerActionList(this));
        }

        private void AddListViewsTemplateGroups(TemplateGroupCollection templateGroups, string tableName, RadListView tableView)
        {
            templateGroups.Add(GetObjectTemplateGroup(tableName, tableView, _listViewTemplates));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        protected TemplateGroup GetObjectTemplateGroup( string templateGroupName,
                                                        object listViewObject,
                                                        string[] properties )
        {
            // Creates one definition per name, reading the template property of that name from
            // listViewObject; each definition gets a new, empty Style.
            TemplateGroup templateGroup = new TemplateGroup( templateGroupName );
            foreach( string templateName in properties )
            {
                TemplateDefinition templateDefinition = new TemplateDefinition( this,
                                                                                templateName,
                                                                                listViewObject,
                                                                                templateName,
                                                                                new System.Web.UI.WebControls.Style() );
                templateDefinition.SupportsDataBinding = SupportsDataBinding( templateName );
                templateGroup.AddTemplateDefinition( templateDefinition );
            }

            return templateGroup;
        }

        /// <summary>
        /// Returns false only for these five names; any other name, including one not listed in
        /// _listViewTemplates, gets true.
        /// </summary>
        private bool SupportsDataBinding(string templateName) 
        {
            if (templateName == "EmptyDataTemplate" ||
                templateName == "EmptyItemTemplate" ||
                templateName == "ItemSeparatorTemplate" ||
                templateName == "GroupSeparatorTemplate" ||
                templateName == "GroupTemplate")
            {
                return false;
            }

            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public override void SetEditableDesignerRegionContent( EditableDesignerRegion region, string content )
        {
        }

        public override string GetEditableDesignerRegionContent( EditableDesignerRegion region )
        {
            return String.Empty;
        }

        public override string GetDesignTimeHtml()
        {
            // With no ItemTemplate there is nothing to render, so a placeholder with instructions
            // is shown instead.
            if (ListView.ItemTemplate == null)
                return GetEmptyDesignTimeHtml();

            return base.GetDesignTimeHtml();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        protected override string GetEmptyDesignTimeHtml()
        {
            return CreatePlaceHolderDesignTimeHtml("Switch to source view to edit the control's templates, or choose <br /> a data source and open the layout editor to select a predefined layout.");
        }

        [SuppressMessage( "Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope" )]
        protected override void OnSchemaRefreshed()
        {
            // Skipped while templates are being edited and while the callback itself is changing
            // the component.
            if( !InTemplateMode && !_ignoreSchemaRefreshedEvent )
            {
                // The cursor is restored in finally, even if the transaction or the refresh
                // throws.
                Cursor currentCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // Running the callback as a transaction groups its DataKeyNames changes into
                    // one designer change.
                    InvokeTransactedChange(Component, new TransactedChangeCallback(SchemaRefreshedCallback), null, "RadListView_SchemaRefreshedTransaction");
                    UpdateDesignTimeHtml();
                }
                finally
                {
                    Cursor.Current = currentCursor;
                }
            }
        }

        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
        internal IDataSourceViewSchema GetDataSourceSchema()
        {
            DesignerDataSourceView view = DesignerView;
            if( null != view )
            {
                return view.Schema;
            }

            return null;
        }

        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
        private bool SchemaRefreshedCallback( object context )
        {
            // Set before any change, so schema refreshes triggered by these edits are ignored. It
            // is cleared in finally, even when a dialog or ApplySchemaOnTableView throws.
            _ignoreSchemaRefreshedEvent = true;
            try
            {
                IDataSourceViewSchema schema = GetDataSourceSchema();
                // With both a data source and a schema, existing keys are replaced only if the
                // user agrees; with no existing keys, the schema is applied directly. Without
                // both, the user may only clear the existing keys, and no schema is applied.
                if( DataSourceID.Length > 0 && schema != null )
                {
                    if( ListViewComponent.DataKeyNames.Length != 0 )
                    {
                        if( DialogResult.Yes == MessageBox.Show( String.Format( "Apply the new datasource schema to {0} ?", ListViewComponent.ID ), "Telerik RadListView designer", MessageBoxButtons.YesNo ) )
                        {
                            ListViewComponent.DataKeyNames = new string[0];
                            ApplySchemaOnTableView( ListViewComponent, schema );
                        }
                    }
                    else
                    {
                        ApplySchemaOnTableView( ListViewComponent, schema );
                    }
                }
                else
                {
                    if( ListViewComponent.DataKeyNames.Length != 0 )
                    {
                        if( DialogResult.Yes == MessageBox.Show( String.Format( "Clear the datasource schema of {0} ?", ListViewComponent.ID ), "Telerik RadGrid designer", MessageBoxButtons.YesNo ) )
                        {
                            ListViewComponent.DataKeyNames = new string[0];
                        }
                    }
                }
                // Returns true on every path, whether or not the user agreed to a change.
                return true;
            }
            finally
            {
                _ignoreSchemaRefreshedEvent = false;
            }
        }

        internal Collection<RadListViewDesignLayout> AutoLayouts
        {
            get
            {
                // The component must be sited: the designer host is fetched through
                // Component.Site.
                IDesignerHost designerHost = (IDesignerHost)Component.Site.GetService( typeof( IDesignerHost ) );
                DesignerDataSourceView view = DesignerView;
                IDataSourceViewSchema schema = null;
                if( null != view )
                {
                    schema = view.Schema;
                }
                // schema stays null when there is no designer data source view, and it is passed
                // on as is.
                return RadListViewDesignLayout.GetLayouts( designerHost, schema );
            }
        }

        /// <summary>
        /// Sets DataKeyNames to the primary-key fields of bindable type, in schema order. Example:
        /// fields Id (int, primary key), Name and Created give {"Id"}. With no such field,
        /// DataKeyNames is left as it was, which after a confirmed reset is empty.
        /// </summary>
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
        private void ApplySchemaOnTableView( RadListView listView, IDataSourceViewSchema schema )
        {
            if( null != schema )
            {
                IDataSourceFieldSchema[] fieldSchema = schema.GetFields();
                if( null != fieldSchema && fieldSchema.Length > 0 )
                {
                    ArrayList keyNames = new ArrayList();
                    foreach( IDataSourceFieldSchema field in fieldSchema )
                    {
                        // Primary keys whose type RadListView cannot bind are skipped and never
                        // become data keys.
                        if( RadListView.IsBindableType( field.DataType ) )
                        {
                            string fieldName = field.Name;
                            if( field.PrimaryKey )
                            {
                                keyNames.Add( fieldName );
                            }
                        }
                    }

                    int count = keyNames.Count;
                    if( count > 0 )
                    {
                        string[] strKeyNames = new string[count];
                        keyNames.CopyTo( strKeyNames, 0 );
                        listView.DataKeyNames = strKeyNames;
                    }
                }
            }
        }
    }
}
