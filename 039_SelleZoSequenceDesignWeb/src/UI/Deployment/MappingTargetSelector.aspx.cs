/*
 * Lets a user pick one target member in a dialog page. The left list shows a paged search of
 * employees or departments, chosen by the memberType query value, and the right list holds at most
 * one chosen item. RefreshAvailableMembers fills the left list. Its data-bound handlers then add
 * '...' marker items valued -99 and +99, which move the ViewState page number forward or back when
 * transferred. On the first request the right list is seeded from the memberInfoId and
 * memberInfoFullName query values. Each prerender passes the right list's client ID to the page
 * script.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using System;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Linq;
	using SelleZo.Sequence.Repositories;
	using SelleZo.Sequence.Web.UI;
	using SelleZo.Sequence.Web.Utility;

	public partial class MappingTargetSelector : DeploymentPage
	{
		/// <summary>
		/// Holds the parsed memberType query value; -1 means not yet parsed or not a number.
		/// </summary>
		int memberType = -1;
		const int rowsPerPage = 15;
		/// <summary>
		/// Set by RefreshAvailableMembers before DataBind, because OnAvailableMembersDataBound
		/// reads it during that bind.
		/// </summary>
		int totalRows = 0;
		/// <summary>
		/// Counted up per bound item by OnAvailableMembersItemDataBound; only a full page of 15
		/// bound rows allows a next-page marker.
		/// </summary>
		int rowsBoundToAvailableList = 0;

		protected WizardForm WizardForm;

		/// <summary>
		/// Zero-based page index kept in ViewState so the paging position survives postbacks.
		/// </summary>
		int CurrentPageNumber
		{
			get { return ViewState.Get<int>("CurrentPageNumber", 0); }
			set { ViewState.Set<int>("CurrentPageNumber", value); }
		}

		int MemberType
		{
			get
			{
				if (memberType == -1 && !int.TryParse(Request["memberType"], out memberType))
				{
					memberType = -1;
				}

				return memberType;
			}
		}

		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to select targets for mapping.";
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!IsPostBack)
			{
				if (MemberType != -1)
				{
					var dropdown = WizardForm.ActivePage.FindControl<RadComboBox>("cmbMemberType");
					// Preselects the type dropdown with the raw query value once it has parsed as
					// a number.
					dropdown.SelectedValue = Request["memberType"];
				}
				RefreshAvailableMembers();
				InitializeDestinationListBox();
			}

			ScriptManager.RegisterClientScriptInclude(
				this,
				this.GetType(),
				"MappingTargetSelectorJs",
				UrlUtility.GetFingerprint("~/Web/UI/Deployment/MappingTargetSelector.js"));

			var listBox = WizardForm.ActivePage.FindControl<RadListBox>("DestinationRadListBox");
			ScriptManager.RegisterStartupScript(this, GetType(), "variables", "var destinationRadListBoxId = \"" + listBox.ClientID + "\";", true);
		}
		
		protected void SourceRadListBox_Transferring(object sender, RadListBoxTransferringEventArgs e)
		{
			// The built-in move is cancelled so the code decides the outcome: marker items page
			// the list, and real items replace the right list's content instead of being moved.
			e.Cancel = true;
			RadListBox sourceList = (RadListBox)sender;
			var destinationListBox = WizardForm.ActivePage.FindControl<RadListBox>("DestinationRadListBox");
			// A target other than the sender means a move from left to right; otherwise the item
			// is coming back, which just empties the right list.
			if (e.DestinationListBox.ID != ((RadListBox)sender).ID)
			{
				if (e.Items[0].Value == "-99")
				{
					CurrentPageNumber++;
					RefreshAvailableMembers();
				}
				else if (e.Items[0].Value == "+99")
				{
					CurrentPageNumber--;
					RefreshAvailableMembers();
				}
				else
				{
					TransferItem(sourceList, e.DestinationListBox);
				}

				return;
			}

			RemoveItem(destinationListBox);
		}

		protected void SearchButton_Click(object sender, EventArgs e)
		{
			RefreshAvailableMembers();
		}

		protected void AddGroupButton_Click(object sender, EventArgs e)
		{
			var sourceListBox = WizardForm.ActivePage.FindControl<RadListBox>("SourceRadListBox");
			var destinationListBox = WizardForm.ActivePage.FindControl<RadListBox>("DestinationRadListBox");
			TransferItem(sourceListBox, destinationListBox);
		}

		protected void RemoveGroupButton_Click(object sender, EventArgs e)
		{
			var destinationListBox = WizardForm.ActivePage.FindControl<RadListBox>("DestinationRadListBox");
			RemoveItem(destinationListBox);
		}

		private void TransferItem(RadListBox source, RadListBox destination)
		{
			// Ignores the case with no selection and the two paging markers, so only real members
			// can become the target.
			if (source.SelectedIndex != -1 && source.SelectedValue != "-99" && source.SelectedValue != "+99")
			{
				// Clearing first keeps the destination at a single chosen target.
				destination.Items.Clear();
				destination.Items.Add(new RadListBoxItem(source.SelectedItem.Text, source.SelectedItem.Value));
			}
		}

		private void RemoveItem(RadListBox listBox)
		{
			if (listBox.SelectedIndex != -1)
			{
				listBox.Items.Clear();
			}
		}

		private void RefreshAvailableMembers()
		{
			var txtSearch = WizardForm.ActivePage.FindControl<TextBox>("SearchTextBox");
			var srcListBox = WizardForm.ActivePage.FindControl<RadListBox>("SourceRadListBox");
			var context = new MemberListSearchContext
			{
				Search = String.IsNullOrEmpty(txtSearch.Text) ? null : txtSearch.Text,
				Page = CurrentPageNumber,
				Rows = rowsPerPage,
				Provider = this,
			};

			IQueryable<IDataRow> result = null;
			// 1 binds employees and 2 departments, the codes MappingsWizard puts in the query
			// string; any other value leaves result null.
			switch (MemberType)
			{
				case 1:
					result = GetEmployees(context);
					break;
				case 2:
					result = GetDepartments(context);
					break;
			}

			totalRows = context.TotalCount;
			srcListBox.DataSource = result;
			srcListBox.DataBind();
		}

		private void InitializeDestinationListBox()
		{
			var listBox = WizardForm.ActivePage.FindControl<RadListBox>("DestinationRadListBox");
			listBox.Items.Clear();

			// Preselects the target that the calling row already had, as passed in the dialog URL.
			if (!String.IsNullOrEmpty(this.Request["memberInfoId"]))
			{
				listBox.Items.Add(
					new RadListBoxItem(
						this.Request["memberInfoFullName"],
						this.Request["memberInfoId"]));
			}
		}

		protected void OnAvailableMembersDataBound(object sender, EventArgs e)
		{
			var destList = WizardForm.ActivePage.FindControl<RadListBox>("SourceRadListBox");

			//on to the next page
			if (CurrentPageNumber * rowsPerPage < totalRows && rowsBoundToAvailableList == rowsPerPage)
			{
				// Example: on page 1 with 40 rows in total and 15 rows bound, 15 < 40 holds, so a
				// '...' item valued -99 ends the list; page 2 binds only 10 rows and gets none.
				destList.Items.Add(new RadListBoxItem("...", "-99"));
			}

			//previous page
			if (CurrentPageNumber > 0)
			{
				// Inserted at index 0 after any next marker was appended, so on every page past
				// the first the previous-page marker leads the list.
				destList.Items.Insert(0, new RadListBoxItem("...", "+99"));
			}
		}

		protected void OnAvailableMembersItemDataBound(object sender, RadListBoxItemEventArgs e)
		{
			rowsBoundToAvailableList++;
		}
		
		class MemberListSearchContext
		{
			public IServiceProvider Provider { get; set; }
			public string Search { get; set; }
			public int Page { get; set; }
			public int Rows { get; set; }
			public int TotalCount { get; set; }
		}
	}
}
