/*
 * User control that edits a workflow's variables through two child editors, one for local and one
 * for global variables, on separate tabs. A tab switch is refused while the OK validation group
 * fails. One server validator requires names to be unique across both lists; another requires each
 * global variable to exist in the service's global variable definition. SaveTo clears the
 * workflow's variables and rebuilds them from both lists, skipping a list that holds only its
 * placeholder row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Design.Compatibility;
using SelleZo.Sequence.Design.Obs.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using Diagnostics = System.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Activities;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.ComponentModel.Design;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Collections;

namespace SelleZo.Sequence.Design.Web.UI
{
	public partial class WorkflowVariablesEditor
		: WorkflowElementDesignerView<Workflow>
	{
		#region Properties

		private bool IsEmptyVariableCollection
		{
			get
			{
				// The non-short-circuit & evaluates both editors; the result is true only when
				// both are empty.
				return LocalWorkflowVariablesEditor.IsEmptyVariableCollection & GlobalWorkflowVariablesEditor.IsEmptyVariableCollection;
			}
		}


		private Workflow Workflow
		{
			get { return this.Host.WorkflowElement; }
		}

		#endregion

		#region Event Handlers

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Wired on every request, because event wiring is not kept across postbacks.
			Tabs.SelectedIndexChanging += new EventHandler<System.ComponentModel.CancelEventArgs>(OnTabsSelectedIndexChanging);
			Tabs.SelectedIndexChanged += new EventHandler(OnTabsSelectedIndexChanged);

			// On the first creation, the view and the tab strip both start at index 0.
			if (!Initialized)
			{
				VariablesView.ActiveViewIndex = Tabs.SelectedIndex = 0;
				Initialized = true;
			}
		}

		protected void OnTabsSelectedIndexChanging(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs the OK group; if it fails, the current tab stays selected.
			Page.Validate("OK");

			if (!Page.IsValid)
				e.Cancel = true;
		}

		protected virtual void OnTabsSelectedIndexChanged(object sender, EventArgs e)
		{
			VariablesView.ActiveViewIndex = Tabs.SelectedIndex;
		}

		protected void OnUniqueCaptionServerValidate(object source, ServerValidateEventArgs args)
		{
			// Both data sources are made ready before their lists are read.
			LocalWorkflowVariablesEditor.EnsureDataSource();
			GlobalWorkflowVariablesEditor.EnsureDataSource();

			// Union drops only the same row object, so different rows with equal names still reach
			// the duplicate check.
			IEnumerable<WorkflowVariableDataItem> allVariables = new List<WorkflowVariableDataItem>();
			if (!LocalWorkflowVariablesEditor.IsEmptyVariableCollection)
				allVariables = allVariables.Union(LocalWorkflowVariablesEditor.WorkflowVariables);

			if (!GlobalWorkflowVariablesEditor.IsEmptyVariableCollection)
				allVariables = allVariables.Union(GlobalWorkflowVariablesEditor.WorkflowVariables);

			Dictionary<string, WorkflowVariableDataItem> dict = new Dictionary<string, WorkflowVariableDataItem>();
			bool valid = true;
			foreach (WorkflowVariableDataItem variable in allVariables)
			{
				// The default comparer is case-sensitive: "Total" in both lists fails, while
				// "Total" and "total" pass.
				if (dict.ContainsKey(variable.Name))
				{
					valid = false;
					break;
				}
				dict.Add(variable.Name, variable);
			}

			args.IsValid = valid;
		}

		protected void OnGlobalVariableDefinitionServerValidate(object source, ServerValidateEventArgs args)
		{
			// Checked only while the view at index 0 is active.
			if (VariablesView.ActiveViewIndex == 0)
			{
				IWorkflowDefinitionService service = GetService<IWorkflowDefinitionService>();
				CustomValidator validator = (CustomValidator)source;
				GlobalWorkflowVariablesEditor.EnsureDataSource();
				if (!GlobalWorkflowVariablesEditor.IsEmptyVariableCollection)
				{
					// The loop stops at the first global variable that is not defined, and the
					// error message names it.
					for (int i = 0; i < GlobalWorkflowVariablesEditor.WorkflowVariables.Count && args.IsValid; i++)
					{
						WorkflowVariableDataItem variable = GlobalWorkflowVariablesEditor.WorkflowVariables[i];

						// Case-insensitive match: a row named "total" passes against a definition
						// named "Total".
						args.IsValid = ((GlobalWorkflowVariableDefinition)service.GlobalVariables)
							.Items.Any(item => item.Name.Equals(variable.Name, StringComparison.OrdinalIgnoreCase));

						if (!args.IsValid)
							validator.ErrorMessage = string.Format(Rs.CmValGlobalVariableDefinitionValidationError, variable.Name);
					}
				}
			}
		}
		#endregion

		public override void SaveTo(Workflow workflow)
		{
			base.SaveTo(workflow);
			// Cleared first so deleted rows disappear; when both lists are empty, the workflow
			// ends up with no variables.
			workflow.Variables.Clear();

			if (IsEmptyVariableCollection) return;

			IEnumerable<WorkflowVariableDataItem> allVariables = new List<WorkflowVariableDataItem>();
			if (!LocalWorkflowVariablesEditor.IsEmptyVariableCollection)
				allVariables = allVariables.Union(LocalWorkflowVariablesEditor.WorkflowVariables);

			if (!GlobalWorkflowVariablesEditor.IsEmptyVariableCollection)
				allVariables = allVariables.Union(GlobalWorkflowVariablesEditor.WorkflowVariables);

			foreach (WorkflowVariableDataItem variable in allVariables)
			{
				WorkflowVariable workflowVariable = new WorkflowVariable();
				workflowVariable.Name = variable.Name;
				workflowVariable.Alias = variable.Alias;
				workflowVariable.SourceValue = (SqExpression)variable.SourceValue;
				// Value types are stored as nullable, e.g. Int32 becomes Int32?.
				workflowVariable.Type = MakeNullableType(variable.Type);
				workflowVariable.IsGlobal = variable.IsGlobal;
				workflowVariable.IsVisible = variable.IsVisible;
				workflowVariable.Size = variable.Size;

				workflow.Variables.Add(workflowVariable);
			}
		}

		internal SelleZo.Sequence.Runtime.WorkflowEditContext RequestWorklfowEditContext(WorkflowElement workflowElement)
		{
			IWorkflowDesignService service = this.GetService<IWorkflowDesignService>();
			return service.RequestEditContext(workflowElement);
		}

		private Type MakeNullableType(Type variableType)
		{
			// variableType must not be null. Classes and types that are already nullable come back
			// unchanged; any other struct is wrapped, e.g. Int32 becomes Nullable<Int32>.
			if (variableType.IsClass || TypeUtil.IsNullableType(variableType))
				return variableType;

			return typeof(Nullable<>).MakeGenericType(variableType);
		}
	}
}
