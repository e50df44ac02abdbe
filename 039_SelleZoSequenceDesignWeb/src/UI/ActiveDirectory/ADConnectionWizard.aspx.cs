/*
 * Drives the Active Directory connection wizard page, built around a grid of domains with a nested
 * grid under each domain row. Each edit form switches between on-premises and Azure fields. A
 * custom data context manager serves data from the ActiveDirectory entity namespace and loads
 * every association of each query's entity type. Item data binding sets panels, labels, validation
 * groups and column visibility from the row's IsAzureDomain flag. A nested row reads its domain
 * type from the text of the parent row's domain type label, so the parent row must be bound first.
 * Upsert commands rerun server validation for the matching group, deletes step back a page when
 * needed, and Next redirects to the properties page.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Executing;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services.InstanceManagement;
using SelleZo.Sequence.Web.UI;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TextBox = System.Web.UI.WebControls.TextBox;
using CheckBox = System.Web.UI.WebControls.CheckBox;
using Button = System.Web.UI.WebControls.Button;
using Label = System.Web.UI.WebControls.Label;

namespace SelleZo.Sequence.Design.Web.UI.ActiveDirectory
{
	using Data = SelleZo.Sequence.Data; // found before the SelleZo.Sequence.Design.Web.UI.Data namespace

	public class ADConnectionWizard : ActiveDirectorySecuredPage
	{
		/// <summary>
		/// Entity namespace whose data model dmDataManager_DataContextManagerCreating loads for the
		/// grids.
		/// </summary>
		EntityNamespace EntityNamespace = "sys.internal:ActiveDirectory";

		/// <summary>
		/// Master grid, found inside the wizard page during OnInit so later events can compare item
		/// owners against its MasterTableView.
		/// </summary>
		Grid DomainsGridView;

		protected WizardForm WizardForm;
		protected WizardTemplatedPage ActiveDirectoryConnectionSettingsWizard;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Runs after base.OnInit so the templated wizard page's child controls exist before
			// the lookup.
			this.DomainsGridView = this.ActiveDirectoryConnectionSettingsWizard.FindControl<Grid>("DomainsGridView");
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			SetStyles();
		}

		protected void btnNext_Click(object sender, EventArgs e)
		{
			try
			{
				// Passing false leaves the current response running instead of ending it with a
				// thread abort; any error is logged and not rethrown.
				Response.Redirect("ADProperties.aspx", false);
			}
			catch (Exception ex)
			{
				Tables.Util.LogError(ex, "ADConnectionWizard.aspx", "btnNext_Click");
			}
		}

		/// <summary>
		/// For each table include all the associations, so it will
		/// display it in the list of relations.
		/// </summary>
		private class TableDataContextManager : DataContextManager
		{
			internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
				: base(primaryModel, serviceProvider) { }

			/// <summary>
			/// Builds the base provider, then walks every query in the model's default container
			/// and includes each association of the query's element type in the provider's load
			/// options. Every query therefore returns its related entities along with its own rows.
			/// </summary>
			protected override Sequence.Linq.IEntityProvider CreateQueryProvider(EntityModel model)
			{
				var provider = base.CreateQueryProvider(model);
				var loadOptions = provider.LoadOptions;

				foreach (var query in model.DefaultContainer.Queries)
				{
					foreach (var association in query.ElementType.Associations)
					{
						loadOptions.Include(association);
					}
				}

				return provider;
			}
		}

		protected void dmDataManager_DataContextManagerCreating(object sender, DataManagerControlEventArgs e)
		{
			// The model is resolved on each call from the engine's entity data model service, and
			// the engine also serves as the manager's service provider.
			var dataModel	= this.Engine.GetService<Data.IEntityDataModelService>().GetDataModel(this.EntityNamespace);
			e.DataContextManager = new TableDataContextManager(dataModel, this.Engine);
		}

		#region Direct Grid Events
		protected void DomainsGridView_ItemDataBound(object sender, GridItemEventArgs e)
		{
			// Items owned by the master table view are domain rows; any other owner is the nested
			// grid under a domain.
			if (e.Item.OwnerTableView == this.DomainsGridView.MasterTableView)
			{
				if (e.Item.IsInEditMode && e.Item is GridEditFormItem)
				{
					var item                = (GridEditFormItem)e.Item;
					var data                = e.Item.DataItem as IDataRow;

					var txtName				      = item.FindControl<TextBox>("txtName");
					var chkUseCredentials	    = item.FindControl<CheckBox>("chkUseCredentials");
					var chkSynchronizeGroupManagers = item.FindControl<CheckBox>("chkSynchronizeGroupManagers");
					var txtCredentials	      = item.FindControl<TextBox>("txtCredentials");
					var btnCredentials	      = item.FindControl<Button>("btnCredentials");
					var chkUseSsl			        = item.FindControl<CheckBox>("chkUseSsl");
					var rblDomainType         = item.FindControl<RadioButtonList>("rblDomainType");
					var txtIdentification     = item.FindControl<TextBox>("txtIdentification");
					var txtClientId           = item.FindControl<TextBox>("txtClientId");
					var pnlOnPremise          = item.FindControl<Panel>("pnlOnPremise");
					var pnlAzure              = item.FindControl<Panel>("pnlAzure");
					var rfvName               = item.FindControl<RequiredFieldValidator>("rfvName");
					var rfvDomainType         = item.FindControl<RequiredFieldValidator>("rfvDomainType");
					var cvCredentials         = item.FindControl<CustomValidator>("cvCredentials");
					var rfvClientId           = item.FindControl<RequiredFieldValidator>("rfvClientId");
					var rfvIdentificationType = item.FindControl<RequiredFieldValidator>("rfvIdentificationType");
					var rfvIdentification     = item.FindControl<RequiredFieldValidator>("rfvIdentification");
					var btnSave               = item.FindControl<Button>("btnSave");

					// Not every control found above is registered: txtName, chkUseSsl,
					// rblDomainType, rfvName and rfvDomainType are left out.
					this.RegisterControlOnClient(chkUseCredentials);
					this.RegisterControlOnClient(chkSynchronizeGroupManagers);
					this.RegisterControlOnClient(txtCredentials);
					this.RegisterControlOnClient(btnCredentials);
					this.RegisterControlOnClient(txtIdentification);
					this.RegisterControlOnClient(pnlOnPremise);
					this.RegisterControlOnClient(pnlAzure);
					this.RegisterControlOnClient(cvCredentials);
					this.RegisterControlOnClient(txtClientId);
					this.RegisterControlOnClient(rfvClientId);
					this.RegisterControlOnClient(rfvIdentificationType);
					this.RegisterControlOnClient(rfvIdentification);
					this.RegisterControlOnClient(btnSave);

					if (data != null)
					{
						// An existing row shows only the panel for its domain type; a new row (no
						// data item) hides both.
						pnlOnPremise.Style[HtmlTextWriterStyle.Display] = !data.Field<bool>("IsAzureDomain") ? "block" : "none";
						pnlAzure.Style[HtmlTextWriterStyle.Display] = data.Field<bool>("IsAzureDomain") ? "block" : "none";
						// Putting these validators in the Azure or OnPremise group means the group
						// validated on upsert also checks the name and domain type.
						rfvName.ValidationGroup = rfvDomainType.ValidationGroup = data.Field<bool>("IsAzureDomain") ? "Azure" : "OnPremise";
					}
					else
					{
						pnlOnPremise.Style[HtmlTextWriterStyle.Display] = "none";
						pnlAzure.Style[HtmlTextWriterStyle.Display] = "none";
					}

					var highlevelOptions = new RunAsListWizardOptions(this)
					{
						ClientValueControl = "txtCredentials",
						CancelPostBack = true
					};
					// The dialog is given txtCredentials as its client value control and cancels
					// the postback, so clicking the button does not submit the form.
					btnCredentials.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(highlevelOptions);

					// The box is checked exactly when the credentials text is empty, and in that
					// case the page runs the client handler once at startup.
					chkUseCredentials.Checked = string.IsNullOrEmpty(txtCredentials.Text);

					if (chkUseCredentials.Checked)
						ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "chkUseCredentials_onclick", "chkUseCredentials_onclick();", true);
				}

				else if (!e.Item.IsInEditMode && e.Item is GridDataItem)
				{
					var item = (GridDataItem)e.Item;

					// The row with this fixed Id keeps no visible delete button.
					if ((Guid)item.GetDataKeyValue("Id") == new Guid("52b4014b-6493-4d85-ba7a-761a91b4355a"))
					{
						var deleteButtonColumn = item.FindControl<ImageButton>("gbcDeleteDomainButtonColumn");
						deleteButtonColumn.Style[HtmlTextWriterStyle.Display] = "none";
					}
					
					var lblCredentials	= item.FindControl<Literal>("ROLC_Credentials");
					var lblDomainType	  = item.FindControl<Literal>("lblDomainType");

					if (lblCredentials != null)
					{
						// Grids render empty cells as &nbsp;, so both cases count as no
						// credentials.
						if (string.IsNullOrEmpty(lblCredentials.Text) || lblCredentials.Text == "&nbsp;")
						{
							lblCredentials.Text = "Use Default Credentials";
						}
					}

					if (lblDomainType != null)
					{
						// The text set here, "Azure" or "On Premises", is what nested rows compare
						// against "azure" to decide their mode.
						lblDomainType.Text = ((IDataRow)item.DataItem).Field<bool>("IsAzureDomain") ? "Azure" : "On Premises";
					}
				}
			}
			else //If nested grid.
			{
				// Case-insensitive match on the parent row's label text: "Azure" gives true, "On
				// Premises" gives false.
				var isAzure     = e.Item.OwnerTableView.ParentItem.FindControl<Literal>("lblDomainType").Text.Equals("azure", StringComparison.OrdinalIgnoreCase);
				
				if (e.Item.IsInEditMode && e.Item is GridEditFormItem)
				{
					var item              = (GridEditFormItem)e.Item;
					var data              = item.DataItem as IDataRow;

					var pnlOpenDirectory  = item.FindControl<Panel>("pnlOnPremise");
					var pnlAzure          = item.FindControl<Panel>("pnlAzure");
					var lblLdapOrTenant   = item.FindControl<Label>("lblLDAPPath");
					var lblLdapOrTenantEx = item.FindControl<Label>("lblLDAPPathExp");
					var rfvLdapOrTenant   = item.FindControl<RequiredFieldValidator>("rfvLDAPPath");

					// Server-side Visible is used here, unlike the master form's CSS display, so
					// only one panel renders; the upsert handler later reads this visibility back.
					pnlOpenDirectory.Visible = !isAzure;
					pnlAzure.Visible = isAzure;

					if (isAzure)
					{
						// The one label, help text and validator serve both modes: Tenant ID for
						// Azure and LDAP path for on-premises, each in its own validation group.
						lblLdapOrTenant.Text                   = "Tenant ID";
						lblLdapOrTenantEx.Text                 = "The identifier for the tenant that the synchronization targets.";
						rfvLdapOrTenant.ValidationGroup = "Azure";
						rfvLdapOrTenant.ErrorMessage    = "Tenant ID must be filled.";


						var groupMembershipRadioButton = item.FindControl<RadioButton>("GroupMembershipRadioButton");
						var filtersRadiobutton = item.FindControl<RadioButton>("FiltersRadioButton");

						// Group membership is selected when the row has an AzureParentGroupId; an
						// insert form has no data item, so the null-conditional gives null and
						// Filters is selected.
						groupMembershipRadioButton.Checked = data?.Field<Guid?>("AzureParentGroupId") != null;
						filtersRadiobutton.Checked = !groupMembershipRadioButton.Checked;

						// Applies the matching enabled state and clears the other mode's fields at
						// bind time, as a later radio button change would.
						this.EnableDisableFilters(item, groupMembershipRadioButton.Checked);
					}
					else
					{
						lblLdapOrTenant.Text                   = "LDAP Path";
						lblLdapOrTenantEx.Text                 = "Specify LDAP path  for the LDAP connection to the Active Directory ('LDAP://' is not needed).";
						rfvLdapOrTenant.ValidationGroup = "OnPremise";
						rfvLdapOrTenant.ErrorMessage    = "LDAP Path must be filled.";
					}

					// Only a new on-premises entry gets defaults: a sample domain path and an LDAP
					// filter matching Domain, user or OrganizationalUnit objects.
					if (e.Item is GridEditFormInsertItem && !isAzure)
					{
						var txtLdapOrTenant = item.FindControl<TextBox>("txtLDAPPath");
						var txtFilter		    = item.FindControl<TextBox>("txtFilter");

						txtLdapOrTenant.Text = "DomainName.com";
						txtFilter.Text     = "(|(objectClass=Domain)(objectClass=user)(objectClass=OrganizationalUnit))";
					}
				}
				else if (!e.Item.IsInEditMode && e.Item is GridHeaderItem)
				{
					// Header binding happens once per nested table, so the column set is switched
					// there: LDAPPath and Filter for on-premises, TenantID and the two Azure
					// filters for Azure.
					if (isAzure)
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
			}


		}
		protected void cvCredentials_ServerValidate(object source, ServerValidateEventArgs args)
		{
			// Valid unless the value is empty and the sibling chkUseCredentials exists and is
			// unchecked; if the checkbox is not found, the value passes.
			args.IsValid = true;
			var chkUseCredentials = ((CustomValidator)source).FindControl<CheckBox>("chkUseCredentials");
			if (string.IsNullOrEmpty(args.Value) && chkUseCredentials != null && !chkUseCredentials.Checked)
				args.IsValid = false;
		}

		protected void DomainsGridView_ItemDeleted(object sender, GridDeletedEventArgs e)
		{
			var tableView = e.Item.OwnerTableView;
			// Takes VirtualItemCount minus one as the count after the delete and moves back a page
			// when the current page index would be past the last page. Example with PageSize 10:
			// 21 items on page index 2 gives newCount 20, 20 % 10 == 0 and 20 / 10 - 1 = 1 < 2, so
			// the index becomes 1. With 12 items on page index 1, newCount 11 gives 11 / 10 = 1,
			// which is not < 1, so the page stays.
			int newCount = tableView.VirtualItemCount - 1;
			if ((tableView.CurrentPageIndex > 0) &&
				(((newCount % tableView.PageSize) != 0 && (newCount / tableView.PageSize < tableView.CurrentPageIndex)) ||
				 ((newCount % tableView.PageSize) == 0 && ((newCount / tableView.PageSize) - 1 < tableView.CurrentPageIndex))))
			{
				tableView.CurrentPageIndex = tableView.CurrentPageIndex - 1;
			}
		}

		protected void DomainsGridView_UpsertCommand(object sender, GridCommandEventArgs e)
		{
			if (e.Item.OwnerTableView == this.DomainsGridView.MasterTableView)
			{
				var rblDomainType = e.Item.FindControl<RadioButtonList>("rblDomainType");
				var pnlOnPremise  = e.Item.FindControl<Panel>("pnlOnPremise");
				var pnlAzure      = e.Item.FindControl<Panel>("pnlAzure");
				bool isValid		  = false;

				// The "All" group is always validated; the domain type then adds the OnPremise or
				// Azure group, and with no type selected only "All" runs and both panels stay
				// hidden.
				this.Page.Validate("All");
				if (rblDomainType.SelectedValue == bool.FalseString)
				{
					// The panel display is restored here so a failed validation re-renders the
					// form with the correct section visible.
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

				// Page.IsValid covers every validator that ran in these calls, and a failure
				// cancels the insert or update.
				isValid = this.Page.IsValid;
				if (!isValid)
					e.Canceled = true;
			}
			else
			{
				// Nested rows pick the validation group from the panel visibility set during data
				// binding: a visible on-premises panel means OnPremise, otherwise Azure.
				var isOnPremise = e.Item.FindControl<Panel>("pnlOnPremise").Visible;

				if (isOnPremise)
					this.Page.Validate("OnPremise");
				else
					this.Page.Validate("Azure");

				var isValid = this.Page.IsValid;
				if (!isValid)
					e.Canceled = true;
			}
		}

		#endregion

		private void SetStyles()
		{
			// Both sheets are registered under fixed keys during each PreRender.
			RegisterStyleSheet("~/Styles/Wizard.css", "adwizardcss");
			RegisterStyleSheet("~/Web/UI/Resources/Styles/ActiveDirectory/ActiveDirectory.css", "adcss");
		}

		protected void OnFilterTypeCheckedChanged(object sender, EventArgs e)
		{
			var radioButton     = (RadioButton)sender;
			// Either radio button may raise this handler; the naming container is the edit form,
			// so the group membership button is read from there whichever one fired.
			var gridEditFormItem = (GridEditFormItem)radioButton.NamingContainer;
			var groupMembershipRadioButton = gridEditFormItem.FindControl<RadioButton>("GroupMembershipRadioButton");

			this.EnableDisableFilters(gridEditFormItem, groupMembershipRadioButton.Checked);
		}

		/// <summary>
		/// In group membership mode the group ID box, its regex validator and the users-only box
		/// are enabled and the two filter boxes are disabled; filter mode does the reverse. The
		/// fields of the inactive mode are cleared, so only one set of criteria is kept.
		/// </summary>
		private void EnableDisableFilters(GridEditFormItem item, bool groupMembershipRadioButtonChecked)
		{
			var groupIdTextbox   = item.FindControl<TextBox>("GroupIdTextbox");
			var usersOnlyCheckbox  = item.FindControl<CheckBox>("UsersOnlyCheckBox");
			var userFilterTextbox  = item.FindControl<TextBox>("txtUserFilter");
			var groupFilterTextbox = item.FindControl<TextBox>("txtGroupFilter");
			var regexValidator     = item.FindControl<RegularExpressionValidator>("GroupIdRegularExpressionValidator");

			groupIdTextbox.Enabled    = groupMembershipRadioButtonChecked;
			regexValidator.Enabled    = groupMembershipRadioButtonChecked;
			usersOnlyCheckbox.Enabled = groupMembershipRadioButtonChecked;

			userFilterTextbox.Enabled  = !groupMembershipRadioButtonChecked;
			groupFilterTextbox.Enabled = !groupMembershipRadioButtonChecked;

			if (!groupMembershipRadioButtonChecked)
			{
				groupIdTextbox.Text = String.Empty;
				usersOnlyCheckbox.Checked = false;
			}
			else
			{
				userFilterTextbox.Text = String.Empty;
				groupFilterTextbox.Text = String.Empty;
			}
		}
	}
}
