/*
 * Lets a workflow designer pick which stage set the workflow uses and whether its stages are
 * visible in the UI. The list box is bound to the stored stage sets sorted by name, after a
 * placeholder entry with an empty value. The chosen set's name is kept in view state until SaveTo
 * writes it, together with the checkbox state, onto a workflow. Add and Edit open a modal stage
 * set wizard on the client. Their postbacks, like Remove's, rebind the list and reselect an item
 * through OnRefresh, which reruns the selection handler. Button availability follows the table
 * permission of the stage set data source and whether the selection resolves to a stored set.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Security.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Dialogs;
using SelleZo.Sequence.Design.Web.UI.Validation;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Stages
{
	public class WorkflowStagesList : WorkflowElementDesignerView<Workflow>
	{
		private SystemDefinitionObjectHost<ISystemDefinitionObject> systemDefinitionObjectHost;
		private WorkflowStageItemSetManager manager;

		protected UpdatePanel UpdatePanel1;
		protected HiddenField NewStagesSetField;
		protected ListBox StagesList;
		protected Button AddButton;
		protected Button EditButton;
		protected Button RemoveButton;
		protected CheckBox uiVisible;

		public string SelectedWorkflowStageItemSetName
		{
			// Until a set is chosen in this view, the name falls back to the stage set name
			// already on the workflow.
			get { return ViewState.Get("SelectedWorkflowStageItemSetName", Workflow.Stages.StageSetName); }
			private set { ViewState.Set("SelectedWorkflowStageItemSetName", value); }
		}

		private Workflow Workflow
		{
			get { return Host.WorkflowElement; }
		}

		private SystemDefinitionObjectHost<ISystemDefinitionObject> SystemDefinitionObjectHost
		{
			get
			{
				if (systemDefinitionObjectHost == null)
				{
					// Created on first use and then reused; it supplies the permission level
					// checked when enabling the buttons.
					systemDefinitionObjectHost = new SystemDefinitionObjectHost<ISystemDefinitionObject>(WorkflowStageItemSetManager.TableDataSourceGuid, this);
				}
				return systemDefinitionObjectHost;
			}
		}

		private WorkflowStageItemSetManager Manager
		{
			get
			{
				if (manager == null)
				{
					manager = new WorkflowStageItemSetManager(SequencePage.Engine);
				}
				return manager;
			}
		}

		public override void SaveTo(Workflow workflowElement)
		{
			base.SaveTo(workflowElement);

			workflowElement.Stages.StageSetName = SelectedWorkflowStageItemSetName;
			workflowElement.Stages.UIVisible = uiVisible.Checked;
		}
        
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			AddButton.Click += OnAddButtonClick;
			EditButton.Click += OnEditButtonClick;
			RemoveButton.Click += OnRemoveButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			this.RegisterControlOnClient(StagesList);
			this.RegisterControlOnClient(NewStagesSetField);

			this.Page.ClientScript.RegisterShowModalDialogScriptBlock(this);
			// The binding, initial selection, button setup and checkbox state run only while
			// Initialized is false; it is set to true right after.
			if (!Initialized)
			{
				BindStageItemSets();

				#region select stages list item
				if (string.IsNullOrEmpty(SelectedWorkflowStageItemSetName))
				{
					// An empty name selects index 0, which is the placeholder entry added by
					// BindStageItemSets.
					StagesList.SelectedIndex = 0;
				}
				else
				{
					StagesList.TrySetSelectedValueByText(SelectedWorkflowStageItemSetName);
				}
				#endregion

				#region setup Add Button
				// Only Write access enables Add. Other levels disable all three buttons here, but
				// EnableButtons below re-enables Edit and Remove for any level other than Read.
				if (SystemDefinitionObjectHost.PermissionAccess == TablePermissionAccess.Write)
				{
					AddButton.Enabled = true;

					var options = new WorkflowStageItemSetWizardOptions(this, Request.Url.Query);
					// The dialog is told to return its value into NewStagesSetField, which
					// OnAddButtonClick later reads to select the new set.
					options.ClientValueControl = "NewStagesSetField";
					options.IsNew = true;
					AddButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
				}
				else
				{
					AddButton.Enabled = false;
					EditButton.Enabled = false;
					RemoveButton.Enabled = false;
				}
				#endregion

				#region uiVisible
				uiVisible.Checked = Workflow.Stages.UIVisible;
				#endregion

				EnableButtons();
			}

			Initialized = true;

			base.OnPreRender(e);
		}

		#region Events
		internal event EventHandler StagesListSelectedIndexChanged;

		protected void OnStagesListSelectedIndexChanged(object sender, EventArgs e)
		{
			string value = StagesList.SelectedValue;
			EnableButtons();

			// The placeholder's empty value clears the chosen name. A value that does not parse as
			// a Guid, or that matches no stored set, leaves the previous name unchanged.
			if (string.IsNullOrEmpty(value))
			{
				SelectedWorkflowStageItemSetName = String.Empty;
			}
			else
			{
				var item = GetWorkflowStageItemSet(value);
				if (item != null)
				{
					SelectedWorkflowStageItemSetName = item.Name;
				}
			}

			if (StagesListSelectedIndexChanged != null)
			{
				StagesListSelectedIndexChanged(sender, e);
			}
		}


		protected void OnAddButtonClick(object sender, EventArgs e)
		{
			OnRefresh(NewStagesSetField.Value);
		}

		protected void OnEditButtonClick(object sender, EventArgs e)
		{
			OnRefresh(StagesList.SelectedValue);
		}

		protected void OnRemoveButtonClick(object sender, EventArgs e)
		{
			string value = StagesList.SelectedValue;
			if (!string.IsNullOrEmpty(value))
			{
				int index = StagesList.SelectedIndex;
				Guid id;
				if (GuidUtil.TryParse(value, out id))
				{
					// Remove the choosed item from database.
					var host = new SystemDefinitionObjectHost<ISystemDefinitionObject>(WorkflowStageItemSetManager.TableDataSourceGuid, this);
					host.DeleteSystemDefinitionObject(id);

					// Refresh the list.
					StagesList.Items.RemoveAt(index);

					// Picks the item to select after removal, counting the placeholder at index 0.
					// Removing index 3 selects index 2, the previous set. Removing index 1 keeps
					// index 1, now the next set, unless only the placeholder remains, in which
					// case index 0 is selected.
					if (index > 1 || (index == 1 && StagesList.Items.Count == 1))
						index--;

					StagesList.SelectedIndex = index;

					OnRefresh(StagesList.SelectedValue);
				}
			}
		}
		#endregion

		#region Database Methods

		private void BindStageItemSets()
		{
			// Sets are ordered by name and projected to name and Guid text, so the list's values
			// are ids that GetWorkflowStageItemSet can parse.
			var items = Manager.GetStageItemSets().OrderBy(o => o.Name).Select(s => new { Name = s.Name, Value = s.Id.ToString() }).ToList();
			items.Insert(0, new { Name = "(no stage set)", Value = "" });

			StagesList.DataSource = items;
			StagesList.DataBind();
		}

		private WorkflowStageItemSet GetWorkflowStageItemSet(string id)
		{
			Guid value;
			if (GuidUtil.TryParse(id, out value))
			{
				return GetWorkflowStageItemSet(value);
			}

			return null;
		}

		private WorkflowStageItemSet GetWorkflowStageItemSet(Guid id)
		{
			return Manager.GetStageItemSet(id);
		}
		#endregion

		#region Private Helper Methods
		private void EnableButtons()
		{
			// Edit and Remove need a permission other than Read, a non-empty selection, and a set
			// the manager still returns for that id. The edit dialog then reads its value from
			// StagesList.
			if (SystemDefinitionObjectHost.PermissionAccess != TablePermissionAccess.Read &&
				!string.IsNullOrEmpty(StagesList.SelectedValue) &&
				GetWorkflowStageItemSet(StagesList.SelectedValue) != null)
			{
				RemoveButton.Enabled = true;
				EditButton.Enabled = true;

				var options = new WorkflowStageItemSetWizardOptions(this, Request.Url.Query);
				options.ClientValueControl = "StagesList";
				options.IsNew = false;
				EditButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
			}
			else
			{
				RemoveButton.Enabled = false;
				EditButton.Enabled = false;
			}
		}

		private void OnRefresh(string selectedValue)
		{
			// Refresh the list.
			BindStageItemSets();

			// The saved value is reselected after rebinding. Only when that value is found does
			// the selection handler run, updating the stored name, the buttons and any
			// StagesListSelectedIndexChanged subscribers.
			if (StagesList.TrySetSelectedValue(selectedValue))
			{
				OnStagesListSelectedIndexChanged(StagesList, EventArgs.Empty);
			}
		}
		#endregion
	}
}
