/*
 * Shows an entity query as an administration grid inside a master page, with per-row edit and
 * delete links, an add button and CSV export. OnLoad builds the columns once, applies the initial
 * sort and sets the data keys. The column set comes from the query's element type, or from a
 * per-table XML file when the page is a system table. Settings, URLs, custom columns and the
 * Initialized guard live in ViewState, so they survive postbacks. Row binding fills association
 * text and links, deletes go to a service or the grid's own delete, and OnPreRender applies text
 * direction and the add button.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Globalization;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using Button = SelleZo.Sequence.Forms.Web.UI.Controls.Button;
using Grid = SelleZo.Sequence.Forms.Web.UI.Controls.Grid;
using GridAttachmentColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridAttachmentColumn;
using GridBoundColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridBoundColumn;
using GridButtonColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridButtonColumn;
using GridCheckBoxColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridCheckBoxColumn;
using GridDateTimeColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridDateTimeColumn;
using GridNumericColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridNumericColumn;
using GridEditableColumn = SelleZo.Rad.Web.UI.GridEditableColumn;
using Image = System.Web.UI.WebControls.Image;
using Label = System.Web.UI.WebControls.Label;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    /// <summary>
    /// Nearly every member reads EntityQueryPage without a null check, so the hosting page must be
    /// an EntityQueryPage.
    /// </summary>
    public class QueryDataViewMaster : MasterPage
    {
        /// <summary>
        /// Unique names of the edit and delete button columns; CreateColumns assigns them and row
        /// binding and export find the columns by them.
        /// </summary>
        private static string EditColumn = "EditColumn";
        private static string DeleteColumn = "DeleteColumn";
        /// <summary>
        /// Name of a boolean row property; when a row has it and it is true, that row's delete
        /// button is hidden.
        /// </summary>
        private static string Permanent = "Permanent";

        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl HtmlTag;
        protected ContentPlaceHolder head;
        protected HtmlGenericControl body;
        protected HtmlForm form1;
        protected HtmlGenericControl mainContainer;
        protected RadScriptManager RadScriptManager;
        protected RadWindow ExportRadWindow;
        protected WizardForm ExportWizardForm;
        protected WizardTemplatedPage ExportWizardPage;
        protected HtmlGenericControl gridTitle;
        protected Label tableNameLabel;
        protected Image ExportImage;
        protected ContentPlaceHolder Content;
        protected Grid lookUpTableGridView;
        protected Button addButton;

        /// <summary>
        /// Serializable because instances are kept in the ViewState list behind CustomColumns.
        /// </summary>
        [Serializable]
        private class ColumnDefinition
        {
            /// <summary>
            /// The constructor sets sorting and filtering to true itself; the DefaultValue
            /// attributes below don't assign anything.
            /// </summary>
            public ColumnDefinition(string name)
            {
                Name = name;
                AllowSorting = true;
                AllowFiltering = true;
            }

            public string Name { get; private set; }
            /// <summary>
            /// Key columns are added to DataKeys, so their values end up in the edit URL's query
            /// string.
            /// </summary>
            public bool IsKey { get; set; }
            [DefaultValue(true)]
            public bool AllowSorting { get; set; }
            [DefaultValue(true)]
            public bool AllowFiltering { get; set; }
            public string CssClass { get; set; }
        }

        /// <summary>
        /// Raised from CreateChildControls with the grid as sender and InitialLoad as the rebind
        /// reason.
        /// </summary>
        public event GridNeedDataSourceEventHandler LoadDataSource;
        /// <summary>
        /// Raised only when no built-in branch of OnLookUpTableGridViewDeleteCommand has already
        /// handled and cancelled the delete.
        /// </summary>
        public event GridCommandEventHandler DeleteCommand;
        /// <summary>
        /// Raised for each data row after this class has filled association text and the edit and
        /// delete buttons, so subscribers can override that work.
        /// </summary>
        public event GridItemEventHandler ItemDataBound;
        /// <summary>
        /// Raised when the XML settings supply SortColumns, before OnLoad parses it, so the page
        /// can still change it.
        /// </summary>
        public event EventHandler SortColumnsInitialized;
        /// <summary>
        /// Raised after the data columns are built and before the delete column is added.
        /// </summary>
        public event EventHandler ColumnsLoaded;

        /// <summary>
        /// Returns null when the hosting page is another type.
        /// </summary>
        public EntityQueryPage EntityQueryPage
        {
            get { return Page as EntityQueryPage; }
        }

        /// <summary>
        /// A query string is appended to this URL; when it already holds a '?' the parameters are
        /// joined with '&amp;' instead.
        /// </summary>
        public string InsertPageUrl
        {
            get { return ViewState.Get("InsertPageUrl", "QueryEditRow.aspx"); }
            set { ViewState.Set<string>("InsertPageUrl", value); }
        }

        public string UpdatePageUrl
        {
            get { return ViewState.Get("UpdatePageUrl", "QueryEditRow.aspx"); }
            set { ViewState.Set<string>("UpdatePageUrl", value); }
        }

        /// <summary>
        /// Used as a format string only in client-delete mode, with {0} replaced by the row's
        /// URL-encoded Id key.
        /// </summary>
        public string DeletePageUrl
        {
            get { return ViewState.Get("DeletePageUrl", "QueryEditRow.aspx"); }
            set { ViewState.Set<string>("DeletePageUrl", value); }
        }

        /// <summary>
        /// Write permission and Editable are checked first, so a stored true can't enable editing
        /// on its own. With permission Read and a stored true, the getter returns false. The setter
        /// still stores the value.
        /// </summary>
        public bool EnableUpdate
        {
            get
            {
                if (EntityQueryPage.Permission != TablePermissionAccess.Write || !Editable)
                    return false;

                return ViewState.Get("EnableUpdate", true);
            }
            set { ViewState.Set<bool>("EnableUpdate", value); }
        }

        public bool EnableInsert
        {
            get
            {
                if (EntityQueryPage.Permission != TablePermissionAccess.Write || !Editable)
                    return false;

                return ViewState.Get("EnableInsert", true);
            }
            set { ViewState.Set<bool>("EnableInsert", value); }
        }

        public bool EnableDelete
        {
            get
            {
                if (EntityQueryPage.Permission != TablePermissionAccess.Write || !Editable)
                    return false;

                return ViewState.Get("EnableDelete", true);
            }
            set { ViewState.Set<bool>("EnableDelete", value); }
        }

        /// <summary>
        /// The setter clears Initialized, so the next OnLoad runs the column set-up again. When
        /// false, primary key members get no column.
        /// </summary>
        public bool RenderDataKeyColumns
        {
            get { return ViewState.Get("RenderDataKeyColumns", true); }
            set
            {
                RefreshColumns();
                ViewState.Set<bool>("RenderDataKeyColumns", value);
            }
        }

        /// <summary>
        /// Comma-separated list where each entry is a column name, optionally followed by one space
        /// and a direction, e.g. "Title desc,Id".
        /// </summary>
        public string SortColumns
        {
            get { return ViewState.Get("SortColumns", string.Empty); }
            set { ViewState.Set<string>("SortColumns", value); }
        }

        public bool OpenInNewWindow
        {
            get { return ViewState.Get("OpenInNewWindow", false); }
            set { ViewState.Set<bool>("OpenInNewWindow", value); }
        }

        public bool IsClientDelete
        {
            get { return ViewState.Get("IsClientDelete", false); }
            set { ViewState.Set<bool>("IsClientDelete", value); }
        }

        public bool AutoGenerateColumns
        {
            get { return ViewState.Get("AutoGenerateColumns", true); }
            set
            {
                RefreshColumns();
                ViewState.Set<bool>("AutoGenerateColumns", value);
            }
        }

        /// <summary>
        /// True only when the query's source kind is Table and the model holds it as a
        /// LinqDataSourceDefinition that isn't a view.
        /// </summary>
        public bool IsTable
        {
            get
            {
                if (EntityQueryPage.EntityQuery.DataSource.TypeKind != EntityDataSourceTypeKind.Table)
                    return false;

                // It only runs when the data source kind is Table.
                var dataSource = EntityQueryPage.EntityQuery.Container.Model.DataModel.DataSources[EntityQueryPage.EntityQuery.DataSource.Name.LocalName] as LinqDataSourceDefinition;
                if (dataSource == null)
                    return false;

                return !dataSource.IsView;
            }
        }

        /// <summary>
        /// Guards the one-time column build in OnLoad; kept in ViewState so postbacks skip it until
        /// RefreshColumns clears it.
        /// </summary>
        protected bool Initialized
        {
            get { return ViewState.Get("Initialized", false); }
            set { ViewState.Set<bool>("Initialized", value); }
        }

        /// <summary>
        /// Until a value is stored, the default is computed on every read: the source is a real
        /// table, or the page has a view.
        /// </summary>
        protected internal bool Editable
        {
            get { return ViewState.Get("Editable", IsTable || EntityQueryPage.HasView); }
            set { ViewState.Set<bool>("Editable", value); }
        }

        private IWorkflowEngine Engine => EntityQueryPage.Engine;

        private IObsService ObsService => Engine.GetService<IObsService>();

        /// <summary>
        /// Created in ViewState on first access, so callers always get a list and never null.
        /// </summary>
        private List<ColumnDefinition> CustomColumns
        {
            get
            {
                if(ViewState["CustomColumns"] == null)
                    ViewState["CustomColumns"] = new List<ColumnDefinition>();
                return ViewState.Get<List<ColumnDefinition>>("CustomColumns");
            }
        }

        /// <summary>
        /// Holds an instance created from the type named in the XML settings; its OnItemDataBound
        /// runs after the ItemDataBound event for each data row.
        /// </summary>
        private IItemDataBoundHandlerExtender ItemDataBoundHandlerExtender
        {
            get { return ViewState.Get<IItemDataBoundHandlerExtender>("ItemDataBoundHandlerExtender"); }
            set { ViewState.Set<IItemDataBoundHandlerExtender>("ItemDataBoundHandlerExtender", value); }
        }

        /// <summary>
        /// A missing app setting allows export. A present value that bool.TryParse can't read gives
        /// false: "True" allows export, "yes" blocks it.
        /// </summary>
        private bool IsTableExportAllowed
        {
            get
            {
                var result = true;
                var allowExportString = ConfigurationManager.AppSettings["SelleZo.Sequence.Administration.Tables.AllowExport"];
                if (allowExportString != null)
                {
                    bool.TryParse(allowExportString, out result);
                }
                return result;
            }
        }

        /// <summary>
        /// Key member names of the element type, followed by custom columns marked IsKey. With key
        /// Id and a custom key column Code this gives Id, Code. Matching is case-sensitive, so "Id"
        /// and "ID" would both remain.
        /// </summary>
        protected virtual IEnumerable<string> DataKeys => EntityQueryPage.EntityQuery.ElementType.KeyMembers.Select((EntityProperty key) => key.Name).ToList().Union(CustomColumns.Where((ColumnDefinition c) => c.IsKey).Select((ColumnDefinition c) => c.Name)).Distinct();

        /// <summary>
        /// Looked up by ID on the wizard's active page each time it is read.
        /// </summary>
        private RadioButtonList ExportOptions => ExportWizardForm.ActivePage.FindControl<RadioButtonList>("ExportOptions");

        /// <summary>
        /// Binds only the grid; base master page binding is not called here.
        /// </summary>
        public override void DataBind()
        {
            lookUpTableGridView.DataBind();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Subscribed again on every load, since handlers added in code don't persist across
            // postbacks.
            lookUpTableGridView.ItemCommand += OnLookUpTableGridViewItemCommand;
            lookUpTableGridView.Visible = (EntityQueryPage.Permission != TablePermissionAccess.None);
            if (EntityQueryPage.Permission != TablePermissionAccess.None)
            {
                // False on the first request, or after a setter called RefreshColumns.
                if (!Initialized)
                {
                    // Must come before CreateColumns, because it can set AutoGenerateColumns,
                    // CustomColumns, the Enable flags and SortColumns, all of which CreateColumns
                    // and the sort parsing below read.
                    if (EntityQueryPage.IsSystemTable)
                    {
                        SettingSystemView();
                    }
                    CreateColumns();
                    if (!string.IsNullOrEmpty(SortColumns))
                    {
                        // "Title desc,Id" gives two entries, so multi-column sorting is switched
                        // on; empty entries from stray commas are dropped.
                        string[] scArray = this.SortColumns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        lookUpTableGridView.MasterTableView.SortExpressions.AllowMultiColumnSorting = scArray.Length > 1;
                        foreach (string sc in scArray)
                        {
                            // "Title desc" splits into Title and desc. An entry with no space, or
                            // with extra spaces, keeps the whole entry as the column name and
                            // sorts ascending. An unknown direction (None) also falls back to
                            // ascending.
                            string[] ca = sc.Split(new[] { ' ' });
                            string sortColumn = sc;
                            GridSortOrder sortOrder = GridSortOrder.Ascending;
                            if (ca.Length == 2 && !string.IsNullOrWhiteSpace(ca[1]))
                            {
                                sortOrder = GridSortExpression.SortOrderFromString(ca[1]);
                                sortOrder = sortOrder == GridSortOrder.None ? GridSortOrder.Ascending : sortOrder;
                                sortColumn = ca[0];
                            }
                            // The column must exist in the grid, and its name must be a valid
                            // identifier, because it is joined into an "it." sort expression.
                            if (IsColumnExists(sortColumn) && IsValidColumnNameForSorting(sortColumn))
                            {
                                lookUpTableGridView.MasterTableView.SortExpressions.AddSortExpression(new GridSortExpression()
                                {
                                    FieldName = "it." + sortColumn,
                                    SortOrder = sortOrder
                                });
                            }
                        }
                    }
                    Initialized = true;
                }
                // Set on every load, outside the Initialized guard, so data keys are available for
                // each request's row binding and deletes.
                lookUpTableGridView.MasterTableView.DataKeyNames = DataKeys.ToArray();
            }
        }

        /// <summary>
        /// When export is disabled, the grid's built-in export commands are cancelled; any other
        /// command passes through.
        /// </summary>
        void OnLookUpTableGridViewItemCommand(object sender, GridCommandEventArgs e)
        {
            if (!IsTableExportAllowed)
            {
                if (e.CommandName == "ExportToWord" || e.CommandName == "ExportToPdf" || e.CommandName == "ExportToCsv" || e.CommandName == "ExportToExcel")
                {
                    e.Canceled = true;
                }
            }
        }

        /// <summary>
        /// The radio value "0" means current page only, so paging is honoured; any other value
        /// exports all rows. Edit and delete columns are hidden so they don't appear in the file.
        /// The output is always CSV.
        /// </summary>
        protected void OnExportButtonClick(object sender, EventArgs e)
        {
            if (IsTableExportAllowed)
            {
                lookUpTableGridView.ExportSettings.IgnorePaging = (ExportOptions.SelectedValue == "0" ? false : true);
                lookUpTableGridView.ExportSettings.FileName = EntityQueryPage.EntityQuery.DisplayName;
                lookUpTableGridView.ExportSettings.ExportOnlyData = true;

                if (IsColumnExists(EditColumn))
                    lookUpTableGridView.MasterTableView.GetColumn(EditColumn).Visible = false;
                if (IsColumnExists(DeleteColumn))
                    lookUpTableGridView.MasterTableView.GetColumn(DeleteColumn).Visible = false;

                lookUpTableGridView.MasterTableView.ExportToCSV();
            }
        }

        protected void OnLookUpTableGridViewItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows are handled; header, footer and pager items skip all of this,
            // including the events raised at the end.
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                GridDataItem item = (GridDataItem) e.Item;
                IDataRow datarow = item.DataItem as IDataRow;

                EntityPropertyDescriptor isPermanent = null;

                if (datarow != null)
                {
                    // Only association columns need this step: the bound value would otherwise be
                    // the related object, not readable text.
                    var associationColumns = lookUpTableGridView.Columns.OfType<GridEditableColumn>();
                    foreach (var column in associationColumns)
                    {
                        // Find is called with ignoreCase true, so a column's unique name matches
                        // its property regardless of case.
                        var descriptors = TypeDescriptor.GetProperties(item.DataItem);
                        EntityPropertyDescriptor descriptor = descriptors.Find(column.UniqueName, true) as EntityPropertyDescriptor;
                        isPermanent = descriptors.Find(Permanent, true) as EntityPropertyDescriptor;
                        if (descriptor != null)
                        {
                            EntityProperty field = descriptor.EntityProperty;
                            if (field.IsAssociation && field.Association != null)
                            {
                                object value = null;
                                // For system tables the text comes only from the related row.
                                // Otherwise, when there is no related row, it falls back to this
                                // row's own display member field, or an empty string when none is
                                // defined.
                                if (EntityQueryPage.IsSystemTable)
                                {
                                    var row = datarow[field.Name] as IDataRow;
                                    if (row != null)
                                    {
                                        // The association's related display member is preferred;
                                        // without one, the related type's display member is used.
                                        value = field.Association.RelatedDisplayMember == null ? row.Field(field.Association.RelatedQuery.ElementType.DisplayMember.Name) : row.Field(field.Association.RelatedDisplayMember.Name);
                                    }
                                }
                                else 
                                {
                                    var row = datarow[field.Name] as IDataRow;
                                    if (row != null)
                                        value = field.Association.RelatedDisplayMember == null ? row.Field(field.Association.RelatedQuery.ElementType.DisplayMember.Name) : row.Field(field.Association.RelatedDisplayMember.Name);
                                    else 
                                        value = field.Association.DisplayMember != null ? datarow[field.Association.DisplayMember.Name] : string.Empty;
                                }

                                var boundColumn = column as GridBoundColumn;
                                var literal = item[column.UniqueName].Controls.OfType<Literal>().FirstOrDefault();
                                // When the cell renders through a Literal, its text is replaced,
                                // and encoding is switched on when the column asks for HTML
                                // encoding. A null or empty value leaves the literal untouched.
                                // Without a literal, the cell text is set and null becomes empty.
                                if (boundColumn != null && literal != null)
                                {
                                    var textValue = value != null ? value.ToString() : null;
                                    if (!string.IsNullOrEmpty(textValue))
                                    {
                                        if (boundColumn.HtmlEncode && literal.Mode != LiteralMode.Encode)
                                            literal.Mode = LiteralMode.Encode;
                                        literal.Text = textValue;
                                    }
                                }
                                else
                                {
                                    item[column.UniqueName].Text = value != null ? value.ToString() : string.Empty;
                                }
                            }
                        }
                    }
                }

                // For this one fixed table id, the Title field holds a TextList, and the cell
                // shows the entry for the current UI culture, HTML-encoded.
                if (EntityQueryPage.TableId == new Guid("C01C868D-9C02-4266-A09F-64DFBAF65D93"))
                {
                    if (IsColumnExists("Title"))
                    {
                        var text = TextList.Parse(datarow.Field<string>("Title"));
                        item["Title"].Text = AntiXss.HtmlEncode(text[GlobalizationInfo.Current.UICulture.Name].Title);
                    }
                }

                // The URL holds the query path, table id and every data key. With UpdatePageUrl
                // "QueryEditRow.aspx", query path q, table id g and key Id=5, it is
                // "QueryEditRow.aspx?queryPath=q&tableId=g&Id=5". "return false" stops the
                // postback.
                if (IsColumnExists(EditColumn))
                {
                    item[EditColumn].ToolTip = Resources.RsButtons.Edit;
                    var btn = item[EditColumn].Controls[0] as ImageButton;
                    var url = ResolveClientUrl(string.Format("{0}{1}queryPath={2}&tableId={3}&{4}", UpdatePageUrl, (UpdatePageUrl.Contains("?") ? "&" : "?"), EntityQueryPage.QueryPath, EntityQueryPage.TableId, CreateQueryStringIds(item)));
                    btn.OnClientClick = "window.open(\"" + url + "\",\"_self\"); return false;";
                    // In new-window mode the row's Id key is appended straight after the resolved
                    // UpdatePageUrl with no separator, so that URL must end where the id value
                    // belongs, and the grid must have an Id data key.
                    if (OpenInNewWindow)
                    {
                        btn.OnClientClick = string.Format("openNewWindow(\"{0}{1}\"); return false;", ResolveClientUrl(this.UpdatePageUrl), AntiXss.UrlEncode(item.GetDataKeyValue("Id").ToString()));
                    }
                }
                if (IsColumnExists(DeleteColumn))
                {
                    var btn = item[DeleteColumn].Controls[0] as ImageButton;
                    btn.ToolTip = Resources.RsButtons.Delete;

                    // In client-delete mode the browser confirms and calls deleteEntity; otherwise
                    // the button posts the grid's Delete command, with the confirm set up in
                    // CreateColumns.
                    if (IsClientDelete)
                    {
                        var url = string.Format(DeletePageUrl, AntiXss.UrlEncode(item.GetDataKeyValue("Id").ToString()));
                        btn.OnClientClick = "if (confirm(\"" + Resources.RsAlerts.ApproveDeleteQuestion + "\")) deleteEntity(\"" + url + "\"); return false;";
                    }

                    // isPermanent holds the last lookup from the association loop above, so this
                    // only runs when that loop ran at least once.
                    if (isPermanent != null)
                    {
                        btn.Visible = !datarow.Field<bool>(Permanent);
                    }
                }
                if (ItemDataBound != null)
                {
                    ItemDataBound(sender, e);
                }
                if(ItemDataBoundHandlerExtender != null)
                {
                    ItemDataBoundHandlerExtender.OnItemDataBound(sender, e);
                }
            }
        }

        protected void OnlookUpTableGridViewItemCreated(object sender, GridItemEventArgs e)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Names from a system namespace are looked up in the table-name resources by the
            // query's local name; all others show QueryName.
            tableNameLabel.Text = EntityNamespaceExtension.IsSystemNamespace(EntityQueryPage.EntityNamespace)
                                      ? Resources.RsTableNames.ResourceManager.GetString(EntityQueryPage.EntityQuery.Name.LocalName)
                                      : EntityQueryPage.QueryName;
            if (IsTableExportAllowed)
            {
                ExportImage.Visible = true;
                ExportImage.ToolTip = Resources.RsButtons.Export;
                ExportWizardForm.ActivePage.Title = Resources.RsText.ExportSettings;
            }
            else
            {
                ExportImage.Visible = false;
            }
            addButton.Text = Resources.RsButtons.AddNewRecord;
            // Without insert rights the button is hidden. In new-window mode the link is cleared
            // and a client handler opens InsertPageUrl without a postback; no query string is
            // added on that path.
            if (EnableInsert)
            {
                addButton.NavigateUrl = string.Format("{0}{1}queryPath={2}&tableId={3}", InsertPageUrl, (InsertPageUrl.Contains("?") ? "&" : "?"),
                                                      EntityQueryPage.QueryPath, EntityQueryPage.TableId);
                if (OpenInNewWindow)
                {
                    addButton.NavigateUrl = string.Empty;
                    addButton.AutoPostBack = false;
                    addButton.OnClientClicked = "function(sender,args){ openNewWindow(\"" + InsertPageUrl + "\");}";
                }
            }
            else
            {
                addButton.Visible = false;
            }
            this.RegisterControlOnClient(lookUpTableGridView);

            // The user's Ltr flag picks "ltr" or "rtl" for the page, grid, filter menu and button.
            // The same value suffixes CSS classes, so rtl gives "administration-grid-main-rtl".
            var dir = EntityQueryPage.CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            HtmlTag.Attributes["dir"] = dir;
            this.mainContainer.Attributes.Add("class", "administration-grid-main-" + dir);
            this.gridTitle.Attributes.Add("class", "administration-grid-title administration-grid-main-" + dir);
            this.ExportImage.CssClass = "administration-grid-title-export-image-" + dir;
            this.lookUpTableGridView.MasterTableView.Attributes.Add("dir", dir);
            this.lookUpTableGridView.FilterMenu.Attributes.Add("dir", dir);
            this.addButton.Attributes.Add("dir", dir);
            this.body.Attributes.Add("dir", dir);

            // Defines the exportText and cancelText globals for client script; the last argument
            // makes ScriptManager add the script tags.
            StringBuilder script = new System.Text.StringBuilder();
            script.AppendFormat("var exportText=\"{0}\";\n", Resources.RsButtons.Export);
            script.AppendFormat("var cancelText=\"{0}\";\n", Resources.RsButtons.Cancel);
            ScriptManager.RegisterStartupScript(this, typeof(Page), "registerJS", script.ToString(), true);
        }

        /// <summary>
        /// Raises LoadDataSource here so the grid has data when its controls are first built.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (LoadDataSource != null)
            {
                LoadDataSource(this.lookUpTableGridView, new GridNeedDataSourceEventArgs(GridRebindReason.InitialLoad));
            }
            // Values match OnExportButtonClick: "1" exports all rows and is selected by default,
            // and "0" exports the current page.
            ExportOptions.Items.Add(new ListItem(Resources.RsText.All, "1"));
            ExportOptions.Items.Add(new ListItem(Resources.RsText.CurrentPage, "0"));
            ExportOptions.Items[0].Selected = true;
        }

        /// <summary>
        /// Three cases are handled here and then cancelled so the grid's own delete doesn't run.
        /// Any other delete uses the grid's automatic delete and the DeleteCommand event.
        /// </summary>
        protected void OnLookUpTableGridViewDeleteCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem item = (GridDataItem) e.Item;

            // Only the first data key name is used as the row's identity for the special cases
            // below.
            string currentDataKeyName = item.OwnerTableView.DataKeyNames[0];
            // Paging values are read before anything is deleted, so the page correction below sees
            // the state the user saw.
            var currentPage = lookUpTableGridView.MasterTableView.CurrentPageIndex;
            var itemCount = lookUpTableGridView.MasterTableView.Items.Count;
            var currentPageCount = lookUpTableGridView.MasterTableView.PageCount;

            // For the employees table the user is deleted through the service, and failures are
            // shown as an error. The delete is cancelled either way, so the page is corrected and
            // the grid rebinds.
            if (EntityQueryPage.TableId == new Guid(DbSystemTableDataSourceDefinition.TableEmployees))
            {
                try
                {
                    ObsService.DeleteUser((int) item.GetDataKeyValue(currentDataKeyName));
                }
                catch (Exception ex)
                {
                    ((IUIService)this).ShowError(ex);
                }
                e.Canceled = true;
            }
            else if (EntityQueryPage.TableId == new Guid("DE70BDE2-BF6B-4D01-8858-7D6387FFC3D8"))
            {
                try
                {
                    ObsService.SetDeveloper((int) item.GetDataKeyValue(currentDataKeyName), false);
                }
                catch (Exception ex)
                {
                    ((IUIService)this).ShowError(ex);
                }
                e.Canceled = true;
            }
            else if (EnableDelete &&
                Engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager.TryGetDataSourceDefinition(
                    EntityQueryPage.TableId, out DbPredefinedDataSourceDefinition dataSource) &&
                dataSource is DbSystemTableDataSourceDefinition)
            {
                EntityQueryPage.AdministrationService.DeleteSystemDefinition((Guid) item.GetDataKeyValue(currentDataKeyName),
                                                                             EntityQueryPage.TableId);
                e.Canceled = true;
            }
            // AllowAutomaticDeletes follows EnableDelete, and DeleteCommand subscribers can still
            // handle the delete themselves and cancel it.
            if (!e.Canceled)
            {
                lookUpTableGridView.AllowAutomaticDeletes = EnableDelete;
                if (DeleteCommand != null)
                {
                    DeleteCommand(sender, e);
                }
            }

            // When the only row on the last page is removed, the grid moves back one page before
            // rebinding. Example: three pages, on index 2 with one item, it moves to index 1. Page
            // 0 is never decremented.
            if (e.Canceled)
            {
                if ((currentPage != 0) && (currentPage == currentPageCount - 1) && (itemCount == 1))
                {
                    lookUpTableGridView.MasterTableView.CurrentPageIndex--;
                }
                lookUpTableGridView.Rebind();
            }
        }

        /// <summary>
        /// Column order is edit, data columns, ColumnsLoaded, then delete. Each new column is added
        /// to the collection before its properties are set; keep that order when adding column
        /// types.
        /// </summary>
        private void CreateColumns()
        {
            if (EnableUpdate)
            {
                var editColumn = new GridButtonColumn();
                lookUpTableGridView.MasterTableView.Columns.Add(editColumn);
                editColumn.ImageUrl = "~/App_Themes/AdministrationGrid/Images/edit.png";
                editColumn.ButtonType = GridButtonColumnType.ImageButton;
                editColumn.UniqueName = EditColumn;
                editColumn.HeaderText = Resources.RsButtons.Edit;
                editColumn.ItemStyle.CssClass = "administration-grid-edit-column";
            }

            IEnumerable<string> columns = AutoGenerateColumns ? EntityQueryPage.EntityQuery.ElementType.Members.Select(m => m.Name) : CustomColumns.Select(c => c.Name);

            foreach (var columnName in columns)
            {
                // Names match members case-insensitively; a custom column naming no member is
                // skipped.
                var property = EntityQueryPage.EntityQuery.ElementType.Members.FirstOrDefault(t => string.Equals(t.Name, columnName, StringComparison.OrdinalIgnoreCase));
                // A member is shown when it is an association or has no DependsOn.
                if (property != null && (property.IsAssociation || property.DependsOn == null))
                {
                    // Primary key members appear only when RenderDataKeyColumns is true.
                    if (!property.IsPrimaryKey || property.IsPrimaryKey && RenderDataKeyColumns)
                    {
                        // System tables try the field-label resources by DisplayName, then by
                        // Name, and finally fall back to the raw DisplayName.
                        string columnHeaderName = EntityQueryPage.IsSystemTable ? (Resources.RsFieldLabels.ResourceManager.GetString(property.DisplayName) ?? Resources.RsFieldLabels.ResourceManager.GetString(property.Name) ?? property.DisplayName) : property.DisplayName;

                        GridColumn column = null;
                        if (property.TypeKind == EntityTypeKind.Boolean)
                        {
                            column = new GridCheckBoxColumn();
                            GridCheckBoxColumn gridBoundColumn = (GridCheckBoxColumn)column;
                            lookUpTableGridView.MasterTableView.Columns.Add(gridBoundColumn);
                            gridBoundColumn.DataField = property.Name;
                            gridBoundColumn.DataType = EntityTypeKindConverter.GetType(property.TypeKind);
                            if (IsValidColumnNameForSorting(property.Name))
                            {
                                gridBoundColumn.SortExpression = "it." + property.Name;
                            }
                        }
                        else if (TypeUtil.IsNumericType(property.ClrType))
                        {
                            column = new GridNumericColumn();
                            GridNumericColumn gridBoundColumn = (GridNumericColumn)column;
                            lookUpTableGridView.MasterTableView.Columns.Add(gridBoundColumn);
                            gridBoundColumn.DataField = property.Name;
                            gridBoundColumn.DataType = EntityTypeKindConverter.GetType(property.TypeKind);
                            if (IsValidColumnNameForSorting(property.Name))
                            {
                                gridBoundColumn.SortExpression = "it." + property.Name;
                            }
                            // Integer types get zero decimal digits, so 5 displays as 5, not 5.00.
                            if (!TypeUtil.HasFloatingPoint(property.ClrType))
                            {
                                gridBoundColumn.DecimalDigits = 0;
                            }
                        }
                        else if (property.TypeKind == EntityTypeKind.Date ||
                            property.TypeKind == EntityTypeKind.DateTime)
                        {
                            column = new GridDateTimeColumn();
                            GridDateTimeColumn gridBoundColumn = (GridDateTimeColumn)column;
                            lookUpTableGridView.MasterTableView.Columns.Add(gridBoundColumn);
                            gridBoundColumn.DataField = property.Name;
                            gridBoundColumn.DataType = EntityTypeKindConverter.GetType(property.TypeKind);
                            if (IsValidColumnNameForSorting(property.Name))
                            {
                                gridBoundColumn.SortExpression = "it." + property.Name;
                            }
                        }
                        else if (property.TypeKind == EntityTypeKind.Attachment)
                        {
                            // Attachments sort by the association's display member. Without one
                            // the name is empty, fails the identifier check, and no sort
                            // expression is set.
                            var displayMemberName = property.Association.DisplayMember != null ? property.Association.DisplayMember.Name : string.Empty;
                            column = new GridAttachmentColumn();
                            GridAttachmentColumn gridBoundColumn = (GridAttachmentColumn)column;
                            lookUpTableGridView.MasterTableView.Columns.Add(gridBoundColumn);
                            gridBoundColumn.AttachmentDataField = property.Name;
                            gridBoundColumn.DataTextField = property.Name;
                            if (IsValidColumnNameForSorting(displayMemberName))
                                gridBoundColumn.SortExpression = "it." + displayMemberName;
                        }
                        else
                        {
                            column = new GridBoundColumn();
                            GridBoundColumn gridBoundColumn = (GridBoundColumn)column;
                            lookUpTableGridView.MasterTableView.Columns.Add(gridBoundColumn);
                            gridBoundColumn.DataField = property.Name;
                            // Sorting is off when the custom column disallows it, or for
                            // associations in system tables.
                            if (CustomColumns.Any(c => c.Name == columnName && !c.AllowSorting) || (property.IsAssociation && EntityQueryPage.IsSystemTable))
                            {
                                gridBoundColumn.AllowSorting = false;
                            }
                            else
                            {
                                var sortExpressionName = property.Name;
                                Type dataType = typeof(string);
                                // Associations sort and type their data by the related display
                                // member. Without one, both sorting and filtering are switched off
                                // and the data type falls back to string.
                                if (property.IsAssociation)
                                {
                                    if (property.Association.DisplayMember == null)
                                    {
                                        gridBoundColumn.AllowFiltering = false;
                                        gridBoundColumn.AllowSorting = false;
                                    }
                                    else
                                    {
                                        sortExpressionName = property.Association.DisplayMember.Name;
                                    }
                                    dataType = property.Association.DisplayMember != null ? property.Association.DisplayMember.ClrType : typeof(string);
                                }
                                else
                                {
                                    dataType = EntityTypeKindConverter.GetType(property.TypeKind);
                                }
                                // A name that isn't a valid identifier would produce a broken
                                // "it." expression, so sorting is turned off instead.
                                if (IsValidColumnNameForSorting(sortExpressionName))
                                {
                                    gridBoundColumn.SortExpression = "it." + sortExpressionName;
                                }
                                else
                                {
                                    gridBoundColumn.AllowSorting = false;
                                }
                                gridBoundColumn.DataType = dataType;
                            }
                            // Filtering can also already be off from the missing-display-member
                            // case above; this check never turns it back on.
                            if (CustomColumns.Any(c => c.Name == columnName && !c.AllowFiltering) || (property.IsAssociation && EntityQueryPage.IsSystemTable))
                            {
                                gridBoundColumn.AllowFiltering = false;
                            }
                        }

                        if (column != null)
                        {
                            column.HeaderText = columnHeaderName;
                            // The unique name uses the member's own casing, not the configured
                            // name. Row binding, sort set-up and IsColumnExists look columns up by
                            // this name.
                            column.UniqueName = property.Name;
                            var tableColumn = CustomColumns.FirstOrDefault(c => c.Name.Equals(columnName, StringComparison.OrdinalIgnoreCase));
                            if (tableColumn != null && !string.IsNullOrEmpty(tableColumn.CssClass))
                            {
                                // The result is "administration-grid-column" followed by the
                                // custom class, e.g. "administration-grid-column wide".
                                column.ItemStyle.CssClass = string.Format("administration-grid-column {1}", column.ItemStyle.CssClass, tableColumn.CssClass);
                            }
                            else
                                column.ItemStyle.CssClass = "administration-grid-column";
                        }
                    }
                }
            }

            if (ColumnsLoaded != null)
            {
                ColumnsLoaded(this.lookUpTableGridView, new EventArgs());
            }

            if (EnableDelete)
            {
                var deleteColumn = new GridButtonColumn();
                lookUpTableGridView.MasterTableView.Columns.Add(deleteColumn);
                // The server confirm is added only without client delete, because client delete
                // builds its own confirm in row binding.
                if (!IsClientDelete)
                {
                    deleteColumn.ConfirmText = Resources.RsAlerts.ApproveDeleteQuestion;
                    deleteColumn.ConfirmDialogType = GridConfirmDialogType.Classic;
                    deleteColumn.ConfirmTitle = Resources.RsButtons.Delete;
                }
                // The "Delete" command name is what makes the grid raise its delete command for
                // this button.
                deleteColumn.CommandName = "Delete";
                deleteColumn.UniqueName = DeleteColumn;
                deleteColumn.ButtonType = GridButtonColumnType.ImageButton;
                deleteColumn.ImageUrl = "~/App_Themes/AdministrationGrid/Images/grid-x.png";
                deleteColumn.HeaderText = Resources.RsButtons.Delete;
                deleteColumn.ItemStyle.CssClass = "administration-grid-delete-column";
            }
        }

        /// <summary>
        /// Reads the per-table settings file and applies the Table entry for this page's table id.
        /// Each attribute present overrides the matching property. A value that isn't "true" or
        /// "false" makes bool.Parse throw.
        /// </summary>
        private void SettingSystemView()
        {
            XDocument doc = null;
            using (var reader = XmlReaderUtil.CreateSafeXmlReader(Server.MapPath("~/Web/UI/Tables/TablesDefinitionView.xml")))
            {
                doc = XDocument.Load(reader);
            }
            // Table elements without an Id attribute are skipped, and the first matching entry
            // wins.
            var table = doc.Element("Tables").Elements("Table").FirstOrDefault(t => t.Attribute("Id") != null &&
                                                                                    GuidUtil.ConvertFrom(
                                                                                        t.Attribute("Id").Value) ==
                                                                                    EntityQueryPage.TableId);
            if (table != null)
            {
                if (table.Attribute("AutoGenerateColumns") != null)
                {
                    // These two setters also clear Initialized; OnLoad sets it back to true once
                    // CreateColumns has run.
                    AutoGenerateColumns = bool.Parse(table.Attribute("AutoGenerateColumns").Value);
                }
                if (table.Attribute("RenderDataKeyColumns") != null)
                {
                    RenderDataKeyColumns = bool.Parse(table.Attribute("RenderDataKeyColumns").Value);
                }
                if (table.Attribute("Editable") != null)
                {
                    this.Editable = bool.Parse(table.Attribute("Editable").Value);
                }
                // The stored Enable flags are still gated by permission and Editable in their
                // getters; Editable is applied just before them.
                if (table.Attribute("EnableUpdate") != null)
                {
                    EnableUpdate = bool.Parse(table.Attribute("EnableUpdate").Value);
                }
                if (table.Attribute("EnableInsert") != null)
                {
                    EnableInsert = bool.Parse(table.Attribute("EnableInsert").Value);
                }
                if (table.Attribute("EnableDelete") != null)
                {
                    EnableDelete = bool.Parse(table.Attribute("EnableDelete").Value);
                }
                if (table.Attribute("SortColumns") != null)
                {
                    SortColumns = table.Attribute("SortColumns").Value;
                    // Raised right after SortColumns is set, before OnLoad splits it into sort
                    // expressions.
                    if (SortColumnsInitialized != null)
                    {
                        SortColumnsInitialized(this, new EventArgs());
                    }
                }
                if (table.Attribute("OpenInNewWindow") != null)
                {
                    OpenInNewWindow = bool.Parse(table.Attribute("OpenInNewWindow").Value);
                }
                if (table.Attribute("IsClientDelete") != null)
                {
                    IsClientDelete = bool.Parse(table.Attribute("IsClientDelete").Value);
                }
                if (table.Element("DeletePageUrl") != null)
                {
                    DeletePageUrl = table.Element("DeletePageUrl").Value;
                }
                if (table.Element("UpdatePageUrl") != null)
                {
                    UpdatePageUrl = table.Element("UpdatePageUrl").Value;
                }
                if (table.Element("InsertPageUrl") != null)
                {
                    InsertPageUrl = table.Element("InsertPageUrl").Value;
                }
                var itemDataBoundHandlerExtender = table.Element("ItemDataBoundHandlerExtender");
                if(itemDataBoundHandlerExtender != null && itemDataBoundHandlerExtender.Attribute("type") != null)
                {
                    // Type.GetType returns null for an unknown name here instead of throwing. The
                    // type must implement the extender interface and have a public parameterless
                    // constructor for Activator.CreateInstance.
                    var type = Type.GetType(itemDataBoundHandlerExtender.Attribute("type").Value, false);
                    if(type != null && typeof(IItemDataBoundHandlerExtender).IsAssignableFrom(type))
                    {
                        var instance = (IItemDataBoundHandlerExtender)Activator.CreateInstance(type);
                        ItemDataBoundHandlerExtender = instance;
                    }
                }

                // Custom columns are read only when auto-generation is off after the attributes
                // above are applied. Each Column element needs a Name attribute, or reading it
                // throws.
                if (!AutoGenerateColumns && table.Element("Columns") != null)
                {
                    foreach (var customColumn in table.Element("Columns").Elements("Column"))
                    {
                        var column = new ColumnDefinition(customColumn.Attribute("Name").Value);
                        if (customColumn.Attribute("IsKey") != null)
                            column.IsKey = bool.Parse(customColumn.Attribute("IsKey").Value);
                        if (customColumn.Attribute("AllowSorting") != null)
                            column.AllowSorting = bool.Parse(customColumn.Attribute("AllowSorting").Value);
                        if (customColumn.Attribute("AllowFiltering") != null)
                            column.AllowFiltering = bool.Parse(customColumn.Attribute("AllowFiltering").Value);
                        if (customColumn.Attribute("CssClass") != null)
                            column.CssClass = customColumn.Attribute("CssClass").Value;
                        CustomColumns.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// Only clears the guard; OnLoad runs the column set-up again on the next load.
        /// </summary>
        private void RefreshColumns()
        {
            this.Initialized = false;
        }

        /// <summary>
        /// Builds one name=value pair per data key, joined with '&amp;': keys Id=5 and Code=X7 give
        /// "Id=5&amp;Code=X7". A null key value makes ToString throw.
        /// </summary>
        private string CreateQueryStringIds(GridDataItem item)
        {
            List<string> queryStringIds = new List<string>();

            foreach (var dataKeyName in lookUpTableGridView.MasterTableView.DataKeyNames)
            {
                queryStringIds.Add(string.Format("{0}={1}", dataKeyName, AntiXss.UrlEncode(item.GetDataKeyValue(dataKeyName).ToString())));
            }

            return string.Join("&", queryStringIds.ToArray());
        }

        /// <summary>
        /// True when the master table view has a column with this unique name.
        /// </summary>
        private bool IsColumnExists(string columnName)
        {
            return lookUpTableGridView.MasterTableView.GetColumnSafe(columnName) != null;
        }

        /// <summary>
        /// Uses the CodeDom identifier rule: "OrderDate" passes, while "Order Date" and "1st" fail.
        /// </summary>
        private bool IsValidColumnNameForSorting(string columnName)
        {
            return CodeGenerator.IsValidLanguageIndependentIdentifier(columnName);
        }
    }
}
