/*
 * Drives the first step of an Active Directory connection wizard: a two-level grid of domains,
 * each with child identification rows, which are edited in place and then followed by a redirect
 * to the properties page. dmDataManager_DataContextManagerCreating supplies the data context for
 * the grid's data sources, built from the model for the EntityNamespace field. While rows bind,
 * DomainsGridView_ItemDataBound sets which panels, labels, columns and validation groups apply,
 * depending on whether a domain is Azure or on-premises. DomainsGridView_UpsertCommand then
 * validates the matching group and cancels the save if any validator fails. A domain's child rows
 * read its type from the parent row's rendered label, so the parent must be bound first.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Monitoring;
using System.Web.SessionState;
using SelleZo.Sequence.Design.Web.UI;
using System.Web.Security;
using System.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Data;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Design.Configuration;

namespace SelleZo.Sequence.Studio.Tables.ActiveDirectory
{
    public class ADConnWizard : ActiveDirectorySecuredPage
    {
        protected HtmlForm Form1;
        protected ScriptManager PageScriptManager;
        protected UpdatePanel updatePanel;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary validationSummary;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary validationSummary1;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary validationSummary2;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary validationSummary3;
        protected DataManagerControl dmDataManager;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.Grid DomainsGridView;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsDomains;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource dsFilters;
        protected System.Web.UI.WebControls.Button btnNext;

        /// <summary>
        /// Every data model lookup on this page uses this namespace, which is built by an explicit
        /// conversion from the string.
        /// </summary>
        private EntityNamespace EntityNamespace = (EntityNamespace)"sys.internal:ActiveDirectory";

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                // Passing false for endResponse lets the request finish normally instead of
                // aborting the thread. Any exception is logged, and the user stays on this page.
                this.Response.Redirect( @"ADProperties.aspx", false);
            }
            catch(Exception exc)
            {
                Util.LogError(exc, @"ADConnWizard.aspx", "btnNext_Click");
            }
        }


        /// <summary>
        /// Fetches the entity data model for EntityNamespace from the engine's service provider. It
        /// wraps the model in the nested manager so that queries eagerly load their associations.
        /// </summary>
        protected void dmDataManager_DataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            var modelBuilder = ((IServiceProviderEx)Engine).GetService<IEntityDataModelService>();
            var model = modelBuilder.GetDataModel(EntityNamespace);

            e.DataContextManager = new TableDataContextManager(model, Engine);
        }

        protected void DomainsGridView_ItemDataBound(object sender, GridItemEventArgs e)
        {
            #region DomainsGridView

            // The master table holds the domains, and any other table view is the nested
            // identifications table of a domain row.
            if (e.Item.OwnerTableView == DomainsGridView.MasterTableView)
            {
                #region Edit Mode

                if (e.Item.IsInEditMode && e.Item is GridEditFormItem)
                {
                    #region Controls

                    GridEditFormItem item = (GridEditFormItem)e.Item;
                    IDataRow dataRow = e.Item.DataItem as IDataRow;

                    System.Web.UI.WebControls.TextBox txtName = item.FindControl<System.Web.UI.WebControls.TextBox>("txtName");
                    System.Web.UI.WebControls.CheckBox chkUseCredentials = item.FindControl<System.Web.UI.WebControls.CheckBox>("chkUseCredentials");
                    System.Web.UI.WebControls.TextBox txtCredentials = item.FindControl<System.Web.UI.WebControls.TextBox>("txtCredentials");
                    System.Web.UI.WebControls.Button btnCredentials = item.FindControl<System.Web.UI.WebControls.Button>("btnCredentials");
                    System.Web.UI.WebControls.CheckBox chkUseSsl = item.FindControl<System.Web.UI.WebControls.CheckBox>("chkUseSsl");
                    RadioButtonList rblDomainType = item.FindControl<RadioButtonList>("rblDomainType");
                    System.Web.UI.WebControls.TextBox txtClientId = item.FindControl<System.Web.UI.WebControls.TextBox>("txtClientId");
                    System.Web.UI.WebControls.TextBox txtIdentification = item.FindControl<System.Web.UI.WebControls.TextBox>("txtIdentification");
                    System.Web.UI.WebControls.Panel pnlOnPremise = item.FindControl<System.Web.UI.WebControls.Panel>("pnlOnPremise");
                    System.Web.UI.WebControls.Panel pnlAzure = item.FindControl<System.Web.UI.WebControls.Panel>("pnlAzure");
                    RequiredFieldValidator rfvName = item.FindControl<RequiredFieldValidator>("rfvName");
                    RequiredFieldValidator rfvDomainType = item.FindControl<RequiredFieldValidator>("rfvDomainType");
                    CustomValidator cvCredentials = item.FindControl<CustomValidator>("cvCredentials");
                    RequiredFieldValidator rfvClientId = item.FindControl<RequiredFieldValidator>("rfvClientId");
                    RequiredFieldValidator rfvIdentificationType = item.FindControl<RequiredFieldValidator>("rfvIdentificationType");
                    RequiredFieldValidator rfvIdentification = item.FindControl<RequiredFieldValidator>("rfvIdentification");

                    System.Web.UI.WebControls.Button btnSave = item.FindControl<System.Web.UI.WebControls.Button>("btnSave");

                    #endregion

                    #region Script Resources

                    this.RegisterControlOnClient(chkUseCredentials);
                    this.RegisterControlOnClient(txtCredentials);
                    this.RegisterControlOnClient(btnCredentials);
                    this.RegisterControlOnClient(txtIdentification);
                    this.RegisterControlOnClient(pnlOnPremise);
                    this.RegisterControlOnClient(pnlAzure);
                    this.RegisterControlOnClient(cvCredentials);
                    this.RegisterControlOnClient(rfvClientId);
                    this.RegisterControlOnClient(rfvIdentificationType);
                    this.RegisterControlOnClient(rfvIdentification);
                    this.RegisterControlOnClient(btnSave);

                    #endregion

                    // A new row has no bound data, so both type panels start hidden until a domain
                    // type is chosen. Hiding with the CSS display style keeps the panels in the
                    // rendered markup. The identifications grid instead uses Visible, which drops
                    // them from the markup.
                    if (dataRow != null)
                    {
                        pnlOnPremise.Style[HtmlTextWriterStyle.Display] = dataRow.Field<bool>("IsAzureDomain") ? "none" : "block";
                        pnlAzure.Style[HtmlTextWriterStyle.Display] = dataRow.Field<bool>("IsAzureDomain") ? "block" : "none";

                        // The chained assignment gives both validators the same group, "Azure" or
                        // "OnPremise". UpsertCommand then runs only the group for the chosen type.
                        rfvName.ValidationGroup = rfvDomainType.ValidationGroup = dataRow.Field<bool>("IsAzureDomain") ? "Azure" : "OnPremise";
                    }
                    else
                    {
                        pnlOnPremise.Style[HtmlTextWriterStyle.Display] = "none";
                        pnlAzure.Style[HtmlTextWriterStyle.Display] = "none";
                    }

                    // The credentials button opens a modal run-as dialog instead of posting back.
                    // The dialog's result is written to txtCredentials.
                    RunAsListWizardOptions options = new RunAsListWizardOptions(this)
                    {
                        ClientValueControl = "txtCredentials",
                        CancelPostBack = true
                    };
                    btnCredentials.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(options);

                    // The box is checked exactly when no credentials are stored. In that case the
                    // startup script runs the client handler, so the page's initial state matches
                    // the box.
                    chkUseCredentials.Checked = string.IsNullOrEmpty(txtCredentials.Text);
                    if (chkUseCredentials.Checked) ScriptManager.RegisterStartupScript(this, this.GetType(), @"chkUseCredentials_onclick", @"chkUseCredentials_onclick();", true);
                }

                #endregion

                #region Normal Mode

                else if (!e.Item.IsInEditMode && e.Item is GridDataItem)
                {
                    GridDataItem gridDataItem = (GridDataItem)e.Item;
                    Guid Id = (Guid)((GridEditableItem)gridDataItem).GetDataKeyValue("Id");

                    // The row whose key equals this fixed Guid keeps its data, but its delete
                    // button is hidden.
                    if (Id == new Guid("52b4014b-6493-4d85-ba7a-761a91b4355a")) // Root domain
                    {
                        System.Web.UI.WebControls.ImageButton deleteButton = gridDataItem.FindControl<System.Web.UI.WebControls.ImageButton>("gbcDeleteDomainButtonColumn");
                        deleteButton.Style[HtmlTextWriterStyle.Display] = "none";
                    }

                    #region Controls

                    Literal ROLC_Credentials = gridDataItem.FindControl<Literal>("ROLC_Credentials");
                    Literal lblDomainType = gridDataItem.FindControl<Literal>("lblDomainType");

                    #endregion

                    // A cell with no credentials is shown as using the defaults.
                    if (ROLC_Credentials != null)
                    {
                        // An empty cell can render as "&nbsp;", so both forms count as no
                        // credentials.
                        if (string.IsNullOrEmpty(ROLC_Credentials.Text) || ROLC_Credentials.Text == "&nbsp;")
                        {
                            ROLC_Credentials.Text = @"Use Default Credentials";
                        }
                    }

                    if (lblDomainType != null)
                    {
                        // The child identifications table relies on this text. It tests it for
                        // "Azure" when it binds, so changing the wording here changes how the
                        // children are treated.
                        lblDomainType.Text = ((IDataRow)gridDataItem.DataItem).Field<bool>("IsAzureDomain") ? @"Azure" : "On Premises";
                    }
                }

                #endregion
            }

            #region Identifications Grid

            else
            {
                // The domain type is taken from the parent row's label, set in the normal-mode
                // branch above. The comparison ignores case, and any text other than "Azure",
                // including "On Premises", means on-premises.
                Literal lblDomainType = e.Item.OwnerTableView.ParentItem.FindControl<Literal>("lblDomainType");
                bool IsAzureDomain = lblDomainType.Text.Equals("Azure", StringComparison.OrdinalIgnoreCase);
                #region Edit Mode

                if (e.Item.IsInEditMode && e.Item is GridEditFormItem)
                {
                    #region Controls

                    GridEditFormItem item = (GridEditFormItem)e.Item;

                    System.Web.UI.WebControls.Panel pnlOnPremise = item.FindControl<System.Web.UI.WebControls.Panel>("pnlOnPremise");
                    System.Web.UI.WebControls.Panel pnlAzure = item.FindControl<System.Web.UI.WebControls.Panel>("pnlAzure");
                    System.Web.UI.WebControls.Label lblLDAPPath = item.FindControl<System.Web.UI.WebControls.Label>("lblLDAPPath");
                    System.Web.UI.WebControls.Label lblLDAPPathExp = item.FindControl<System.Web.UI.WebControls.Label>("lblLDAPPathExp");
                    RequiredFieldValidator rfvLDAPPath = item.FindControl<RequiredFieldValidator>("rfvLDAPPath");

                    #endregion

                    pnlOnPremise.Visible = !IsAzureDomain;
                    pnlAzure.Visible = IsAzureDomain;

                    // One shared field serves both as the Azure tenant ID and as the on-premises
                    // LDAP path. Its label, help text, validation group and error message are
                    // switched to suit the type.
                    if (IsAzureDomain)
                    {
                        lblLDAPPath.Text = @"Tenant ID";
                        lblLDAPPathExp.Text = @"The identifier for the tenant that the synchronization targets.";

                        rfvLDAPPath.ValidationGroup = "Azure";
                        rfvLDAPPath.ErrorMessage = "Tenant ID must be filled.";
                    }
                    else
                    {
                        lblLDAPPath.Text = @"LDAP Path";
                        lblLDAPPathExp.Text = @"Specify LDAP path  for the LDAP connection to the Active Directory ('LDAP://' is not needed).";

                        rfvLDAPPath.ValidationGroup = "OnPremise";
                        rfvLDAPPath.ErrorMessage = "LDAP Path must be filled.";
                    }

                    // New on-premises rows are filled with a sample path and a default LDAP
                    // filter. Azure inserts and edits of existing rows keep whatever the form
                    // holds.
                    if(e.Item is GridEditFormInsertItem && !IsAzureDomain)
                    {
                        System.Web.UI.WebControls.TextBox txtLDAPPath = item.FindControl<System.Web.UI.WebControls.TextBox>("txtLDAPPath");
                        System.Web.UI.WebControls.TextBox txtFilter = item.FindControl<System.Web.UI.WebControls.TextBox>("txtFilter");

                        txtLDAPPath.Text = @"DomainName.com";
                        txtFilter.Text = @"(|(objectClass=Domain)(objectClass=user)(objectClass=OrganizationalUnit))";
                    }
                }

                #endregion

                #region Normal Mode

                else if (!e.Item.IsInEditMode && e.Item is GridHeaderItem)
                {
                    // Column visibility is set once, when the header binds, and applies to every
                    // row of that child table. Azure shows the tenant and Azure filter columns,
                    // and on-premises shows the LDAP path and filter.
                    if (IsAzureDomain)
                    {
                        e.Item.OwnerTableView.Columns.FindByUniqueName("LDAPPath").Visible = false;
                        e.Item.OwnerTableView.Columns.FindByUniqueName("Filter").Visible = false;

                        e.Item.OwnerTableView.Columns.FindByUniqueName("TenantID").Visible = true;
                        e.Item.OwnerTableView.Columns.FindByUniqueName("AzureUserFilter").Visible = true;
                        e.Item.OwnerTableView.Columns.FindByUniqueName("AzureGroupFilter").Visible = true;
                    }
                    else
                    {
                        e.Item.OwnerTableView.Columns.FindByUniqueName("LDAPPath").Visible = true;
                        e.Item.OwnerTableView.Columns.FindByUniqueName("Filter").Visible = true;

                        e.Item.OwnerTableView.Columns.FindByUniqueName("TenantID").Visible = false;
                        e.Item.OwnerTableView.Columns.FindByUniqueName("AzureUserFilter").Visible = false;
                        e.Item.OwnerTableView.Columns.FindByUniqueName("AzureGroupFilter").Visible = false;
                    }
                }
                #endregion
            }

            #endregion

            #endregion
        }

        protected void cvCredentials_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // The credentials value fails only when it is empty and the default-credentials box is
            // found and unchecked. If the box is not found, the value passes.
            args.IsValid = true;
            System.Web.UI.WebControls.CheckBox chkUseCredentials = ((CustomValidator)source).FindControl<System.Web.UI.WebControls.CheckBox>("chkUseCredentials");
            if (string.IsNullOrEmpty(args.Value) && chkUseCredentials != null && !chkUseCredentials.Checked)
            {
                args.IsValid = false;
            }
        }
        
        protected void DomainsGridView_ItemDeleted(object sender, GridDeletedEventArgs e)
        {
            #region Data Validation

            GridTableView parentGridTableView = e.Item.OwnerTableView;
            // After a delete, this moves back one page when the current page would be empty. For
            // example, with VirtualItemCount 11, PageSize 10 and page index 1: totalItemCount is
            // 10, 10 % 10 == 0 and 10 / 10 - 1 = 0 < 1, so the index becomes 0. With a count of 16
            // on page 1: the total is 15, 15 % 10 = 5 and 15 / 10 = 1, which is not < 1, so the
            // page stays.
            int totalItemCount = parentGridTableView.VirtualItemCount - 1;

            if (parentGridTableView.CurrentPageIndex > 0)
            {
                if (((totalItemCount % parentGridTableView.PageSize != 0) && ((totalItemCount / parentGridTableView.PageSize) < parentGridTableView.CurrentPageIndex)) ||
                    ((totalItemCount % parentGridTableView.PageSize == 0) && ((totalItemCount / parentGridTableView.PageSize) - 1 < parentGridTableView.CurrentPageIndex)))
                {
                    parentGridTableView.CurrentPageIndex--;
                }
            }

            #endregion
        }

        protected void DomainsGridView_UpsertCommand(object sender, GridCommandEventArgs e)
        {
            if (e.Item.OwnerTableView == DomainsGridView.MasterTableView)
            {
                RadioButtonList rblDomainType = e.Item.FindControl<RadioButtonList>("rblDomainType");
                System.Web.UI.WebControls.Panel pnlOnPremise = e.Item.FindControl<System.Web.UI.WebControls.Panel>("pnlOnPremise");
                System.Web.UI.WebControls.Panel pnlAzure = e.Item.FindControl<System.Web.UI.WebControls.Panel>("pnlAzure");


                // The "All" group is always validated, and then the group for the selected type.
                // Page.IsValid then covers every validator that was run.
                this.Page.Validate("All");
                // The radio values are compared with "False" and "True". If neither is selected,
                // both panels stay hidden and only "All" is validated.
                if (rblDomainType.SelectedValue == bool.FalseString)
                {
                    pnlOnPremise.Style[HtmlTextWriterStyle.Display] = "block";
                    pnlAzure.Style[HtmlTextWriterStyle.Display] = "none";

                    this.Page.Validate("OnPremise");
                }
                else if (rblDomainType.SelectedValue == bool.TrueString)
                {
                    pnlOnPremise.Style[HtmlTextWriterStyle.Display] = "none";
                    pnlAzure.Style[HtmlTextWriterStyle.Display] = "block";

                    this.Page.Validate("Azure");
                }
                else
                {
                    pnlOnPremise.Style[HtmlTextWriterStyle.Display] = "none";
                    pnlAzure.Style[HtmlTextWriterStyle.Display] = "none";
                }

                if (!this.Page.IsValid)
                {
                    e.Canceled = true;
                    return;
                }
            }

            #region LDAPs Grid + Deploy dialog

            else
            {
                // The child edit form's panel visibility was set at bind time from the parent's
                // domain type. It therefore decides which group is validated here.
                System.Web.UI.WebControls.Panel pnlOnPremise = e.Item.FindControl<System.Web.UI.WebControls.Panel>("pnlOnPremise");
                if (pnlOnPremise.Visible)
                {
                    this.Page.Validate("OnPremise");
                }
                else
                {
                    this.Page.Validate("Azure");
                }

                if (!this.Page.IsValid)
                {
                    e.Canceled = true;
                }
            }

            #endregion
        }

        /// <summary>
        /// A data context manager whose query providers eagerly load related entities.
        /// </summary>
        sealed class TableDataContextManager : DataContextManager
        {
            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
            {
            }

            /// <summary>
            /// Every association of each query's element type in the default container is added to
            /// the provider's load options. Related data then comes back with the main query
            /// instead of being fetched separately.
            /// </summary>
            protected override IEntityProvider CreateQueryProvider(EntityModel model)
            {
                IEntityProvider queryProvider = base.CreateQueryProvider(model);
                EntityLoadOptions options = queryProvider.LoadOptions;

                foreach (EntityQuery query in model.DefaultContainer.Queries)
                {
                    foreach (EntityAssociation association in query.ElementType.Associations)
                    {
                        options.Include(association);
                    }
                }

                return queryProvider;
            }
        }
    }
}
