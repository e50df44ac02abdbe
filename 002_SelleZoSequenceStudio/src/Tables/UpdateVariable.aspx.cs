/*
 * Edits the name, alias and type of one global workflow variable, chosen by the request's "Name"
 * value. The Variable property finds the variable case-insensitively in the global variable
 * definition and caches it for the request, and LoadData copies it into the form. On update, the
 * handler opens the definition in an edit context, finds the variable again by its original name,
 * writes the form values, submits the changes and redirects to the variables list.
 * OnNameUniqueServerValidate rejects a name that another variable already uses.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Diagnostics;
using System.Web.UI;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio.Tables
{
	public class UpdateVariable : TableUpdateBasePage
	{
		private WorkflowVariable variable;

		protected System.Web.UI.WebControls.Label lblTableName;
		protected System.Web.UI.WebControls.Label NameLabel;
		protected System.Web.UI.WebControls.TextBox Name;
		protected System.Web.UI.WebControls.RequiredFieldValidator NameRequired;
		protected System.Web.UI.WebControls.CustomValidator NameUnique;
		protected System.Web.UI.WebControls.Label AliasLabel;
		protected System.Web.UI.WebControls.TextBox Alias;
		protected System.Web.UI.WebControls.Label VariableTypesLable;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox VariableTypes;
		protected System.Web.UI.WebControls.RequiredFieldValidator VariableTypesRequired;

		/// <summary>
		/// Gets the name of the variable.
		/// </summary>
		public string VariableName
		{
			// The variable's original name; it is the lookup key both when loading and when
			// saving.
			get { return Request["Name"]; }
		}

		/// <summary>
		/// Gets the variable.
		/// </summary>
		public WorkflowVariable Variable
		{
			get
			{
				// The lookup runs at most once per request and its result is cached. It stays null
				// when no name is given.
				if (variable == null && !string.IsNullOrEmpty(VariableName))
				{
					GlobalWorkflowVariableDefinition globalVariables = DefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition;
					
					variable = globalVariables.Items.FirstOrDefault(g => g.Name.Equals(VariableName, StringComparison.OrdinalIgnoreCase));
				}
				return variable;
			}
		}

		/// <summary>
		/// Sets the labels.
		/// </summary>
		protected override void SetLabels()
		{
			NameLabel.Text = Resources.RsFieldLabels.Name;
			AliasLabel.Text = Resources.RsFieldLabels.Alias;
			VariableTypesLable.Text = Resources.RsFieldLabels.Type;

			NameRequired.ErrorMessage = Resources.RsAlerts.NameEmpty;
			VariableTypesRequired.ErrorMessage = Resources.RsAlerts.TypeNameEmpty;
			NameUnique.ErrorMessage = Resources.RsAlerts.NameUnique;
		}

		/// <summary>
		/// Sets the titles.
		/// </summary>
		protected override void SetTitles()
		{
			lblTableName.Text = string.Format("{0}: {1}", SelleZo.Sequence.Studio.Resources.RsFieldLabels.UpdateTable, SelleZo.Sequence.Studio.Resources.RsTableNames.GlobalVariablesView);
		}

		protected override void LoadData()
		{
			base.LoadData();

			Name.Text = Variable.Name;
			Alias.Text = Variable.Alias;
			// The combo value is the type's ToString text, which the update handler turns back
			// into a Type with Type.GetType.
			VariableTypes.SelectedValue = Variable.Type.ToString();
		}

		protected void OnUpdateButtonClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				try
				{
					IWorkflowDesignService workflowService = Engine.GetService<IWorkflowDesignService>();
					// Edits go through an edit context over the global variable definition.
					// Changes persist only on SubmitChanges, and the context is disposed by the
					// using block.
					using (WorkflowEditContext editContext = workflowService.RequestEditContext(DefinitionService.GlobalVariables))
					{
						GlobalWorkflowVariableDefinition globalVariables = (GlobalWorkflowVariableDefinition)editContext.RootWorkflowElement;
						// The variable is found by its original name, because Name.Text may
						// already hold the new one.
						WorkflowVariable variable = globalVariables.Items.FirstOrDefault(g => g.Name.Equals(VariableName, StringComparison.OrdinalIgnoreCase));
						
						variable.Name = Name.Text;
						// A blank alias defaults to the name; for example, name "Total" with an
						// empty alias stores the alias "Total".
						variable.Alias = string.IsNullOrEmpty(Alias.Text) ? Name.Text : Alias.Text;
						variable.Type = Type.GetType(VariableTypes.SelectedValue);
						variable.IsGlobal = true;
						editContext.SubmitChanges(WorkflowEditContextSubmitOptions.All);
					}

					RedirectDataViewPage();
				}
				catch (System.Threading.ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					// Failures are only logged, and the user stays on the page.
					DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			Master.UpdateClientClick = string.Empty;
			// The handler is attached on every request, so the update postback reaches
			// OnUpdateButtonClick.
			Master.UpdateButtonClick += new EventHandler<EventArgs>(OnUpdateButtonClick);
		}

		protected override void OnPreRender(EventArgs e)
		{
			Master.DataViewPageName = "variables.aspx";
			// Labels and titles are set only on the first request; postbacks keep the values
			// already set on the controls.
			if (!IsPostBack)
			{
				this.SetLabels();
				this.SetTitles();
			}
			base.OnPreRender(e);
		}

		protected override void RedirectDataViewPage()
		{
			Response.Redirect("variables.aspx?queryPath=" + QueryPath, true);
		}

		protected void OnNameUniqueServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			args.IsValid = true;

			GlobalWorkflowVariableDefinition definition = DefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition;
			if (definition != null && definition.Items != null)
			{
				// Valid unless a different variable has the same name, ignoring case.
				// ReferenceEquals excludes the variable being edited, so renaming "total" to
				// "Total" passes, while renaming it to "Count" fails if "COUNT" exists.
				args.IsValid = !definition.Items.Any(gv => !ReferenceEquals(gv, Variable) && string.Equals(gv.Name, args.Value, StringComparison.OrdinalIgnoreCase));
			}
		}
		
		public new TableUpdatePage Master
		{
			get { return (TableUpdatePage)base.Master; }
		}
	}
}
