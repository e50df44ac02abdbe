/*
 * Wizard for the SubWorkflow activity. Page 1 holds the sub workflow picker and the main-to-sub
 * grid; page 2 holds the sub-to-main grid. Both mapping tables are built lazily from the
 * activity's argument collections and kept as DataSets in view state, where the detail controls
 * read and edit them. Changing the picker clears the affected tables and invalidates the detail
 * controls. Moving Next from page 1 or Back from page 2 saves the grid being left. On its first
 * render, the wizard loads the picker from the activity and warns if the referenced sub workflow
 * is missing. SaveTo writes the picked reference back.
 */
using System;
using System.Data;
using System.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow
{
	/// <summary>
	/// Represents a view that adds support for the activity wizard to the SubWorkflow activity.
	/// </summary>
	public class SubWorkflowActivityWizard : ActivityWizardView
	{
		/// <summary>
		/// A plain field, so it resets on every request. It makes AttachEvents run at most once per
		/// request.
		/// </summary>
		private bool eventsAttached = false;

		internal const int MainFlowGridSettingsPageIndex = 1;

		internal const int SubFlowGridSettingsPageIndex = 2;

		#region Overrides

		/// <summary>
		/// <see cref="ActivityWizardView.Wizard"/>
		/// </summary>
		public override WizardForm Wizard
		{
			get
			{
				// Handlers are attached on first access to Wizard, based on the active page at
				// that moment.
				if (!eventsAttached)
				{
					AttachEvents();
				}

				return WizardForm;
			}
		}

		#endregion

		#region Controls

		/// <summary>
		/// <see cref="WizardForm"/>
		/// </summary>
		protected WizardForm WizardForm;
		/// <summary>
		/// <see cref="WizardTemplatedPage"/>
		/// </summary>
		protected WizardTemplatedPage ActivityDetailsPage;
		/// <summary>
		/// <see cref="WizardTemplatedPage"/>
		/// </summary>
		protected WizardTemplatedPage MainFlowGridSettingsPage;
		/// <summary>
		/// <see cref="WizardTemplatedPage"/>
		/// </summary>
		protected WizardTemplatedPage SubFlowGridSettingsPage;
		/// <summary>
		/// <see cref="UpdateProgress"/>
		/// </summary>
		protected UpdateProgress UpdateProgress1;
		#endregion

		#region Internal Properties

		/// <summary>
		/// <see cref="MainToSubTransformations"/>
		/// </summary>
		internal DataTable MainToSubTransformations
		{
			get
			{
				// Built from the activity only when view state holds no set. Later requests reuse
				// the edited copy from view state.
				DataSet set = ActualMainToSubTransformations;
				if (set == null)
				{
					set = GetMainTransformations();
					ActualMainToSubTransformations = set;
				}

				// The table name must match the one created in GetMainTransformations.
				return set.Tables["MainToSubTransformations"];
			}
		}

		/// <summary>
		/// <see cref="SubToMainTransformations"/>
		/// </summary>
		internal DataTable SubToMainTransformations
		{
			get
			{
				DataSet set = ActualSubToMainTransformationsSet;
				if (set == null)
				{
					set = GetSubTransformations();
					ActualSubToMainTransformationsSet = set;
				}

				// The table name must match the one created in GetSubTransformations.
				return set.Tables["SubToMainTransformations"];
			}
		}

		private WorkflowPicker SubWorkflowPicker
		{
			get
			{
				// The picker lives on page 1. SubWorkflowReference and SubWorkflow both read it
				// from there.
				return WizardForm.WizardPages[MainFlowGridSettingsPageIndex].FindControl<WorkflowPicker>("SubWorkflowPicker");
			}
		}

		internal WorkflowReference SubWorkflowReference
		{
			get
			{
				return SubWorkflowPicker.SelectedWorkflowReference;
			}
			set
			{
				SubWorkflowPicker.SelectedWorkflowReference = value;
			}
		}

		internal Workflow SubWorkflow
		{
			get
			{
				return SubWorkflowPicker.SelectedWorkflow;
			}
		}

		#endregion

		#region Private Properties

		private DataSet ActualMainToSubTransformations
		{
			get { return ViewState.Get<DataSet>("MainToSubTransformations"); }
			set { ViewState.Set("MainToSubTransformations", value); }
		}

		private DataSet ActualSubToMainTransformationsSet
		{
			get { return ViewState.Get<DataSet>("SubToMainTransformations"); }
			set { ViewState.Set("SubToMainTransformations", value); }
		}

		private SubWorkflowActivityInDetails SubWorkflowActivityInDetails
		{
			get { return WizardForm.WizardPages[MainFlowGridSettingsPageIndex].FindControl<SubWorkflowActivityInDetails>("SubWorkflowActivityInDetails"); }
		}

		private SubWorkflowActivityOutDetails SubWorkflowActivityOutDetails
		{
			get { return WizardForm.WizardPages[SubFlowGridSettingsPageIndex].FindControl<SubWorkflowActivityOutDetails>("SubWorkflowActivityOutDetails"); }
		}

		/// <summary>
		/// Set when the picker changes while only page 1 is being edited. SaveTo then empties
		/// SubWorkflowToMainWorkflow, which is not shown on that page.
		/// </summary>
		private bool ClearSubWorkflowToMainWorkflowOnSaveFlag
		{
			get { return ViewState.Get<bool>("ClearSubWorkflowToMainWorkflowOnSaveFlag"); }
			set { ViewState.Set("ClearSubWorkflowToMainWorkflowOnSaveFlag", value); }
		}

		#endregion

		#region BaseView Overrides

		/// <summary>
		/// <see cref="Control.CreateChildControls"/>
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
		}

		/// <summary>
		/// <see cref="Control.OnPreRender"/>
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{

			if (!Initialized)
			{
				SubWorkflowActivity subWorkflowActivity = (SubWorkflowActivity)Host.WorkflowElement;
				// Loads the activity's current reference into the picker once per view lifetime.
				SubWorkflowReference = subWorkflowActivity.SubWorkflowRef;

				if (Wizard.ActivePageIndex == MainFlowGridSettingsPageIndex || DetailsPageIndex == MainFlowGridSettingsPageIndex || DetailsPageIndex == SubFlowGridSettingsPageIndex)
				{
					// A reference that is set but that the picker cannot resolve to a workflow
					// triggers a delayed browser alert.
					if (subWorkflowActivity.SubWorkflowRef != null && SubWorkflow == null)
					{
						Page.ClientScript.RegisterClientScriptBlock(
							typeof(Page),
							"SubWorkflowNotFound",
							"window.setTimeout(function() { alert('The Sub Workflow defined for this activity was not found.') }, 500);",
							true);
					}
				}

				Initialized = true;
			}

			base.OnPreRender(e);

			// Page 1's script reads hasTransformations, computed from the current or stored
			// mapping state.
			if (Wizard.ActivePageIndex == MainFlowGridSettingsPageIndex)
			{
				// Obtención del estado real de los controles de parámetros en el wizard.
				string jsArrayElements = (HasTransformationRows()) ? "true" : "false";

				Page.ClientScript.RegisterClientScriptBlock(
							typeof(Page),
							"HasTransformationKey", string.Format("var hasTransformations = " + jsArrayElements + ";"),
							true);
			}
		}

		/// <summary>
		/// <see cref="WizardView.SaveTo"/>
		/// </summary>
		public override void SaveTo(Activity workflowElement)
		{
			base.SaveTo(workflowElement);

			// The reference is written when the whole wizard is being saved (a negative index) or
			// when only page 1 is edited.
			if (DetailsPageIndex < 0 || DetailsPageIndex == MainFlowGridSettingsPageIndex)
			{
				SubWorkflowActivity activity = (SubWorkflowActivity)workflowElement;
				activity.SubWorkflowRef = SubWorkflowReference;

				if (DetailsPageIndex == MainFlowGridSettingsPageIndex && ClearSubWorkflowToMainWorkflowOnSaveFlag)
				{
					activity.SubWorkflowToMainWorkflow.Clear();
				}
			}
		}

		#endregion

		protected void OnSubWorkflowPickerSelectedWorkflowChanged(object sender, EventArgs e)
		{
			Workflow selectedWorkflow = SubWorkflow;

			// In the full wizard, both directions are cleared and both detail controls rebuild on
			// their next render.
			if (DetailsPageIndex == -1)
			{
				MainToSubTransformations.Rows.Clear();
				SubToMainTransformations.Rows.Clear();
				SubWorkflowActivityInDetails.Invalidate();
				SubWorkflowActivityOutDetails.Invalidate();
			}
			else
			{
				// When only page 1 is edited, the sub-to-main table is not shown. Its mappings are
				// instead cleared at save time through the flag.
				if (DetailsPageIndex == MainFlowGridSettingsPageIndex)
				{
					MainToSubTransformations.Rows.Clear();
					ClearSubWorkflowToMainWorkflowOnSaveFlag = true;
					SubWorkflowActivityInDetails.Invalidate();
				}
			}
		}

		private void AttachEvents()
		{
			// Only the handler matching the active page is attached, so the grid being left is
			// saved before navigation.
			if (WizardForm.ActivePageIndex == MainFlowGridSettingsPageIndex)
			{
				WizardForm.NextButtonClick += OnWizardFormNextButtonClick;
			}

			if (WizardForm.ActivePageIndex == SubFlowGridSettingsPageIndex)
			{
				WizardForm.BackButtonClick += OnWizardFormBackButtonClick;
			}

			eventsAttached = true;
		}

		private void OnWizardFormNextButtonClick(object sender, WizardFormNavigationEventArgs e)
		{
			var view = SubWorkflowActivityInDetails;
			view.SaveGridState();
		}

		private void OnWizardFormBackButtonClick(object sender, WizardFormNavigationEventArgs e)
		{
			var view = SubWorkflowActivityOutDetails;
			view.SaveGridState();
		}

		/// <summary>
		/// Each stored argument becomes a row with its source text, target expression and a fresh
		/// Guid id. Ids are regenerated on every build and are not stored on the activity.
		/// </summary>
		private DataSet GetMainTransformations()
		{
			SubWorkflowActivity activity = (SubWorkflowActivity)Host.WorkflowElement;
			DataSet original = new DataSet();

			// Transformación en el flujo principal
			original.Tables.Add("MainToSubTransformations");
			original.Tables["MainToSubTransformations"].Columns.Add("source");
			original.Tables["MainToSubTransformations"].Columns.Add("target");
			original.Tables["MainToSubTransformations"].Columns.Add("id");

			if (activity.MainWorkflowToSubWorkflow.Count > 0)
			{
				foreach (SubWorkflowActivityArgument item in activity.MainWorkflowToSubWorkflow)
				{
					DataRow row = original.Tables["MainToSubTransformations"].NewRow();
					row["source"] = item.SourceValue;
					row["target"] = item.TargetField.Expression;
					row["id"] = Guid.NewGuid();

					original.Tables["MainToSubTransformations"].Rows.Add(row);
				}
			}
			return original;
		}

		/// <summary>
		/// Same layout as GetMainTransformations, but read from SubWorkflowToMainWorkflow.
		/// </summary>
		private DataSet GetSubTransformations()
		{
			SubWorkflowActivity activity = (SubWorkflowActivity)Host.WorkflowElement;
			DataSet original = new DataSet();

			// Transformación en el flujo secundario
			original.Tables.Add("SubToMainTransformations");
			original.Tables["SubToMainTransformations"].Columns.Add("source");
			original.Tables["SubToMainTransformations"].Columns.Add("target");
			original.Tables["SubToMainTransformations"].Columns.Add("id");

			if (activity.SubWorkflowToMainWorkflow.Count > 0)
			{
				foreach (SubWorkflowActivityArgument item in activity.SubWorkflowToMainWorkflow)
				{
					DataRow row = original.Tables["SubToMainTransformations"].NewRow();
					row["source"] = item.SourceValue;
					row["target"] = item.TargetField.Expression;
					row["id"] = Guid.NewGuid();

					original.Tables["SubToMainTransformations"].Rows.Add(row);
				}
			}

			return original;
		}

		/// <summary>
		/// Returns false unless page 1 is active. For each direction, it uses the view-state table
		/// if one exists and otherwise falls back to the activity's collection. It checks
		/// main-to-sub first. For example, an empty stored main table with no stored sub set and
		/// two activity sub-to-main mappings yields true.
		/// </summary>
		private bool HasTransformationRows()
		{
			bool returnValue = false;
			if (Wizard.ActivePageIndex == MainFlowGridSettingsPageIndex)
			{

				SubWorkflowActivity activity = (SubWorkflowActivity)Host.WorkflowElement;

				if (ActualMainToSubTransformations != null)
				{
					returnValue = (this.MainToSubTransformations.Rows.Count > 0);
				}
				else
				{
					// Sin cambios en el control se consulta el estado real de la activity.
					returnValue = (activity.MainWorkflowToSubWorkflow.Count > 0);
				}

				if (returnValue == false)
				{
					if (ActualSubToMainTransformationsSet != null)
					{ 
					returnValue = (ActualSubToMainTransformationsSet.Tables[0].Rows.Count > 0);
					}
					else
					{
						// Sin cambios en el control se consulta el estado real de la activity.
						returnValue = (activity.SubWorkflowToMainWorkflow.Count > 0);
					}
				}
			}
			return returnValue;
		}


	}
}
