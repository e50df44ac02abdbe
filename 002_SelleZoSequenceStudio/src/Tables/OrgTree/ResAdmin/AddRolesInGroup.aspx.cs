/*
 * Lets a user pick employees and organization roles and assign them together to one group. The
 * group id comes from the request, is cached in view state, and drives the page text, the cancel
 * link and the save call. Available employees are loaded fifteen at a time through a paged search,
 * and marker items valued "-99" and "+99" at the ends of that list act as next and previous page
 * links when transferred. Transfers are handled by hand, copying items into the selected list, and
 * saving pairs each selected employee with each checked role as role assignments.
 */
namespace SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Text;
	using System.Web.UI;

	using SelleZo.Sequence.BasePages;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Design.Web;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Linq;
	using SelleZo.Sequence.Obs;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Studio.BasePages;
	using SelleZo.Sequence.Web;
	using SelleZo.Sequence.Web.Security;
	// using SelleZo.Sequence.Web.UI; -- its internal view-state and control extensions (041 shows the studio its internals) repeat the designer's; the two types used from it are named below
	using EntityDataSourceContextEventArgs = SelleZo.Sequence.Web.UI.EntityDataSourceContextEventArgs;
	using EntityDataSourceSelectEventArgs = SelleZo.Sequence.Web.UI.EntityDataSourceSelectEventArgs;

	using SelleZo.Rad.Web.Data;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Forms.Web.UI.Controls;

	using CheckBox = System.Web.UI.WebControls.CheckBox;
	using HiddenField = System.Web.UI.WebControls.HiddenField;
	using Label = System.Web.UI.WebControls.Label;
	using Panel = System.Web.UI.WebControls.Panel;

	public partial class AddRolesInGroup : ObsGroupSecuredPage
	{
		protected System.Web.UI.WebControls.Literal PageDescriptionLiteral;
		protected System.Web.UI.WebControls.Label EmployeesSelectionLabel;
		protected System.Web.UI.WebControls.Panel EmployeeSearchPanel;
		protected System.Web.UI.WebControls.TextBox EmployeeSearchTextBox;
		protected System.Web.UI.UpdatePanel EmployeesUpdatePanel;
		protected SelleZo.Rad.Web.UI.RadListBox AvailableEmployeesListBox;
		protected SelleZo.Rad.Web.UI.RadListBox SelectedEmployeesListBox;
		protected System.Web.UI.WebControls.CustomValidator SelectedEmployeesValidator;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource EmployeesDataSource;
		protected System.Web.UI.WebControls.Label RolesSelectionLabel;
		protected SelleZo.Rad.Web.UI.RadListView RolesListView;
		protected System.Web.UI.UpdatePanel ButtonsUpdatePanel;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Button SaveRolesButton;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Button BackButton;

		/// <summary>
		/// Zero-based page of the available employee list, kept in view state so it survives
		/// postbacks; it reads as 0 until first set.
		/// </summary>
		private int CurrentPageNumber
		{
			get
			{
				return this.ViewState.Get("CurrentPageNumber", 0);
			}
			set
			{
				this.ViewState.Set<int>("CurrentPageNumber", value);
			}
		}

		/// <summary>
		/// Parsed from the query string on the first read and then served from view state, so later
		/// postbacks reuse the same id.
		/// </summary>
		private int GroupId
		{
			get
			{
				if (this.ViewState["GroupId"] == null)
					this.ViewState["GroupId"] = GetGroupId(Request.QueryString["GroupId"]);

				return this.ViewState.Get<int>("GroupId");
			}
		}

		private string GroupKey
		{ 
			get { 
				return GroupId == 8 ? "a" : "a" + GroupId;
			}
		}

		/// <summary>
		/// Looks the group up through ObsService on every access; nothing is cached, so each use is
		/// a separate lookup.
		/// </summary>
		private Group Group
		{
			get
			{
				return ObsService.GetGroupById(GroupId);
			}
		}

		/// <summary>
		/// Page size for the available list; also the bound-row count that must be reached before a
		/// next-page marker is added.
		/// </summary>
		private const int rowsPerPage = 15;

		/// <summary>
		/// Total matches for the current search, taken from the search context after each refresh;
		/// it is not kept across requests, so it is only meaningful after RefreshAvailableMembers
		/// in the same request.
		/// </summary>
		private int totalRows;

		protected override void OnPreInit(EventArgs e)
		{
			// View state is not loaded yet at PreInit, so the id is read straight from the request
			// here rather than through GroupId.
			int groupId = GetGroupId(Request["GroupId"]);
			group = ObsService.GetGroupById(groupId);
			base.OnPreInit(e);
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Each key press calls the debounced search function registered by
			// RegisterClientControls; reassigning the value on focus puts the caret after the
			// existing text.
			EmployeeSearchTextBox.Attributes["onkeyup"] = "OnEmployeeSearchValueChange();";
			EmployeeSearchTextBox.Attributes["onfocus"] = "this.value = this.value;";
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			AvailableEmployeesListBox.Localization.ToRight = SelleZo.Sequence.Studio.Resources.RsButtons.Add;
			AvailableEmployeesListBox.Localization.ToLeft = SelleZo.Sequence.Studio.Resources.RsButtons.Remove;

			// Setup that only the first load needs; on postbacks the list boxes and list view keep
			// their items through view state.
			if (!IsPostBack)
			{
				if (!CurrentUser.CurrentUserInfo.Ltr)
				{
					AvailableEmployeesListBox.ButtonSettings.Position = ListBoxButtonPosition.Left;
					EmployeeSearchPanel.CssClass += " rtl";
				}

				// Roles are ordered by title; each row is filled in RolesListViewItemDataBound.
				var items = ObsService.GetOrganizationRoles().OrderBy(or => or.RoleTitle);
				RolesListView.DataSource = items;
				RolesListView.DataBind();

				BackButton.NavigateUrl = string.Format("../EmployeesInGroup.aspx?GroupId={0}", GroupId);

				SetText();

				RefreshAvailableMembers();
			}

			// Registered on every request so the search script and focus are present again after
			// each postback.
			RegisterClientControls();
		}

		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage = string.Format("You don't have sufficient permissions to add employees and roles to the '{0}' department.", group.DisplayName);
		}

		protected void SaveRolesButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				IObsService obsService = GetService<IObsService>();

				List<RoleAssignment> roleAssignments = new List<RoleAssignment>();
				List<int> selectedRoleIds = new List<int>();

				// The checked role ids are read back from the hidden fields written in
				// RolesListViewItemDataBound.
				foreach(RadListViewItem item in RolesListView.Items)
				{
					if (item.FindControl<CheckBox>("RoleCheckBox").Checked)
						selectedRoleIds.Add(int.Parse(item.FindControl<HiddenField>("RoleIdHidden").Value));					
				}

				// Builds one assignment per employee and checked role, for example 2 employees and
				// 3 roles give 6 assignments.
				for (int i = 0; i < SelectedEmployeesListBox.Items.Count; i++)
				{
					if (selectedRoleIds.Count > 0)
					{
						for (int j = 0; j < selectedRoleIds.Count; j++)
						{
							RoleAssignment roleAssignment = new RoleAssignment()
							{
								TitleId = selectedRoleIds[j],
								UserId = int.Parse(SelectedEmployeesListBox.Items[i].Value)
							};

							roleAssignments.Add(roleAssignment);
						}
					}
					else
					{
						// With no role checked, each employee is still added to the group, with
						// only the user id set.
						roleAssignments.Add(new RoleAssignment()
						{
							UserId = int.Parse(SelectedEmployeesListBox.Items[i].Value)
						});
					}
				}

				obsService.AddRoleAssigmentsToGroup(GroupId, roleAssignments);

				// Navigation happens in the browser after the response, and only when the save
				// call did not throw.
				ScriptManager.RegisterStartupScript(Page, GetType(), "navigateToRoles", string.Format("window.navigate('../EmployeesInGroup.aspx?GroupId={0}');", GroupId), true);
			}
			catch (Exception ex)
			{
				// The help link is cut from the marker onward and split on "-|-", so for
				// "...ExDistinctOrganizationRoleUsedMoreThanOnce-|-X" the second piece, X, is put
				// into the localized message.
				if (!string.IsNullOrEmpty(ex.HelpLink) && ex.HelpLink.Contains("ExDistinctOrganizationRoleUsedMoreThanOnce"))
				{
					int index = ex.HelpLink.IndexOf("ExDistinctOrganizationRoleUsedMoreThanOnce");
					string sub = ex.HelpLink.Substring(index, ex.HelpLink.Length - index);
					string[] values = sub.Split(new[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries);

					GetService<IUIService>().ShowError(ex, string.Format(Resources.RsAlerts.ExDistinctOrganizationRoleUsedMoreThanOnce, values[1]));
				}
				else
				{
					GetService<IUIService>().ShowError(ex, ex.Message);
				}
			}
		}

		protected void RolesListViewItemDataBound(object sender, RadListViewItemEventArgs e)
		{
			var item = e.Item as RadListViewDataItem;
			if (item != null)
			{
				var role = (OrganizationRole)item.DataItem;

				Panel roleWrapper = item.FindControl<Panel>("RoleWrapper");
				CheckBox roleCheckBox = item.FindControl<CheckBox>("RoleCheckBox");
				HiddenField roleIdHidden = item.FindControl<HiddenField>("RoleIdHidden");

				if (!CurrentUser.CurrentUserInfo.Ltr)
					roleWrapper.CssClass += " rtl";

				// The title is HTML-encoded before it becomes the check box label.
				roleCheckBox.Text = AntiXss.HtmlEncode(role.RoleTitle);
				roleIdHidden.Value = role.RoleId.ToString();
			}
		}

		protected void SelectedEmployeesValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// Employees are required only when there are roles to choose; with no roles the
			// default valid result stands.
			if (RolesListView.Items.Count > 0)
				args.IsValid = SelectedEmployeesListBox.Items.Count > 0;
		}

		protected void EmployeeSearchTextBoxTextChanged(object sender, EventArgs e)
		{
			// A new search starts again at the first page.
			CurrentPageNumber = 0;
			RefreshAvailableMembers();
			ScriptManager.RegisterStartupScript(EmployeeSearchTextBox, EmployeeSearchTextBox.GetType(), "focus", string.Format("$(\"#{0}\").focus();", EmployeeSearchTextBox.ClientID), true);
		}

		protected void EmployeesDataSourceContextCreating(object sender, EntityDataSourceContextEventArgs e)
		{
			// Create a new DataContext
			e.DataContext = DataContextManager.CreateDataContext("sys:Employees", this);
		}

		protected void EmployeesDataSourceSelecting(object sender, EntityDataSourceSelectEventArgs e)
		{
			// Passes the current search text to the data source as its "name" filter.
			e.WhereParameters["name"] = EmployeeSearchTextBox.Text;
		}

		private int rowsBoundToAvailableList;

		/// <summary>
		/// Shows "Name (Email)" when the row has an email and keeps the default text otherwise;
		/// every bound item is counted for the next-page check.
		/// </summary>
		protected void AvailableEmployeesListBoxItemDataBound(object sender, RadListBoxItemEventArgs e)
		{
			IDataRow data = e.Item.DataItem as IDataRow;
			if (data != null && !String.IsNullOrEmpty(data.Field<string>("Email")))
			{
				e.Item.Text = String.Format("{0} ({1})", data["Name"], data["Email"]);
			}
			rowsBoundToAvailableList++;
		}

		protected void OnAvailableMembersDataBound(object sender, EventArgs e)
		{
			// A next marker is appended only when the page is full and rows remain, e.g. 40
			// matches on page 0 with 15 bound rows; a previous marker is put first on every page
			// after the first.
			if (CurrentPageNumber * rowsPerPage < totalRows && rowsBoundToAvailableList == rowsPerPage)
				AvailableEmployeesListBox.Items.Add(new RadListBoxItem("...", "-99"));

			if (CurrentPageNumber > 0)
				AvailableEmployeesListBox.Items.Insert(0, new RadListBoxItem("...", "+99"));
		}

		protected void SourceRadListBox_Transferring(object sender, RadListBoxTransferringEventArgs e)
		{
			// The built-in move is cancelled so markers trigger paging instead of moving, and so
			// employees are copied rather than taken out of the available list.
			e.Cancel = true;

			RadListBox source = (RadListBox)sender;
			RadListBox destination = SelectedEmployeesListBox;

			// A destination other than the sender means an add to the selected list; otherwise the
			// selected employee is removed from it.
			if (e.DestinationListBox.ID != ((RadListBox)sender).ID)
			{
				if (e.Items[0].Value == "-99")
				{
					CurrentPageNumber++;
					RefreshAvailableMembers();
					return;
				}
				else if (e.Items[0].Value == "+99")
				{
					CurrentPageNumber--;
					RefreshAvailableMembers();
					return;
				}

				TransferItem(source, e.DestinationListBox);
			}
			else
			{
				RemoveItem(destination);
			}
		}

		private void TransferItem(RadListBox source, RadListBox destination)
		{
			// Skips the case with no selection, the paging markers, and employees already in the
			// destination, so each employee appears there at most once.
			if (source.SelectedIndex != -1 && source.SelectedValue != "-99" && source.SelectedValue != "+99" && destination.FindItemByValue(source.SelectedItem.Value) == null)
			{
				destination.Items.Add(new RadListBoxItem(source.SelectedItem.Text, source.SelectedItem.Value));
			}
		}

		private void RemoveItem(RadListBox listBox)
		{
			listBox.SelectedItem.Remove();
		}

		private void RefreshAvailableMembers()
		{
			// An empty search box is sent as null; the page and row count select which block of 15
			// employees is fetched.
			var searchContext = new MemberListSearchContext
			{
				Search = String.IsNullOrEmpty(EmployeeSearchTextBox.Text) ? null : EmployeeSearchTextBox.Text,
				Page = CurrentPageNumber,
				Rows = rowsPerPage,
				Provider = this
			};

			IQueryable<IDataRow> data = null;
			data = GetEmployees(searchContext);
			// TotalCount is read after GetEmployees, which fills it on the same context object.
			totalRows = searchContext.TotalCount;

			AvailableEmployeesListBox.DataSource = data;
			AvailableEmployeesListBox.DataBind();
		}

		private void SetText()
		{
			EmployeesSelectionLabel.Text = Resources.RsTableNames.Employees;
			((ObsMaster)Master).PageTitle = Resources.RsFieldLabels.AddEmployeesRolesInGroup + " - " + AntiXss.HtmlEncode(Group.DisplayName);

			AvailableEmployeesListBox.Header.FindControl<Label>("AvailableEmployeesLabel").Text = Resources.RsTableNames.Employees;
			SelectedEmployeesListBox.Header.FindControl<Label>("SelectedEmployeesLabel").Text = Resources.RsTableNames.SelectedEmployees;

			RolesSelectionLabel.Text = Resources.RsFieldLabels.Roles;
			
			SaveRolesButton.FindControl<Label>("SaveRolesButtonLabel").Text = Resources.RsButtons.Save;
			BackButton.FindControl<Label>("BackButtonLabel").Text = Resources.RsButtons.Cancel;

			PageDescriptionLiteral.Text = String.Format(Resources.RsText.AddEmployeeToGroupPageDescription, AntiXss.HtmlEncode(Group.DisplayName));
		}

		private void RegisterClientControls()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("var searchTimeout;\n");
			sb.Append("function OnEmployeeSearchValueChange() { if(searchTimeout) { clearTimeout(searchTimeout); searchTimeout = null; }");
			// The pending timer is cleared on each key press, so the postback fires only 500 ms
			// after typing stops; it posts back on the text box so the server raises its
			// text-changed handler.
			sb.AppendFormat("searchTimeout = setTimeout(function() {{ {0}; clearTimeout(searchTimeout); }}, 500); }}", Page.ClientScript.GetPostBackEventReference(EmployeeSearchTextBox, "searchEmployee"));
			sb.AppendFormat("$(\"#{0}\").focus();", EmployeeSearchTextBox.ClientID);
			ScriptManager.RegisterStartupScript(EmployeeSearchTextBox, EmployeeSearchTextBox.GetType(), "searchEmployees", sb.ToString(), true);
		}

		/// <summary>
		/// Carries the search input to GetEmployees and carries the total match count back.
		/// </summary>
		private class MemberListSearchContext
		{
			public IServiceProvider Provider { get; set; }
			public string Search { get; set; }
			public int Page { get; set; }
			public int Rows { get; set; }
			public int TotalCount { get; set; }
		}
	}
}
