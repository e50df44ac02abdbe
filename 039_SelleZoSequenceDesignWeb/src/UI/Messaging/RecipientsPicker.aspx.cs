/*
 * Provides a page for building the recipient list of a message activity, storing the list in view
 * state between postbacks and handing it back as a serialized string. On first access
 * `EnsureRecipients` seeds the list from the dialog options in the query string and attaches each
 * recipient to `dummyContext`, which `OnLoad` creates on every request and the unload or error
 * handlers dispose. Every postback handler calls `SaveListRecipients` first, copying the values
 * posted from the grid rows back into the list by position, and only then adds or removes entries.
 * `OnPreRender` rebinds the grid, which raises `OnRecipientsRowDataBound` for each row, and shows
 * the input control that fits the selected recipient kind. `GetSerializeObject` saves pending
 * edits once more and returns the list as Base64 text.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;
using ProcessRole = SelleZo.Sequence.Security.ProcessRole;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Expressions;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
	/// <summary>
	/// Relies on the inherited `Activity`, `Designer` and `GetService` for the workflow being
	/// edited and for its services.
	/// </summary>
	public class RecipientsPicker : MessageDesignerView
	{
		/// <summary>
		/// recipient types
		/// </summary>
		protected enum RecipientType
		{
			/// <summary>
			/// Members start at 1, so an empty or unparsable `SelectClass` value, which
			/// `int.TryParse` turns into 0, matches no member and every switch on `CurrentType`
			/// does nothing.
			/// </summary>
			User = 1,
			Department,
			Field,
			ProcessRole,
			EmployeeRole,
			DbFunction,
			ExternalUser,
			ExpressionDepartment,
            ExpressionUser
		}

		/// <summary>
		/// Built again on every request in `OnLoad`, because fields do not survive a postback, and
		/// released by `OnUnload` or `OnError`.
		/// </summary>
		SelleZo.Sequence.Runtime.DummyWorkflowContext dummyContext;
		/// <summary>
		/// Lookup is by exact runtime type, so a recipient class that is not listed here makes
		/// `GetRecipientType` throw `KeyNotFoundException`.
		/// </summary>
		static Dictionary<Type, RecipientType> RecipientTypes = new Dictionary<Type, RecipientType>()
		{
			{typeof(UserRecipient), RecipientType.User},
			{typeof(DepartmentRecipient), RecipientType.Department},
			{typeof(FieldRecipient), RecipientType.Field},
			{typeof(ProcessRoleRecipient), RecipientType.ProcessRole},
			{typeof(ObsRoleRecipient), RecipientType.EmployeeRole},
			{typeof(DbFunctionRecipient), RecipientType.DbFunction},
			{typeof(ExternalRecipient), RecipientType.ExternalUser},
			{typeof(ExpressionDepartmentRecipient), RecipientType.ExpressionDepartment},
			{typeof(ExpressionUserRecipient), RecipientType.ExpressionUser}
		};

		protected ScriptManager scriptManager1;
		protected UpdatePanel UpdatePanel1;
		protected DropDownList SelectClass;
		protected Panel userPickerPanel;
		protected SelleZo.Sequence.Design.Web.UI.Obs.UserPicker userPicker;
		protected SelleZo.Sequence.Design.Web.UI.Obs.ObsTree obsTree;
		protected HtmlGenericControl recipientListBoxContainer;
		protected ListBox recipientListBox;
		protected HtmlGenericControl TRTextBox;
		protected TextBox recipientTextBox;
		protected Button ExpressionFieldButton;
		protected SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTextBoxValidator RecipientTextBoxValidator;
		protected Button addRecipientButton;
		protected HtmlInputHidden hiddenRecipientValue;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.GridView gvRecipients;
		protected CustomValidator cvGvRecipients;
		protected CustomValidator cvUniqueRecipients;

		/// <summary>
		/// Read from the request's "Index" value; a missing or non-numeric value yields 0.
		/// </summary>
		protected int Index
		{
			get
			{
				int index;
				int.TryParse(Request["Index"], out index);
				return index;
			}
		}

		/// <summary>
		/// Resolved through `GetService` on every access rather than cached.
		/// </summary>
		protected IAdministrationService AdministrationService
		{
			get
			{
				return GetService<IAdministrationService>();
			}
		}

		protected IObsService ObsService
		{
			get
			{
				return GetService<IObsService>();
			}
		}

		/// <summary>
		/// Handlers change this list in place with `Add` and `RemoveAt` and never store it again,
		/// so they work on the instance held under the "recipients" view state key.
		/// </summary>
		protected List<Recipient> Recipients
		{
			get
			{
				EnsureRecipients();

				return ViewState.Get<List<Recipient>>("recipients");
			}
		}

		/// <summary>
		/// For example, a selected value of "3" gives `Field`, and an empty selection gives 0,
		/// which matches no kind.
		/// </summary>
		protected RecipientType CurrentType
		{
			get
			{
				int requestDesignerType;
				int.TryParse(SelectClass.SelectedValue, out requestDesignerType);
				return (RecipientType)requestDesignerType;
			}
		}

		/// <summary>
		/// Event handlers are attached on every request because subscriptions are not kept across
		/// postbacks, and they must be attached here, before the postback events are raised.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			dummyContext = new DummyWorkflowContext(Designer.WorkflowElement.Context);
			gvRecipients.RowDataBound += new GridViewRowEventHandler(OnRecipientsRowDataBound);
			gvRecipients.RowCommand += new GridViewCommandEventHandler(OnRecipientsRowCommand);
			addRecipientButton.Click += new EventHandler(OnAddRecipientButtonClick);
			RecipientTextBoxValidator.ParseContextCreating += new EventHandler(OnExpressionTextBoxValidatorParseContextCreating);
		}

		/// <summary>
		/// Runs after the postback events, so the grid is bound to the list as it stands after any
		/// add or remove in the same request.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			this.RegisterControlOnClient(userPicker);
			this.RegisterControlOnClient(SelectClass);
			this.RegisterControlOnClient(recipientListBox);
			this.RegisterControlOnClient(recipientListBoxContainer);
			this.RegisterControlOnClient(recipientTextBox);
			this.RegisterControlOnClient(gvRecipients);
			this.RegisterControlOnClient(addRecipientButton);
			this.RegisterControlOnClient(hiddenRecipientValue);
			RegisterJSVariables();
			FillRecipientList();
			VisibleControls();

			// The cast assumes the activity's parent is the `Workflow`. The wizard writes its
			// result into `recipientTextBox` on the client.
			var options = new SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizardOptions(this, (Workflow)Activity.Parent, Activity)
			{
					PageTitle = "Expression Recipient",
					WizardTitle = "Expression Recipient",
					ClientValueControl = recipientTextBox.ClientID,
					ExpressionFormat = SqExpressionFormat.String,
					ValidateOnClose = true,
			};
			ExpressionFieldButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);
		}

		#region Control Events
		/// <summary>
		/// Existing row edits are saved before the add so they are kept when the grid is rebound.
		/// The new value comes from `hiddenRecipientValue`, which the client fills, not from the
		/// text box that is cleared here.
		/// </summary>
		protected void OnAddRecipientButtonClick(object sender, EventArgs e)
		{
			RecipientTextBoxValidator.Validate();

			if (RecipientTextBoxValidator.IsValid)
			{
				SaveListRecipients();
				recipientTextBox.Text = string.Empty;
				AddRecipient(hiddenRecipientValue.Value);
			}
		}

		/// <summary>
		/// Sets up one grid row for its recipient: the role and hierarchy lists, the type label,
		/// the remove button, and an editor button that fits the recipient kind.
		/// </summary>
		protected void OnRecipientsRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				Recipient recipient = (Recipient)e.Row.DataItem;

				TextBox recipientNameTextBox = e.Row.FindControl<TextBox>("recipientTextBox");
				Button recipientExpressionFieldButton = e.Row.FindControl<Button>("recipientExpressionButton");
				DropDownList orgRolesDropDown = e.Row.FindControl<DropDownList>("orgRolesDropDown");
				DropDownList hierarchyDropDown = e.Row.FindControl<DropDownList>("hierarchyDropDown");
				Label recipientType = e.Row.FindControl<Label>("recipientTypeLabel");
				ImageButton ibtnRemove = e.Row.FindControl<ImageButton>("ibtnRemove");

				FillOrgRoles(orgRolesDropDown);
				recipientNameTextBox.Text = recipient.Name;

				recipientType.Text = GetTypeRecipientDescription(recipient);

				ibtnRemove.Attributes["onclick"] = "return confirm(\"Are you sure you would like to delete this row?\");";

				// The list position is stored in the remove button's argument for
				// `OnRecipientsRowCommand`. `LastIndexOf` uses the recipient's equality, so two
				// entries that compare equal would both point at the later position.
				string index = Recipients.LastIndexOf(recipient).ToString();
				ibtnRemove.CommandArgument = index;

				// The client handler receives both lists so that a change of role can update the
				// hierarchy list in the browser.
				orgRolesDropDown.Attributes["OnChange"] = string.Concat("OnRolePropertyChange($get(\""
							, orgRolesDropDown.ClientID
							, "\"), $get(\""
							, hierarchyDropDown.ClientID
							, "\"));");

				ObsRecipient obsRecipient = null;
				if (recipient is ObsRecipient)
				{
					obsRecipient = recipient as ObsRecipient;
					// The hierarchy list is enabled and loses its first item only when the stored
					// role name is found in the role list; otherwise it stays disabled.
					if (!string.IsNullOrEmpty(obsRecipient.OrganizationRoleName) && orgRolesDropDown.TrySetSelectedValue(obsRecipient.OrganizationRoleName))
					{
						hierarchyDropDown.Enabled = true;
						hierarchyDropDown.Items.RemoveAt(0);
					}
					else
					{
						hierarchyDropDown.Enabled = false;
					}

					// Selects the hierarchy entry whose value is the escalation level's integer
					// value as text, which matches how `SaveRoleHierarchy` parses it back.
					hierarchyDropDown.TrySetSelectedValue(((int)obsRecipient.EscalationLevel).ToString());
				}

				RecipientType type = GetRecipientType(recipient);

				switch (type)
				{
					// Fixed kinds get no editor button; users and departments get their account
					// name or group path as a tooltip when the lookup succeeds.
					case RecipientType.User:
						recipientExpressionFieldButton.Enabled = false;
						SelleZo.Sequence.Obs.User user = ObsService.GetUserByUserId(((UserRecipient)recipient).UserId);
						if (user != null)
						{
							recipientNameTextBox.ToolTip = user.UserName;
						}
						break;
					case RecipientType.Department:
						recipientExpressionFieldButton.Enabled = false;
						Group group = ObsService.GetGroupById(((DepartmentRecipient)recipient).OrgId);
						if (group != null)
						{
							recipientNameTextBox.ToolTip = group.Path;
						}
						break;
					case RecipientType.Field:
					case RecipientType.ProcessRole:
					case RecipientType.EmployeeRole:
						recipientExpressionFieldButton.Enabled = false;
						break;
					// Opens the SQL function definition dialog in edit mode for the function named
					// in the row. The dialog's result goes into the row's text box, and the
					// postback is cancelled.
					case RecipientType.DbFunction:
						var fdOptions = new SqlFunctionDefinitionOpenWindowOptions(this, Activity.Workflow, Activity);
						fdOptions.QueryString.Add("spFunc", recipient.Name);
						fdOptions.QueryString.Add("Edit", "1");
						fdOptions.CancelPostBack = true;
						fdOptions.ClientValueControl = recipientNameTextBox.ClientID;
						recipientExpressionFieldButton.Attributes.Add("onclick", this.Page.ClientScript.GetShowModalDialogReference(fdOptions));
						break;
					// Opens the expression wizard for the external address. Role and hierarchy are
					// turned off, which matches `SaveListRecipients` not saving them for this
					// kind.
					case RecipientType.ExternalUser:
						SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizardOptions options = new SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity);
						options.CancelPostBack = false;
						options.PageTitle = "Message Activity Wizard";
						options.WizardTitle = "Edit External Recipient";
						options.ExpressionFormat = SqExpressionFormat.String;
						options.ValidateOnClose = true;
						options.ClientValueControl = recipientNameTextBox.ClientID;
						options.ExpressionType = TypeCode.Object;
						recipientExpressionFieldButton.Attributes.Add("onclick", this.Page.ClientScript.GetShowModalDialogReference(options));
						hierarchyDropDown.Enabled = orgRolesDropDown.Enabled = false;
						break;
					case RecipientType.ExpressionDepartment:
						var epOptions = new SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity);
						epOptions.CancelPostBack = false;
						epOptions.PageTitle = "Message Activity Wizard";
						epOptions.WizardTitle = "Edit Expression Department Recipient";
						epOptions.ExpressionFormat = SqExpressionFormat.String;
						epOptions.ValidateOnClose = true;
						epOptions.ClientValueControl = recipientNameTextBox.ClientID;
						epOptions.ExpressionType = TypeCode.Object;
						recipientExpressionFieldButton.Attributes["onclick"] = this.Page.ClientScript.GetShowModalDialogReference(epOptions);
						break;
					// Unlike the department case, `CancelPostBack` is not set here and keeps
					// whatever default the options class has.
					case RecipientType.ExpressionUser:
						var euOptions = new SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity);
						euOptions.PageTitle = "Message Activity Wizard";
						euOptions.WizardTitle = "Edit Expression User Recipient";
						euOptions.ExpressionFormat = SqExpressionFormat.String;
						euOptions.ValidateOnClose = true;
						euOptions.ClientValueControl = recipientNameTextBox.ClientID;
						euOptions.ExpressionType = TypeCode.Object;
						recipientExpressionFieldButton.Attributes["onclick"] = this.Page.ClientScript.GetShowModalDialogReference(euOptions);
						break;
				}
			}
		}

		/// <summary>
		/// Saves first, because removing an entry shifts the positions that map rows to list
		/// entries. This save runs for every command, not only "Remove".
		/// </summary>
		protected void OnRecipientsRowCommand(object sender, GridViewCommandEventArgs e)
		{
			SaveListRecipients();
			if (e.CommandName == "Remove")
			{
				int index;
				// An argument that does not parse gives 0; the count check skips positions past
				// the end of the list.
				int.TryParse(e.CommandArgument.ToString(), out index);
				if (Recipients.Count > index)
				{
					Recipients.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// When the recipient kind changes, row edits are saved and the entry box is cleared.
		/// List-based kinds get their list box refilled, and this handler is the only place that
		/// calls `LoadList`.
		/// </summary>
		protected void OnSelectClassIndexChanged(object sender, EventArgs e)
		{
			SaveListRecipients();
			recipientTextBox.Text = string.Empty;

			switch (CurrentType)
			{
				case RecipientType.User:
					userPicker.UserTextBox.Text = string.Empty;
					break;
				case RecipientType.Field:
				case RecipientType.ProcessRole:
				case RecipientType.EmployeeRole:
				case RecipientType.DbFunction:
					LoadList();
					break;
			}
		}

		/// <summary>
		/// Passes the workflow and activity as parse arguments so that the typed expression is
		/// checked against this workflow's context.
		/// </summary>
		protected void OnExpressionTextBoxValidatorParseContextCreating(object sender, EventArgs e) {
			((SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTextBoxValidator)sender).ParseArguments = new object[] { Activity.Workflow, Activity };
		}

		/// <summary>
		/// Counts the grid rows rebuilt from the previous rendering, so the check passes only if at
		/// least one recipient was shown.
		/// </summary>
		protected void OnGridViewEmptyValidate(object source, ServerValidateEventArgs args)
		{
			args.IsValid = gvRecipients.Rows.Count > 0;
		}

		/// <summary>
		/// Compares each recipient with every other entry of the same class; the first match marks
		/// the list invalid. Apart from external recipients, a pair counts as a duplicate only when
		/// its key, escalation level and a non-empty role name match, with the role compared
		/// case-insensitively. For example, two users with UserId 5, the same level, and roles
		/// "Manager" and "manager" fail the check; the same two users with no role pass it.
		/// </summary>
		protected void OnUniqueRecipientValidate(object source, ServerValidateEventArgs args)
		{
			SaveListRecipients();
			foreach (var recipient in Recipients)
			{
				// The entry itself is excluded with `!=`.
				var otherRecipients = Recipients.Where(r => r != recipient);
				switch (GetRecipientType(recipient))
				{
					case RecipientType.User:
						{
							var userRecipient = recipient as UserRecipient;
							if (otherRecipients.OfType<UserRecipient>().Any(r => r.UserId == userRecipient.UserId && r.EscalationLevel == userRecipient.EscalationLevel
									&& !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(userRecipient.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;
					case RecipientType.Department:
						{
							var depRecipient = recipient as DepartmentRecipient;
							if (otherRecipients.OfType<DepartmentRecipient>().Any(r => r.OrgId == depRecipient.OrgId && r.EscalationLevel == depRecipient.EscalationLevel
								&& !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(depRecipient.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;
					case RecipientType.Field:
						{
							var fieldRecipient = recipient as FieldRecipient;
							if (otherRecipients.OfType<FieldRecipient>().Any(r => r.Field == fieldRecipient.Field && r.EscalationLevel == fieldRecipient.EscalationLevel
								&& !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(fieldRecipient.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;
					case RecipientType.ProcessRole:
						{
							var processRoleRecipient = recipient as ProcessRoleRecipient;
							// Process roles also have to point at the same activity to count as
							// duplicates.
							if (otherRecipients.OfType<ProcessRoleRecipient>().Any(r => r.ProcessRole == processRoleRecipient.ProcessRole
								&& r.ActivityRef == processRoleRecipient.ActivityRef && r.EscalationLevel == processRoleRecipient.EscalationLevel
								&& !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(processRoleRecipient.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;
					case RecipientType.EmployeeRole:
						{
							var obsRoleRecipient = recipient as ObsRoleRecipient;
							// Employee roles also compare the target role name,
							// case-insensitively, and it must not be empty.
							if (otherRecipients.OfType<ObsRoleRecipient>().Any(r => !string.IsNullOrEmpty(r.RecipientOrganizationRoleName) && r.RecipientOrganizationRoleName.Equals(obsRoleRecipient.RecipientOrganizationRoleName, StringComparison.OrdinalIgnoreCase)
								&& r.EscalationLevel == obsRoleRecipient.EscalationLevel && !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(obsRoleRecipient.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;
					case RecipientType.DbFunction:
						{
							var funcRecipient = recipient as DbFunctionRecipient;
							if (otherRecipients.OfType<DbFunctionRecipient>().Any(r => r.Function == funcRecipient.Function && r.EscalationLevel == funcRecipient.EscalationLevel
								&& !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(funcRecipient.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;

					case RecipientType.ExternalUser:
						{
							var extRecipient = recipient as ExternalRecipient;
							// External recipients compare only the address expression, with `==`,
							// and ignore role and level.
							if (otherRecipients.OfType<ExternalRecipient>().Any(r => r.ExternalEmail == extRecipient.ExternalEmail))
							{
								args.IsValid = false;
								return;
							}
						}
						break;
					case RecipientType.ExpressionUser:
						{
							var exprUser = recipient as ExpressionUserRecipient;
							if (otherRecipients.OfType<ExpressionUserRecipient>().Any(r => r.Expression == exprUser.Expression && r.EscalationLevel == exprUser.EscalationLevel
								&& !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(exprUser.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;
					case RecipientType.ExpressionDepartment:
						{
							var exprDep = recipient as ExpressionDepartmentRecipient;
							if (otherRecipients.OfType<ExpressionDepartmentRecipient>().Any(r => r.Expression == exprDep.Expression && r.EscalationLevel == exprDep.EscalationLevel
								&& !string.IsNullOrEmpty(r.OrganizationRoleName) && r.OrganizationRoleName.Equals(exprDep.OrganizationRoleName, StringComparison.OrdinalIgnoreCase)))
							{
								args.IsValid = false;
								return;
							}
						}
						break;

				}
			}

			// Reached only when no pair matched, including the case of an empty list.
			args.IsValid = true;
		}

		/// <summary>
		/// Disposes the context and clears the field, so whichever of this handler and `OnError`
		/// runs second does nothing.
		/// </summary>
		protected void OnUnload(object source, EventArgs e)
		{
			if (dummyContext != null)
			{
				dummyContext.Dispose();
				dummyContext = null;
			}
		}

		protected void OnError(object source, EventArgs e)
		{
			if (dummyContext != null)
			{
				dummyContext.Dispose();
				dummyContext = null;
			}
		}
		#endregion

		#region Logic

		/// <summary>
		/// controls Visibility
		/// </summary>
		private void VisibleControls()
		{
			// Hides every input, then shows the one for the current kind. The user picker is
			// hidden with CSS rather than `Visible`, so it is still rendered for the client
			// `FillUsers` script.
			userPickerPanel.Style.Add("display", "none");
			obsTree.Visible = false;
			recipientListBoxContainer.Visible = false;
			TRTextBox.Visible = false;
			switch (CurrentType)
			{
				case RecipientType.User:
					userPickerPanel.Style.Remove("display");
					break;
				case RecipientType.Department:
					obsTree.Visible = true;
					break;
				case RecipientType.Field:
				case RecipientType.ProcessRole:
				case RecipientType.EmployeeRole:
				case RecipientType.DbFunction:
					recipientListBoxContainer.Visible = true;
					break;
				case RecipientType.ExternalUser:
				case RecipientType.ExpressionDepartment:
				case RecipientType.ExpressionUser:
					TRTextBox.Visible = true;
					break;
			}
		}

		/// <summary>
		/// Runs only while the view state slot is empty, normally on the first request. Each
		/// passed-in recipient gets `SetAsOwner` and the current `dummyContext` before being
		/// stored. When no object is passed, an empty list is stored.
		/// </summary>
		private void EnsureRecipients()
		{
			if (ViewState["recipients"] == null)
			{
				List<Recipient> recipientList = new List<Recipient>();
				var pageOptions = new ShowModalDialogOptions(this, Request.Url.Query);
				if (pageOptions.Object != null)
				{
					RecipientCollection recipientSet = pageOptions.Object as RecipientCollection;
					foreach (Recipient recipient in recipientSet)
					{
						recipient.SetAsOwner();
						recipient.AttachContext(dummyContext);
					}
					recipientList = recipientSet.ToList();
				}
				ViewState.Set("recipients", recipientList);
			}
		}

		/// <summary>
		/// Exact type lookup through `RecipientTypes`; an unmapped type throws.
		/// </summary>
		private RecipientType GetRecipientType(Recipient recipient)
		{
			return RecipientTypes[recipient.GetType()];
		}

		/// <summary>
		/// Gives the label shown in a row's type column.
		/// </summary>
		private string GetTypeRecipientDescription(Recipient recipient)
		{
			switch (GetRecipientType(recipient))
			{
				case RecipientType.User:
					return "User";
				case RecipientType.Department:
					return "Department";
				case RecipientType.Field:
					return "Field";
				case RecipientType.ProcessRole:
					return "Process Role";
				case RecipientType.EmployeeRole:
					return "Employee Role";
				case RecipientType.DbFunction:
					return "Sql Function";
				case RecipientType.ExternalUser:
					return "External User";
				case RecipientType.ExpressionDepartment:
					return "Expr Dep";
				case RecipientType.ExpressionUser:
					return "Expr User";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Row i is matched to `Recipients[i]` by position, which holds only while the grid was
		/// bound from this list in the same order. The name is taken from the value the request
		/// posted under the row text box's `UniqueID`, so a missing field sets `Name` to null.
		/// </summary>
		private void SaveListRecipients()
		{
			for (int i = 0; i < gvRecipients.Rows.Count; ++i)
			{
				Recipient recipient = Recipients[i];
				var row = gvRecipients.Rows[i];
				var recipientNameTextBox = row.FindControl<TextBox>("recipientTextBox");
				var orgRolesDropDown = row.FindControl<DropDownList>("orgRolesDropDown");
				var hierarchyDropDown = row.FindControl<DropDownList>("hierarchyDropDown");
				string expr = Request.Params[recipientNameTextBox.UniqueID];

				recipient.Name = expr;
				switch (GetRecipientType(recipient))
				{
					case RecipientType.User:
					case RecipientType.Department:
					case RecipientType.Field:
					case RecipientType.ProcessRole:
					case RecipientType.EmployeeRole:
						// For these kinds the typed name is kept and only role and hierarchy are
						// saved.
						SaveRoleHierarchy((ObsRecipient)recipient, orgRolesDropDown, hierarchyDropDown);
						break;
					case RecipientType.ExternalUser:
						var externalExpression = SqExpression.Object(expr);
						((ExternalRecipient)recipient).ExternalEmail = externalExpression;
						break;
					case RecipientType.ExpressionUser:
						var expUserExpression = SqExpression.Object(expr);
						((ExpressionUserRecipient)recipient).Expression = expUserExpression;
						SaveRoleHierarchy((ObsRecipient)recipient, orgRolesDropDown, hierarchyDropDown);
						break;
					case RecipientType.ExpressionDepartment:
						var expExpression = SqExpression.Object(expr);
						((ExpressionDepartmentRecipient)recipient).Expression = expExpression;
						SaveRoleHierarchy((ObsRecipient)recipient, orgRolesDropDown, hierarchyDropDown);
						break;
					case RecipientType.DbFunction:
                        // Wraps the typed function text the same way `AddRecipient` does; for
                        // example "dbo.GetApprovers" becomes "{sql: SELECT dbo.GetApprovers}".
                        string sqlExpr = string.Format("{0}sql: SELECT {1}{2}", "{", expr, "}");
						var dbFunctionExpression = SqExpression.Object(sqlExpr);
						((DbFunctionRecipient)recipient).Function = dbFunctionExpression;
						SaveRoleHierarchy((ObsRecipient)recipient, orgRolesDropDown, hierarchyDropDown);
						break;
				}
			}
		}

		/// <summary>
		/// A blank role stores a null role name and `NotSet`, whatever the hierarchy list shows.
		/// Otherwise the hierarchy value is parsed with `Enum.Parse`, which accepts the integer
		/// strings the rows are rendered with and throws on an empty value.
		/// </summary>
		private void SaveRoleHierarchy(ObsRecipient recipient, DropDownList orgRolesDropDown, DropDownList hierarchyDropDown)
		{
			string role = orgRolesDropDown.SelectedValue;
			EscalationLevel hierarchy = !string.IsNullOrEmpty(role) ? (EscalationLevel)Enum.Parse(typeof(EscalationLevel), hierarchyDropDown.SelectedValue) : EscalationLevel.NotSet;
			recipient.OrganizationRoleName = string.IsNullOrEmpty(role) ? null : role;
			recipient.EscalationLevel = hierarchy;
		}

		/// <summary>
		/// The blank item is inserted after `DataBind`, so the binding does not clear it. It stands
		/// for "no role", which `SaveRoleHierarchy` stores as null.
		/// </summary>
		private void FillOrgRoles(DropDownList OrgRoles)
		{
			// The reader is disposed once the list has been bound.
			using (IDataReader reader = AdministrationService.GetOrganizationRoles())
			{
				OrgRoles.DataSource = reader;
				OrgRoles.DataTextField = "fldTitleDesc";
				OrgRoles.DataValueField = "fldName";
				OrgRoles.DataBind();
			}
			ListItem l = new ListItem(string.Empty, string.Empty);
			OrgRoles.Items.Insert(0, l);
		}

		/// <summary>
		/// Rebinding on every pre-render raises `OnRecipientsRowDataBound` for each row.
		/// </summary>
		private void FillRecipientList()
		{
			gvRecipients.DataSource = Recipients;
			gvRecipients.DataBind();
		}

		/// <summary>
		/// Clears the list box, then fills it with the choices for the current kind. Role items are
		/// shown by title and stored by name; function items use the name for both.
		/// </summary>
		private void LoadList()
		{
			recipientListBox.Items.Clear();
			switch (CurrentType)
			{
				case RecipientType.Field:
					FillFields();
				break;
				case RecipientType.ProcessRole:
					FillProcessRoles();
						break;
				case RecipientType.EmployeeRole:
					using (IDataReader reader = AdministrationService.GetOrganizationRoles())
					{
						recipientListBox.DataSource = reader;
						recipientListBox.DataTextField="fldTitleDesc";
						recipientListBox.DataValueField="fldName";
						recipientListBox.DataBind();
					}
				break;
				case RecipientType.DbFunction:
                    using (IDataReader reader = AdministrationService.GetFunctions())
					{
						recipientListBox.DataSource = reader;
						recipientListBox.DataTextField="name";
						recipientListBox.DataValueField="name";
						recipientListBox.DataBind();
					}
					break;
			}
		}

		/// <summary>
		/// Offers every list field on a form whose data source is the "ViewEmp" table. For example,
		/// a form named Request with secondary field EmpId gives {Request}.Select("EmpId"), used as
		/// both the text and the value.
		/// </summary>
		private void FillFields()
		{
			foreach(FormActivity formActivity in Activity.Workflow.Activities.OfType<FormActivity>().Where(act => act.Form != null))
			{
				foreach (ListField field in formActivity.Form.Fields.OfType<ListField>())
				{
					DbTableDataSourceDefinition definition = field.DataSource as DbTableDataSourceDefinition;
					if (definition != null && definition.TableName.Equals("ViewEmp", StringComparison.InvariantCultureIgnoreCase))
					{
						string expr = string.Format("{0}{1}{2}.Select(\"{3}\")", "{", formActivity.Name, "}", field.DbSecondaryFieldName);
						recipientListBox.Items.Add(new ListItem(expr, expr));
					}
				}
			}
		}

		/// <summary>
		/// Lists the activities in name order, skipping start and end events. Each activity gets a
		/// "C"-prefixed creator entry, and each other message activity also gets an "R"-prefixed
		/// recipient entry. `AddRecipient` splits the prefix from the Guid.
		/// </summary>
		private void FillProcessRoles()
		{
			foreach(Activity activity in Activity.Workflow.Activities.Where(act => !(act is StartEventActivity) && !(act is EndEventActivity)).OrderBy(act => act.Name))
			{
				recipientListBox.Items.Add(new ListItem(activity.Name + " - Creator", "C" + activity.Id.ToString()));
				if (activity is IMessageActivity && activity.Id != Activity.Id)
				{
					recipientListBox.Items.Add(new ListItem(activity.Name + " - Recipient", "R" + activity.Id.ToString()));
				}
			}
		}

		/// <summary>
		/// Builds one recipient of the current kind from the client-supplied value and appends it.
		/// Users and departments are looked up by numeric id, and nothing is added when the lookup
		/// returns null or the id does not parse into a known entry.
		/// </summary>
		private void AddRecipient(string commandArgument)
		{
			int id;
			int.TryParse(commandArgument, out id);
			Recipient recipient = null;
			switch (CurrentType)
			{
				case RecipientType.User:
					recipient = new UserRecipient();
					((UserRecipient)recipient).UserId = id;
					IUserInfo user = ObsService.GetUserByUserId(id);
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
					((DepartmentRecipient)recipient).OrgId = id;
					var group = ObsService.GetGroupById(id);
					if (group != null)
						{
						recipient.Name = group.DisplayName;
						}
					else
						{
						return;
					}
					break;
				case RecipientType.Field:
					recipient = new FieldRecipient();
					((FieldRecipient)recipient).Field = SqExpression.Object(commandArgument);
					recipient.Name = recipientListBox.SelectedItem.Text;
					break;
				case RecipientType.ProcessRole:
					if (recipientListBox.SelectedItem == null)
						return;
					recipient = new ProcessRoleRecipient();
					((ProcessRoleRecipient)recipient).ProcessRole = (recipientListBox.SelectedItem.Value.Substring(0, 1) == "C" ? ProcessRole.Creator : ProcessRole.Recipient);
					((ProcessRoleRecipient)recipient).ActivityRef = new ActivityReference(new Guid(recipientListBox.SelectedItem.Value.Substring(1)));
					recipient.Name = recipientListBox.SelectedItem.Text;
					break;
				case RecipientType.EmployeeRole:
					if (recipientListBox.SelectedItem == null)
						return;
					recipient = new ObsRoleRecipient();
					((ObsRoleRecipient)recipient).RecipientOrganizationRoleName = commandArgument;
					recipient.Name = recipientListBox.SelectedItem.Text;
					break;
				case RecipientType.DbFunction:
					recipient = new DbFunctionRecipient();
					// Stores the function as an expression of the form "{sql: SELECT name}", while
					// the bare name is shown.
					string functionExpression = string.Format("{0}sql: SELECT {1}{2}", "{", commandArgument, "}");
					((DbFunctionRecipient)recipient).Function = SqExpression.Object(functionExpression);
					recipient.Name = commandArgument;
					break;
				case RecipientType.ExternalUser:
					recipient = new ExternalRecipient();
					SqExpression expr = SqExpression.Object(commandArgument);
					((ExternalRecipient)recipient).ExternalEmail = expr;
					recipient.Name = commandArgument;
					break;
				case RecipientType.ExpressionDepartment:
					recipient = new ExpressionDepartmentRecipient();
					SqExpression expDepExpr = SqExpression.Object(commandArgument);
					((ExpressionDepartmentRecipient)recipient).Expression = expDepExpr;
					recipient.Name = commandArgument;
					break;
				case RecipientType.ExpressionUser:
					recipient = new ExpressionUserRecipient();
					SqExpression expUserExpr = SqExpression.Object(commandArgument);
					((ExpressionUserRecipient)recipient).Expression = expUserExpr;
					recipient.Name = commandArgument;
					break;
			}
			// Stays null only when `CurrentType` matches no kind, in which case nothing is added.
			if (recipient != null)
			{
				Recipients.Add(recipient);
			}
		}

		/// <summary>
		/// register javascipt variables
		/// </summary>
		private void RegisterJSVariables()
		{
			// Emits `workflowId`, `activityId` and an `OpenDbFunctionWizard` function for client
			// code. The function appends `spFunc` to the dialog URL and returns the value that the
			// callback captured.
			StringBuilder scriptBuilder = new StringBuilder();
			scriptBuilder.AppendFormat("var workflowId = \"{0}\";\n\t", Activity.Workflow.Id);
			scriptBuilder.AppendFormat("var activityId = \"{0}\";\n\t", Activity.Id);

			scriptBuilder.Append("function OpenDbFunctionWizard(spFuncName){\n");

			scriptBuilder.Append("var returnValue=''; \n");
			var options = new SqlFunctionDefinitionOpenWindowOptions(this, Activity.Workflow, Activity);
			options.CancelPostBack = false;
			options.ClientUrlModifier = "function(url){  return (url+'&spFunc='+spFuncName) }";
			options.ClientCallback = "function(retVal){  returnValue =  retVal; return  retVal;}";
			scriptBuilder.AppendFormat("{0}\n", this.Page.ClientScript.GetShowModalDialogReference(options));
			scriptBuilder.Append("return returnValue; }\n");

			// The key includes `UniqueID`, so each instance registers its script once per page.
			this.Page.ClientScript.RegisterStartupScript(typeof(Page), "initial" + this.UniqueID, scriptBuilder.ToString(), true);

			if (CurrentType == RecipientType.User)
			{
				// Registered through `ScriptManager` on the update panel, so `FillUsers` also runs
				// after partial postbacks while the User kind is selected.
				ScriptManager.RegisterStartupScript(UpdatePanel1, typeof(UpdatePanel), "fillUser" + this.UniqueID, "FillUsers();", true);
			}
		}

		/// <summary>
		/// Saves pending row edits, copies the list into a `RecipientSet`, and returns its
		/// collection, serialized with `BinaryFormatter`, as Base64 text.
		/// </summary>
		internal override string GetSerializeObject()
		{
			SaveListRecipients();
			RecipientSet recipients = new RecipientSet();
			foreach (Recipient recipient in Recipients)
			{
				recipients.Recipients.Add(recipient);
			}
			using (MemoryStream ms = new MemoryStream())
			{
				BinaryFormatter serializer = new BinaryFormatter();
				serializer.Serialize(ms, recipients.Recipients);
				ms.Flush();
				ms.Position = 0;
				return Convert.ToBase64String(ms.ToArray());
			}
		}
		#endregion

	}
}
