/*
 * Lets the user edit or add a single row of an entity query through the dvEditQuery DetailsView.
 * OnPreInit sets up dsTableDataSource before anything binds: it sets the key names and builds a
 * typed Where filter from key values in the query string, or switches to insert mode when the
 * first key is absent. The data manager gets a context with query caching turned off. Page_Load
 * sets the text direction and writes page values into script. The save button writes the row,
 * refreshes any caching data source and the memory cache, and redirects back to
 * QueryDataView.aspx.
 */
using System;
using System.Linq;
using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System.Text;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Caching;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public partial class QueryEditRow : EntityQueryPage
    {
        /// <summary>
        /// Maps each key member name to its EntityTypeKind; OnPreInit fills it each time it sets up
        /// the data source.
        /// </summary>
        private Dictionary<string, EntityTypeKind> dataKeyTypes = new Dictionary<string, EntityTypeKind>();
        protected void Page_Load(object sender, EventArgs e)
        {
            // The user's Ltr setting decides the dir attribute of both the html and body elements.
            if (CurrentUser.CurrentUserInfo.Ltr)
            {
                HtmlTag.Attributes["dir"] = "ltr";
                body.Attributes["dir"] = "ltr";
            }
            else
            {
                HtmlTag.Attributes["dir"] = "rtl";
                body.Attributes["dir"] = "rtl";
            }
            InitializeClientScript();
        }

        /// <summary>
        /// Picks the title prefix from the DetailsView mode; in ReadOnly mode the label keeps its
        /// existing text.
        /// </summary>
        protected void SetTitles(string queryName)
        {
            if (dvEditQuery.CurrentMode == DetailsViewMode.Edit)
            {
                lblTitle.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, queryName);
            }
            else if (dvEditQuery.CurrentMode == DetailsViewMode.Insert)
            {
                lblTitle.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, queryName);
            }
        }

        /// <summary>
        /// Exposes the table id, UI culture, delete prompt and escaped queryPath as global
        /// JavaScript variables for the page's client script.
        /// </summary>
        private void InitializeClientScript()
        {
            var script = new StringBuilder();
            script.AppendFormat("var tableId = \"{0}\";\n\t", TableId);
            script.AppendFormat("var culture = \"{0}\";\n\t", GlobalizationInfo.Current.UICulture.Name);
            script.AppendFormat("var approveDeleteQuestion = \"{0}\";\n\t", RsAlerts.ApproveDeleteQuestion);
            script.AppendFormat("var queryPath = \"{0}\";\n\t", JsUtil.StringToJsValueString(Request["queryPath"]));
            
            // The final true makes ASP.NET wrap the block in script tags; the key "queryeditrow"
            // keeps it from being written more than once.
            ClientScript.RegisterClientScriptBlock(GetType(), "queryeditrow", script.ToString(), true);
        }

        /// <summary>
        /// The data source filter, key names and mode are set here, at the earliest page stage, so
        /// they are in place before the DetailsView loads or binds data.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            if (dvEditQuery != null)
            {
                dsTableDataSource.QueryName = QueryName;

                // Key names follow the order of KeyMembers; the DetailsView uses them as
                // DataKeyNames for update and insert.
                dvEditQuery.DataKeyNames = EntityQuery.ElementType.KeyMembers.Select(key => key.Name).ToArray();

                foreach (var key in EntityQuery.ElementType.KeyMembers)
                {
                    dataKeyTypes[key.Name] = key.TypeKind;
                }

                // Only the first key decides between edit and insert. For keys Id and Lang,
                // "?Id=5" gives edit mode even though Lang is missing, while "?Lang=en" alone
                // gives insert mode.
                if (dvEditQuery.DataKeyNames.Length!= 0 && Request.QueryString[dvEditQuery.DataKeyNames[0]] != null)
                {
                    // Sized to the key count; every key fills exactly one slot whether or not it
                    // has a value, so no entry stays null.
                    var whereClauses = new string[EntityQuery.ElementType.KeyMembers.Count()];
                    int index = 0;
                    foreach (var key in EntityQuery.ElementType.KeyMembers)
                    {
                        if (!string.IsNullOrEmpty(Request[key.Name]))
                        {
                            // For an Int32 key Id this gives Convert.ToInt32(it["Id"]) = @Id. The
                            // parameter of the same name reads Id from the query string and
                            // converts it to the key's DbType.
                            whereClauses[index++] = string.Format("{0} = @{1}", CreateTypedColumnLinqExpression(key), key.Name);
                            dsTableDataSource.WhereParameters.Add(new QueryStringParameter(key.Name, EntityTypeKindConverter.GetDbType(key.TypeKind), key.Name));
                        }
                        else
                        {
                            // A key with no value in the request is matched against null instead
                            // of a parameter, e.g. Convert.ToString(it["Lang"]) = null.
                            whereClauses[index++] = string.Format("{0} = null", CreateTypedColumnLinqExpression(key));
                            dsTableDataSource.WhereParameters.Add(new Parameter(key.Name, EntityTypeKindConverter.GetDbType(key.TypeKind)));
                        }
                    }
                    // Example with both cases: Convert.ToInt32(it["Id"]) = @Id and
                    // Convert.ToString(it["Lang"]) = null.
                    dsTableDataSource.Where = string.Join(" and ", whereClauses);
                }
                else
                {
                    this.dvEditQuery.ChangeMode(DetailsViewMode.Insert);
                }

                // The localized table name comes from the query's local name; when the resource
                // has no entry, the query's DisplayName is used.
                string tableTitle = RsTableNames.ResourceManager.GetString(EntityQuery.Name.LocalName);
                SetTitles(tableTitle ?? EntityQuery.DisplayName);
                dvEditQuery.RowsGenerator = new EntityQueryDetailsViewRowGenerator(EntityQuery);
            }
        }

        /// <summary>
        /// Wraps the dynamic column access it["Name"] in the Convert call that matches the key's
        /// type, so the left side of each Where comparison is typed. TimeSpan and any kind not
        /// listed use the raw column; Unknown returns an empty string, which leaves the clause
        /// starting with " = ".
        /// </summary>
        private string CreateTypedColumnLinqExpression(EntityProperty property)
        {
            switch (property.TypeKind)
            {
                case EntityTypeKind.DateTime:
                case EntityTypeKind.DateTimeOffset:
                    return string.Format("Convert.ToDateTime(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Decimal:
                case EntityTypeKind.Currency:
                    return string.Format("Convert.ToDecimal(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Double:
                    return string.Format("Convert.ToDouble(it[\"{0}\"])", property.Name);
                case EntityTypeKind.None:
                case EntityTypeKind.String:
                case EntityTypeKind.Utf8String:
                case EntityTypeKind.AnsiString:
                case EntityTypeKind.AnsiChars:
                case EntityTypeKind.Time:
                case EntityTypeKind.Xml:
                    return string.Format("Convert.ToString(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Boolean:
                    return string.Format("Convert.ToBoolean(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Byte:
                    return string.Format("Convert.ToByte(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Char:
                    return string.Format("Convert.ToChar(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Int16:
                    return string.Format("Convert.ToInt16(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Int32:
                    return string.Format("Convert.ToInt32(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Int64:
                    return string.Format("Convert.ToInt64(it[\"{0}\"])", property.Name);
                case EntityTypeKind.SByte:
                    return string.Format("Convert.ToSByte(it[\"{0}\"])", property.Name);
                case EntityTypeKind.Single:
                    return string.Format("Convert.ToSingle(it[\"{0}\"])", property.Name);
                case EntityTypeKind.UInt16:
                    return string.Format("Convert.ToUInt16(it[\"{0}\"])", property.Name);
                case EntityTypeKind.UInt32:
                    return string.Format("Convert.ToUInt32(it[\"{0}\"])", property.Name);
                case EntityTypeKind.UInt64:
                    return string.Format("Convert.ToUInt64(it[\"{0}\"])", property.Name);
                case EntityTypeKind.TimeSpan:
                    return string.Format("it[\"{0}\"]", property.Name);
                case EntityTypeKind.Unknown:
                    return string.Empty;
                default:
                    return string.Format("it[\"{0}\"]", property.Name);
            }
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            // The handler is attached before the base builds the child controls, so the data
            // manager uses this page's context factory.
            dmDataManager.DataContextManagerCreating += OnDataContextManagerCreating;
            base.CreateChildControls();
        }

        /// <summary>
        /// Builds the context manager from the data model of EntityNamespace and turns off query
        /// data caching on its context, so this page does not get its rows from the query cache.
        /// </summary>
        void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            var dataModelService = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();
            var model = dataModelService.GetDataModel(EntityNamespace);
            e.DataContextManager = new DataContextManager(model, WorkflowRuntime.Engine);
            e.DataContextManager.GetDataContext().EnableQueryDataCaching = false;
        }

        /// <summary>
        /// Styles the input controls in edit and insert mode only. In each row it styles the
        /// control at index 1 of the first cell, and only when that cell holds at least two
        /// controls.
        /// </summary>
        protected void dvEditQuery_DataBound(object sender, EventArgs e)
        {
            if (dvEditQuery.CurrentMode == DetailsViewMode.ReadOnly)
            {
                return;
            }

            foreach (DetailsViewRow row in dvEditQuery.Rows)
            {
                row.Height = Unit.Pixel(25);
                if (row.Cells[0].Controls.Count > 1)
                {
                    WebControl control = row.Cells[0].Controls[1] as WebControl;
                    //Example: DetailsViewDateTimeRow->RadDateTimePicker->InnerDateInput
                    //Example: DetailsViewDateTimeRow->RadDateTimePicker->InnerTimeInput
                    if (control != null)
                    {
                        // Check boxes keep their own width and combo boxes their own height; every
                        // other input gets a 220×24 pixel box.
                        if (!(control is SelleZo.Rad.Web.UI.RadCheckBox))
                        {
                            control.Width = Unit.Pixel(220);
                        }
                        if (!(control is SelleZo.Rad.Web.UI.RadComboBox))
                        {
                            control.Height = Unit.Pixel(24);
                        }
                        control.Style["border-color"] = "#cdcdcd";
                        control.Style["font-size"] = "11px !important";
                        control.Style["font-family"] = "'Segoe UI', Verdana, Tahom !important";
                    }
                    // A date picker's inner DateInput is styled again because the outer styles do
                    // not reach the text box it renders.
                    if (control is SelleZo.Rad.Web.UI.RadDatePicker)
                    {
                        control = ((SelleZo.Rad.Web.UI.RadDatePicker)control).DateInput;
                        control.Style["border-color"] = "#cdcdcd";
                        control.Style["font-size"] = "11px !important";
                        control.Style["font-family"] = "'Segoe UI', Verdana, Tahom !important";
                    }
                }
            }
        }


        /// <summary>
        /// Saves according to the current mode; passing true to UpdateItem and InsertItem runs page
        /// validation first. Any exception from saving, refreshing or redirecting is caught below
        /// and shown as a localized alert, and the page stays where it is.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                if (dvEditQuery.CurrentMode == DetailsViewMode.Edit)
                {
                    dvEditQuery.UpdateItem(true);
                }
                else if (dvEditQuery.CurrentMode == DetailsViewMode.Insert)
                {
                    dvEditQuery.InsertItem(true);
                }

                var dataManager = this.GetService<IWorkflowDefinitionService>()?.DataManager;
                if (dataManager != null)
                {
                    try
                    {
                        // Only a data source definition that supports caching is refreshed; an
                        // ItemDoesNotExistException, when the table has none, is ignored so the
                        // save still counts as successful.
                        var ds = dataManager.GetDataSourceDefinition(TableId);
                        if (ds != null && ds.SupportsCaching)
                        {
                            dataManager.Refresh(TableId);
                        }
                    }
                    catch (ItemDoesNotExistException)
                    {
                    }
                }

                // Refresh memory EntityCache
                if (EntityQuery.CachePolicy.Enabled)
                {
                    IEntityMemoryCacheManager cacheManager = this.GetService<IEntityMemoryCacheManager>();
                    if (cacheManager != null)
                    {
                        cacheManager.NotifyChanged(EntityQuery.Name);
                    }
                }

                // Passing false ends the response without throwing ThreadAbortException, which the
                // catch-all below would otherwise report as a failed save.
                Response.Redirect(string.Format("QueryDataView.aspx?Mode=Edit&queryPath={0}", Request["queryPath"]), false);
            }
            catch
            {
                StringBuilder scriptsBuilder = new StringBuilder();
                scriptsBuilder.AppendFormat("alert(\"{0}\");\n", RsAlerts.FailedSaveDataToTable);
                ClientScript.RegisterStartupScript(typeof(Page), "SaveError", scriptsBuilder.ToString(), true);
            }
        }

        /// <summary>
        /// The main button reads "Update" in edit mode and "Add" in insert or read-only mode.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.RegisterControlOnClient(btnUpdate);
            if (dvEditQuery.CurrentMode == DetailsViewMode.Edit)
            {
                btnUpdate.Text = RsButtons.Update;
            }
            else
            {
                btnUpdate.Text = RsButtons.Add;
            }
            btnClose.Text = RsButtons.Close;
        }
    }
}
