/*
 * Edits the conditions of one dashboard filter as a flat list of rows in a grid whose rows are
 * always in edit mode. Assigning Filter stores the filter's id, flattens its tree of conditions
 * and child filters into serializable rows kept in ViewState, and rebinds the grid. Each grid
 * event changes those rows and then calls PersistConditions, which clears the filter's conditions
 * and child filters and rebuilds them from the rows. The edited filter's id is not in the
 * ViewState dictionary; the SaveViewState and LoadViewState overrides carry it across postbacks as
 * the second element of an array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Data = SelleZo.Sequence.Data;
using DataColumn = SelleZo.Sequence.Analytics.DataColumn;
using Dashboard = SelleZo.Sequence.Analytics.Dashboard;
using ComparisonOperator = SelleZo.Sequence.Analytics.ComparisonOperator;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Specific;
using SelleZo.Sequence.Analytics.Design.ContentProviders;
using SelleZo.Sequence.Analytics.Design.Providers;
using SelleZo.Sequence.Analytics.Design.States;
using SelleZo.Sequence.Utility;
using SelleZo.Rad.Web.UI.Calendar;

namespace SelleZo.Sequence.Analytics.Design
{
	public class FilterConditionsEditor : SequenceUserControl
	{
		/// <summary>
		/// One editable grid row; it is serializable because the whole list of rows is stored in
		/// ViewState between postbacks.
		/// </summary>
		[Serializable]
		private sealed class FilterConditionRow
		{
			public Guid ConditionId { get; set; }
			/// <summary>
			/// Holds the logical operator of the filter group the condition belongs to, not an
			/// operator joining it to the row before.
			/// </summary>
			public FilterLogicalOperator LogicalOperator { get; set; }
			public ComparisonOperator ComparisonOperator { get; set; }
			public System.Data.DbType DataColumnType { get; set; }
			public Guid DataColumnId { get; set; }
			public string Value { get; set; }
		}

		/// <summary>
		/// The short forms appear as the combo item values and in each item's DateValueLabel; the
		/// braced expression texts below are the item texts, and they are what a row stores as its
		/// value.
		/// </summary>
		public const string DateTimeConditionMinus30DaysValue = "Now - 30";
		public const string DateTimeConditionMinus60DaysValue = "Now - 60";
		public const string DateTimeConditionMinus90DaysValue = "Now - 90";

		/// <summary>
		/// The braces mark an expression value: OnDataValueValidatorServerValidate strips them and
		/// checks the inner text with ConditionBuilder.
		/// </summary>
		public const string DateTimeConditionMinus30DaysText = "{ DateAdd(\"Day\" , -30 , Now()) }";
		public const string DateTimeConditionMinus60DaysText = "{ DateAdd(\"Day\" , -60 , Now()) }";
		public const string DateTimeConditionMinus90DaysText = "{ DateAdd(\"Day\" , -90 , Now()) }";

		private IDashboardState dashboardState;

		protected PlaceHolder FilterConditionsPlaceHolder;
		protected Label FilterNameLabel;
		protected RadGrid FilterDefinitionGrid;

		private Dashboard Dashboard
		{
			// Looks up the IDashboardState service on first use, caches it in dashboardState, and
			// reads the current dashboard through it on every call.
			get { return (dashboardState ?? (dashboardState = GetService<IDashboardState>())).Dashboard; }
		}

		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		/// <summary>
		/// Guid.Empty means no filter is being edited; SaveViewState and LoadViewState keep this
		/// value across postbacks.
		/// </summary>
		private Guid editedFilterId;

		internal Filter Filter
		{
			// Returns null when the id is Guid.Empty or when no dashboard filter has that id any
			// more.
			get { return Dashboard.Filters.SingleOrDefault(f => f.Id == editedFilterId); }
			set
			{
				if (value != null)
				{
					editedFilterId = value.Id;
					// Initialize reads Filter back through editedFilterId, so the id must be
					// assigned first.
					Initialize();
				}
				else
				{
					editedFilterId = Guid.Empty;
					// Clearing the rows makes OnLoad skip its event subscriptions on later
					// postbacks.
					FilterConditions = null;
				}
				FilterConditionsPlaceHolder.Visible = value != null;
			}
		}

		private List<FilterConditionRow> FilterConditions
		{
			get { return ViewState.Get<List<FilterConditionRow>>("FilterConditions"); }
			set { ViewState.Set<List<FilterConditionRow>>("FilterConditions", value); }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Marks every row index on a page as being edited, so the grid renders all rows with
			// their edit controls.
			FilterDefinitionGrid.EditIndexes.Add(Enumerable.Range(0, FilterDefinitionGrid.MasterTableView.PageSize).ToArray());

			// Rows exist only while a filter is being edited; in that case the control subscribes
			// to column deletions and to the filter's property changes on each load.
			if (FilterConditions != null)
			{
				GetService<IDashboardObserver>().SubscribeToDataColumnsDeletion(OnDataColumnsDeleted);

				Filter.PropertyChanged += OnFilterPropertyChanged;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (Filter != null)
			{
				FilterDefinitionGrid.Visible = true;

				// Runs the client function AdjustToBodyHeight with the grid's client id as a "#id"
				// selector once the page loads.
				ScriptManager.RegisterStartupScript(FilterDefinitionGrid, FilterDefinitionGrid.GetType(), "adjustFilterDefinitionGrid", string.Format("AdjustToBodyHeight('#{0}');", FilterDefinitionGrid.ClientID), true);
			}

			FilterConditionsPlaceHolder.Visible = Filter != null;
		}

		protected override object SaveViewState()
		{
			var viewState = base.SaveViewState();
			// The base state goes in slot 0 and the edited filter id in slot 1; LoadViewState
			// reads them back in that order.
			return new[] {viewState, editedFilterId};
		}

		protected override void LoadViewState(Object savedState)
		{
			if (savedState != null)
			{
				var arr = (Object[]) savedState;
				if (arr[0] != null)
				{
					base.LoadViewState(arr[0]);
				}
				if (arr[1] != null)
				{
					editedFilterId = (Guid) arr[1];
				}
			}
		}

		#region Filter Definition Grid

		protected void OnFilterDefinitionGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			FilterDefinitionGrid.DataSource = FilterConditions;
		}

		#region Control Item DataBind

		protected void OnLogicalOperatorComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			var comboBox = (RadComboBox)sender;
			var item = (GridDataItem)comboBox.NamingContainer;

			// Raises the grid's Update command for this row, so
			// OnFilterDefinitionGridUpdateCommand copies all three combo selections into the row.
			item.FireCommandEvent("Update", null);
			PersistConditions();
		}

		protected void OnValueTextBoxTextChanged(object sender, EventArgs e)
		{
			var textBox = (RadTextBox)sender;
			var item = (GridDataItem)textBox.NamingContainer;

			// Raises UpdateValue with the typed text; the ItemCommand handler stores it as the
			// row's value.
			item.FireCommandEvent("UpdateValue", textBox.Text);
			PersistConditions();
		}

		protected void OnDateValueComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			var item = ((Control)sender).NamingContainer as GridDataItem;
			if (item != null)
			{
				var comboBox = (RadComboBox)sender;
				string selectedValue = e.Text;
				DateTime newDate = DateTime.Now.Date;
				// When the value is "Specific", the short-circuit leaves newDate as today's date.
				// Otherwise the text is tried as a date; a preset item's expression text does not
				// parse and is stored unchanged. For example, choosing Specific stores today's
				// date as "yyyy-MM-dd" and shows it in the universal "u" format.
				if (e.Value == "Specific" || DateTime.TryParse(e.Text, out newDate))
				{
					comboBox.SelectedItem.Text = newDate.ToString("u");
					selectedValue = newDate.ToString("yyyy-MM-dd");
				}
				item.FireCommandEvent("UpdateValue", selectedValue);
				PersistConditions();
			}
		}

		protected void OnDateValueDatePickerSelectedDateChanged(object sender, SelleZo.Rad.Web.UI.Calendar.SelectedDateChangedEventArgs e)
		{
			var item = ((Control)sender).NamingContainer as GridDataItem;
			if (item != null)
			{
				var dateComboBox = item.FindControl<RadComboBox>("DateValueComboBox");
				var datePicker = item.FindControl<RadDatePicker>("DateValueDatePicker");
				// The Specific item shows the chosen date in short form, while the stored value is
				// always in "yyyy-MM-dd" form.
				dateComboBox.SelectedItem.Text = datePicker.SelectedDate.Value.ToShortDateString();
				item.FireCommandEvent("UpdateValue", datePicker.SelectedDate.Value.ToString("yyyy-MM-dd"));
				PersistConditions();
			}
		}

		protected void OnAddNewConditionLinkButtonClick(object sender, EventArgs e)
		{
			var linkButton = (LinkButton) sender;
			var item = (GridItem) linkButton.NamingContainer;
			// Raises AddNewCondition so the new row is appended by
			// OnFilterDefinitionGridItemCommand.
			item.FireCommandEvent("AddNewCondition", null);
		}

		#endregion

		#region Item Updating

		protected void OnFilterDefinitionGridUpdateCommand(object sender, GridCommandEventArgs e)
		{
			var item = (GridEditableItem)e.Item;
			var dataItem = item.EditManager;

			var conditionId = (Guid)item.GetDataKeyValue("ConditionId");
			var filterCondition = FilterConditions.Single(f => f.ConditionId == conditionId);

			if (filterCondition != null)
			{
				var logicalOperatorComboBox = item.FindControl<RadComboBox>("LogicalOperatorComboBox");
				var fieldComboBox = item.FindControl<RadComboBox>("FieldComboBox");
				var comparisonOperatorComboBox = item.FindControl<RadComboBox>("ComparisonOperatorComboBox");

				// Reads the logical operator, comparison operator and column back from the combos,
				// then takes the column's type from the dashboard's data view so the value editor
				// can switch between date and text input.
				filterCondition.LogicalOperator = (FilterLogicalOperator) Enum.Parse(typeof (FilterLogicalOperator), logicalOperatorComboBox.SelectedValue);
				filterCondition.ComparisonOperator = (ComparisonOperator) Enum.Parse(typeof (ComparisonOperator), comparisonOperatorComboBox.SelectedValue);
				filterCondition.DataColumnId = new Guid(fieldComboBox.SelectedValue);
				filterCondition.DataColumnType = Dashboard.DataView.Columns.Single(dc => dc.Id == filterCondition.DataColumnId).Type;
				// Operators that test for null or empty take no operand, so any earlier value is
				// cleared.
				if (filterCondition.ComparisonOperator == ComparisonOperator.IsEmpty
					|| filterCondition.ComparisonOperator == ComparisonOperator.IsNull
					|| filterCondition.ComparisonOperator == ComparisonOperator.IsNotEmpty
					|| filterCondition.ComparisonOperator == ComparisonOperator.IsNoNull)
				{
					filterCondition.Value = string.Empty;
				}
				PersistConditions();
			}
		}

		#endregion

		#region Item Commands

		protected void OnFilterDefinitionGridItemCommand(object sender, GridCommandEventArgs e)
		{
			if (e.CommandName == "AddNewCondition")
			{
				// A new row defaults to the data view's first column, IsEqualTo, And, and an empty
				// value; the view therefore needs at least one column.
				FilterConditions.Add(new FilterConditionRow
				{
					ConditionId = Guid.NewGuid(),
					LogicalOperator = FilterLogicalOperator.And,
					DataColumnId = Dashboard.DataView.Columns[0].Id,
					ComparisonOperator = ComparisonOperator.IsEqualTo,
					DataColumnType = Dashboard.DataView.Columns.Single(dc => dc.Id == Dashboard.DataView.Columns[0].Id).Type,
					Value = string.Empty
				});
				PersistConditions();
				FilterDefinitionGrid.Rebind();
			}
			else if (e.CommandName == "InsertCondition")
			{
				var newCondition = new FilterConditionRow
				{
					ConditionId = Guid.NewGuid(),
					DataColumnId = Dashboard.DataView.Columns[0].Id,
					ComparisonOperator = ComparisonOperator.IsEqualTo,
					DataColumnType = Dashboard.DataView.Columns[0].Type,
					LogicalOperator = FilterLogicalOperator.And,
					Value = string.Empty
				};
				// Inserts before the row whose command was raised, at that row's item index.
				FilterConditions.Insert(e.Item.ItemIndex, newCondition);
				PersistConditions();
				FilterDefinitionGrid.Rebind();
			}
			else if (e.CommandName == "SaveConditions")
			{
				// Persists only while the edited filter still exists on the dashboard.
				var dashboardFilter = Dashboard.Filters.SingleOrDefault(f => f.Id == editedFilterId);

				if (dashboardFilter != null)
				{
					PersistConditions();
				}
			}
			else if (e.CommandName == "UpdateValue")
			{
				var item = (GridEditableItem) e.Item;
				var conditionId = (Guid) item.GetDataKeyValue("ConditionId");
				// Finds the row by the ConditionId data key, because grid item indexes and row ids
				// are separate values.
				var filterCondition = FilterConditions.Single(f => f.ConditionId == conditionId);

				if (filterCondition != null)
				{
					filterCondition.Value = (string) e.CommandArgument;
				}
				PersistConditions();
				FilterDefinitionGrid.Rebind();
			}
		}

		#endregion

		#region Item Deleting

		protected void OnFilterDefinitionGridDeleteCommand(object sender, GridCommandEventArgs e)
		{
			// Removes the row by its ConditionId key, then rebuilds the filter from the remaining
			// rows.
			var conditionId = (Guid) ((GridEditableItem) (e.Item)).GetDataKeyValue("ConditionId");
			var condition = FilterConditions.Single(c => c.ConditionId == conditionId);
			FilterConditions.Remove(condition);
			PersistConditions();
		}

		#endregion

		#region Item Data Bound

		protected void OnFilterDefinitionGridItemDataBound(object sender, GridItemEventArgs e)
		{
			if (e.Item is GridEditableItem && e.Item.IsInEditMode)
			{
				var item = (GridEditableItem) e.Item;
				var dataItem = (FilterConditionRow)e.Item.DataItem;

				var logicalOperatorComboBox = item["LogicalOperatorColumn"].FindControl<RadComboBox>("LogicalOperatorComboBox");
				// The first row's operator combo is hidden; PersistConditions still uses that
				// row's stored operator for the root filter.
				if (e.Item.ItemIndex == 0)
				{
					logicalOperatorComboBox.Visible = false;
				}
				else
				{
					logicalOperatorComboBox.SelectedValue = dataItem.LogicalOperator.ToString();
				}

				var fieldComboBox = item["FieldColumn"].FindControl<RadComboBox>("FieldComboBox");
				fieldComboBox.SelectedValue = dataItem.DataColumnId.ToString();

				// Binds the comparison operators and value editors, which depend on whether the
				// row's column is a date type.
				ValueColumnItemDataBound(item, dataItem);
			}
		}

		#endregion

		#region Item Created

		protected void OnFilterDefinitionGridItemCreated(object sender, GridItemEventArgs e)
		{
			if (e.Item is GridEditableItem && e.Item.IsInEditMode)
			{
				var item = (GridEditableItem) e.Item;

				// build LogicalOperatorComboBox comboBox contents
				var logicalOperatorComboBox = item["LogicalOperatorColumn"].FindControl<RadComboBox>("LogicalOperatorComboBox");
				logicalOperatorComboBox.Items.Add(new RadComboBoxItem("And", "And"));
				logicalOperatorComboBox.Items.Add(new RadComboBoxItem("Or", "Or"));

				// build FieldComboBox combobox contents
				var fieldComboBox = item["FieldColumn"].FindControl<RadComboBox>("FieldComboBox");
				// Lists the data view's columns ordered by name; the selection is set later by the
				// column's id.
				fieldComboBox.DataSource = Dashboard.DataView.Columns.OrderBy(dc => dc.Name);
				fieldComboBox.DataBind();

				var dateValueComboBox = item["ValueColumn"].FindControl<RadComboBox>("DateValueComboBox");
				item["ValueColumn"].FindControl<RadTextBox>("ValueTextBox");
				var dateValueDateBox = item["ValueColumn"].FindControl<RadDatePicker>("DateValueDatePicker");

				dateValueComboBox.Style.Add("display", "inline-block");
				dateValueDateBox.Style.Add("display", "inline-block");
				// Hides the picker's text input, so the date combo shows the chosen date instead.
				dateValueDateBox.DateInput.Style.Add("display", "none");
			}
		}

		#endregion

		protected void OnFilterDefinitionGridPreRender(object sender, EventArgs e)
		{
			// Sets every editable item back into edit mode and rebinds, so each row renders with
			// the current row data.
			foreach (GridItem item in FilterDefinitionGrid.MasterTableView.Items)
			{
				if (item is GridEditableItem)
				{
					item.Edit = true;
				}
			}
			FilterDefinitionGrid.Rebind();
		}

		protected void OnDataValueValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			args.IsValid = true;

			// Only values wrapped in braces are checked; any other value passes. For example, "{
			// DateAdd(\"Day\" , -30 , Now()) }" is checked as the trimmed inner expression.
			if (args.Value.StartsWith("{") && args.Value.EndsWith("}"))
			{
				var expressionValue = args.Value.Remove(0, 1);
				expressionValue = expressionValue.Remove(expressionValue.Length - 1, 1);

				args.IsValid = ConditionBuilder.CanUseExpressionValue(expressionValue.Trim());

				if (!args.IsValid)
				{
					// Besides failing validation, reports the validator's error message through
					// the IUIService.
					GetService<IUIService>().ShowError(((CustomValidator)source).ErrorMessage);
				}
			}
		}

		#endregion

		private void Initialize()
		{
			// The rows must exist before the rebind, because the grid's NeedDataSource handler
			// binds straight to FilterConditions.
			FilterConditions = FlattenFilterConditions();

			FilterNameLabel.Text = Filter.Name;

			FilterDefinitionGrid.Rebind();
		}

		private void PersistConditions()
		{
			// Rebuilds from scratch: the existing conditions and child filters are dropped, and
			// the structure comes only from the rows.
			Filter.Conditions.Clear();
			Filter.ChildFilters.Clear();

			if (FilterConditions.Count > 0)
			{
				var filter = Filter;
				// The root filter takes the first row's operator. Each later row whose operator
				// differs from the current filter's starts a child filter nested under it. For
				// example, rows A And, B And, C Or, D And give root And{A,B}, then a child Or{C},
				// then a grandchild And{D}.
				filter.LogicalOperator = FilterConditions[0].LogicalOperator;

				for (var i = 0; i < FilterConditions.Count; i++)
				{
					if (filter.LogicalOperator != FilterConditions[i].LogicalOperator)
					{
						var childFilter = new Filter { LogicalOperator = FilterConditions[i].LogicalOperator };
						filter.ChildFilters.Add(childFilter);
						filter = childFilter;
					}

					filter.Conditions.Add(new Condition
					{
						Operator = FilterConditions[i].ComparisonOperator,
						Value = FilterConditions[i].Value,
						DataColumnReference = new DataColumnReference(FilterConditions[i].DataColumnId)
					});
				}
			}
		}

		private void OnDataColumnsDeleted(IList<WorkflowElement> e)
		{
			// Casts each deleted element to DataColumn and checks its id against the column id of
			// every row.
			var deleted = FilterConditions.Any(c => e.Cast<DataColumn>().Select(dc => dc.Id).Contains(c.DataColumnId));
			if (deleted)
			{
				// Throws while any condition row still references one of the deleted columns.
				throw new DataColumnReferencedException("The column being deleted is currently in use");
			}
		}

		private void ValueColumnItemDataBound(GridEditableItem item, FilterConditionRow row)
		{
			// build the comparison operator comboBox content
			bool isDateType = TypeUtil.IsDateType(Data.DbTypeConvertor.ToType(row.DataColumnType));

			var operatorText = item["ComparisonOperatorColumn"].FindControl<RadComboBox>("ComparisonOperatorComboBox");
			var filteredOperators = FilteredComparisonOperators(row);
			operatorText.DataSource = filteredOperators;
			operatorText.DataBind();
			// A stored operator that the column type does not offer, such as Contains on a date
			// column, falls back to the first listed operator.
			if (filteredOperators.Select(d => d.Value).Any(d => d == row.ComparisonOperator))
			{
				operatorText.SelectedValue = row.ComparisonOperator.ToString();
			}
			else
			{
				operatorText.SelectedIndex = 0;
			}

			var dateValueComboBox = item["ValueColumn"].FindControl<RadComboBox>("DateValueComboBox");
			var textBox = item["ValueColumn"].FindControl<RadTextBox>("ValueTextBox");
			var dateValueDateBox = item["ValueColumn"].FindControl<RadDatePicker>("DateValueDatePicker");
			var valueStateHidden = item["ValueColumn"].FindControl<HiddenField>("ValueStateHidden");

			//Adding dateCombobox Elements
			dateValueComboBox.Items.Clear();
			dateValueComboBox.Items.Add(new RadComboBoxItem(DateTimeConditionMinus30DaysText, DateTimeConditionMinus30DaysValue));
			dateValueComboBox.Items.Add(new RadComboBoxItem(DateTimeConditionMinus60DaysText, DateTimeConditionMinus60DaysValue));
			dateValueComboBox.Items.Add(new RadComboBoxItem(DateTimeConditionMinus90DaysText, DateTimeConditionMinus90DaysValue));
			dateValueComboBox.Items.Add(new RadComboBoxItem("Specific", "Specific"));

			dateValueComboBox.Items[0].FindControl<Label>("DateValueLabel").Text = DateTimeConditionMinus30DaysValue;
			dateValueComboBox.Items[1].FindControl<Label>("DateValueLabel").Text = DateTimeConditionMinus60DaysValue;
			dateValueComboBox.Items[2].FindControl<Label>("DateValueLabel").Text = DateTimeConditionMinus90DaysValue;
			dateValueComboBox.Items[3].FindControl<Label>("DateValueLabel").Text = "Specific";

			// Operators with no operand hide all three value editors.
			if (row.ComparisonOperator == ComparisonOperator.IsEmpty
				|| row.ComparisonOperator == ComparisonOperator.IsNull
				|| row.ComparisonOperator == ComparisonOperator.IsNotEmpty
				|| row.ComparisonOperator == ComparisonOperator.IsNoNull)
			{
				textBox.Visible = false;
				dateValueComboBox.Visible = false;
				dateValueDateBox.Visible = false;
			}
			else
			{
				if (isDateType)
				{
					dateValueComboBox.Visible = true;
					dateValueDateBox.Visible = false;
					textBox.Visible = false;

					// Row values are compared with the expression texts, because those texts are
					// what date preset selections store.
					if (row.Value == DateTimeConditionMinus30DaysText)
					{
						dateValueComboBox.SelectedIndex = 0;
					}
					else if (row.Value == DateTimeConditionMinus60DaysText)
					{
						dateValueComboBox.SelectedIndex = 1;
					}
					else if (row.Value == DateTimeConditionMinus90DaysText)
					{
						dateValueComboBox.SelectedIndex = 2;
					}
					else
					{
						DateTime newDate;
						// A parseable date selects Specific, shows the date as that item's text,
						// and preloads the picker.
						if (DateTime.TryParse(row.Value, out newDate))
						{
							dateValueComboBox.SelectedIndex = 3;
							dateValueComboBox.Items[3].Text = newDate.ToShortDateString();
							dateValueDateBox.SelectedDate = newDate;
						}
						else
						{
							// Any other value, such as an unrecognised expression, is added as a
							// fifth item and selected, so it stays visible and is not changed.
							var value = row.Value ?? string.Empty;
							var newItem = new RadComboBoxItem(value, value);
							dateValueComboBox.Items.Add(newItem);
							newItem.FindControl<Label>("DateValueLabel").Text = row.Value;
							newItem.Selected = true;
						}
					}
					valueStateHidden.Value = "Date";

					// The picker appears only when Specific, index 3, is selected.
					if (dateValueComboBox.SelectedIndex == 3)
					{
						dateValueDateBox.Visible = true;
					}
					else
					{
						dateValueDateBox.Visible = false;
					}
				}
				else
				{
					dateValueComboBox.Visible = false;
					dateValueDateBox.Visible = false;
					textBox.Visible = true;
					textBox.Text = row.Value;
					valueStateHidden.Value = "String";
				}
			}
		}

		private List<FilterConditionRow> FlattenFilterConditions()
		{
			var filters = new List<Filter>();
			var conditions = new List<FilterConditionRow>();

			// Visits the filter tree depth-first with a stack, so child filters are visited in
			// reverse of their list order. Each condition then becomes a row that carries its own
			// filter's logical operator.
			var stack = new Stack<Filter>();
			stack.Push(Filter);
			while (stack.Count > 0)
			{
				var filter = stack.Pop();
				filters.Add(filter);

				foreach (var childFilter in filter.ChildFilters)
				{
					stack.Push(childFilter);
				}
			}

			foreach (var filter in filters)
			{
				foreach (var condition in filter.Conditions)
				{
					conditions.Add(new FilterConditionRow
					{
						LogicalOperator = filter.LogicalOperator,
						DataColumnId = condition.DataColumnReference.ToId,
						DataColumnType = condition.DataColumnReference.DataColumn.Type,
						Value = condition.Value != null ? condition.Value.ToString() : string.Empty,
						ComparisonOperator = condition.Operator,
						ConditionId = Guid.NewGuid()
					});
				}
			}

			return conditions;
		}

		private void OnFilterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Keeps the name label in step when the edited filter is renamed elsewhere.
			if (e.PropertyName == "Name")
			{
				FilterNameLabel.Text = Filter.Name;
			}
		}

		private IList<KeyValuePair<string, ComparisonOperator>> FilteredComparisonOperators(FilterConditionRow row)
		{
			bool isDateType = TypeUtil.IsDateType(Data.DbTypeConvertor.ToType(row.DataColumnType));
			// Takes the enum's standard values from its TypeConverter, which this loop reads as
			// pairs of display text and operator.
			var comparisonOperators = System.ComponentModel.TypeDescriptor.GetConverter(typeof(ComparisonOperator)).GetStandardValues();
			IList<KeyValuePair<string, ComparisonOperator>> result = new List<KeyValuePair<string, ComparisonOperator>>();

			foreach (KeyValuePair<string, ComparisonOperator> op in comparisonOperators)
			{
				// comparing two data columns is not offered
				if (op.Value == ComparisonOperator.IsEqualToOtherColumn
					|| op.Value == ComparisonOperator.IsGreaterThenOtherColumn)
				{
					continue;
				}
				// Date columns drop the text operators and the empty tests, while every other type
				// keeps all operators that are not column-to-column comparisons.
				if (isDateType
					&& op.Value != ComparisonOperator.Contains
					&& op.Value != ComparisonOperator.DoesNotContain
					&& op.Value != ComparisonOperator.StartsWith
					&& op.Value != ComparisonOperator.EndsWith
					&& op.Value != ComparisonOperator.IsEmpty
					&& op.Value != ComparisonOperator.IsNotEmpty
					)
				{
					result.Add(op);
				}
				else if (!isDateType)
				{
					result.Add(op);
				}
			}
			return result;
		}
	}
}
