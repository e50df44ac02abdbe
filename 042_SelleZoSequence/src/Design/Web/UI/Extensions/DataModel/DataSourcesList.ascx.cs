/*
 * Lists the data model's queries and query references grouped by type kind, offers the data source
 * types that may be added, and removes or selects existing entries. OnLoad calls FillData to
 * rebuild the grouped table from the builder's container on every request, and OnPreRender then
 * binds the list of addable types from GetSourceTypeData. Clicking an entry runs OnEditLinkClick,
 * which builds modal dialog options for the matching editor wizard and enables the Edit and Remove
 * buttons. The selected query name is kept in session state, so FillData can select the same entry
 * again after a postback. OnRemoveButtonClick deletes the named entry from both the data model and
 * the builder container, then rebuilds the table.
 */
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    using System;
    using System.Linq;
    using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
    using SelleZo.Sequence.Design.Web.Utility;
    using SelleZo.Sequence.Design.Web.WebControls;
    using System.Collections.Generic;
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.Globalization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling.Design;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Data.Modeling.Emit;
    using SelleZo.Sequence.Data.Modeling.Design.Services;
    using SelleZo.Sequence.Dynamic.Data;
    using System.Web.UI.HtmlControls;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Web.Security;

    public class DataSourcesList : ComponentDesignerView<object>, IEntityModelComponentControl
    {
        /// <summary>
        /// Default set of data source kinds that may be added when nothing else is stored in view
        /// state; SqlQuery is not in it, so the SQL Query entry gets no options by default and its
        /// link is hidden.
        /// </summary>
        static EntityQueryAllowedTypeKind defaultAllowedEntityQueryTypeKind =
            EntityQueryAllowedTypeKind.Table |
            EntityQueryAllowedTypeKind.Lookup |
            EntityQueryAllowedTypeKind.StoredProcedure |
            EntityQueryAllowedTypeKind.Service |
            EntityQueryAllowedTypeKind.File;

        protected UpdatePanel DataSourceUpdatePanel;

        protected HiddenField RemoveDataSourceHiddenField;

        protected HiddenField SelectedDataSourceHiddenField;

        protected HtmlTable DataSourcesListTable;

        protected Button AddButton;

        protected ListView typeListView;

        protected Button EditButton;

        protected Button RemoveButton;

        protected Button ReloadButton;

        protected virtual string EntityModelClientName
        {
            get
            {
                return "__EntityModelBuilder";
            }
        }

        /// <summary>
        /// Query string handed to every DataSourcesOptions built here; it falls back to the host's
        /// component query until a value is stored in view state.
        /// </summary>
        public string DataModelQuery
        {
            get
            {
                return ViewState.Get<string>("DataModelQuery", Host.ComponentQuery);
            }
            set
            {
                ViewState.Set<string>("DataModelQuery", value);
            }
        }

        #region IEntityModelComponentControl Members

        public EntityDataModel DataModel
        {
            get;
            set;
        }

        /// <summary>
        /// Flags read by GetSourceTypeData; a kind only gets dialog options, and so a visible link,
        /// when its flag is set here.
        /// </summary>
        public EntityQueryAllowedTypeKind AllowedEntityQueryTypeKind
        {
            get
            {
                return ViewState.Get<EntityQueryAllowedTypeKind>("AllowedEntityQueryTypeKind", defaultAllowedEntityQueryTypeKind);
            }
            set
            {
                ViewState.Set<EntityQueryAllowedTypeKind>("AllowedEntityQueryTypeKind", value);
            }
        }

        public DesigntimeEntityModelFactory EntityModelFactory
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in session rather than view state, so the selection outlives the page's view state;
        /// a missing entry reads as an empty string, which means nothing is selected.
        /// </summary>
        public string SelectedQueryName
        {
            get
            {
                return (Session["SelectedQueryName"] == null) ? string.Empty : Session["SelectedQueryName"].ToString();
            }
            set
            {
                Session["SelectedQueryName"] = value;
            }
        }

        #endregion

        /// <summary>
        /// One row of the addable-types list; a null Options value makes OnTypeItemDataBound hide
        /// the row's link.
        /// </summary>
        private class SourceType
        {
            public string TypeName { get; private set; }
            public string ImageName { get; private set; }
            /// <summary>
            /// Built from ImageName under a fixed resources folder, and passed through ResolveUrl
            /// when bound.
            /// </summary>
            public string ImageUrl { get { return "~/Web/UI/UXStudio/Resources/Images/" + ImageName; } }
            public DataSourcesOptions Options { get; private set; }

            public SourceType(string typeName, string imageName)
            {
                this.TypeName = typeName;
                this.ImageName = imageName;
            }

            public SourceType(string typeName, string imageName, DataSourcesOptions options)
            {
                this.TypeName = typeName;
                this.ImageName = imageName;
                this.Options = options;
            }
        }

        /// <summary>
        /// The table of dynamic link buttons is rebuilt during Load on every request, so postback
        /// click events on those links can reach OnEditLinkClick.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FillData();
        }

        /// <summary>
        /// Binding here, after the click handlers have run, makes the type list reflect the allowed
        /// kinds and namespace as they stand at the end of the request.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            typeListView.DataSource = GetSourceTypeData();
            typeListView.DataBind();
        }

        protected void OnTypeItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem ListItem = e.Item as ListViewDataItem;
                LinkButton OptionLink = e.Item.FindControl<LinkButton>("typeListBoxItem");
                SourceType SourceData = (SourceType)ListItem.DataItem;
                OptionLink.Text = SourceData.TypeName;
                OptionLink.Style[HtmlTextWriterStyle.BackgroundImage] = ResolveUrl(SourceData.ImageUrl);
                if (SourceData.Options != null)
                {
                    // The client script declares a variable named after EntityModelClientName,
                    // pointing to the element with that id, before it opens the modal dialog for
                    // the chosen type.
                    OptionLink.OnClientClick = "onTypeItemClick($(this),function(){ var " + EntityModelClientName + " = document.getElementById(\"" + EntityModelClientName + "\"); " + Page.ClientScript.GetShowModalDialogReference(SourceData.Options) + "})";
                }
                else
                {
                    // Types with no options, because their flag is not allowed, are not shown.
                    OptionLink.Visible = false;
                }
            }
        }

        /// <summary>
        /// Enables Edit and Remove only while a query name is selected in the session.
        /// </summary>
        private void OnEditButtonClick(object sender, EventArgs e)
        {
            EditButton.Enabled = !string.IsNullOrEmpty(SelectedQueryName);
            RemoveButton.Enabled = !string.IsNullOrEmpty(SelectedQueryName);
        }

        private void OnRemoveButtonClick(object sender, EventArgs e)
        {

            // Removes the data source definition with the hidden field's name from the data model,
            // if one exists; a missing definition is skipped.
            DataSourceDefinition datasource = DataModel.DataSources.FirstOrDefault(ds => ds.Name == RemoveDataSourceHiddenField.Value);
            if (datasource != null)
            {
                DataModel.DataSources.Remove(datasource);
            }

            // The same name is then removed from the container as a query, a query reference, a
            // data source and an entity, so the table rebuilt by FillData no longer lists it.
            var builder = EntityModelFactory.Builder;
            builder.Container.RemoveQuery(RemoveDataSourceHiddenField.Value);
            builder.Container.RemoveQueryReference(RemoveDataSourceHiddenField.Value);
            builder.Container.RemoveDataSource(RemoveDataSourceHiddenField.Value);
            builder.Container.RemoveEntity(RemoveDataSourceHiddenField.Value);

            // Clears the selection in the buttons, the session and the highlight field, so
            // FillData does not select the removed entry again.
            EditButton.Enabled = false;
            RemoveButton.Enabled = false;
            SelectedQueryName = null;
            FillData();
            SelectedDataSourceHiddenField.Value = string.Empty;
        }

        private void OnEditLinkClick(object sender, EventArgs e)
        {
            // Splitting on the characters of "##" splits on each '#', so "Orders##Table" gives
            // "Orders", an empty string and "Table"; the name is at index 0 and the type kind at
            // index 2.
            string[] split = ((LinkButton)sender).CommandArgument.Split("##".ToCharArray());
            string name = split[0];
            string typeKind = split[2];
            var options = new DataSourcesOptions(this, DataModelQuery);
            SelectedQueryName = name;
            options.QueryName = name;
            options.IsNew = false;
            options.ClientValueControl = EntityModelClientName;

            // Parsing ignores case; each kind sets the wizard URL and any dialog size, and
            // LookupTable sets no height or width. A kind with no case leaves the URL unset.
            switch ((EntityQueryTypeKind)Enum.Parse(typeof(EntityQueryTypeKind), typeKind, true))
            {
                case EntityQueryTypeKind.Table:
                    options.Height = new Unit(580);
                    options.Url = "~/Web/UI/Extensions/DataModel/TableDataSourceEditorWizard.aspx";
                    break;
                case EntityQueryTypeKind.LookupTable:
                    options.Url = "~/Web/UI/Extensions/DataModel/LookupTableDataSourceEditorWizard.aspx";
                    break;
                case EntityQueryTypeKind.StoredProcedure:
                    options.Height = new Unit(700);
                    options.Width = new Unit(800);
                    options.Url = "~/Web/UI/Extensions/DataModel/StoredProcedureDataSourceEditorWizard.aspx";
                    break;
                case EntityQueryTypeKind.Service:
                    options.Height = new Unit(620);
                    options.Width = new Unit(800);
                    options.Url = "~/Web/UI/Extensions/DataModel/ServiceDataSourceEditorWizard.aspx";
                    break;
                case EntityQueryTypeKind.File:
                    options.Height = new Unit(600);
                    options.Width = new Unit(800);
                    options.Url = "~/Web/UI/Files/Data/FileDataSourceEditorWizard.aspx";
                    break;
            }

            EditButton.Enabled = true;
            // The Edit button opens the chosen editor for the existing query, since IsNew is false
            // and QueryName is set.
            EditButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);

            RemoveButton.Enabled = true;
            // Remembers which name the Remove button deletes and which link's client id is
            // highlighted.
            RemoveDataSourceHiddenField.Value = name;
            SelectedDataSourceHiddenField.Value = ((LinkButton)sender).ClientID;
        }

        /// <summary>
        /// Builds the addable types in a fixed order: Table, Lookup Table, then Stored Procedure,
        /// SQL Query and Service when the namespace allows them, then File. A type whose flag is
        /// not set keeps null options and is hidden when bound.
        /// </summary>
        private List<SourceType> GetSourceTypeData()
        {
            var result = new List<SourceType>();
            var entityNamespace = (EntityNamespace)DataModel.EntityModelNamespace;
            DataSourcesOptions TableOptions = null;
            DataSourcesOptions LookupTableOptions = null;
            DataSourcesOptions FileOptions = null;

            // Each kind is tested on its own bit in AllowedEntityQueryTypeKind.
            if ((AllowedEntityQueryTypeKind & EntityQueryAllowedTypeKind.Table) == EntityQueryAllowedTypeKind.Table)
            {
                TableOptions = new DataSourcesOptions(this, DataModelQuery);
                TableOptions.QueryName = string.Empty;
                TableOptions.Height = new Unit(580);
                TableOptions.IsNew = true;
                TableOptions.Url = "~/Web/UI/Extensions/DataModel/TableDataSourceEditorWizard.aspx";
                TableOptions.ClientValueControl = EntityModelClientName;
            }
            if ((AllowedEntityQueryTypeKind & EntityQueryAllowedTypeKind.Lookup) == EntityQueryAllowedTypeKind.Lookup)
            {
                LookupTableOptions = new DataSourcesOptions(this, DataModelQuery);
                LookupTableOptions.QueryName = string.Empty;
                LookupTableOptions.IsNew = true;
                LookupTableOptions.Url = "~/Web/UI/Extensions/DataModel/LookupTableDataSourceEditorWizard.aspx";
                LookupTableOptions.ClientValueControl = EntityModelClientName;
            }
            if ((AllowedEntityQueryTypeKind & EntityQueryAllowedTypeKind.File) == EntityQueryAllowedTypeKind.File)
            {
                FileOptions = new DataSourcesOptions(this, DataModelQuery);
                FileOptions.Height = new Unit(620);
                FileOptions.Width = new Unit(800);
                FileOptions.QueryName = string.Empty;
                FileOptions.IsNew = true;
                FileOptions.Url = "~/Web/UI/Files/Data/FileDataSourceEditorWizard.aspx";
                FileOptions.ClientValueControl = EntityModelClientName;
            }
            result.Add(new SourceType("Table", "table.jpg", TableOptions));
            result.Add(new SourceType("Lookup Table", "LookupTable.jpg", LookupTableOptions));

            // When the namespace scheme is "user", the Stored Procedure, SQL Query and Service
            // rows are left out of the list entirely rather than hidden; a null namespace keeps
            // them.
            if (entityNamespace == null || entityNamespace.Scheme != "user")
            {
                DataSourcesOptions StoredProcedureOptions = null;
                DataSourcesOptions ServiceOptions = null;
                DataSourcesOptions SqlQueryOptions = null;
                if ((AllowedEntityQueryTypeKind & EntityQueryAllowedTypeKind.StoredProcedure) == EntityQueryAllowedTypeKind.StoredProcedure)
                {
                    StoredProcedureOptions = new DataSourcesOptions(this, DataModelQuery);
                    StoredProcedureOptions.Height = new Unit(700);
                    StoredProcedureOptions.Width = new Unit(800);
                    StoredProcedureOptions.QueryName = string.Empty;
                    StoredProcedureOptions.IsNew = true;
                    StoredProcedureOptions.Url = "~/Web/UI/Extensions/DataModel/StoredProcedureDataSourceEditorWizard.aspx";
                    StoredProcedureOptions.ClientValueControl = EntityModelClientName;
                }
                if ((AllowedEntityQueryTypeKind & EntityQueryAllowedTypeKind.SqlQuery) == EntityQueryAllowedTypeKind.SqlQuery)
                {
                    SqlQueryOptions = new DataSourcesOptions(this, DataModelQuery);
                }
                if ((AllowedEntityQueryTypeKind & EntityQueryAllowedTypeKind.Service) == EntityQueryAllowedTypeKind.Service)
                {
                    ServiceOptions = new DataSourcesOptions(this, DataModelQuery);
                    ServiceOptions.QueryName = string.Empty;
                    ServiceOptions.IsNew = true;
                    ServiceOptions.Url = "~/Web/UI/Extensions/DataModel/ServiceDataSourceEditorWizard.aspx";
                    ServiceOptions.Height = new Unit(620);
                    ServiceOptions.Width = new Unit(800);
                    ServiceOptions.ClientValueControl = EntityModelClientName;
                }

                result.Add(new SourceType("Stored Procedure", "sp.jpg", StoredProcedureOptions));
                result.Add(new SourceType("SQL Query", "sql2.png", SqlQueryOptions));
                result.Add(new SourceType("Service", "service.jpg", ServiceOptions));
            }

            result.Add(new SourceType("File", "file.png", FileOptions));

            return result;
        }

        /// <summary>
        /// Rebuilds the grouped table: one header row for each value of EntityQueryTypeKind, then
        /// one row for each query of that kind and one for each query reference, each group sorted
        /// by name.
        /// </summary>
        private void FillData()
        {
            var builder = EntityModelFactory.Builder;
            EditButton.Click += OnEditButtonClick;
            RemoveButton.Click += OnRemoveButtonClick;
            // Rows are cleared first so the table holds no duplicate entries when it is rebuilt
            // after a removal.
            DataSourcesListTable.Rows.Clear();
            var linkId = 0;
            // A header row is added for every kind, even when it has no queries.
            foreach (var entityQueryType in Enum.GetValues(typeof(EntityQueryTypeKind)))
            {
                var currentType = (EntityQueryTypeKind)entityQueryType;
                var row = new HtmlTableRow();
                var cell = new HtmlTableCell("th");
                cell.InnerText = GetEntityQueriesGroupTitleFromTypeKind(currentType);
                row.Cells.Add(cell);
                DataSourcesListTable.Rows.Add(row);
                foreach (var entityQuery in builder.Container.Queries.Where(q => q.TypeKind == currentType).OrderBy(q => q.Name))
                {
                    row = new HtmlTableRow();
                    cell = new HtmlTableCell("td");
                    string dataSourceDetail = string.Empty;
                    // A detail suffix is only shown when the container knows the data source and
                    // the data model has its definition; otherwise only the name is shown.
                    if (builder.Container.GetDataSource(entityQuery.DataSource) != null)
                    {
                        var dataSourceDefinition = DataModel.GetDataSource(entityQuery.DataSource);
                        if (dataSourceDefinition != null)
                        {
                            if (dataSourceDefinition is DbDataSourceDefinition)
                            {
                                dataSourceDetail = " (" + ((DbDataSourceDefinition)dataSourceDefinition).CommandText + ")";
                            }
                            else if (dataSourceDefinition is MethodDataSourceDefinition)
                            {
                                var methodSignature = ((MethodDataSourceDefinition)dataSourceDefinition).Method.Signature;
                                // Cuts the signature to the method name: "int GetOrders(int id)"
                                // becomes "GetOrders(int id)" after the first space, then
                                // "GetOrders" before the first parenthesis.
                                methodSignature = methodSignature.Substring(methodSignature.IndexOf(" ") + 1);
                                methodSignature = methodSignature.Substring(0, methodSignature.IndexOf("("));
                                dataSourceDetail = " (" + methodSignature + ")";
                            }
                        }
                    }
                    var link = new LinkButton();
                    // IDs run btn1, btn2 and so on across all groups, so they depend on the same
                    // queries being listed in the same order on each request.
                    link.ID = "btn" + (++linkId).ToString(CultureInfo.InvariantCulture);
                    link.Text = AntiXss.HtmlEncode(entityQuery.Name + dataSourceDetail);
                    // The argument format name##kind is what OnEditLinkClick splits apart.
                    link.CommandArgument = entityQuery.Name + "##" + currentType;
                    link.Click += OnEditLinkClick;
                    cell.Controls.Add(link);
                    row.Cells.Add(cell);
                    DataSourcesListTable.Rows.Add(row);
                    // Selects the session's query again by running the same handler as a click,
                    // which restores the Edit dialog, the Remove target and the highlight.
                    if (entityQuery.Name == SelectedQueryName)
                    {
                        SelectedDataSourceHiddenField.Value = link.ClientID;
                        OnEditLinkClick(link, EventArgs.Empty);
                    }
                }

                foreach (var queryRef in builder.Container.QueryReferences.Where(q => q.TypeKind == currentType).OrderBy(q => q.Name))
                {
                    row = new HtmlTableRow();
                    cell = new HtmlTableCell("td");
                    // A reference is labeled with the namespace of the container in its reference
                    // path instead of a data source detail.
                    EntityNamespace refPath = (EntityNamespace)queryRef.ReferencePath;
                    EntityName refName = new EntityName(refPath.Container);
                    var link = new LinkButton();
                    link.ID = "btn" + (++linkId).ToString(CultureInfo.InvariantCulture);
                    link.Text = AntiXss.HtmlEncode(queryRef.Name + " (" + (string)refName.Namespace + ")");
                    link.CommandArgument = queryRef.Name + "##" + currentType;
                    link.Click += OnEditLinkClick;
                    cell.Controls.Add(link);
                    row.Cells.Add(cell);
                    DataSourcesListTable.Rows.Add(row);
                    if (queryRef.Name == SelectedQueryName)
                    {
                        SelectedDataSourceHiddenField.Value = link.ClientID;
                        OnEditLinkClick(link, EventArgs.Empty);
                    }
                }

            }
        }

        /// <summary>
        /// Header text for each group; a kind with no case here is shown by its enum name.
        /// </summary>
        private static string GetEntityQueriesGroupTitleFromTypeKind(EntityQueryTypeKind type)
        {
            switch (type)
            {
                case EntityQueryTypeKind.Table:
                    return "Tables";
                case EntityQueryTypeKind.LookupTable:
                    return "Lookup Tables";
                case EntityQueryTypeKind.StoredProcedure:
                    return "Stored Procedures";
                case EntityQueryTypeKind.Service:
                    return "Services";
                case EntityQueryTypeKind.File:
                    return "Files";
            }
            return type.ToString();
        }

        #region IComponentDesignerView Membres

        public override void SaveTo(object component)
        {
        }

        #endregion
    }
}
