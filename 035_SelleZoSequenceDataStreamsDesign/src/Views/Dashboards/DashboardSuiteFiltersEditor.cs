/*
 * Edits a data stream's dashboard filters in a grid where rows can be added, reordered, deleted
 * and edited. The working list of rows lives in view state and is first built from the stream's
 * filters sorted by Order. Each handler first copies the grid's editors back into that list, then
 * changes the list and rebinds the grid. Each row carries its filter properties serialized in a
 * hidden field, which a modal dialog rewrites before posting back. UpdateFilters then replaces the
 * component's filters with the list, numbering Order by position.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
	public class DashboardSuiteFiltersEditor : ComponentDesignerWizardView<DataStream>
	{
		/// <summary>
		/// Doubled braces survive string.Format as literal braces, giving a client focus handler
		/// that calls selectItem with the row index.
		/// </summary>
		private const string SelectItemOnFocus = "function (sender, args) {{ return selectItem(\"{0}\"); }}";
		private WizardForm wizardForm;

		protected Label FiltersDescription;
		protected RadGrid FiltersGrid;
		protected CustomValidator UniqueFilterValidator;
		protected Button UpButton;
		protected Button DownButton;
		protected Button DeleteButton;
		protected ListView FilterTypeListView;
		protected Button AddButton;

		#region Property

		public override WizardForm Wizard => WizardForm;

		/// <summary>
		/// The three filter types offered in the add list, each with a display name and the type
		/// description that new rows are created from.
		/// </summary>
		private FilterTypeListDataItemCollection FilterTypeListDataSource { get; } = GetFilterTypeListDataSource();

		protected WizardForm WizardForm
		{
			get
			{
				if (wizardForm == null)
				{
					wizardForm = GetWizardForm(this);
				}
				return wizardForm;
			}
		}

		/// <summary>
		/// Kept under one view-state key, so edits, insertions and moves survive postbacks. Within
		/// a request every handler mutates this same list, and the grid binds to it.
		/// </summary>
		private List<DashboardFilterGridItem> FiltersGridItems
		{
			get
			{
				var dataStreamRuntime = Host.GetService<IDataStreamRuntime>();
				var value = ViewState.Get<List<DashboardFilterGridItem>>("FiltersGridItems");
				if (value == null)
				{
					var filters = (Host.RootComponent as DataStream).DashboardFilters
						.OrderBy(m => m.Order)
						.ToList();
					value = filters
						.Select(m => new DashboardFilterGridItem(m, dataStreamRuntime))
						.ToList();
					ViewState.Set("FiltersGridItems", value);
				}
				return value;
			}
		}

		#endregion

		#region Handlers

		/// <summary>
		/// Copies the grid's edits into the list and binds the grid if that has not yet happened.
		/// It then rebuilds the component's filters from the list, with names and labels trimmed.
		/// Returns true on every path that completes.
		/// </summary>
		internal bool UpdateFilters()
		{
			var dataStreamRuntime = Host.GetService<IDataStreamRuntime>();

			//extract edited items values before updating items
			ExtractEditedItems(FiltersGrid);

			//apply changes to data source
			InitializeDataSource(FiltersGrid, true);

			//update filters
			Component.DashboardFilters.Clear();
			foreach (DashboardFilterGridItem item in FiltersGridItems)
			{
				item.Name = item.Name.Trim();
				item.Label = item.Label.Trim();
				var filter = item.GetDashboardFilter(dataStreamRuntime);
				// Order is the item's list position, so the third row gets 2.
				filter.Order = FiltersGridItems.IndexOf(item);
				Component.DashboardFilters.Add(filter);
			}

			return true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			FilterTypeListView.DataSource = FilterTypeListDataSource;
			FilterTypeListView.DataBind();

			// InitializeDataSource binds only while Initialized is unset, so a bind already done
			// in this request is not repeated.
			InitializeGrid(FiltersGrid);
			InitializeDataSource(FiltersGrid, true);

			FiltersDescription.Text = DesignRs.FiltersDescription;

			DeleteButton.ToolTip = DesignRs.DeleteFilter;
			UpButton.ToolTip = DesignRs.MoveFilterUp;
			DownButton.ToolTip = DesignRs.MoveFilterDown;
			// Up, down and delete are usable only when the grid shows at least one row.
			DownButton.Enabled = DeleteButton.Enabled = UpButton.Enabled = FiltersGrid.Items.Count > 0;

			Page.ClientScript.RegisterClientScriptInclude("dashboardFilterEditorjs", UrlUtility.GetFingerprint("~/Web/UI/Analytics/Resources/JavaScript/dashboard.filters.wizard.min.js"));
			DesignUtils.RegisterStyleSheet(Page, "dashboardFiltersEditorcss", "~/Web/UI/Analytics/Resources/Styles/FiltersWizard.css");
		}

		protected void OnFiltersGridItemDataBound(object sender, GridItemEventArgs e)
		{
			// Header, footer and rows without a filter item are skipped.
			if (!(e.Item is GridDataItem item) || !(e.Item.DataItem is DashboardFilterGridItem filter))
			{
				return;
			}
			// The zero-based row index is passed to the focus script and shown as a one-based
			// order, so index 2 displays 3.
			var itemIndex = item.ItemIndex;

			Label orderLabel = item.FindControl<Label>("OrderLabel");
			Label typeLabel = item.FindControl<Label>("TypeLabel");
			RadTextBox nameEditor = item.FindControl<RadTextBox>("NameTextBox");
			RadTextBox aliasEditor = item.FindControl<RadTextBox>("AliasTextBox");
			RadNumericTextBox filterWidthEditor = item.FindControl<RadNumericTextBox>("FilterWidthTextBox");

			RequiredFieldValidator nameValidator = item.FindControl<RequiredFieldValidator>("NameValidator");
			RequiredFieldValidator labelValidator = item.FindControl<RequiredFieldValidator>("LabelValidator");
			// list implementation
			nameEditor.ClientEvents.OnFocus =
			aliasEditor.ClientEvents.OnFocus =
			filterWidthEditor.ClientEvents.OnFocus = string.Format(SelectItemOnFocus, itemIndex);
			nameEditor.Text = filter.Name;
			aliasEditor.Text = filter.Label;
			filterWidthEditor.Text = filter.Width.ToString();
			orderLabel.Text = (itemIndex + 1).ToString();
			// validators messages
			nameValidator.ErrorMessage = string.IsNullOrWhiteSpace(nameEditor.Text) ? string.Format(DesignRs.ValFilterNameRequired, "Row " + item.ItemIndex) : string.Format(DesignRs.ValFilterNameRequired, nameEditor.Text);
			// When the text is blank, the message names the row by its zero-based index; otherwise
			// it quotes the entered text.
			labelValidator.ErrorMessage = string.IsNullOrWhiteSpace(aliasEditor.Text) ? string.Format(DesignRs.ValFilterLabelRequired, "Row " + item.ItemIndex) : string.Format(DesignRs.ValFilterLabelRequired, aliasEditor.Text);
			// command button
			HiddenField propertiesObjectHiddenField = item.FindControl<HiddenField>("PropertiesObjectHiddenField");
			Button propertiesButton = item.FindControl<Button>("PropertiesButton");
			
			// Set the properties values.
			var properties = DashboardFilterPropertiesSerializer.CreateFilterPropertyOptions(filter);
			typeLabel.Text = properties.PropertiesAdapter?.CategoryDisplayText;
			// This serialized value is what ExtractEditedItems and OnPropertiesObjectValueChanged
			// later deserialize for the row.
			propertiesObjectHiddenField.Value = DashboardFilterPropertiesSerializer.SerializeConverter(properties);
			AssignPropertiesModalScript(item, properties);
		}

		/// <summary>
		/// Whenever the grid asks for data, for example on Rebind, it is handed the view-state
		/// list.
		/// </summary>
		protected void OnFiltersGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			FiltersGrid.DataSource = FiltersGridItems;
		}

		/// <summary>
		/// Raised after the dialog callback rewrites a row's hidden field. The field's naming
		/// container identifies the row, and its ItemIndex selects the list item whose adapter
		/// takes the deserialized properties.
		/// </summary>
		protected void OnPropertiesObjectValueChanged(object sender, EventArgs e)
		{
			System.Web.UI.Control control = (sender as HiddenField).NamingContainer;
			if (control == null)
				return;

			if (!(control is GridDataItem dataItem))
				return;

			HiddenField propertiesObjectHiddenField = dataItem.FindControl<HiddenField>("PropertiesObjectHiddenField");
			var objectValue = DashboardFilterPropertiesSerializer.DeserializeConverter(propertiesObjectHiddenField.Value);
			FiltersGridItems[dataItem.ItemIndex].PropertiesAdapter.GetPropertiesFromAdapter(objectValue?.PropertiesAdapter);
		}

		protected void OnUniqueFilterValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			var validator = (CustomValidator)source;
			ExtractEditedItems(FiltersGrid);

			// Names are grouped exactly, case-sensitive and untrimmed, so two "Date1" rows fail
			// while "Date1" and "date1" pass.
			var isValid = !FiltersGridItems.GroupBy(x => x.Name).Any(g => g.Count() > 1);
			if (!isValid)
				validator.ErrorMessage = DesignRs.ValUniqueFilterName;

			args.IsValid = isValid;
		}

		protected void OnFilterTypeItemDataBound(object sender, ListViewItemEventArgs e)
		{
			if (e.Item.ItemType == ListViewItemType.DataItem)
			{
				// The hidden field keeps the type description that OnFilterTypeListBoxItemClick
				// reads to create the new filter.
				var listBoxItem = (FilterTypeListItem)(e.Item as ListViewDataItem).DataItem;
				var listBoxValue = e.Item.FindControl<LinkButton>("FilterTypeListBoxItem");
				var listBoxDescription = e.Item.FindControl<HiddenField>("FilterTypeListBoxItemDescription");
				listBoxValue.Text = listBoxItem.Name;
				listBoxDescription.Value = listBoxItem.TypeDescription;
			}
		}

		protected void UpButtonClick(object sender, EventArgs e)
		{
			ReorderItem(FiltersGrid, -1);
		}

		protected void DownButtonClick(object sender, EventArgs e)
		{
			ReorderItem(FiltersGrid, 1);
		}

		/// <summary>
		/// Removes the first selected row, then keeps a selection. Deleting the last of three rows
		/// (index 2) selects index 1. Deleting index 0 selects index 0, which is now the former
		/// second row.
		/// </summary>
		protected void DeleteButtonClick(object sender, EventArgs e)
		{
			if (FiltersGrid.SelectedIndexes.Count > 0)
			{
				//extract edited items values before deleting items
				var selectedItems = FiltersGrid.MasterTableView.GetSelectedItems();
				// Edits are copied while row indexes still match list positions, before the
				// removal shifts them.
				ExtractEditedItems(FiltersGrid);

				//remove the selected filter from FiltersGridItems
				FiltersGridItems.Remove(FiltersGridItems[selectedItems[0].ItemIndex]);

				FiltersGrid.Rebind();

				if (FiltersGridItems.Count == 0)
				{
					FiltersGrid.SelectedIndexes.Clear();
				}
				else
				{
					if (selectedItems[0].ItemIndex == FiltersGridItems.Count)
					{
						FiltersGrid.SelectedIndexes.Clear();
						FiltersGrid.SelectedIndexes.Add(selectedItems[0].ItemIndex - 1);
					}
					else if ((((FiltersGridItems.Count - 1) >= selectedItems[0].ItemIndex)))
					{
						FiltersGrid.SelectedIndexes.Clear();
						FiltersGrid.SelectedIndexes.Add(selectedItems[0].ItemIndex);
					}
					else
					{
						if (FiltersGridItems.Count > 0)
						{
							FiltersGrid.SelectedIndexes.Add(0);
						}
					}
				}
			}
		}

		/// <summary>
		/// The new filter is inserted after the selected row, or at the end when nothing is
		/// selected, so a selection at index 1 inserts at 2. Its name comes from
		/// SetDefaultItemName: with "Date1" and "Date3" present, a Date filter is named "Date4".
		/// </summary>
		protected void OnFilterTypeListBoxItemClick(object sender, EventArgs e)
		{
			var runtime = Host.GetService<IDataStreamRuntime>();
			var typeDescription = (sender as LinkButton).FindControl<HiddenField>("FilterTypeListBoxItemDescription");
			var selectedIndex = FiltersGrid.Items.Count;

			if (FiltersGrid.SelectedIndexes.Count > 0)
			{
				var selectedItems = FiltersGrid.MasterTableView.GetSelectedItems();
				selectedIndex = selectedItems[0].ItemIndex + 1;
			}

			//extract edited items values before adding a new item
			ExtractEditedItems(FiltersGrid);
			//add new micro filter to FiltersGridItems
			var newFilter = new DashboardFilterGridItem(SetDefaultItemName(typeDescription.Value), typeDescription.Value, runtime);
			FiltersGridItems.Insert(selectedIndex, newFilter);
			// Every row is put in edit mode so that each one renders its editors after the rebind.
			SetEditIndexes(FiltersGrid);
			FiltersGrid.Rebind();
			FiltersGrid.SelectedIndexes.Add(selectedIndex);
		}

		#endregion

		private void InitializeGrid(RadGrid grid)
		{
			grid.MasterTableView.NoMasterRecordsText = DesignRs.DashboardFiltersNoMasterRecordsText;
			grid.MasterTableView.GetColumn("OrderColumn").HeaderText = DesignRs.OrderColumnHeaderText;
			grid.MasterTableView.GetColumn("TypeColumn").HeaderText = DesignRs.TypeColumnHeaderText;
			grid.MasterTableView.GetColumn("NameColumn").HeaderText = DesignRs.NameColumnHeaderText;
			grid.MasterTableView.GetColumn("LabelColumn").HeaderText = DesignRs.LabelColumnHeaderText;
			grid.MasterTableView.GetColumn("FilterWidthColumn").HeaderText = DesignRs.FilterWidthColumnHeaderText;
			grid.MasterTableView.GetColumn("PropertiesColumn").HeaderText = DesignRs.PropertiesColumnHeaderText;
		}

		/// <summary>
		/// Moves the first selected row one place, down for 1 and up for -1. A move past either end
		/// is refused. After a move the selection follows the item. The direction attribute is
		/// written even when no move happened.
		/// </summary>
		private void ReorderItem(RadGrid grid, int direction)
		{
			//extract selected items
			var selectedItems = grid.MasterTableView.GetSelectedItems();
			if (selectedItems.Length > 0)
			{
				var selectedIndex = selectedItems[0].ItemIndex;
				var moveIsValid = direction == 1 ? selectedItems[0].ItemIndex < FiltersGridItems.Count - 1 : selectedItems[0].ItemIndex > 0;
				if (FiltersGridItems.Count > 0 && moveIsValid)
				{
					ExtractEditedItems(grid);

					// The item is removed by reference and reinserted at the neighbouring index.
					// For example, in [A,B,C] moving B down gives [A,C] and then [A,C,B].
					var gridItemValuesCopy = FiltersGridItems[selectedIndex];
					if (direction == 1)
					{
						FiltersGridItems.Remove(gridItemValuesCopy);
						FiltersGridItems.Insert(selectedIndex + 1, gridItemValuesCopy);
					}
					else
					{
						FiltersGridItems.Remove(gridItemValuesCopy);
						FiltersGridItems.Insert(selectedIndex - 1, gridItemValuesCopy);
					}

					SetEditIndexes(grid);

					grid.Rebind();
					grid.SelectedIndexes.Clear();
					grid.SelectedIndexes.Add(((direction == 1) ? selectedIndex + 1 : selectedIndex - 1));
				}
				//registers javascript to direction different values accordingly to arrow pressed
				grid.Attributes.Add("data-movedItemDirection", direction.ToString());
			}
		}

		/// <summary>
		/// Builds the row's properties dialog, titled from the adapter and given an 800x600 size
		/// for combo adapters. The dialog's result goes into the row's hidden field through
		/// ClientValueControl and the callback.
		/// </summary>
		private void AssignPropertiesModalScript(GridDataItem gridItem, FilterProperties filterProperty)
		{
			Button propertiesButton = gridItem.FindControl<Button>("PropertiesButton");
			HiddenField propertiesObjectHiddenField = gridItem.FindControl<HiddenField>("PropertiesObjectHiddenField");

			var propertiesOptions = new FilterPropertiesWizardOptions(this);
			// Set up option dialog to show.
			// based on the Title property of the PropertiesAdapter object
			propertiesOptions.PageTitle = propertiesOptions.WizardTitle = $"{filterProperty.PropertiesAdapter.Title}";
			propertiesOptions.DataStreamId = (Host.RootComponent as DataStream).Id;
			propertiesOptions.CancelPostBack = true;
			propertiesOptions.ClientValueControl = propertiesObjectHiddenField.ClientID;

			if (filterProperty.PropertiesAdapter is ComboDashboardFilterPropertiesAdapter)
			{
				propertiesOptions.Height = 600;
				propertiesOptions.Width = 800;
			}

			// Set up the callback to load the property values from the
			// serialized data stored in the HiddenField component.
			propertiesOptions.ClientCallback = @"
                        function(value)
                        {
                            if (value != undefined)
                            {
                                var hiddenField = document.getElementById('" + propertiesObjectHiddenField.ClientID + @"');
                                hiddenField.value = value;
                                __doPostBack('" + propertiesObjectHiddenField.ClientID + @"','');
                            }
                        }";
			// The callback stores the dialog's returned value in the hidden field and posts back
			// with that field as the target, so the server can read the new value.
			propertiesButton.OnClientClick = UIExtensions.GetShowModalDialogReference(System.Web.UI.ScriptManager.GetCurrent(this.Page), propertiesOptions);

		}

		/// <summary>
		/// Copies each data row's editors into the list item at the same index, so row indexes must
		/// match list positions. A blank name or label is replaced with the next default name for
		/// the row's property category. A blank width falls back to 220, and a width that is not an
		/// integer makes int.Parse throw.
		/// </summary>
		private void ExtractEditedItems(RadGrid grid)
		{
			foreach (var item in grid.MasterTableView.Items)
			{
				var gridItem = item as GridDataItem;
				if (gridItem != null)
				{
					RadTextBox nameEditor = gridItem.FindControl<RadTextBox>("NameTextBox");
					RadTextBox aliasEditor = gridItem.FindControl<RadTextBox>("AliasTextBox");
					RadNumericTextBox filterWidthEditor = gridItem.FindControl<RadNumericTextBox>("FilterWidthTextBox");

					HiddenField propertiesObjectHiddenField = gridItem.FindControl<HiddenField>("PropertiesObjectHiddenField");
					var propertiesObject = DashboardFilterPropertiesSerializer.DeserializeConverter(propertiesObjectHiddenField.Value);

					FiltersGridItems[gridItem.ItemIndex].Name = string.IsNullOrWhiteSpace(nameEditor.Text) ? SetDefaultItemName(propertiesObject.PropertiesAdapter.Category) : nameEditor.Text;
					FiltersGridItems[gridItem.ItemIndex].Label = string.IsNullOrWhiteSpace(aliasEditor.Text) ? SetDefaultItemName(propertiesObject.PropertiesAdapter.Category) : aliasEditor.Text;
					FiltersGridItems[gridItem.ItemIndex].Width = !string.IsNullOrWhiteSpace(filterWidthEditor.Text) ? int.Parse(filterWidthEditor.Text) : 220;
				}
			}
		}

		/// <summary>
		/// Runs once per Initialized flag; with bindData false it only assigns the data source.
		/// </summary>
		private void InitializeDataSource(RadGrid grid, bool bindData)
		{
			if (!Initialized)
			{
				grid.DataSource = FiltersGridItems;
				if (bindData)
				{
					grid.DataBind();
				}

				Initialized = true;
			}
		}

		private void SetEditIndexes(RadGrid grid)
		{
			// Clearing first prevents stale indexes from surviving after rows are removed.
			grid.EditIndexes.Clear();
			for (var i = 0; i < FiltersGridItems.Count; i++)
			{
				grid.EditIndexes.Add(i);
			}
		}

		#region Utility Methods

		/// <summary>
		/// Takes the names that start with the type name, ignoring case, and finds their largest
		/// numeric suffix. For "Date", the names "Date", "Date2" and "DateX" give a maximum of 2
		/// and return "Date3". With no matches it returns "Date1".
		/// </summary>
		private string SetDefaultItemName(string filterTypeName)
		{
			var maxValueFilterType = 0;
			var filtersByType = FiltersGridItems.Where(i => !string.IsNullOrEmpty(i.Name) && i.Name.StartsWith(filterTypeName, StringComparison.OrdinalIgnoreCase));
			if (filtersByType != null && filtersByType.Count() > 0)
				maxValueFilterType = filtersByType.Max(f => GetFilterItemNumber(f.Name, filterTypeName));
			return filterTypeName + (maxValueFilterType + 1).ToString();
		}

		/// <summary>
		/// Parses whatever follows the prefix. A suffix that is empty or not a number, as in "Date"
		/// or "DateX", counts as 0.
		/// </summary>
		private static int GetFilterItemNumber(string filterName, string filterTypeName)
		{
			if (!int.TryParse(filterName.Substring(filterTypeName.Length), out var number))
				return 0;
			return number;
		}

		/// <summary>
		/// Recurses up the Parent links until it meets a WizardForm, and returns null if none is
		/// found.
		/// </summary>
		private WizardForm GetWizardForm(System.Web.UI.Control control)
		{
			if (control is WizardForm)
				return control as WizardForm;

			if (control.Parent == null)
				return null;

			return GetWizardForm(control.Parent);
		}

		private static FilterTypeListDataItemCollection GetFilterTypeListDataSource()
		{
			return new FilterTypeListDataItemCollection() { { "Combo Box", "ComboBox" }, { "Date", "Date" }, { "Number", "Number" } };
		}
		#endregion
	}
}
