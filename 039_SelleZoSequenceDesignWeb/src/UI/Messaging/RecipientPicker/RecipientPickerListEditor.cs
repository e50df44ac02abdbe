/*
 * Hosts the form that edits a recipient picker list: a name box, a type drop-down, and a panel of
 * per-type source editors, of which only one is visible at a time. Picking a type creates a fresh
 * list of that type and hands it to the matching editor. Assigning CurrentRecipientPickerList does
 * the same with a clone of an existing list. Name edits, type switches and changes bubbled up from
 * the editors all raise RecipientPickerListChanged. The user, department and role flags decide
 * which types are offered; they come from view state or, by default, from the query string
 * options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
	public class RecipientPickerListEditor : WorkflowElementDesignerView<Workflow>
	{
		/// <summary>
		/// Cache of the visible editor. It is cleared to null whenever the editor is switched, so
		/// that ActiveEditor or SetActiveEditor fills it again.
		/// </summary>
		private RecipientPickerListSourceEditor activeEditor;
		private RecipientPickerDefinitionWizardOptions options;
		private IDictionary<string, string> recipientPickerListTypes;

		protected Label ListNameLabel;
		protected TextBox ListNameTextBox;
		protected RequiredFieldValidator ListNameRequiredFieldValidator;
		protected Label ListTypeLabel;
		protected DropDownList ListTypeDropDownList;
		protected Panel ListEditorPanel;
		protected AllUsersRecipientPickerListEditor AllUserEditor;
		protected AllDepartmentsRecipientPickerListEditor AllDepartmentsEditor;
		protected AllOrganizationRolesRecipientPickerListEditor AllRolesEditor;
		protected CurrentUserDepartmentRecipientRecipientPickerListEditor UserDepartmentsUsersEditor;
		protected CurrentUserDepartmentRecipientPickerListEditor UserDepartmentsEditor;
		protected ExpressionUserRecipientPickerListEditor ExpressionUserEditor;
		protected ExpressionDepartmentRecipientPickerListEditor ExpressionDepartmentEditor;
		protected PredefinedUserRecipientsPickerListEditor PredefinedUsersEditor;
		protected PredefinedDepartmentsRecipientPickerListEditor PredefinedDepartmentsEditor;
		protected PredefinedDepartmentsMembersRecipientPickerListEditor PredefinedDepartmentsMembersEditor;
		protected PredefinedOrganizationRolesRecipientPickerListEditor PredefinedOrgRoleEditor;

		public event EventHandler<EventArgs> RecipientPickerListChanged;

		/// <summary>
		/// Reading returns the active editor's list, or null when no editor is visible. Setting
		/// requires a non-null value: the editor for its exact type receives value.Clone(true)
		/// rather than value itself, and the drop-down and name box are synced to it.
		/// </summary>
		public RecipientPickerList CurrentRecipientPickerList
		{
			get
			{
				if (ActiveEditor != null)
				{
					return ActiveEditor.PickerList;
				}
				return null;
			}
			set
			{
				activeEditor = null;
				EnsureChildControls();
				SetActiveEditor((RecipientPickerList)value.Clone(true));
				ListTypeDropDownList.SelectedValue = value.GetType().AssemblyQualifiedName;
				ListNameTextBox.Text = value.Name;
			}
		}

		private RecipientPickerListSourceEditor ActiveEditor
		{
			get
			{
				if (activeEditor == null)
				{
					// SingleOrDefault allows at most one visible editor, and more than one would
					// throw. After a postback this rebuilds the cache from the editors'
					// visibility.
					activeEditor = this.ListEditorPanel.Controls.OfType<RecipientPickerListSourceEditor>().SingleOrDefault(e => e.Visible);
				}
				return activeEditor;
			}
		}

		private RecipientPickerDefinitionWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					// Parsed once per request from the page's query string. The options only
					// supply defaults for the Enable flags.
					options = new RecipientPickerDefinitionWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}

		private IDictionary<string, string> RecipientPickerListTypes
		{
			get
			{
				if (recipientPickerListTypes == null)
				{
					recipientPickerListTypes = InitializeTypes();
				}
				return recipientPickerListTypes;
			}
		}

		public bool Enabled
		{
			get
			{
				return ViewState.Get<bool>("enabled", true);
			}
			set
			{
				ViewState.Set("enabled", value);
			}
		}

		public bool EnableUsers
		{
			// A value stored in view state wins; otherwise the query string option decides.
			get { return ViewState.Get<bool>("EnableUsers", Options.EnableUsers); }
			set { ViewState.Set("EnableUsers", value); }
		}

		public bool EnableDepartments
		{
			get { return ViewState.Get<bool>("EnableDepartments", Options.EnableDepartments); }
			set { ViewState.Set("EnableDepartments", value); }
		}

		public bool EnableRoles
		{
			get { return ViewState.Get<bool>("EnableRoles", Options.EnableRoles); }
			set { ViewState.Set("EnableRoles", value); }
		}

		protected override void OnLoad(EventArgs e)
		{
			foreach (var editor in ListEditorPanel.Controls.OfType<RecipientPickerListSourceEditor>())
			{
				editor.PickerListValueChanged += OnEditorPickerListValueChanged;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// When the name failed validation, alert the user and put focus back on the name box.
			if (!ListNameRequiredFieldValidator.IsValid)
			{
				ScriptManager.RegisterStartupScript(this, GetType(), "msg", "alert('Category name is required');", true);
				ListNameTextBox.Focus();
			}

			if (!Enabled)
			{
				// Disabling clears the name, resets the drop-down to its first entry and turns off
				// the validator, so an empty name cannot fail validation.
				ListNameTextBox.Text = string.Empty;
				ListNameTextBox.Enabled = false;
				ListTypeDropDownList.SelectedIndex = 0;
				ListTypeDropDownList.Enabled = false;
				ListNameRequiredFieldValidator.Enabled = false;
			}
			else
			{
				ListNameTextBox.Enabled = true;
				ListTypeDropDownList.Enabled = true;
				ListNameRequiredFieldValidator.Enabled = true;
			}

			if (ActiveEditor != null)
			{
				ActiveEditor.Enabled = Enabled;
			}

			// The drop-down is filled only once. On later postbacks DropDownList keeps its items
			// in view state.
			if (!Initialized)
			{
				foreach (var pair in RecipientPickerListTypes)
				{
					ListTypeDropDownList.Items.Add(new ListItem(pair.Key, pair.Value));
				}
				Initialized = true;
			}
		}

		protected void OnListNameTextBoxTextChanged(object sender, EventArgs e)
		{
			// Page.Validate runs the required field validator first, so an empty name is never
			// written to the list.
			Page.Validate();
			if (ListNameRequiredFieldValidator.IsValid)
			{
				CurrentRecipientPickerList.Name = ListNameTextBox.Text;
				OnRecipientPickerListChanged();
			}
		}

		protected void OnListTypeDropDownListSelectedIndexChanged(object sender, EventArgs e)
		{
			// Values are assembly-qualified type names from InitializeTypes. Type.GetType returns
			// null for a name it cannot resolve, and then nothing changes.
			var selectedListType = Type.GetType(ListTypeDropDownList.SelectedValue);
			if (selectedListType != null)
			{
				var list = (RecipientPickerList)Activator.CreateInstance(selectedListType);
				activeEditor = null;
				// The typed name is read before the editor switch and copied onto the new list, so
				// changing the type keeps the name.
				var name = this.ListNameTextBox.Text;
				SetActiveEditor(list);
				list.Name = name;
				OnRecipientPickerListChanged();
			}
		}

		private void OnRecipientPickerListChanged()
		{
			if (this.RecipientPickerListChanged != null)
			{
				this.RecipientPickerListChanged(this, EventArgs.Empty);
			}
		}

		private void SetActiveEditor(RecipientPickerList list)
		{
			foreach (var editor in this.ListEditorPanel.Controls.OfType<RecipientPickerListSourceEditor>())
			{
				// Matching is by exact runtime type, so a subclass of a supported list type finds
				// no editor and every editor ends up hidden.
				if (editor.SupportedListType == list.GetType())
				{
					editor.Visible = true;
					editor.PickerList = list;
					activeEditor = editor;
				}
				else
				{
					editor.Visible = false;
				}
			}
		}

		private void OnEditorPickerListValueChanged(object sender, EventArgs e)
		{
			// Forwards an editor's change and passes along the editor's own event args.
			if (this.RecipientPickerListChanged != null)
			{
				this.RecipientPickerListChanged(this, e);
			}
		}

		/// <summary>
		/// Maps display text to assembly-qualified type names, adding each entry only when its flag
		/// allows it. For example, with only EnableRoles true the map holds just All Organization
		/// Roles and Predefined Organization Roles. Each text is added at most once, so Add never
		/// meets a duplicate key.
		/// </summary>
		private IDictionary<string, string> InitializeTypes()
		{
			var items = new Dictionary<string, string>();
			if (EnableUsers)
			{
				items.Add("All Users", typeof(AllUsersRecipientPickerList).AssemblyQualifiedName);
			}
			
			if (EnableDepartments)
			{
				items.Add("All Departments", typeof(AllDepartmentsRecipientPickerList).AssemblyQualifiedName);
			}

			if (EnableRoles)
			{
				items.Add("All Organization Roles", typeof(AllOrganizationRolesRecipientPickerList).AssemblyQualifiedName);
			}
			
			if (EnableUsers)
			{
				items.Add("Current User's Departments Users", typeof(CurrentUserDepartmentsMembersRecipientPickerList).AssemblyQualifiedName);
			}
			
			if (EnableDepartments)
			{
				items.Add("Current User's Departments", typeof(CurrentUserDepartmentsRecipientPickerList).AssemblyQualifiedName);
			}
			
			if (EnableUsers)
			{
				items.Add("User Expression", typeof(ExpressionUserRecipientPickerList).AssemblyQualifiedName);
			}

			if (EnableDepartments)
			{
				items.Add("Department Expression", typeof(ExpressionDepartmentRecipientPickerList).AssemblyQualifiedName);
			}

			if (EnableUsers)
			{
				items.Add("Predefined Users", typeof(PredefinedUserRecipientsPickerList).AssemblyQualifiedName);
			}
			
			if (EnableDepartments)
			{
				items.Add("Predefined Departments", typeof(PredefinedDepartmentsRecipientPickerList).AssemblyQualifiedName);
			}
			
			if (EnableUsers)
			{
				items.Add("Predefined Departments Users", typeof(PredefinedDepartmentsMembersRecipientPickerList).AssemblyQualifiedName);
			}

			if (EnableRoles)
			{
				items.Add("Predefined Organization Roles", typeof(PredefinedOrganizationRolesRecipientPickerList).AssemblyQualifiedName);
			}
			
			return items;
		}
	}
}
