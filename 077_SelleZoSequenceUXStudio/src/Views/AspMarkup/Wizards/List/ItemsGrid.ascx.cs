/*
 * Edits an ordered list of choice items in a grid where every row stays in edit mode, with each
 * item holding text, a value and a default flag. The list lives in ViewState: SetupGrid stores it,
 * NeedDataSource binds it, and the add, delete and reorder handlers change it and then rebind.
 * Each change first copies what is in the row controls back into the stored items, because typed
 * edits exist only in those controls until then. GetItems reads the current rows straight from the
 * controls. On a non-postback request, client scripts are registered so that clicking a row's
 * fields selects that row and checking one default box clears the others.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Web.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List
{
    public partial class ItemsGrid : UserControl
    {
        /// <summary>
        /// SetDefaultText numbers each new item one past the highest number that follows this
        /// prefix.
        /// </summary>
        private static readonly string choiceItemPrefix = "Choice";
        private static readonly int choiceItemPrefixLength = choiceItemPrefix.Length;
        
        /// <summary>
        /// Kept in ViewState so the value persists across postbacks; it is set during the first
        /// prerender.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get<bool>("initialized", false); }
            set { ViewState.Set("initialized", value); }
        }

        /// <summary>
        /// ViewState key "items" is written only by SetupGrid, so SetupGrid must run before any
        /// handler reads or changes the list.
        /// </summary>
        private List<OptionItem> Items
        {
            get { return ViewState.Get<List<OptionItem>>("items"); }
        }

        /// <summary>
        /// Puts every row into edit mode, then rebinds so that NeedDataSource picks up the new
        /// list.
        /// </summary>
        public void SetupGrid(List<OptionItem> items)
        {
            ViewState.Set("items", items);
            SetEditIndexes();
            OptionsGrid.Rebind();
        }

        /// <summary>
        /// Builds new items from the rendered rows' controls rather than from the stored list, so
        /// unsaved typed edits are included, in row order.
        /// </summary>
        public List<OptionItem> GetItems()
        {
            var items = new List<OptionItem>();
            foreach (GridItem gridItem in OptionsGrid.MasterTableView.GetItems(GridItemType.Item))
            {
                var editableItem = gridItem as GridEditableItem;
                if (editableItem != null)
                {
                    TextBox textTextbox = editableItem["TextColumn"].FindControl<TextBox>("ChoiceTextTextbox");
                    TextBox valueTextbox = editableItem["ValueColumn"].FindControl<TextBox>("ChoiceValueTextBox");
                    HtmlInputCheckBox defaultCheckBox = editableItem["DefaultColumn"].FindControl<HtmlInputCheckBox>("ChoiceDefaultCheckbox");

                    items.Add(new OptionItem { Text = textTextbox.Text, Value = valueTextbox.Text, Selected = defaultCheckBox.Checked });
                }
            }
            return items;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!IsPostBack)
            {
                // selectItem clears the grid's client-side selection and selects the row at the
                // given index; the grid's client ID is embedded so the script finds this control.
                var selectItemScriptBuilder = new StringBuilder();
                selectItemScriptBuilder.Append("function selectItem(index) {");
                selectItemScriptBuilder.AppendFormat("var grid = $find('{0}');", OptionsGrid.ClientID);
                selectItemScriptBuilder.Append("var masterTable = grid.MasterTableView;");
                selectItemScriptBuilder.Append("masterTable.clearSelectedItems();");
                selectItemScriptBuilder.Append("masterTable.get_dataItems()[index].set_selected(true);");
                selectItemScriptBuilder.Append("}");

                // defaultClick, when a box is checked, unchecks every default-checkbox and
                // rechecks the clicked one, so only that default stays checked; it then selects
                // the row.
                var script = new StringBuilder();
                script.Append("function defaultClick(chk, index) {");
                script.Append("if(chk.checked) {");
                script.Append("$('input[type=checkbox].default-checkbox').removeAttr('checked');");
                script.Append("$(chk).prop('checked', 'checked');");
                script.Append("}");
                script.Append("selectItem(index);");
                script.Append("}");

                ScriptManager.RegisterStartupScript(this, GetType(), "defaultClick", script.ToString(), true);
                ScriptManager.RegisterStartupScript(this, GetType(), "selectItem", selectItemScriptBuilder.ToString(), true);
            }

            if (!Initialized)
            {
                Initialized = true;
            }
        }

        protected void AddOptionButton_Click(object sender, EventArgs e)
        {
            AddItem();
        }

        protected void RemoveOptionButton_Click(object sender, EventArgs e)
        {
            // Only the first selected row is removed.
            GridDataItem[] selectedItems = OptionsGrid.MasterTableView.GetSelectedItems();
            if (selectedItems.Length > 0)
            {
                DeleteItem(selectedItems[0].ItemIndex);
            }
        }

        /// <summary>
        /// Each Rebind lands here, and the grid is bound to the stored list.
        /// </summary>
        protected void OptionsGrid_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            OptionsGrid.DataSource = Items;
        }

        protected void UpImageButton_Click(object sender, ImageClickEventArgs e)
        {
            GridDataItem[] selectedItems = OptionsGrid.MasterTableView.GetSelectedItems();
            // Moves the first selected row up; a row already at index 0 stays where it is.
            if (selectedItems.Length > 0 && Items.Count > 0 && selectedItems[0].ItemIndex > 0)
            {
                ReorderItem(selectedItems[0].ItemIndex, -1);   
            }
        }

        protected void DownImageButton_Click(object sender, ImageClickEventArgs e)
        {
            GridDataItem[] selectedItems = OptionsGrid.MasterTableView.GetSelectedItems();
            // Moves the first selected row down unless it is already the last.
            if (selectedItems.Length > 0 && Items.Count > 0 && selectedItems[0].ItemIndex < Items.Count - 1)
            {
                ReorderItem(selectedItems[0].ItemIndex, 1);
            }
        }

        protected void SelectRowCheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        protected void SelectAllCheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        protected void OptionsGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Runs for each row as it binds: it wires the text and value boxes to select the row
            // when clicked and the default box to defaultClick, then fills the controls from the
            // bound OptionItem. For row 2 the text box gets the onClick handler "return
            // selectItem('2');".
            if (e.Item is GridDataItem)
            {
                var gridItem = (GridDataItem) e.Item;
                int itemIndex = gridItem.ItemIndex;
                
                TextBox textTextbox = gridItem["TextColumn"].FindControl<TextBox>("ChoiceTextTextbox");
                TextBox valueTextbox = gridItem["ValueColumn"].FindControl<TextBox>("ChoiceValueTextBox");
                HtmlInputCheckBox defaultCheckBox = gridItem["DefaultColumn"].FindControl<HtmlInputCheckBox>("ChoiceDefaultCheckbox");

                textTextbox.Attributes.Add("onClick", "return selectItem('" + itemIndex + "');");
                valueTextbox.Attributes.Add("onClick", "return selectItem('" + itemIndex + "');");
                defaultCheckBox.Attributes.Add("onclick", "return defaultClick(this, " + itemIndex + ");");

                textTextbox.Text = ((OptionItem) gridItem.DataItem).Text;
                valueTextbox.Text = ((OptionItem) gridItem.DataItem).Value;
                defaultCheckBox.Checked = ((OptionItem) gridItem.DataItem).Selected;
            }
        }

        protected void DeleteImageButton_Click(object sender, ImageClickEventArgs e)
        {
            // After the first selected row is removed, the selection moves so that a row stays
            // selected while any rows remain.
            if (OptionsGrid.SelectedIndexes.Count > 0)
            {
                GridDataItem[] selectedItems = OptionsGrid.MasterTableView.GetSelectedItems();
                DeleteItem(selectedItems[0].ItemIndex);

                // Example with three items: deleting row 2 leaves Count 2, equal to the old index,
                // so row 1 is selected. Deleting row 0 leaves Count 2, and 2 - 1 >= 0 holds, so
                // index 0 stays selected and now holds the former row 1.
                if (Items.Count == 0)
                {
                    OptionsGrid.SelectedIndexes.Clear();
                }
                else if (selectedItems[0].ItemIndex == Items.Count)
                {
                    OptionsGrid.SelectedIndexes.Clear();
                    OptionsGrid.SelectedIndexes.Add(selectedItems[0].ItemIndex - 1);
                }
                else if (Items.Count - 1 >= selectedItems[0].ItemIndex)
                {
                    OptionsGrid.SelectedIndexes.Clear();
                    OptionsGrid.SelectedIndexes.Add(selectedItems[0].ItemIndex);
                }
                else if (Items.Count > 0)
                {
                    OptionsGrid.SelectedIndexes.Add(0);
                }
            }
        }

        /// <summary>
        /// Must be rerun whenever the item count changes, or new rows would render without their
        /// textboxes and checkbox.
        /// </summary>
        private void SetEditIndexes()
        {
            OptionsGrid.EditIndexes.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                OptionsGrid.EditIndexes.Add(i);
            }
        }

        /// <summary>
        /// Copies each rendered row's controls into the stored item at the same index, so a later
        /// Rebind does not discard typed text. This relies on rows and items still lining up, so
        /// callers run it before they remove or move items.
        /// </summary>
        private void ExtractEditedItems()
        {
            foreach (GridItem gridItem in OptionsGrid.MasterTableView.GetItems(GridItemType.Item))
            {
                var editableItem = gridItem as GridEditableItem;
                if (editableItem != null)
                {
                    TextBox textTextbox = editableItem["TextColumn"].FindControl<TextBox>("ChoiceTextTextbox");
                    TextBox valueTextbox = editableItem["ValueColumn"].FindControl<TextBox>("ChoiceValueTextBox");
                    HtmlInputCheckBox defaultCheckBox = editableItem["DefaultColumn"].FindControl<HtmlInputCheckBox>("ChoiceDefaultCheckbox");

                    Items[editableItem.ItemIndex].Text = textTextbox.Text;
                    Items[editableItem.ItemIndex].Value = valueTextbox.Text;
                    Items[editableItem.ItemIndex].Selected = defaultCheckBox.Checked;
                }
            }
        }

        private void AddItem()
        {
            var newItem = new OptionItem();
            // Appending leaves the existing indexes in place, so the extraction that follows still
            // maps each row to its own item.
            Items.Add(newItem);

            ExtractEditedItems();
            SetEditIndexes();
            // The new item has no row yet, so the extraction skips it and the default text set
            // here survives the rebind.
            SetDefaultText(newItem);

            OptionsGrid.Rebind();
            // Selects the appended row, which is the last index after the rebind.
            OptionsGrid.SelectedIndexes.Add(Items.Count - 1);
        }

        /// <summary>
        /// Takes every item whose text starts with "Choice", ignoring case, finds the highest
        /// number after the prefix and adds one. For example, "Choice1", "choice4" and "Other" give
        /// a maximum of 4, so the new text is "Choice5". The new item's own text is still empty, so
        /// it is skipped, and if nothing matches the result is "Choice1".
        /// </summary>
        private void SetDefaultText(OptionItem newItem)
        {
            var maxIndex = 0;
            var defaultOptions = Items.Where(i => !string.IsNullOrEmpty(i.Text) && i.Text.StartsWith(choiceItemPrefix, StringComparison.OrdinalIgnoreCase));
            if (defaultOptions != null && defaultOptions.Count() > 0)
            {
                maxIndex = defaultOptions.Max(GetChoiceNumber);
            }

            newItem.Text = choiceItemPrefix + (maxIndex + 1);
        }

        /// <summary>
        /// Saves typed edits before the removal so the remaining items keep them after the rebind.
        /// </summary>
        private void DeleteItem(int index)
        {
            ExtractEditedItems();
            Items.RemoveAt(index);
            OptionsGrid.Rebind();
        }

        /// <summary>
        /// Parses the text after the prefix; a non-numeric or empty suffix, as in "Choice A" or
        /// plain "Choice", counts as 0.
        /// </summary>
        private int GetChoiceNumber(OptionItem optionItem)
        {
            int optionValue;
            var isValid = int.TryParse(optionItem.Text.Substring(choiceItemPrefixLength), out optionValue);
            return isValid ? optionValue : 0;
        }

        /// <summary>
        /// Moves one item a single step: direction 1 moves it down and any other value moves it up,
        /// and callers check the bounds first. For example, an item at index 2 moved up is removed
        /// and reinserted at index 1, then edit mode is reset and index 1 is selected.
        /// </summary>
        private void ReorderItem(int index, int direction)
        {
            ExtractEditedItems();

            OptionItem item = Items[index];
            int newIndex;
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
            OptionsGrid.Rebind();
            OptionsGrid.SelectedIndexes.Add(newIndex);
        }

    }
}
