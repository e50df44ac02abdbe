/*
 * Builds and drives the administration grid that lists the rows of the current page's entity
 * query. On the first load it reads optional per-table settings from an XML file (for system
 * tables only), creates the edit, data and delete columns, and seeds the initial sort; later loads
 * reuse them through the Initialized flag in view state. During row binding it fills association
 * cells with display values, adjusts a few specific tables' cells, and wires edit and delete
 * buttons to URLs built from the row's data keys. Delete commands go to a service, to the system
 * definition delete, or back to the page's DeleteCommand handler. Every setting lives in
 * ViewState, so it survives postbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;

using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Linq.Schema;
using System.Xml.Linq;
using System.Xml;
using SelleZo.Sequence.Studio.Helpers;
using System.CodeDom.Compiler;

using GridButtonColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridButtonColumn;
using GridBoundColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridBoundColumn;
using GridCheckBoxColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridCheckBoxColumn;
using GridNumericColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridNumericColumn;
using GridDateTimeColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridDateTimeColumn;
using GridEditableColumn = SelleZo.Rad.Web.UI.GridEditableColumn; // the forms grid's columns derive from the Rad grid's editable column

namespace SelleZo.Sequence.Studio.Tables
{
	using GridAttachmentColumn = SelleZo.Sequence.Forms.Web.UI.Controls.GridAttachmentColumn; // the forms grid's attachment column (AttachmentDataField)
	using Label = System.Web.UI.WebControls.Label; // the page's own web controls
	using EntityQueryPage = SelleZo.Sequence.Studio.BasePages.EntityQueryPage; // the Studio's own base page, not 039's
    public partial class QueryDataViewMaster : MasterPage
    {
        /// <summary>
        /// Unique names of the edit and delete button columns. CreateColumns gives the button
        /// columns these names, and export, row binding and IsColumnExists look the columns up by
        /// them.
        /// </summary>
        private static string EditColumn = "EditColumn";
        private static string DeleteColumn = "DeleteColumn";

        /// <summary>
        /// Per-column settings read from a Column element in the table definition XML. It is
        /// Serializable because the list of these settings is kept in ViewState between requests.
        /// </summary>
        [Serializable]
        private class ColumnDefinition
        {
            /// <summary>
            /// Sorting and filtering start enabled, so a Column element without AllowSorting or
            /// AllowFiltering attributes leaves both on.
            /// </summary>
            public ColumnDefinition(string name)
            {
                Name = name;
                AllowSorting = true;
                AllowFiltering = true;
            }

            public string Name { get; private set; }

            /// <summary>
            /// When true, the column's name is merged into DataKeys next to the entity's own key
            /// members.
            /// </summary>
            public bool IsKey { get; set; }

            /// <summary>
            /// The constructor is what actually sets the true default; the DefaultValue attributes
            /// only describe it.
            /// </summary>
            [DefaultValue(true)]
            public bool AllowSorting { get; set; }

            [DefaultValue(true)]
            public bool AllowFiltering { get; set; }

            /// <summary>
            /// Extra CSS class that CreateColumns appends after the standard column class.
            /// </summary>
            public string CssClass { get; set; }
        }

        #region UI Events

        /// <summary>
        /// Raised from CreateChildControls with the grid as sender and an InitialLoad rebind
        /// reason, so the hosting page can supply the grid's data.
        /// </summary>
        public event GridNeedDataSourceEventHandler LoadDataSource;
        /// <summary>
        /// Raised from the grid's delete handler, but only for tables that are not handled there
        /// directly by a service call or a system definition delete.
        /// </summary>
        public event GridCommandEventHandler DeleteCommand;
        /// <summary>
        /// Raised by SettingSystemView right after SortColumns has been taken from the table
        /// definition, before OnLoad turns it into sort expressions.
        /// </summary>
        public event EventHandler SortColumnsInitialized;
        /// <summary>
        /// Raised once the edit and data columns exist but before the delete column is added, so
        /// handlers can still adjust or add columns ahead of it.
        /// </summary>
        public event EventHandler ColumnsLoaded;

        /// <summary>
        /// Null when the page is not an EntityQueryPage; most members below dereference it without
        /// a check, so the master is used only under such a page.
        /// </summary>
        public EntityQueryPage EntityQueryPage 
        {
            get { return Page as EntityQueryPage; }
        }

        #endregion

        #region CustomProperties

        /// <summary>
        /// Page opened by the add button; the query path and table id are appended as query string
        /// values.
        /// </summary>
        public string InsertPageUrl
        {
            get { return ViewState.Get<string>("InsertPageUrl", "QueryEditRow.aspx"); }
            set { ViewState.Set<string>("InsertPageUrl",value); }
        }

        public string UpdatePageUrl
        {
            get { return ViewState.Get<string>("UpdatePageUrl", "QueryEditRow.aspx"); }
            set { ViewState.Set<string>("UpdatePageUrl", value); }
        }

        /// <summary>
        /// Used as a composite format string for client-side deletes, with {0} replaced by the
        /// row's URL-encoded Id; the default has no placeholder and stays unchanged.
        /// </summary>
        public string DeletePageUrl
        {
            get { return ViewState.Get<string>("DeletePageUrl", "QueryEditRow.aspx"); }
            set { ViewState.Set<string>("DeletePageUrl", value); }
        }

        /// <summary>
        /// Write permission and Editable are both required first; the stored value can only turn
        /// editing off, never grant it past those checks.
        /// </summary>
        public bool EnableUpdate
        {
            get
            {
                if (EntityQueryPage.Permission != TablePermissionAccess.Write || !Editable)
                {
                    return false;
                }

                return ViewState.Get<bool>("EnableUpdate", true);
            }
            set { ViewState.Set<bool>("EnableUpdate", value); }
        }

        public bool EnableInsert
        {
            get
            {
                if (EntityQueryPage.Permission != TablePermissionAccess.Write || !Editable)
                {
                    return false;
                }

                return ViewState.Get<bool>("EnableInsert", true);
            }
            set { ViewState.Set<bool>("EnableInsert", value); }
        }

        public bool EnableDelete
        {
            get
            {
                if (EntityQueryPage.Permission != TablePermissionAccess.Write || !Editable)
                {
                    return false;
                }

                return ViewState.Get<bool>("EnableDelete", true); 
            }
            set { ViewState.Set<bool>("EnableDelete", value); }
        }

        /// <summary>
        /// Controls whether primary key members get their own visible column in CreateColumns.
        /// </summary>
        public bool RenderDataKeyColumns
       {
            get { return ViewState.Get<bool>("RenderDataKeyColumns", true); }
            set 
            {
                // Resets Initialized so the next OnLoad rebuilds the columns with the new value.
                RefreshColumns();
                ViewState.Set<bool>("RenderDataKeyColumns", value);
            }
        }

        /// <summary>
        /// Comma-separated member names applied once as ascending sort expressions in OnLoad.
        /// </summary>
        public string SortColumns
        {
            get { return ViewState.Get<string>("SortColumns", String.Empty); }
            set { ViewState.Set<string>("SortColumns", value); }
        }

        /// <summary>
        /// When true, edit and add buttons call the client function openNewWindow instead of
        /// navigating the current window.
        /// </summary>
        public bool OpenInNewWindow
        {
            get { return ViewState.Get<bool>("OpenInNewWindow", false); }
            set { ViewState.Set<bool>("OpenInNewWindow", value); }
        }

        /// <summary>
        /// When true, delete buttons confirm and call the client function deleteEntity with a URL
        /// built from DeletePageUrl, instead of posting a grid Delete command with the grid's own
        /// confirm dialog.
        /// </summary>
        public bool IsClientDelete
        {
            get { return ViewState.Get<bool>("IsClientDelete", false); }
            set { ViewState.Set<bool>("IsClientDelete", value); }
        }


        /// <summary>
        /// True builds a column for every member of the element type; false builds only the columns
        /// listed in CustomColumns.
        /// </summary>
        public bool AutoGenerateColumns
        {
            get { return ViewState.Get<bool>("AutoGenerateColumns", true); }
            set 
            {
                RefreshColumns();
                ViewState.Set<bool>("AutoGenerateColumns", value); 
            }
        }

        /// <summary>
        /// True only for a table data source whose definition in the data model is a LINQ
        /// definition that is not a view; any other kind or a missing definition gives false.
        /// </summary>
        public bool IsTable
        {
            get 
            {
                if (EntityQueryPage.EntityQuery.DataSource.TypeKind != EntityDataSourceTypeKind.Table)
                {
                    return false;
                }

                var model = (DataModel)EntityQueryPage.EntityQuery.Container.Model.DataModel;
                // The definition is found by the data source's local name in the model's
                // DataSources collection.
                var linqDataSource = model.DataSources[EntityQueryPage.EntityQuery.DataSource.Name.LocalName] as LinqDataSourceDefinition;
                if (linqDataSource == null)
                {
                    return false;
                }

                return ((DbTableDataSourceDefinition)linqDataSource).IsView == false;
            }
        }

        /// <summary>
        /// Kept in ViewState so column creation and sort setup in OnLoad run on the first request
        /// only, or again after RefreshColumns clears it.
        /// </summary>
        protected bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized", false); }
            set { ViewState.Set<bool>("Initialized", value); }
        }

        /// <summary>
        /// Without a stored value, editing is allowed for real tables and for queries whose page
        /// reports a view; SettingSystemView can override it from the definition file.
        /// </summary>
        protected internal bool Editable
        {
            get { return ViewState.Get<bool>("Editable", IsTable || EntityQueryPage.HasView); }
            set { ViewState.Set<bool>("Editable", value); }
        }

        /// <summary>
        /// Created lazily and stored in ViewState on first access, so items added by
        /// SettingSystemView are still there on postbacks.
        /// </summary>
        private List<ColumnDefinition> CustomColumns
        {
            get
            {
                if (ViewState["CustomColumns"] == null)
                {
                    ViewState["CustomColumns"] = new List<ColumnDefinition>();
                }

                return ViewState.Get<List<ColumnDefinition>>("CustomColumns");
            }
        }

        /// <summary>
        /// Entity key members joined with any custom columns marked IsKey, without duplicates. For
        /// example keys {Id} and custom key columns {Code, Id} give Id, Code.
        /// </summary>
        protected virtual IEnumerable<string> DataKeys
        {
            get
            {
                return EntityQueryPage.EntityQuery.ElementType.KeyMembers.Select(
                    key => key.Name).Union(
                    CustomColumns.Where(c => c.IsKey).Select(
                    c => c.Name)).Distinct();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Only the grid is bound; child controls of the master are not.
        /// </summary>
        public override void DataBind()
        {
            lookUpTableGridView.DataBind();
        }

        /// <summary>
        /// The page's permission decides everything here: with None the grid is hidden and no
        /// columns, sorts or data keys are set up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            lookUpTableGridView.Visible = EntityQueryPage.Permission != TablePermissionAccess.None;

            if (EntityQueryPage.Permission != TablePermissionAccess.None)
            {
                if (!Initialized)
                {
                    // Must run before CreateColumns, because it sets AutoGenerateColumns,
                    // RenderDataKeyColumns, the Enable flags and CustomColumns that CreateColumns
                    // reads.
                    if (EntityQueryPage.IsSystemTable)
                    {
                        SettingSystemView();
                    }

                    CreateColumns();
                    //The GridSortExpression collection initializes only once.
                    if (!String.IsNullOrEmpty(SortColumns))
                    {
                        // Empty entries are dropped, so "Name,,Code" yields Name and Code; each
                        // becomes an ascending sort on "it.Name" and "it.Code".
                        string[] columns = SortColumns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string column in columns)
                        {
                            // Names with no matching grid column, or that are not valid
                            // identifiers, are skipped silently instead of producing a sort the
                            // grid could not apply.
                            if (IsColumnExists(column) && IsValidColumnNameForSorting(column))
                            {
                                GridSortExpression sortExpression = new GridSortExpression
                                {
                                    FieldName = "it." + column,
                                    SortOrder = GridSortOrder.Ascending
                                };
                                lookUpTableGridView.MasterTableView.SortExpressions.AddSortExpression(sortExpression);
                            }
                        }
                    }

                    // Set last, so the setters called by SettingSystemView, which clear the flag,
                    // do not cause a second build on the next request.
                    Initialized = true;
                }

                // Assigned on every load, not only the first, so GetDataKeyValue works for edit
                // links, delete commands and the query string ids.
                lookUpTableGridView.MasterTableView.DataKeyNames = DataKeys.ToArray();
            }
        }

        /// <summary>
        /// Exports the grid as CSV with only data, named after the query's display name.
        /// </summary>
        protected void OnExportButtonClick(object sender, EventArgs e)
        {
            // The hidden field carries the chosen export option: "0" exports the current page
            // only, any other value exports all pages by ignoring paging.
            lookUpTableGridView.ExportSettings.IgnorePaging = exportSetting.Value == "0" ? false : true;
            lookUpTableGridView.ExportSettings.FileName = EntityQueryPage.EntityQuery.DisplayName;
            lookUpTableGridView.ExportSettings.ExportOnlyData = true;

            // Edit and delete button columns are hidden so the CSV holds only data columns.
            if (IsColumnExists(EditColumn))
            {
                lookUpTableGridView.MasterTableView.GetColumn(EditColumn).Visible = false;
            }

            if (IsColumnExists(DeleteColumn))
            {
                lookUpTableGridView.MasterTableView.GetColumn(DeleteColumn).Visible = false;
            }

            lookUpTableGridView.MasterTableView.ExportToCSV();
        }

        /// <summary>
        /// Runs for each data and alternating row; header, footer and other item types are left
        /// alone.
        /// </summary>
        protected void OnLookUpTableGridViewItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {
                GridDataItem item = (GridDataItem)e.Item;

                // Association display values and the table-specific cell changes below read from
                // this row.
                var dataRow = item.DataItem as IDataRow;

                if (dataRow != null)
                {
                    //we need to handle association columns cause radgrid can not resolve expressions like it.[Association].[DisplayName]
                    foreach (var editableColumn in lookUpTableGridView.Columns.OfType<SelleZo.Rad.Web.UI.GridEditableColumn>())
                    {
                        // Each editable column is matched to the entity property whose name equals
                        // the column's UniqueName, which CreateColumns sets to the property name.
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item.DataItem);
                        var column = properties.Find(editableColumn.UniqueName, true) as EntityPropertyDescriptor;

                        if (column != null)
                        {
                            EntityProperty property = column.EntityProperty;
                            // Only association properties are rewritten; other columns keep the
                            // value the grid bound from DataField.
                            if (property.IsAssociation && property.Association != null)
                            {
                                object displayValue = null;

                                // For system tables the display value comes only from the loaded
                                // related row; when that row is absent the value stays null and
                                // the cell becomes empty.
                                if (EntityQueryPage.IsSystemTable)
                                {
                                    IDataRow associationRow = dataRow[property.Name] as IDataRow;
                                    if (associationRow != null)
                                    {
                                        // The related association's own display member wins;
                                        // without it the related query's element type display
                                        // member is used.
                                        displayValue = property.Association.RelatedDisplayMember == null ? associationRow.Field(property.Association.RelatedQuery.ElementType.DisplayMember.Name) : associationRow.Field(property.Association.RelatedDisplayMember.Name);
                                    }
                                }
                                else
                                {
                                    IDataRow associationRow = dataRow[property.Name] as IDataRow;
                                    if (associationRow != null)
                                    {
                                        displayValue = property.Association.RelatedDisplayMember == null ? associationRow.Field(property.Association.RelatedQuery.ElementType.DisplayMember.Name) : associationRow.Field(property.Association.RelatedDisplayMember.Name);
                                    }
                                    else
                                    {
                                        
                                        // When the related row is not loaded, the row's own field
                                        // named by the association's display member is used, or an
                                        // empty string when there is none.
                                        displayValue = (property.Association.DisplayMember != null) ? dataRow[property.Association.DisplayMember.Name] : string.Empty;
                                    }
                                }

                                var gridBoundColumn = editableColumn as GridBoundColumn;
                                // A bound column that renders a Literal keeps it and only has its
                                // text replaced; other columns get their cell text set instead.
                                var literal = item[editableColumn.UniqueName].Controls.OfType<Literal>().FirstOrDefault();

                                if (gridBoundColumn != null && literal != null)
                                {
                                    string displayValueString = displayValue != null ? displayValue.ToString() : null;

                                    // An empty or null display value leaves the Literal's bound
                                    // text in place.
                                    if (!string.IsNullOrEmpty(displayValueString))
                                    {
                                        // The Literal is switched to Encode mode when the column
                                        // asks for HTML encoding, so the display value is encoded
                                        // on output.
                                        if (gridBoundColumn.HtmlEncode && literal.Mode != System.Web.UI.WebControls.LiteralMode.Encode)
                                        {
                                            literal.Mode = System.Web.UI.WebControls.LiteralMode.Encode;
                                        }

                                        literal.Text = displayValueString;
                                    }
                                }
                                else
                                {
                                    // Here a null display value clears the cell to an empty
                                    // string.
                                    item[editableColumn.UniqueName].Text = displayValue != null ? displayValue.ToString() : string.Empty;
                                }
                            }
                        }
                    }
                }

                // The Title column of LookUpTables should be localized by monitorings
                if (EntityQueryPage.TableId == new Guid("C01C868D-9C02-4266-A09F-64DFBAF65D93"))
                {
                    if (IsColumnExists("Title"))
                    {
                        // The Title field holds a TextList; the entry for the current UI culture
                        // is picked and HTML-encoded before it is written to the cell.
                        var textList = TextList.Parse(dataRow.Field<string>("Title"));
                        item["Title"].Text = AntiXss.HtmlEncode(textList[GlobalizationInfo.Current.UICulture.Name].Title);
                    }
                }

                if (EntityQueryPage.TableId == new Guid("2c1c1468-c98d-4f5e-9ac6-442a9900a552"))
                {
                    if (IsColumnExists("Type"))
                    {
                        // Only the short type name is shown. Type.GetType returns null for a type
                        // it cannot load, and the stored name is shown instead.
                        string typeName = dataRow.Field<string>("Type");
                        Type type = Type.GetType(typeName);
                        item["Type"].Text = AntiXss.HtmlEncode(type != null ? type.Name : typeName);
                    }
                }

                // Add Edit button to each record row
                if (IsColumnExists(EditColumn))
                {
                    item[EditColumn].ToolTip = RsButtons.Edit;
                    var button = item[EditColumn].Controls[0] as ImageButton;
                    // Builds an in-place navigation to the update page. With UpdatePageUrl
                    // "QueryEditRow.aspx", query path P, table id T and data key Id 5 this gives
                    // QueryEditRow.aspx?queryPath=P&tableId=T&Id=5; a URL that already has "?"
                    // gets "&" instead.
                    button.OnClientClick = String.Format("window.open(\"{0}{1}queryPath={2}&tableId={3}&{4}\",\"_self\"); return false;",
                        UpdatePageUrl, UpdatePageUrl.Contains("?") ? "&" : "?", EntityQueryPage.QueryPath, EntityQueryPage.TableId, CreateQueryStringIds(item));

                    // Replaces the handler built above: the update page URL is followed directly
                    // by the encoded Id value and opened through openNewWindow, without the query
                    // path, table id or other keys.
                    if (OpenInNewWindow)
                    {
                        button.OnClientClick = String.Format("openNewWindow(\"{0}{1}\"); return false;",
                            UpdatePageUrl, AntiXss.UrlEncode(item.GetDataKeyValue("Id").ToString()));
                    }
                }

                // Add Delete button to each record row
                if (IsColumnExists(DeleteColumn))
                {
                    var button = item[DeleteColumn].Controls[0] as ImageButton;
                    button.ToolTip = RsButtons.Delete;

                    if (IsClientDelete)
                    {
                        // For example DeletePageUrl "X.aspx?id={0}" and Id 7 give "X.aspx?id=7".
                        string url = String.Format(DeletePageUrl, AntiXss.UrlEncode(item.GetDataKeyValue("Id").ToString()));
                        // The confirm question runs in the browser; returning false stops the
                        // button from posting back in both cases.
                        button.OnClientClick = "if (confirm(\"" + RsAlerts.ApproveDeleteQuestion + "\")) deleteEntity(\"" + url + "\"); return false;";
                    }
                }
            }
        }

        protected void OnlookUpTableGridViewItemCreated(object sender, GridItemEventArgs e)
        {
        }

        /// <summary>
        /// Sets texts, the add button, client registration and the text direction on each request,
        /// after all settings for the request are final.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Tables in a system namespace get their title from a resource keyed by the query's
            // local name; others show the query name.
            tableNameLabel.Text = (EntityQueryPage.EntityNamespace.IsSystemNamespace()) ? RsTableNames.ResourceManager.GetString(EntityQueryPage.EntityQuery.Name.LocalName) : EntityQueryPage.QueryName;
            exportImage.ToolTip = RsButtons.Export;

            exportImage.Attributes["onclick"] = "onExportClicking();";
            exportSettingsDialog.Attributes.Add("title", RsText.ExportSettings);

            var addNewRecordLabel = addButton.FindControl<Label>("addNewRecordLabel");
            addNewRecordLabel.Text = RsButtons.AddNewRecord;

            // When insert is not allowed the add button is hidden instead of being left without a
            // target.
            if (EnableInsert)
            {
                // Same URL shape as the edit link, without the row keys, e.g.
                // QueryEditRow.aspx?queryPath=P&tableId=T.
                addButton.NavigateUrl = String.Format("{0}{1}queryPath={2}&tableId={3}",
                    InsertPageUrl, InsertPageUrl.Contains("?") ? "&" : "?", EntityQueryPage.QueryPath, EntityQueryPage.TableId);

                // Clearing NavigateUrl and AutoPostBack leaves the client handler as the only
                // action, opening InsertPageUrl without query path or table id.
                if (OpenInNewWindow)
                {
                    addButton.NavigateUrl = String.Empty;
                    addButton.AutoPostBack = false;
                    addButton.OnClientClicked = "function(sender,args){ openNewWindow(\"" + InsertPageUrl + "\");}";
                }
            }
            else
            {
                addButton.Visible = false;
            }

            //To prevent from page refresh when Enable AJAX is on
            this.RegisterControlOnClient(lookUpTableGridView);
            this.RegisterControlOnClient(exportSetting);
            this.RegisterControlOnClient(exportOptions);
            this.RegisterControlOnClient(exportButton);

            // The user's Ltr flag selects "ltr" or "rtl", used in CSS class names and dir
            // attributes below.
            string dir = EntityQueryPage.CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";

            mainContainer.Attributes.Add("class", "administration-grid-main-" + dir);

            gridTitle.Attributes.Add("class", "administration-grid-title administration-grid-main-" + dir);
            exportImage.CssClass = "administration-grid-title-export-image-" + dir;
            lookUpTableGridView.MasterTableView.Attributes.Add("dir", dir);
            lookUpTableGridView.FilterMenu.Attributes.Add("dir", dir);
            addButton.Attributes.Add("dir", dir);
            body.Attributes.Add("dir", dir);

            // Exposes the localized Export and Cancel texts as global script variables, registered
            // once per page under the "registerJS" key.
            var sb = new StringBuilder();
            sb.AppendFormat("var exportText=\"{0}\";\n", RsButtons.Export);
            sb.AppendFormat("var cancelText=\"{0}\";\n", RsButtons.Cancel);

            ScriptManager.RegisterStartupScript(this, typeof(Page), "registerJS", sb.ToString(), true);
        }

        /// <summary>
        /// The data source is requested here, before the export options are filled in.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Without a subscriber the grid gets no initial data from this method.
            if (LoadDataSource != null)
            {
                LoadDataSource(lookUpTableGridView, new GridNeedDataSourceEventArgs(GridRebindReason.InitialLoad));
            }

            // Values match what OnExportButtonClick reads: "1" means all pages and "0" the current
            // page; "All" is preselected.
            exportOptions.Items.Add(new System.Web.UI.WebControls.ListItem(RsText.All, "1"));
            exportOptions.Items.Add(new System.Web.UI.WebControls.ListItem(RsText.CurrentPage, "0"));
            
            exportOptions.Items[0].Selected = true;
        }

        /// <summary>
        /// Chooses one delete path by table id and settings; each handled path cancels the command
        /// so the grid performs no delete of its own.
        /// </summary>
        protected void OnLookUpTableGridViewDeleteCommand(object sender, GridCommandEventArgs e)
        {
            //OBS
            if (EntityQueryPage.TableId == new Guid("F7FA5242-3422-4B64-A445-25DB3BAAD76D"))
            {
                // Errors from the service call are shown to the user instead of being rethrown.
                try
                {
                    ObsService.DeleteUser((int)((GridDataItem)e.Item).GetDataKeyValue("Id"));
                }
                catch (Exception ex)
                {
                    ((IUIService)this).ShowError(ex);
                }
                // Cancelled even when the service call failed.
                e.Canceled = true;
                return;
            }

            //OBS
            if (EntityQueryPage.TableId == new Guid("DE70BDE2-BF6B-4D01-8858-7D6387FFC3D8"))
            {
                try
                {
                    ObsService.SetDeveloper((int)((GridDataItem)e.Item).GetDataKeyValue("Id"), false);
                }
                catch (Exception ex)
                {
                    ((IUIService)this).ShowError(ex);
                }
                e.Canceled = true;
                return;
            }

            // The definition lookup uses the workflow engine taken from the page.
            SystemDataManager manager = new SystemDataManager(Engine);
            DbPredefinedDataSourceDefinition definition;

            // If System table delete command
            if (EnableDelete && manager.TryGetDataSourceDefinition(EntityQueryPage.TableId, out definition) &&
                definition is DbSystemTableDataSourceDefinition)
            {
                // The Id data key is cast to Guid here, while the two service paths above cast it
                // to int.
                EntityQueryPage.AdministrationService.DeleteSystemDefinition((Guid)((GridDataItem)e.Item).GetDataKeyValue("Id"), EntityQueryPage.TableId);
                e.Canceled = true;
                return;
            }

            // For all other tables the grid deletes automatically only when EnableDelete is true,
            // and the page's handler is raised either way.
            lookUpTableGridView.AllowAutomaticDeletes = EnableDelete;

            if (DeleteCommand != null)
            {
                DeleteCommand(sender, e);
            }
        }   

        #endregion

        /// <summary>
        /// Adds columns in display order: the edit button, the data columns, then the delete button
        /// last, with ColumnsLoaded raised in between.
        /// </summary>
        private void CreateColumns()
        {
            // The edit column is created only when EnableUpdate passes its permission and Editable
            // checks.
            if (EnableUpdate)
            {
                GridButtonColumn editColumn = new GridButtonColumn();
                lookUpTableGridView.MasterTableView.Columns.Add(editColumn);
                editColumn.ImageUrl = "~/App_Themes/AdministrationGrid/Images/edit.png";
                editColumn.ButtonType = GridButtonColumnType.ImageButton;
                editColumn.UniqueName = EditColumn;
                editColumn.HeaderText = RsButtons.Edit;
                editColumn.ItemStyle.CssClass = "administration-grid-edit-column";
            }

            // With AutoGenerateColumns false and no custom columns, no data columns are created.
            var columns = AutoGenerateColumns ? EntityQueryPage.EntityQuery.ElementType.Members.Select(m => m.Name) : CustomColumns.Select(c => c.Name);

            foreach (var columnName in columns)
            {
                // Names are matched case-insensitively, so a custom column "name" maps to member
                // Name; names with no matching member are skipped.
                var property = EntityQueryPage.EntityQuery.ElementType.Members.FirstOrDefault(
                    t => String.Equals(t.Name, columnName, StringComparison.OrdinalIgnoreCase));

                if (property != null)
                {
                    // Members with a DependsOn value get no column of their own unless they are
                    // associations.
                    if (property.IsAssociation || property.DependsOn == null)
                    {
                        // Primary key members appear only when RenderDataKeyColumns is true.
                        if (!property.IsPrimaryKey || (property.IsPrimaryKey && RenderDataKeyColumns))
                        {
                            // For system tables the header is looked up in the field label
                            // resources by display name, then by member name, falling back to the
                            // display name itself.
                            var headerText = EntityQueryPage.IsSystemTable ? RsFieldLabels.ResourceManager.GetString(property.DisplayName) ??
                                                                              RsFieldLabels.ResourceManager.GetString(property.Name) ??
                                                                              property.DisplayName
                                                                           : property.DisplayName;

                            GridEditableColumn column = null;

                            // The column type is chosen by member type: Boolean gives a check box,
                            // numeric CLR types a numeric column, DateTime and DateTimeOffset a
                            // date column, Attachment an attachment column, and anything else a
                            // bound text column.
                            if (property.TypeKind == EntityTypeKind.Boolean)
                            {
                                column = new GridCheckBoxColumn();
                                var checkBoxColumn = (GridCheckBoxColumn)column;
                                lookUpTableGridView.MasterTableView.Columns.Add(checkBoxColumn);
                                checkBoxColumn.DataField = property.Name;
                                checkBoxColumn.DataType = EntityTypeKindConverter.GetType(property.TypeKind);

                                if (IsValidColumnNameForSorting(property.Name))
                                {
                                    checkBoxColumn.SortExpression = "it." + property.Name;
                                }
                            }
                            else if (TypeUtil.IsNumericType(property.ClrType))
                            {
                                column = new GridNumericColumn();
                                var numericColumn = (GridNumericColumn)column;
                                lookUpTableGridView.MasterTableView.Columns.Add(numericColumn);
                                numericColumn.DataField = property.Name;
                                numericColumn.DataType = EntityTypeKindConverter.GetType(property.TypeKind);

                                if (IsValidColumnNameForSorting(property.Name))
                                {
                                    numericColumn.SortExpression = "it." + property.Name;
                                }

                                // Integer types such as int show 0 decimal digits; floating point
                                // types keep the column's default.
                                if (!TypeUtil.HasFloatingPoint(property.ClrType))
                                {
                                    numericColumn.DecimalDigits = 0;
                                }
                            }
                            else if ((property.TypeKind == EntityTypeKind.DateTime) ||
                                     (property.TypeKind == EntityTypeKind.DateTimeOffset))
                            {
                                column = new GridDateTimeColumn();
                                var dateTimeColumn = (GridDateTimeColumn)column;
                                lookUpTableGridView.MasterTableView.Columns.Add(dateTimeColumn);
                                dateTimeColumn.DataField = property.Name;
                                dateTimeColumn.DataType = EntityTypeKindConverter.GetType(property.TypeKind);

                                if (IsValidColumnNameForSorting(property.Name))
                                {
                                    dateTimeColumn.SortExpression = "it." + property.Name;
                                }
                            }
                            else if (property.TypeKind == EntityTypeKind.Attachment)
                            {
                                // Attachment columns sort on the association's display member when
                                // it has one and it is a valid identifier; with no display member
                                // the empty name fails the identifier check and no sort expression
                                // is set.
                                string dataField = property.Association.DisplayMember != null ? property.Association.DisplayMember.Name : String.Empty;
                                column = new GridAttachmentColumn();
                                var attachmentColumn = (GridAttachmentColumn)column;
                                lookUpTableGridView.MasterTableView.Columns.Add(attachmentColumn);
                                attachmentColumn.AttachmentDataField = property.Name;
                                attachmentColumn.DataTextField = property.Name;

                                if (IsValidColumnNameForSorting(dataField))
                                {
                                    attachmentColumn.SortExpression = "it." + dataField;
                                }
                            }
                            else
                            {
                                column = new GridBoundColumn();
                                var boundColumn = (GridBoundColumn)column;
                                lookUpTableGridView.MasterTableView.Columns.Add(boundColumn);
                                boundColumn.DataField = property.Name;

                                // A custom column with AllowSorting false, or an association in a
                                // system table, turns sorting off and skips setting the sort
                                // expression and data type.
                                if (CustomColumns.Any(c => c.Name == columnName && !c.AllowSorting) ||
                                    (property.IsAssociation && EntityQueryPage.IsSystemTable))
                                {
                                    boundColumn.AllowSorting = false;
                                }
                                else
                                {
                                    var memberName = property.Name;
                                    Type clrType = typeof(String);
                                    
                                    // Associations sort and type their data by the display member,
                                    // e.g. an association whose display member is OwnerName sorts
                                    // on "it.OwnerName"; without a display member sorting and
                                    // filtering are both turned off and the type is String.
                                    if (property.IsAssociation)
                                    {
                                        if (property.Association.DisplayMember == null)
                                        {
                                            boundColumn.AllowFiltering = false;
                                            boundColumn.AllowSorting = false;
                                        }
                                        else
                                        {
                                            memberName = property.Association.DisplayMember.Name;
                                        }
                                        clrType = (property.Association.DisplayMember != null) ? property.Association.DisplayMember.ClrType : typeof(String);
                                    }
                                    else
                                    {
                                        clrType = EntityTypeKindConverter.GetType(property.TypeKind);                                       
                                    }

                                    // A member name that is not a valid identifier cannot form an
                                    // "it." sort expression, so sorting is turned off instead.
                                    if(IsValidColumnNameForSorting(memberName))
                                    {
                                        boundColumn.SortExpression = "it." + memberName;
                                    }
                                    else
                                    {
                                        boundColumn.AllowSorting = false;
                                    }
                                     
                                    boundColumn.DataType = clrType;                                    
                                }
                                // Filtering is checked separately from sorting, so a column can
                                // allow one and not the other.
                                if (CustomColumns.Any(c => c.Name == columnName && !c.AllowFiltering) ||
                                    (property.IsAssociation && EntityQueryPage.IsSystemTable))
                                {
                                    boundColumn.AllowFiltering = false;
                                }

                            }

                            if (column != null)
                            {
                                column.HeaderText = headerText;
                                column.UniqueName = property.Name;
                                // A custom class is appended after the standard one, e.g. CssClass
                                // "wide" gives "administration-grid-column wide".
                                var properties = CustomColumns.FirstOrDefault(c => c.Name.Equals(columnName, StringComparison.OrdinalIgnoreCase));
                                if (properties != null && !string.IsNullOrEmpty(properties.CssClass))
                                {                                    
                                    column.ItemStyle.CssClass = string.Format("administration-grid-column {1}", 
                                        column.ItemStyle.CssClass, properties.CssClass);
                                }
                                else
                                {
                                    column.ItemStyle.CssClass = "administration-grid-column";
                                }                                
                            }
                        }
                    }
                }
            }

            // Handlers run after the data columns exist but before the delete column is added.
            if (ColumnsLoaded != null)
            {
                ColumnsLoaded(lookUpTableGridView, new EventArgs());
            }

            // The delete column is created only when EnableDelete passes its permission and
            // Editable checks.
            if (EnableDelete)
            {
                GridButtonColumn deleteColumn = new GridButtonColumn();
                lookUpTableGridView.MasterTableView.Columns.Add(deleteColumn);

                // The grid's own confirm dialog is used only for server deletes; client deletes
                // ask in their own script.
                if (!IsClientDelete)
                {
                    deleteColumn.ConfirmText = RsAlerts.ApproveDeleteQuestion;
                    deleteColumn.ConfirmDialogType = GridConfirmDialogType.Classic;
                    deleteColumn.ConfirmTitle = RsButtons.Delete;
                }

                // The "Delete" command name makes the grid raise its delete command, handled by
                // OnLookUpTableGridViewDeleteCommand.
                deleteColumn.CommandName = "Delete";
                deleteColumn.UniqueName = DeleteColumn;
                deleteColumn.ButtonType = GridButtonColumnType.ImageButton;
                deleteColumn.ImageUrl = "~/App_Themes/AdministrationGrid/Images/grid-x.png";
                deleteColumn.HeaderText = RsButtons.Delete;
                deleteColumn.ItemStyle.CssClass = "administration-grid-delete-column";
            }
        }

        /// <summary>
        /// Reads the system table's settings from TablesDefinitionView.xml; with no matching Table
        /// element nothing changes and every property keeps its default.
        /// </summary>
        private void SettingSystemView()
        {
            XDocument doc = null;
            // The file is read through XmlReaderUtil and loaded into an XDocument; the reader is
            // disposed as soon as loading ends.
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(Server.MapPath("~/tables/TablesDefinitionView.xml")))
            {
                doc = XDocument.Load(reader);
            }

            // The Table element is matched by converting its Id attribute to a Guid and comparing
            // it with the page's table id; elements without Id are skipped.
            var tableDefinition = doc.Element("Tables").Elements("Table").FirstOrDefault(t => t.Attribute("Id") != null && GuidUtil.ConvertFrom(t.Attribute("Id").Value) == EntityQueryPage.TableId);

            // Set custom setting for exits tables
            if (tableDefinition != null)
            {
                // Each setting is optional and overrides the property only when present;
                // bool.Parse throws on any value other than true or false, in any letter case.
                if (tableDefinition.Attribute("AutoGenerateColumns") != null)
                {
                    AutoGenerateColumns = bool.Parse(tableDefinition.Attribute("AutoGenerateColumns").Value);
                }

                if (tableDefinition.Attribute("RenderDataKeyColumns") != null)
                {
                    RenderDataKeyColumns = bool.Parse(tableDefinition.Attribute("RenderDataKeyColumns").Value);
                }

                if (tableDefinition.Attribute("Editable") != null)
                {
                    Editable = bool.Parse(tableDefinition.Attribute("Editable").Value);
                }

                if (tableDefinition.Attribute("EnableUpdate") != null)
                {
                    EnableUpdate = bool.Parse(tableDefinition.Attribute("EnableUpdate").Value);
                }

                if (tableDefinition.Attribute("EnableInsert") != null)
                {
                    EnableInsert = bool.Parse(tableDefinition.Attribute("EnableInsert").Value);
                }

                if (tableDefinition.Attribute("EnableDelete") != null)
                {
                    EnableDelete = bool.Parse(tableDefinition.Attribute("EnableDelete").Value);
                }

                if (tableDefinition.Attribute("SortColumns") != null)
                {
                    SortColumns = tableDefinition.Attribute("SortColumns").Value;
                    if (SortColumnsInitialized != null)
                    {
                        SortColumnsInitialized(this, new EventArgs());
                    }
                }

                if (tableDefinition.Attribute("OpenInNewWindow") != null)
                {
                    OpenInNewWindow = bool.Parse(tableDefinition.Attribute("OpenInNewWindow").Value);
                }

                if (tableDefinition.Attribute("IsClientDelete") != null)
                {
                    IsClientDelete = bool.Parse(tableDefinition.Attribute("IsClientDelete").Value);
                }

                if (tableDefinition.Element("DeletePageUrl") != null)
                {
                    DeletePageUrl = tableDefinition.Element("DeletePageUrl").Value;
                }

                if (tableDefinition.Element("UpdatePageUrl") != null)
                {
                    UpdatePageUrl = tableDefinition.Element("UpdatePageUrl").Value;
                }

                if (tableDefinition.Element("InsertPageUrl") != null)
                {
                    InsertPageUrl = tableDefinition.Element("InsertPageUrl").Value;
                }

                if (!AutoGenerateColumns && tableDefinition.Element("Columns") != null)
                {
                    foreach (XElement columnDefinition in tableDefinition.Element("Columns").Elements("Column"))
                    {
                        // Each Column element needs a Name attribute; its optional attributes
                        // override the constructor defaults.
                        ColumnDefinition column = new ColumnDefinition(columnDefinition.Attribute("Name").Value);
                        if (columnDefinition.Attribute("IsKey") != null)
                        {
                            column.IsKey = bool.Parse(columnDefinition.Attribute("IsKey").Value);
                        }
                        if (columnDefinition.Attribute("AllowSorting") != null)
                        {
                            column.AllowSorting = bool.Parse(columnDefinition.Attribute("AllowSorting").Value);
                        }
                        if (columnDefinition.Attribute("AllowFiltering") != null)
                        {
                            column.AllowFiltering = bool.Parse(columnDefinition.Attribute("AllowFiltering").Value);
                        }
                        if (columnDefinition.Attribute("CssClass") != null)
                        {
                            column.CssClass = columnDefinition.Attribute("CssClass").Value;
                        }
                        // Items are added to the list kept in ViewState, so they stay available on
                        // later requests.
                        CustomColumns.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// Only clears Initialized; the next OnLoad then builds the columns and sort expressions
        /// again.
        /// </summary>
        private void RefreshColumns()
        {
            Initialized = false;
        }

        /// <summary>
        /// Builds "key=value" pairs for every grid data key joined by "&amp;", with URL-encoded
        /// values, e.g. keys Id and Code with values 5 and X give "Id=5&amp;Code=X".
        /// </summary>
        private string CreateQueryStringIds(GridDataItem item)
        {
            var strIds = new List<String>();
            foreach (string dataKey in lookUpTableGridView.MasterTableView.DataKeyNames)
            {
                strIds.Add(String.Format("{0}={1}", dataKey, AntiXss.UrlEncode(item.GetDataKeyValue(dataKey).ToString())));
            }
            return String.Join("&", strIds.ToArray());
        }

        /// <summary>
        /// Uses the grid's non-throwing column lookup, so a missing column gives false instead of
        /// an exception.
        /// </summary>
        private bool IsColumnExists(string columnName)
        {
            return lookUpTableGridView.MasterTableView.GetColumnSafe(columnName) != null;
        }

        /// <summary>
        /// Uses the CodeDom check for a language-independent identifier: "OrderDate" passes, while
        /// "Order Date" or a name starting with a digit fails.
        /// </summary>
        private bool IsValidColumnNameForSorting(string columnName)
        {
            bool result = CodeGenerator.IsValidLanguageIndependentIdentifier(columnName);

            return result;
        }

        /// <summary>
        /// Resolved from the workflow engine on each access; used only by the two table-specific
        /// delete paths.
        /// </summary>
        private IObsService ObsService
        {
            get
            {
                return Engine.GetService<IObsService>();
            }
        }

        /// <summary>
        /// The engine is taken from the hosting EntityQueryPage on each access.
        /// </summary>
        private IWorkflowEngine Engine 
        { 
            get { return EntityQueryPage.Engine; } 
        }
    }
}
