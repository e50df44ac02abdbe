/*
 * Edits a named, ordered list of workflow stages, each row having a name and a percentage, in a
 * grid that keeps every row in edit mode, then saves the list as a system definition object. The
 * set and a working copy of its items live in ViewState, so changes survive postbacks until Save
 * writes the working list back into the set and adds or updates it according to IsNew. Every
 * action that changes the list first reads typed values out of the grid, then changes Items, then
 * rebinds. The set name is checked by validators for being present, free of special characters and
 * unique, ignoring case.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Validation;

namespace SelleZo.Sequence.Design.Web.UI
{
	using Rs = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsAlerts;

	public partial class WorkflowStageSetItemsEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
	{
		public override Guid SystemTableId
		{
			get { return WorkflowStageItemSetManager.TableDataSourceGuid; }
		}

		public string SetNameLabelText
		{
			get { return setNameLabelText; }
			set { setNameLabelText = value; }
		}

		public string NameHeaderColumn
		{
			get { return nameHeaderColumn; }
			set { nameHeaderColumn = value; }
		}

		/// <summary>
		/// The header of the stages' description column, where the grid has one (the studio's stage pages set it).
		/// </summary>
		public string DescriptionHeaderColumn
		{
			get { return descriptionHeaderColumn; }
			set { descriptionHeaderColumn = value; }
		}

		public string PercentageHeaderColumn
		{
			get { return percentageHeaderColumn; }
			set { percentageHeaderColumn = value; }
		}

		public string AddOptionButtonText
		{
			get { return addOptionButtonText; }
			set { addOptionButtonText = value; }
		}

		public WorkflowStageItemSet WorkflowStageItemSet
		{
			get
			{
				// Stored in ViewState. When nothing is stored and IsNew is true, an empty set is
				// created and stored on first read; when IsNew is false and nothing was assigned,
				// the result is null.
				var result = ViewState.Get<WorkflowStageItemSet>("WorkflowStageItemSet");

				if (result == null && IsNew)
				{
					result = new WorkflowStageItemSet();
					WorkflowStageItemSet = result;
				}

				return result;
			}
			set
			{
				// Assigning also puts every row of the working list into edit mode. If Items has
				// not been read yet, that step copies the assigned set's items into it.
				ViewState.Set<WorkflowStageItemSet>("WorkflowStageItemSet", value);
				SetEditIndexes();
			}
		}

		public bool Ltr
		{
			// Defaults to left-to-right when never set; OnPreRender turns it into the grid's text
			// direction.
			get { return ViewState.Get("Ltr", true); }
			set { ViewState.Set<string>("Ltr", value); }
		}

		public bool IsNew
		{
			// False unless set. It chooses between add and update in Save and between the two
			// uniqueness checks.
			get { return ViewState.Get<bool>("IsNew"); }
			set { ViewState.Set<string>("IsNew", value); }
		}

		private bool Initialized
		{
			// Guards the one-time copy of the stored name into the name box, so later renders keep
			// what the user typed.
			get { return ViewState.Get("initialized", false); }
			set { ViewState.Set<bool>("initialized", value); }
		}

		private System.Collections.Generic.List<WorkflowStageItem> Items
		{
			get
			{
				// The working list, copied from the set on first access and then kept in
				// ViewState. Grid edits change this list, and the set only changes when Save runs.
				var result = ViewState.Get<System.Collections.Generic.List<WorkflowStageItem>>("WorkflowStages");
				if (result == null)
				{
					result = WorkflowStageItemSet.Items.ToList();
					ViewState.Set<System.Collections.Generic.List<WorkflowStageItem>>("WorkflowStages", result);
				}
				return result;
			}
		}

		protected override ITextControl ControlToValidateForSpecialCharacters
		{
			get { return SetNameTextBox; }
		}

		/// <summary>
		/// Default stage names are this prefix plus a number; the length is used to strip the
		/// prefix when the number is read back.
		/// </summary>
		private static readonly string stageSetItemPrefix = "Stage";
		private static readonly int stageSetItemPrefixLength = stageSetItemPrefix.Length;

		internal void Save()
		{
			// Returns without saving when validation failed.
			if (!Page.IsValid) return;

			// Typed values go into Items first; otherwise the latest grid edits would be lost.
			ExtractEditedItems();

			// The set's items are replaced by the working list, in its order.
			WorkflowStageItemSet.Items.Clear();

			foreach (WorkflowStageItem item in Items)
			{
				WorkflowStageItemSet.Items.Add(item);
			}

			WorkflowStageItemSet.Name = SetNameTextBox.Text;

			ISystemDefinitionObject systemTable = WorkflowStageItemSetManager.ConvertStageItemSetToSystemDefinitionObject(WorkflowStageItemSet);
			// IsNew decides between adding and updating the converted object.
			if (IsNew)
			{
				AddSystemDefinitionObject(systemTable);
			}
			else
			{
				UpdateSystemDefinitionObject(systemTable);
			}
		}

		private string setNameLabelText = "Name";
		private string nameHeaderColumn = "Name";
		private string percentageHeaderColumn = "Percentage";
		private string descriptionHeaderColumn;
		private string addOptionButtonText = "Add Stage";

		protected override void OnPreRender(EventArgs e)
		{
			ItemsGrid.MasterTableView.Dir = Ltr ? GridTableTextDirection.LTR : GridTableTextDirection.RTL;
			ItemsGrid.MasterTableView.Columns[0].HeaderText = nameHeaderColumn;
			ItemsGrid.MasterTableView.Columns[1].HeaderText = percentageHeaderColumn;
			// A grid without a Description column gives null here, and the header changes only
			// when DescriptionHeaderColumn was set.
			var descriptionColumn = ItemsGrid.MasterTableView.Columns.FindByUniqueNameSafe("Description");
			if (descriptionColumn != null && descriptionHeaderColumn != null)
			{
				descriptionColumn.HeaderText = descriptionHeaderColumn;
			}
			AddOptionButton.Text = addOptionButtonText;

			SetNameLabel.Text = setNameLabelText;

			DeleteButton.ToolTip = DesignRs.DeleteStage;
			UpButton.ToolTip = DesignRs.MoveStageUp;
			DownButton.ToolTip = DesignRs.MoveStageDown;

			SpecialCharactersErrorMessage = Rs.NameSpecialCharacter2;
			SetNameRequired.ErrorMessage = Rs.NameEmpty;
			SetNameUnique.ErrorMessage = Rs.NameUnique;

			// Rebinds on every render so the grid matches Items after any add, delete or move in
			// this request. On a postback the typed values are read back first, so a save refused
			// as invalid keeps them.
			if (IsPostBack)
			{
				ExtractEditedItems();
			}
			ItemsGrid.Rebind();

			base.OnPreRender(e);

			if (!IsPostBack)
			{
				// On first load only, defines the client function selectItem(index), which clears
				// the grid's selection and selects the row at that index; each row's focus
				// handlers call it.
				StringBuilder setSelectedIndex = new StringBuilder();
				setSelectedIndex.Append("function selectItem(index) {");
				setSelectedIndex.AppendFormat("var grid = $find('{0}');", ItemsGrid.ClientID);
				setSelectedIndex.Append("var masterTable = grid.MasterTableView;");
				setSelectedIndex.Append("masterTable.clearSelectedItems();");
				setSelectedIndex.Append("masterTable.get_dataItems()[index].set_selected(true);");
				setSelectedIndex.Append("}");
				ScriptManager.RegisterStartupScript(this, GetType(), "selectItem", setSelectedIndex.ToString(), true);
				// A set with no stages gets one default row, named for example Stage1, on first
				// load.
				if (ItemsGrid.Items.Count == 0)
				{
					AddItem(0);
				}
			}

			if (!Initialized)
			{
				SetNameTextBox.Text = WorkflowStageItemSet.Name;
				Initialized = true;
			}

			ScriptManager.RegisterStartupScript(Page, GetType(), "ensureTooltips", "ensureTooltips()", true);
		}

		protected void ItemsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			// The grid always binds to the working list, so each Rebind shows the latest inserts,
			// deletes and moves.
			ItemsGrid.DataSource = Items;
		}

		protected void ItemsGridItemDataBound(object sender, GridItemEventArgs e)
		{
			var dataItem = e.Item as GridDataItem;

			if (dataItem != null)
			{
				int index = dataItem.ItemIndex;

				var nameTextBox = dataItem["NameColumn"].FindControl<RadTextBox>("NameTextBox");
				var percentageTextBox = dataItem["PercentageColumn"].FindControl<RadNumericTextBox>("PercentageTextBox");

				// Focusing either box selects its row, so the row the user last clicked into is
				// the one the Up, Down, Delete and Add buttons act on.
				nameTextBox.ClientEvents.OnFocus = "function (sender, args) { return selectItem('" + index + "'); }";
				percentageTextBox.ClientEvents.OnFocus = "function (sender, args) { return selectItem('" + index + "'); }";

				nameTextBox.Text = ((WorkflowStageItem)dataItem.DataItem).Name;
				percentageTextBox.Value = ((WorkflowStageItem)dataItem.DataItem).Percentage;
			}
		}

		protected void SetNameUniqueServerValidate(object source, ServerValidateEventArgs args)
		{
			WorkflowStageItemSetManager workflowStageItemSetManager = new WorkflowStageItemSetManager(Host.Engine);
			if (IsNew)
			{
				// The comparison ignores case, so "Phase" clashes with an existing "PHASE". A new
				// set must differ from every stored name.
				args.IsValid = !(workflowStageItemSetManager.GetStageItemSetNames().Any(p => { return String.Compare(p, args.Value, true) == 0; }));
			}
			else
			{
				// An edited set may keep its own name; only names of sets with another Id count as
				// clashes.
				args.IsValid =
					!workflowStageItemSetManager.GetStageItemSets()
						.Any(p => p.Id != WorkflowStageItemSet.Id && String.Compare(p.Name, args.Value, true) == 0);
			}
		}

		protected void UpButtonClick(object sender, EventArgs e)
		{
			var items = ItemsGrid.MasterTableView.GetSelectedItems();

			// Moves only when a row is selected and it is not already first.
			if (items.Length != 0 && Items.Count > 0 && items[0].ItemIndex > 0)
			{
				ReorderItem(items[0].ItemIndex, -1);
			}

			// The attribute is set even when nothing moved.
			ItemsGrid.Attributes.Add("data-movedItemDirection", "-1");
		}

		protected void DownButtonClick(object sender, EventArgs e)
		{
			var items = ItemsGrid.MasterTableView.GetSelectedItems();

			// Moves only when the selected row is not already last; with three rows, the row at
			// index 2 stays put.
			if (items.Length != 0 && Items.Count > 0 && items[0].ItemIndex < Items.Count - 1)
			{
				ReorderItem(items[0].ItemIndex, 1);
			}

			ItemsGrid.Attributes.Add("data-movedItemDirection", "1");
		}

		protected void DeleteButtonClick(object sender, EventArgs e)
		{
			if (ItemsGrid.SelectedIndexes.Count > 0)
			{
				var items = ItemsGrid.MasterTableView.GetSelectedItems();

				// Only the first selected row is deleted.
				DeleteItem(items[0].ItemIndex);

				// Keeps a row selected at the same position. Deleting index 2 of [A,B,C] leaves
				// two rows and selects index 1; deleting index 0 selects the new index 0, which is
				// B. An emptied list clears the selection.
				if (Items.Count == 0)
				{
					ItemsGrid.SelectedIndexes.Clear();
				}
				else if (items[0].ItemIndex == Items.Count)
				{
					ItemsGrid.SelectedIndexes.Clear();
					ItemsGrid.SelectedIndexes.Add(items[0].ItemIndex - 1);
				}
				else if (Items.Count - 1 >= items[0].ItemIndex)
				{
					ItemsGrid.SelectedIndexes.Clear();
					ItemsGrid.SelectedIndexes.Add(items[0].ItemIndex);
				}
				else if (Items.Count > 0)
				{
					ItemsGrid.SelectedIndexes.Add(0);
				}
			}
		}

		protected void AddOptionButtonClick(object sender, EventArgs e)
		{
			// Without a selection the new row goes at the end. Otherwise it goes right after the
			// first selected row, so a row selected at index 1 puts the new row at index 2.
			int index = ItemsGrid.Items.Count;

			if (ItemsGrid.SelectedIndexes.Count > 0)
			{
				index = ItemsGrid.MasterTableView.GetSelectedItems()[0].ItemIndex + 1;
			}

			AddItem(index);
		}

		private void SetEditIndexes()
		{
			// Every row is kept in edit mode, so each one renders its text boxes and
			// ExtractEditedItems can read them back.
			ItemsGrid.EditIndexes.Clear();
			for (int i = 0; i < Items.Count; i++)
			{
				ItemsGrid.EditIndexes.Add(i);
			}
		}

		private void ExtractEditedItems()
		{
			// Matches grid rows to Items by ItemIndex, so this must run while the grid still
			// reflects the current order of Items. Running it after Items has changed would write
			// values to the wrong entries.
			foreach (var dataItem in ItemsGrid.MasterTableView.Items)
			{
				if (dataItem != null)
				{
					var nameTextBox = dataItem["NameColumn"].FindControl<RadTextBox>("NameTextBox");
					var percentageTextBox = dataItem["PercentageColumn"].FindControl<RadNumericTextBox>("PercentageTextBox");

					Items[dataItem.ItemIndex].Name = nameTextBox.Text;
					// An empty percentage box gives a null percentage.
					Items[dataItem.ItemIndex].Percentage = (int?)percentageTextBox.Value;
				}
			}
		}

		private void AddItem(int insertIndex)
		{
			WorkflowStageItem workflowStageItem = new WorkflowStageItem();

			// The order matters. Edits are read before the insert shifts indexes, edit mode is
			// extended to the new row, and the default name is picked from the updated list before
			// the grid rebinds.
			ExtractEditedItems();
			Items.Insert(insertIndex, workflowStageItem);
			SetEditIndexes();
			SetDefaultText(workflowStageItem);
			ItemsGrid.Rebind();
			ItemsGrid.SelectedIndexes.Add(insertIndex);

			if (ItemsGrid.Items.Count > 0)
			{
				// The null-conditional calls allow for a row or text box that is not found.
				ItemsGrid.Items[insertIndex]?.FindControl("NameTextBox")?.Focus();
			}
		}

		private void SetDefaultText(WorkflowStageItem newItem)
		{
			int number = 0;

			// Prefix matching ignores case. For example, Stage1, stage3 and StageX give 1, 3 and
			// 0, so the new row is named Stage4; with no matching names it is named Stage1.
			var existingStageItems = Items.Where(i => !String.IsNullOrEmpty(i.Name) && i.Name.StartsWith(stageSetItemPrefix, StringComparison.OrdinalIgnoreCase));
			if (existingStageItems != null && existingStageItems.Count() > 0)
			{
				number = existingStageItems.Max(GetStageSetItemNumber);
			}

			newItem.Name = stageSetItemPrefix + (number + 1).ToString();
		}

		private void DeleteItem(int index)
		{
			ExtractEditedItems();
			// Typed values are read before the row is removed, so the remaining rows keep their
			// edits.
			Items.RemoveAt(index);
			ItemsGrid.Rebind();
		}

		private void ReorderItem(int index, int direction)
		{
			ExtractEditedItems();

			var item = Items[index];
			int newIndex;

			// Removing the item and inserting it at index plus or minus one swaps it with its
			// neighbour: moving A down in [A,B,C] gives [B,A,C] and selects index 1. The callers
			// check the bounds.
			if (direction == 1)
			{
				newIndex = index + 1;
				Items.Remove(item);
				Items.Insert(newIndex, item);
			}
			else
			{
				newIndex = index - 1;
				Items.Remove(item);
				Items.Insert(newIndex, item);
			}

			SetEditIndexes();
			ItemsGrid.Rebind();
			ItemsGrid.SelectedIndexes.Clear();
			ItemsGrid.SelectedIndexes.Add(newIndex);
		}

		private static int GetStageSetItemNumber(WorkflowStageItem item)
		{
			int result;
			// Only called on names that start with the prefix. The rest of the name must parse as
			// an integer, otherwise 0 is used, so "Stage" alone or "Stage 2a" both count as 0.
			bool success = int.TryParse(item.Name.Substring(stageSetItemPrefixLength), out result);
			return success ? result : 0;
		}
	}
}
