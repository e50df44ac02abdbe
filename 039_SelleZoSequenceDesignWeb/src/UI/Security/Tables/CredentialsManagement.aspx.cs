/*
 * Code-behind for the credentials list page. It loads all credentials from CredentialProvider,
 * wraps them as grid rows with a per-type display name, sorts them by the grid's first sort
 * expression and feeds them to the RadGrid through NeedDataSource. First-load setup in OnPreRender
 * sets text direction, captions and export controls, and binds the add-type context menu to the
 * designer descriptors. Deleting a row either removes a system definition directly or leaves the
 * work to the grid's automatic delete and to DeleteCommand subscribers. CSV export is offered only
 * when the AllowExport app setting permits it.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Security.Credentials;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security.CredentialProviders;
using SelleZo.Sequence.Runtime;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Properties;

namespace SelleZo.Sequence.Design.Web.UI.Security.Tables
{
    public partial class CredentialsManagement : SelleZo.Sequence.Design.Web.UI.Tables.EntityQueryPage
    {
        public event GridCommandEventHandler DeleteCommand;

        public override string QueryPath 
        {
            get { return "sys:Integration/Credentials"; }
        }

        /// <summary>
        /// Delete is enabled only when the ViewState flag (default true), Write permission and
        /// Editable all hold.
        /// </summary>
        public bool EnableDelete
        {
            get { return ViewState.Get("EnableDelete", true) && Permission == SelleZo.Sequence.Security.TablePermissionAccess.Write && Editable; }
            set { ViewState.Set("EnableDelete", value); }
        }

        private bool IsTableExportAllowed
        {
            get
            {
                // A missing setting allows export; otherwise bool.TryParse decides. A failed parse
                // sets allow to false, so a value such as "yes" disables export just like "false".
                bool allow = true;
                string allowExport = ConfigurationManager.AppSettings["SelleZo.Sequence.Administration.Tables.AllowExport"];
                if (allowExport != null)
                {
                    bool.TryParse(allowExport, out allow);
                }
                return allow;
            }
        }

        protected override SelleZo.Sequence.Security.TablePermissionAccess MinimumPermissionsRequired
        {
            get
            {
                return SelleZo.Sequence.Security.TablePermissionAccess.Read;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected internal bool Editable
        {
            get
            {
                // Unless set explicitly, editing is allowed when the data source is a real table
                // or when HasView holds.
                return ViewState.Get("Editable", IsTable || HasView);
            }
            set
            {
                ViewState.Set("Editable", value);
            }
        }

        public bool IsTable
        {
            get
            {
                // Only a Table-kind data source whose model entry is a LinqDataSourceDefinition
                // that is not a view counts; any other kind or definition type gives false.
                var definition = EntityQuery.DataSource.TypeKind == EntityDataSourceTypeKind.Table ? EntityQuery.Container.Model.DataModel.DataSources[EntityQuery.DataSource.Name.LocalName] as LinqDataSourceDefinition : null;
                return (definition != null && (!definition.IsView));
            }
        }

        private RadioButtonList ExportOptions
        {
            // The export radio list sits inside the wizard's active page, so it is looked up there
            // by ID.
            get { return ExportWizardForm.ActivePage.FindControl<RadioButtonList>("ExportOptions"); }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsPostBack)
            {
                SetHtmlDirection();
                CredentialsTitleLabel.Text = DesignRs.Credentials;
                AddButton.Text = DesignRs.AddCredentials;
                SetRadGridColumnsHeaderText();
                SetExport();

                // Each menu item is built from a CredentialUIDescriptor, which carries the type's
                // display name and its assembly-qualified TypeName.
                TypeContextMenu.DataSource = CredentialDesigner.Descriptors;
                TypeContextMenu.DataBind();

                CredentialsDefinitionRadGrid.Rebind();
            }
        }

        protected void OnCredentialsDefinitionRadGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem item = (GridDataItem)e.Item;
            var keyField = item.OwnerTableView.DataKeyNames[0];
            // Paging state is captured before the delete so the page index can be corrected
            // afterwards.
            int currentPageIndex = CredentialsDefinitionRadGrid.MasterTableView.CurrentPageIndex;
            int itemsCountOnPage = CredentialsDefinitionRadGrid.MasterTableView.Items.Count;
            int pagesCount = CredentialsDefinitionRadGrid.MasterTableView.PageCount;

            // Remove system credentials.
            SelleZo.Sequence.Data.DbPredefinedDataSourceDefinition definition;
            // System-table definitions are removed through AdministrationService, and the event is
            // canceled so the grid's own delete does not also run.
            if (EnableDelete && Engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager.TryGetDataSourceDefinition(TableId, out definition)
                && definition is SelleZo.Sequence.Data.DbSystemTableDataSourceDefinition)
            {
                AdministrationService.DeleteSystemDefinition((Guid)item.GetDataKeyValue(keyField), TableId);
                e.Canceled = true;
            }

            if (!e.Canceled)
            {
                // For ordinary rows, the grid's automatic delete follows EnableDelete, and any
                // DeleteCommand subscriber may handle or cancel the event.
                CredentialsDefinitionRadGrid.AllowAutomaticDeletes = EnableDelete;
                if (DeleteCommand != null) DeleteCommand(sender, e);
            }

            if (e.Canceled)
            {
                // When the only row on the last page was removed, step back one page; for example,
                // deleting the single row on page index 2 of 3 pages moves to index 1. The first
                // page is never stepped back from.
                if (currentPageIndex != 0 && currentPageIndex == (pagesCount - 1) && itemsCountOnPage == 1)
                {
                    CredentialsDefinitionRadGrid.MasterTableView.CurrentPageIndex--;
                }
                CredentialsDefinitionRadGrid.Rebind();
            }
        }

        protected void OnCredentialsDefinitionRadGridItemDataBound(object sender, GridItemEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;
            if (item != null)
            {
                var user = item.DataItem as CredentialTypeRow;
                if (user != null)
                {
                    HyperLink editLink = item["Edit"].Controls[0] as HyperLink;
                    ImageButton deleteButton = item["Delete"].Controls[0] as ImageButton;

                    editLink.ToolTip = DesignRs.Edit;
                    deleteButton.ToolTip = DesignRs.Delete;
                    // The display name is JavaScript-string encoded before it is placed inside the
                    // double quotes of the confirm call, so quotes or backslashes in a name are
                    // escaped within the script literal.
                    deleteButton.OnClientClick = "return confirm(\"" + System.Web.HttpUtility.JavaScriptStringEncode(string.Format("Are you sure you want to delete {0}", user.DisplayName)) + "\")";
                }
            }
        }

        private void SetRadGridColumnsHeaderText()
        {
            if (CredentialsDefinitionRadGrid.MasterTableView != null)
            {
                CredentialsDefinitionRadGrid.MasterTableView.GetColumn("Edit").HeaderText = DesignRs.Edit;
                CredentialsDefinitionRadGrid.MasterTableView.GetColumn("Name").HeaderText = DesignRs.Name;
                CredentialsDefinitionRadGrid.MasterTableView.GetColumn("CredentialType").HeaderText = DesignRs.CredentialType;
                CredentialsDefinitionRadGrid.MasterTableView.GetColumn("Delete").HeaderText = DesignRs.Delete;
            }
        }

        private void SetHtmlDirection()
        {
            // The current user's Ltr setting decides the direction applied to the grid, its filter
            // menu and the html element.
            string dir = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            CredentialsDefinitionRadGrid.MasterTableView.Attributes.Add("dir", dir);
            CredentialsDefinitionRadGrid.FilterMenu.Attributes.Add("dir", dir);
            HtmlTag.Attributes.Add("dir", dir);
        }

        private void SetExport()
        {
            if (IsTableExportAllowed)
            {
                ExportImage.Visible = true;
                ExportImage.ToolTip = DesignRs.Export;
                ExportWizardForm.ActivePage.Title = DesignRs.ExportSettings;
            }
            else
            {
                ExportImage.Visible = false;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The options are added on every CreateChildControls when export is allowed. Value "1"
            // means all pages and "0" means the current page, with all pages preselected.
            if (IsTableExportAllowed)
            {
                ExportOptions.Items.Add(new ListItem(DesignRs.All, "1"));
                ExportOptions.Items.Add(new ListItem(DesignRs.CurrentPage, "0"));
                ExportOptions.Items[0].Selected = true;
            }
        }

        protected void OnExportButtonClick(object sender, EventArgs e)
        {
            if (IsTableExportAllowed)
            {
                // "0" keeps paging so only the current page is exported; any other value exports
                // every row.
                CredentialsDefinitionRadGrid.ExportSettings.IgnorePaging = ExportOptions.SelectedValue == "0" ? false : true;
                CredentialsDefinitionRadGrid.ExportSettings.FileName = DesignRs.Credentials;
                CredentialsDefinitionRadGrid.ExportSettings.ExportOnlyData = true;

                // The Edit and Delete columns carry only links and buttons, so they are hidden
                // before the CSV is written.
                CredentialsDefinitionRadGrid.MasterTableView.GetColumn("Edit").Visible = false;
                CredentialsDefinitionRadGrid.MasterTableView.GetColumn("Delete").Visible = false;
                CredentialsDefinitionRadGrid.MasterTableView.ExportToCSV();
            }
        }

        protected void CredentialsDefinitionRadGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The provider's credentials are wrapped in CredentialDataRows, and the dynamic
            // foreach below converts each enumerated object to CredentialTypeRow at run time.
            dynamic credentials = new CredentialDataRows(CredentialProvider.Instance.GetCredentials(this));
            string fieldName = "Name";
            GridSortOrder order = GridSortOrder.Ascending;

            // Only the first sort expression is honored; with none, rows sort ascending by Name.
            if (CredentialsDefinitionRadGrid.MasterTableView.SortExpressions.Count > 0)
            {
                fieldName = CredentialsDefinitionRadGrid.MasterTableView.SortExpressions[0].FieldName;
                order = CredentialsDefinitionRadGrid.MasterTableView.SortExpressions[0].SortOrder;
            }

            List<CredentialTypeRow> roleDataSource = new List<CredentialTypeRow>();
            foreach (var credential in credentials)
            {
                roleDataSource.Add(credential);
            }
            switch (fieldName)
            {
                case "CredentialType":
                    // Spaces are ignored when comparing type names, so "User Name" sorts as
                    // "UserName". Any field other than CredentialType falls back to Name.
                    roleDataSource = roleDataSource.OrderBy(q => q.CredentialType.Replace(" ","")).ToList();
                    break;
                case "Name":
                    roleDataSource = roleDataSource.OrderBy(q => q.Name).ToList();
                    break;
                default:
                    roleDataSource = roleDataSource.OrderBy(q => q.Name).ToList();
                    break;
            }

            // Descending order reverses the ascending list, so rows with equal keys also come out
            // reversed.
            if (order == GridSortOrder.Descending) roleDataSource.Reverse();

            CredentialsDefinitionRadGrid.MasterTableView.DataSource = roleDataSource;
        }

        /// <summary>
        /// Lazy sequence that turns each credential into a grid row, caching type display names per
        /// runtime type for the life of this instance.
        /// </summary>
        private class CredentialDataRows : IEnumerable
        {
            private Dictionary<Type, string> credentialTypeNames;
            private readonly IEnumerable<ICredential> credentials;

            public CredentialDataRows(IEnumerable<ICredential> credentials)
            {
                this.credentials = credentials;
                this.credentialTypeNames = new Dictionary<Type, string>();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                foreach (var credential in credentials)
                {
                    var credentialType = credential.GetType();
                    string displayName;
                    if (!credentialTypeNames.TryGetValue(credentialType, out displayName))
                    {
                        // Every credential type must carry exactly one DisplayNameAttribute,
                        // inherited ones included, or Single throws and the grid bind fails.
                        var attribute = credentialType.GetCustomAttributes(typeof(DisplayNameAttribute), true).Cast<DisplayNameAttribute>().Single();
                        credentialTypeNames.Add(credential.GetType(), attribute.DisplayName);
                        displayName = attribute.DisplayName;
                    }

                    yield return new CredentialTypeRow() { Name = credential.Name, Id = credential.Id, DisplayName = credential.DisplayName, CredentialType = displayName };
                }
            }
        }
        
        /// <summary>
        /// Flat row the grid binds to; DisplayName feeds the delete confirmation text.
        /// </summary>
        private class CredentialTypeRow
        {
            public Guid Id { get; set; }

            public string Name { get; set; }

            public string CredentialType { get; set; }
            
            public string DisplayName { get; set; }
        }
    }
}
