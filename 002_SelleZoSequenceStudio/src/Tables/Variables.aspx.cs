/*
 * Shows the global workflow variables in the query data view master with editing turned on, and
 * handles row deletion. A deleted row's variable is removed from the global variable definition
 * through an edit context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Definitions;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Versioning;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Security.Authorization;
using SelleZo.Sequence.Versioning.VersionDependency;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio.Tables
{
	public class Variables : QueryDataView
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			Master.Editable = true;
		}

		/// <summary>
		/// The variable is found by the row's Name data key, ignoring case, and is removed and
		/// submitted only if found. The base delete handler runs inside the using block, before the
		/// edit context is disposed.
		/// </summary>
		protected override void OnMasterDeleteCommand(object sender, GridCommandEventArgs e)
		{
			IWorkflowDesignService workflowService = Engine.GetService<IWorkflowDesignService>();
			using (WorkflowEditContext editContext = workflowService.RequestEditContext(DefinitionService.GlobalVariables))
			{
				GlobalWorkflowVariableDefinition globalVariables = (GlobalWorkflowVariableDefinition)editContext.RootWorkflowElement;
				string condition = (string)((GridEditableItem)e.Item).GetDataKeyValue("Name");
				WorkflowVariable variable = globalVariables.Items.FirstOrDefault(g => g.Name.Equals(condition, StringComparison.OrdinalIgnoreCase));
				if (variable != null)
				{
					globalVariables.Items.Remove(variable);
					editContext.SubmitChanges(WorkflowEditContextSubmitOptions.All);
				}

				base.OnMasterDeleteCommand(sender, e);
			}
		}
		
		/// <summary>
		/// Exposes the master as QueryDataViewMaster, so OnLoad can set Editable.
		/// </summary>
		public new QueryDataViewMaster Master
		{
			get { return base.Master; }
		}
	}
}
