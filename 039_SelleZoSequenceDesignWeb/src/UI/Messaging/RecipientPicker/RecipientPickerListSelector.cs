/*
 * Lets the user build a list of message recipients of one kind (user, department, process role or
 * employee role), chosen by the recipientType query string value. Each render shows only the
 * picker for that kind and binds the grid to the recipient list kept in view state, which starts
 * from the object passed to the dialog. Adding goes through AddRecipient, which looks up the
 * actor, builds the matching Recipient subtype and rejects duplicates, using this class as the
 * comparer. Removing goes through the grid's Remove command, and GetSerializeObject hands the
 * final list back as Base64.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Design.Web.UI.Obs;
using pobs = SelleZo.Sequence.Obs;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;
using ProcessRole = SelleZo.Sequence.Security.ProcessRole;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public class RecipientPickerListSelector : WorkflowElementDesignerView<Workflow>, IEqualityComparer<SelleZo.Sequence.Messaging.Recipient>
	{
		/// <summary>
		/// Created in OnLoad from the host workflow element's context, then disposed and nulled in
		/// OnUnload or OnError, whichever runs first.
		/// </summary>
		private DummyWorkflowContext dummyContext;

		protected UpdatePanel UpdatePanel1;
		protected Panel UserPickerPanel;
		protected UserRecipientPicker UserPicker;
		protected ObsTree ObsTree;
		protected Panel RecipientListBoxContainer;
		protected ListBox RecipientListBox;
		protected UpdatePanel UpdatePanel2;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		protected Button AddRecipientButton;
		protected HtmlInputHidden HiddenRecipientValue;
		protected UpdatePanel UpdatePanel3;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView RecipientsGridView;

		private IAdministrationService AdministrationService
		{
			get { return GetService<IAdministrationService>(); }
		}

		private IObsService ObsService
		{
			get { return GetService<IObsService>(); }
		}

		#region Private Properties

		internal RecipientType SelectedRecipientType
		{
			// Enum.Parse throws when the recipientType query value is missing or matches no member
			// of RecipientType, so every request needs it.
			get { return (RecipientType)Enum.Parse(typeof(RecipientType), Context.Request.QueryString["recipientType"]); }
		}

		private List<SelleZo.Sequence.Messaging.Recipient> Recipients
		{
			get
			{
				// Seeds the list lazily on first access, so callers never create it themselves.
				EnsureRecipients();
				return this.ViewState.Get<List<SelleZo.Sequence.Messaging.Recipient>>("recipients");
			}
		}

		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			dummyContext = new DummyWorkflowContext(Host.WorkflowElement.Context);
			this.RecipientsGridView.RowDataBound += new GridViewRowEventHandler(OnRecipientsGridViewRowDataBound);
			this.RecipientsGridView.RowCommand += new GridViewCommandEventHandler(OnRecipientsGridViewRowCommand);
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!Initialized)
			{
				UserPickerPanel.Visible = SelectedRecipientType == RecipientType.User;
				ObsTree.Visible = SelectedRecipientType != RecipientType.User;
				Initialized = true;
			}
			this.RegisterControlOnClient(UserPicker);
			this.RegisterControlOnClient(RecipientListBox);
			this.RegisterControlOnClient(RecipientListBoxContainer);
			this.RegisterControlOnClient(RecipientsGridView);
			this.RegisterControlOnClient(AddRecipientButton);
			this.RegisterControlOnClient(HiddenRecipientValue);
			Page.ClientScript.RegisterClientScriptBlock(GetType(), "recipientType", string.Format("var recipientType = '{0}';", SelectedRecipientType), true);

			// visibility
			this.UserPickerPanel.Style.Add("display", "none");
			// All three pickers are hidden first, and the switch then shows the one for the type.
			// The user panel is hidden through CSS instead of Visible, because a control with
			// Visible false is not rendered; this way its markup stays on the page for the
			// FillUsers startup script.
			this.ObsTree.Visible = false;
			this.RecipientListBoxContainer.Visible = false;
			switch (SelectedRecipientType)
			{
				case RecipientType.User:
					this.UserPickerPanel.Style.Remove("display");
					// The script key includes UniqueID, so several selectors on one page each
					// register their own FillUsers call.
					ScriptManager.RegisterStartupScript(UpdatePanel1, typeof (UpdatePanel), "fillUser" + this.UniqueID, "FillUsers();", true);
					break;
				case RecipientType.Department:
					this.ObsTree.Visible = true;
					break;
				case RecipientType.ProcessRole:
					this.RecipientListBoxContainer.Visible = true;
					FillProcessRoles();
					break;
				case RecipientType.EmployeeRole:
					this.RecipientListBoxContainer.Visible = true;
					// The reader is disposed right after DataBind. Item text comes from
					// fldTitleDesc and item value from fldId.
					using (IDataReader roles = AdministrationService.GetOrganizationRoles())
					{
						this.RecipientListBox.DataSource = roles;
						this.RecipientListBox.DataTextField = "fldTitleDesc";
						this.RecipientListBox.DataValueField = "fldId";
						this.RecipientListBox.DataBind();
					}	
					break;
			}

			// Rebinding on every render keeps the grid in step with the adds and removals made by
			// postback handlers, which run before PreRender.
			this.RecipientsGridView.DataSource = this.Recipients;
			this.RecipientsGridView.DataBind();

		}

		protected override void OnUnload(EventArgs e)
		{
			if (dummyContext != null)
			{
				dummyContext.Dispose();
				dummyContext = null;
			}
		}

		protected override void OnError(EventArgs e)
		{
			if (dummyContext != null)
			{
				dummyContext.Dispose();
				dummyContext = null;
			}
		}

		#region Events

		/// <summary>
		/// Serializes the whole Recipients list with BinaryFormatter and returns it as Base64, the
		/// form the selection wizard passes back through window.returnValue.
		/// </summary>
		internal string GetSerializeObject()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(ms, this.Recipients);
				ms.Flush();
				ms.Position = 0;
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		protected void OnAddRecipientButtonClick(object sender, EventArgs e)
		{
			AddRecipient(HiddenRecipientValue.Value);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// commandArgument is parsed as an int id, and TryParse leaves actorId at 0 when it fails.
		/// User and department ids are looked up, and nothing is added when the lookup returns
		/// null. Process and employee roles instead need a selected list box item.
		/// </summary>
		private void AddRecipient(string commandArgument)
		{
			int actorId;
			int.TryParse(commandArgument, out actorId);

			SelleZo.Sequence.Messaging.Recipient recipient = null;
			switch (SelectedRecipientType)
			{
				case RecipientType.User:
					recipient = new UserRecipient();
					((UserRecipient)recipient).UserId = actorId;
					IUserInfo user = ObsService.GetUserByUserId(actorId);
					if (user != null)
					{
						recipient.Name = user.DisplayName;
					}
					else
					{
						return;
					}
					break;
				case RecipientType.Department:
					recipient = new DepartmentRecipient();
					((DepartmentRecipient)recipient).OrgId = actorId;
					pobs.Group group = ObsService.GetGroupById(actorId);
					if (group != null)
					{
						recipient.Name = group.DisplayName;
					}
					else
					{
						return;
					}
					break;
				case RecipientType.ProcessRole:
					if (this.RecipientListBox.SelectedItem == null)
						return;
					// Item values are a one-letter prefix plus an activity id, built by
					// FillProcessRoles. A C prefix means Creator, any other prefix means
					// Recipient, and the rest must parse as a Guid. For example, an activity's
					// Recipient item is R followed by its id, which gives ProcessRole.Recipient
					// and an ActivityRef to that activity.
					recipient = new ProcessRoleRecipient();
					((ProcessRoleRecipient)recipient).ProcessRole = this.RecipientListBox.SelectedItem.Value.Substring(0, 1) == "C" ? ProcessRole.Creator : ProcessRole.Recipient;
					((ProcessRoleRecipient)recipient).ActivityRef = new ActivityReference(new Guid(this.RecipientListBox.SelectedItem.Value.Substring(1)));
					recipient.Name = this.RecipientListBox.SelectedItem.Text;
					break;
				case RecipientType.EmployeeRole:
					if (this.RecipientListBox.SelectedItem == null)
						return;
					recipient = new ObsRoleRecipient();
					// The role is looked up by the hidden-field id, but the name comes from the
					// selected list item. A null role leaves RecipientOrganizationRoleName unset.
					pobs.OrganizationRole role = ObsService.GetOrganizationRoleById(actorId);
					if (role != null)
					{
						((ObsRoleRecipient)recipient).RecipientOrganizationRoleName = role.RoleName;
					}
					recipient.Name = this.RecipientListBox.SelectedItem.Text;
					break;
			}

			if (recipient != null)
			{
				// Duplicates are found with this class's Equals, so a second user with the same
				// UserId triggers the alert and is not added.
				if (Recipients.Contains(recipient, this))
				{
					ScriptManager.RegisterStartupScript(Page, Page.GetType(), "recipientExists", "alert('Recipient already exists');", true);
					return;
				}
				Recipients.Add(recipient);
			}
		}

		private void FillProcessRoles()
		{
			RecipientListBox.Items.Clear();
			// Start and end events are left out, and activities are sorted by name. Every activity
			// offers a Creator item, and message activities also offer a Recipient item.
			foreach (var activity in Host.WorkflowElement.Activities.Where(act => !(act is StartEventActivity) && !(act is EndEventActivity)).OrderBy(act => act.Name))
			{
				RecipientListBox.Items.Add(new ListItem(activity.Name + " - Creator", "C" + activity.Id.ToString()));
				if (activity is IMessageActivity)
				{
					RecipientListBox.Items.Add(new ListItem(activity.Name + " - Recipient", "R" + activity.Id.ToString()));
				}
			}
		}
		#endregion

		#region GridView

		private void OnRecipientsGridViewRowCommand(object sender, GridViewCommandEventArgs e)
		{
			int rowIndex;
			// Only a Remove command with a numeric argument below the list's count deletes a row.
			// The argument is set in RowDataBound.
			if (e.CommandName == "Remove" && int.TryParse(e.CommandArgument.ToString(), out rowIndex)
				&& Recipients.Count > rowIndex)
			{
				Recipients.RemoveAt(rowIndex);
			}
		}

		private void OnRecipientsGridViewRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				SelleZo.Sequence.Messaging.Recipient recipient = (SelleZo.Sequence.Messaging.Recipient)e.Row.DataItem;
				var recipientTextBox = e.Row.FindControl<TextBox>("RecipientTextBox");
				var removeImageButton = e.Row.FindControl<ImageButton>("RemoveImageButton");
				recipientTextBox.Text = recipient.Name;
				removeImageButton.Attributes["onclick"] = "return confirm(\"Are you sure you would like to delete this row\");";
				// The index comes from LastIndexOf on Recipients, so it is the position in the
				// list that RowCommand removes from.
				removeImageButton.CommandArgument = Recipients.LastIndexOf(recipient).ToString();
			}
		}

		#endregion GridView

		private void EnsureRecipients()
		{
			// Runs only while no list is stored. A list passed in the dialog's Object replaces the
			// empty default.
			if (ViewState["recipients"] == null)
			{
				var recipients = new List<SelleZo.Sequence.Messaging.Recipient>();
				var smdOptions = new ShowModalDialogOptions(this, Request.Url.Query);

				if (smdOptions.Object != null)
				{
					recipients = smdOptions.Object as List<SelleZo.Sequence.Messaging.Recipient>;
				}
				ViewState.Set("recipients", recipients);
			}
		}

		#region IEqualityComparer implementation

		/// <summary>
		/// Two recipients are equal only when both have the same subtype and the same key: UserId,
		/// OrgId, role name, or for process roles the display Name, such as an activity name plus "
		/// - Creator". Any other subtype never equals anything, not even itself.
		/// </summary>
		bool IEqualityComparer<SelleZo.Sequence.Messaging.Recipient>.Equals(SelleZo.Sequence.Messaging.Recipient x, SelleZo.Sequence.Messaging.Recipient y)
		{
			if (x is UserRecipient)
				return y is UserRecipient && (x as UserRecipient).UserId == (y as UserRecipient).UserId;
			if (x is DepartmentRecipient)
				return y is DepartmentRecipient && (x as DepartmentRecipient).OrgId == (y as DepartmentRecipient).OrgId;
			if (x is ObsRoleRecipient)
				return y is ObsRoleRecipient && (x as ObsRoleRecipient).RecipientOrganizationRoleName == (y as ObsRoleRecipient).RecipientOrganizationRoleName;
			if (x is ProcessRoleRecipient)
				return y is ProcessRoleRecipient && (x as ProcessRoleRecipient).Name == (y as ProcessRoleRecipient).Name;
			return false;
		}

		int IEqualityComparer<SelleZo.Sequence.Messaging.Recipient>.GetHashCode(SelleZo.Sequence.Messaging.Recipient obj)
		{
			// Uses the recipient's own hash code. Enumerable.Contains with a comparer calls only
			// Equals, so this hash is not consulted there.
			return obj.GetHashCode();
		}

		#endregion

		#region Nested type: RecipientType

		internal enum RecipientType
		{
			User,
			Department,
			ProcessRole,
			EmployeeRole
		}

		#endregion
	}
}
