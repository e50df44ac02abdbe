/*
 * Edits the parameter filters of a visual whose data comes from a query with input parameters,
 * using one grid row per parameter. Each row's controls are shown or hidden from the assignment's
 * Use flag and source type, both at data binding and when the Use checkbox changes.
 * SyncQueryParametersAssignments merges stored assignments with the parameters the selected query
 * offers. SaveTo rebuilds the data view's where parameters and where text from the used
 * assignments, grouped by source type.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Reporting;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Model.Filters;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Utility;
using System.Web.UI;

#endregion
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualServiceFiltersEditor : VisualFiltersComponentDesignerView
	{
		protected global::System.Web.UI.UpdatePanel VisualServiceFiltersGridUpdatePanel;
		protected global::SelleZo.Rad.Web.UI.RadGrid VisualServiceFiltersGrid;

		#region VisualFiltersComponentDesignerView overrides

		/// <summary>
		/// Hands this page's grid to the base view, which drives binding through the overrides
		/// below.
		/// </summary>
		protected override RadGrid VisualFiltersGrid { get { return VisualServiceFiltersGrid; } }

		protected override void OnVisualFiltersGridItemDataBound(object sender, GridItemEventArgs e)
		{
			GridDataItem dataItem = e.Item as GridDataItem;
			// Rows other than data rows, such as headers and footers, and rows not bound to a
			// ParameterFilterAssignment are skipped.
			if (dataItem == null) { return; }

			ParameterFilterAssignment assignment = e.Item.DataItem as ParameterFilterAssignment;
			if (assignment == null) { return; }

			RadCheckBox ParameterUseCheckbox = dataItem.FindControl<RadCheckBox>("ParameterUseCheckbox");
			Image ParameterNameImage = dataItem.FindControl<Image>("ParameterNameImage");
			Label ParameterNameLabel = dataItem.FindControl<Label>("ParameterNameLabel");
			TextBox ExpressionParameterValueTextBox = dataItem.FindControl<TextBox>("ExpressionParameterValueTextBox");
			Button ExpressionParameterValueButton = dataItem.FindControl<Button>("ExpressionParameterValueButton");
			TextBox RequestParameterValueTextBox = dataItem.FindControl<TextBox>("RequestParameterValueTextBox");
			RadComboBox ParameterSourceTypeDropdownList = dataItem.FindControl<RadComboBox>("ParameterSourceTypeDropdownList");
			RadComboBox DashboardFilterParameterValueCombobox = dataItem.FindControl<RadComboBox>("DashboardFilterParameterValueCombobox");
			Label ParameterOperatorLabel = dataItem.FindControl<Label>("ParameterOperatorLabel");

			ParameterUseCheckbox.Checked = assignment.Use;
			ParameterNameImage.ImageUrl = ResolveUrl("~/Web/UI/Analytics/Resources/Images/FieldTypes/" + assignment.TypeKind.ToString() + ".png");
			ParameterNameLabel.Text = assignment .FieldName;
			ParameterNameLabel.ToolTip = assignment .FieldName;

			bool IsExpression = assignment.SourceType == VisualSourceType.Expression;
			bool IsContext = assignment.SourceType == VisualSourceType.Context;
			// An Expression whose value is the literal text "null" counts as having no value: its
			// editors show empty text and its source dropdown shows None.
			bool IsNullExpression = assignment.SourceType == VisualSourceType.Expression && assignment.Value == "null";
			bool IsParameterValue = assignment.SourceType == VisualSourceType.DashboardFilter;

			// Builds the dashboard filter choices for this row, sorted by name, with the name as
			// text and the value as the item value.
			var items = VisualWizardService.DataStream.DashboardFilters.GetNamedParameters().OrderBy(m => m.Key).Select(m =>
					new RadComboBoxItem
					{
						Text = m.Key,
						Value = m.Value
					});
			DashboardFilterParameterValueCombobox.EmptyMessage = "Connect to Dashboard Filter";
			DashboardFilterParameterValueCombobox.Items.AddRange(items);

			ParameterSourceTypeDropdownList.Visible = assignment.Use;
			ExpressionParameterValueTextBox.Visible = IsExpression && !IsNullExpression && assignment.Use;
			// The expression button appears only for administrators or developers, on top of the
			// rules for the text box.
			ExpressionParameterValueButton.Visible = IsExpression && !IsNullExpression && assignment.Use && (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper);
			RequestParameterValueTextBox.Visible = IsContext && assignment.Use;
			ParameterOperatorLabel.Visible = assignment.Use;

			// Visibility here depends only on the source type. The checkbox handler below also
			// requires Use.
			DashboardFilterParameterValueCombobox.Visible = IsParameterValue;
			// A value that matches a dashboard filter is selected. Any other non-blank value that
			// is not the text "null" is shown as the empty message in question marks, for example
			// Value "Region" with no such filter gives "?Region?".
			if (IsParameterValue && DashboardFilterParameterValueCombobox.Items.Any(m => m.Value == assignment.Value))
			{
				DashboardFilterParameterValueCombobox.SelectedValue = IsNullExpression ? string.Empty : assignment.Value;
			}
			else if(assignment.Value != null && assignment.Value != "null" && assignment.Value != string.Empty)
			{
				DashboardFilterParameterValueCombobox.EmptyMessage = "?" + assignment.Value + "?";
			}

			// The same stored value is loaded into every editor, and only the one matching the
			// source type is visible.
			ExpressionParameterValueTextBox.Text = IsNullExpression ? string.Empty : assignment.Value;
			RequestParameterValueTextBox.Text = IsNullExpression ? string.Empty : assignment.Value;
			DashboardFilterParameterValueCombobox.SelectedValue = IsNullExpression ? string.Empty : assignment.Value;
			// The dropdown's item values are the integer form of VisualSourceType written as a
			// string, so a "null" expression selects None's number.
			ParameterSourceTypeDropdownList.SelectedValue = IsNullExpression ? ((int)VisualSourceType.None).ToString() : ((int)assignment.SourceType).ToString();
		}

		/// <summary>
		/// Reapplies the visibility rules for one row after its Use checkbox changes.
		/// </summary>
		protected void OnParameterUseCheckboxCheckedChanged(object sender, EventArgs e)
		{
			RadCheckBox ParameterUseCheckbox = (RadCheckBox)sender;
			GridItem dataItem = (GridItem)ParameterUseCheckbox.NamingContainer;

			TextBox ExpressionParameterValueTextBox = dataItem.FindControl<TextBox>("ExpressionParameterValueTextBox");
			Button ExpressionParameterValueButton = dataItem.FindControl<Button>("ExpressionParameterValueButton");
			TextBox RequestParameterValueTextBox = dataItem.FindControl<TextBox>("RequestParameterValueTextBox");
			RadComboBox ParameterSourceTypeDropdownList = dataItem.FindControl<RadComboBox>("ParameterSourceTypeDropdownList");
			RadComboBox DashboardFilterParameterValueCombobox = dataItem.FindControl<RadComboBox>("DashboardFilterParameterValueCombobox");
			Label ParameterOperatorLabel = dataItem.FindControl<Label>("ParameterOperatorLabel");
			// The assignment is found by the row's ItemIndex, so grid rows must be in the same
			// order as Editor.Assignments.
			ParameterFilterAssignment assignment = Editor.Assignments[dataItem.ItemIndex];
			
			// A checkbox with no checked state counts as unchecked.
			assignment.Use = ParameterUseCheckbox.Checked ?? false;
			bool IsExpression = assignment.SourceType == VisualSourceType.Expression;
			bool IsContext = assignment.SourceType == VisualSourceType.Context;
			bool IsNullExpression = assignment.SourceType == VisualSourceType.Expression && assignment.Value == "null";
			bool IsParameterValue = assignment.SourceType == VisualSourceType.DashboardFilter;
			ParameterSourceTypeDropdownList.Visible = assignment.Use;
			ExpressionParameterValueTextBox.Visible = IsExpression && !IsNullExpression && assignment.Use;
			ExpressionParameterValueButton.Visible = IsExpression && !IsNullExpression && assignment.Use && (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper);
			RequestParameterValueTextBox.Visible = IsContext && assignment.Use;
			DashboardFilterParameterValueCombobox.Visible = IsParameterValue && assignment.Use;
			ParameterOperatorLabel.Visible = assignment.Use;
		}

		/// <summary>
		/// For example, if the stored assignments are A and Z and the query offers A and B, the
		/// stored A is kept with Use true and B is added fresh with Use false and source
		/// Expression. Z is dropped and the result is A, B, ordered by FieldName. If the query has
		/// no parameter list, the stored assignments are compared against an empty list, so the
		/// result is empty.
		/// </summary>
		protected override List<ParameterFilterAssignment> SyncQueryParametersAssignments(List<ParameterFilterAssignment> TargetParametersAssignments)
		{
			List<ParameterFilterAssignment> SyncedParametersList = new List<ParameterFilterAssignment>();
			var availableParametersList = GetAllAvailableParameterAssignmentsList(Editor.SelectedQueryName);
			var selectedParametersAvailableList = GetSelectedParametersAvailableList(TargetParametersAssignments, availableParametersList ?? new List<ParameterFilterAssignment>());

			availableParametersList?.ForEach(p => { p.Valid = true;p.Use = false;p.SourceType = VisualSourceType.Expression; });
			selectedParametersAvailableList.ForEach(p => { p.Valid = true; p.Use = true; });

			SyncedParametersList.AddRange(selectedParametersAvailableList);
			if (availableParametersList != null)
			{
				// Adds only the offered parameters whose FieldName is not already present, so a
				// stored assignment takes precedence over a fresh one.
				SyncedParametersList.AddRange(availableParametersList.Where(m => !SyncedParametersList.Select(s => s.FieldName).Contains(m.FieldName)).ToList());
			}
			// Each unnamed entry is named one at a time from the list as it stands, so each call
			// sees the names assigned just before it.
			SyncedParametersList.Where(m => m.Name == null).ToList().ForEach(m => m.Name = GetAvailableParameterName(SyncedParametersList));
			return SyncedParametersList.OrderBy(m => m.FieldName).ToList();
		}

		/// <summary>
		/// Returns the stored assignment objects themselves, not copies, whose FieldName the query
		/// still offers, and marks them valid in place.
		/// </summary>
		private List<ParameterFilterAssignment> GetSelectedParametersAvailableList(List<ParameterFilterAssignment> TargetParametersAssignments, List<ParameterFilterAssignment> availableParametersList)
		{
			var SelectedParametersFilteredList = TargetParametersAssignments.Where(m => availableParametersList.Select(s => s.FieldName).Contains(m.FieldName)).ToList();
			SelectedParametersFilteredList.ForEach(p => p.Valid = true);
			return SelectedParametersFilteredList;
		}

		/// <summary>
		/// The complement of the method above: stored assignments the query no longer offers,
		/// marked invalid in place.
		/// </summary>
		private List<ParameterFilterAssignment> GetSelectedParametersNotAvailableList(List<ParameterFilterAssignment> TargetParametersAssignments, List<ParameterFilterAssignment> availableParametersList)
		{
			var SelectedParametersFilteredList = TargetParametersAssignments.Where(p => !availableParametersList.Select(s => s.FieldName).Contains(p.FieldName)).ToList();
			SelectedParametersFilteredList.ForEach(p => p.Valid = false);
			return SelectedParametersFilteredList;
		}

		/// <summary>
		/// Only parameters with the In mask become assignments, each with the EQ operator. Null is
		/// returned when the selected query has no parameter list.
		/// </summary>
		private List<ParameterFilterAssignment> GetAllAvailableParameterAssignmentsList(string QueryName)
		{
			var SelectedQueryParameters = VisualWizardService.GetSelectedQuery(QueryName).Parameters;
			if (SelectedQueryParameters == null) { return null;}
			return SelectedQueryParameters.Where(m => m.Mask == SelleZo.Sequence.Data.Modeling.EntityParameterMask.In).Select(m =>
				new ParameterFilterAssignment
				{
					FieldName = m.Name,
					Operator = VisualWhereExpressionBuilder.VisualWhereOperators.EQ.ToString(),
					TypeKind = m.TypeKind,
					Valid = true
				}).ToList();
		}

		public override void SaveTo(Visual visual)
		{
			// Nothing is saved when the page is invalid or no assignments exist, so the data view
			// keeps its previous parameters.
			if (!Page.IsValid || Editor.Assignments == null) { return; }

			// The visual's data view must be an EntityModelDataView, or the cast throws.
			EntityModelDataView dataView = (EntityModelDataView)visual.DataViewReference.DataView;
			VisualWhereExpressionBuilder.VisualWhereStatement whereStatement = new VisualWhereExpressionBuilder.VisualWhereStatement();

			// Parameters are rebuilt from scratch. Unused assignments are not written, and one
			// where statement collects clauses from all four groups before it becomes the Where
			// text.
			dataView.WhereParameters.Clear();
			var ExpressionParameters = Editor.Assignments.Where(m => m.Use == true && m.SourceType == VisualSourceType.Expression).ToList();
			SetParameters<StoredProcedureAssignmentBinder, ExpressionParameterBinder>(dataView, ExpressionParameters, whereStatement);
			var ContextParameters = Editor.Assignments.Where(m => m.Use == true && m.SourceType == VisualSourceType.Context).ToList();
			SetParameters<StoredProcedureAssignmentBinder, ContextParameterBinder>(dataView, ContextParameters, whereStatement);
			// Assignments with source None are bound with the same expression binder as Expression
			// ones.
			var NoneParameters = Editor.Assignments.Where(m => m.Use == true && m.SourceType == VisualSourceType.None).ToList();
			SetParameters<StoredProcedureAssignmentBinder, ExpressionParameterBinder>(dataView, NoneParameters, whereStatement);
			var DashboardFilterParameters = Editor.Assignments.Where(m => m.Use == true && m.SourceType == VisualSourceType.DashboardFilter).ToList();
			SetParameters<StoredProcedureAssignmentBinder, DashboardFilterParameterBinder>(dataView, DashboardFilterParameters, whereStatement);
			dataView.Where = whereStatement.ToString();
		}

		#endregion
	}
}
