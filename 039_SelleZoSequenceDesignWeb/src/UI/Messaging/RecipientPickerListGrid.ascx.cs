/*
 * A user control that lists the editor's recipient picker lists in a grid, lets the user select,
 * add, delete and reorder them, and passes the selected list to an embedded list editor. The grid
 * takes its rows from Editor.RecipientPickerLists whenever it asks for data. Add, move and edit
 * change that collection through the editor, rebind the grid, then call SetSelectedIndex so the
 * grid selection, the list editor's current list and LastSelectedIndex point at the same row.
 * Edits made in the list editor return through its RecipientPickerListChanged event, which is
 * hooked on load and unhooked on unload. Button states are set in OnPreRender from the final
 * selection.
 */
using System;
using System.Linq;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public partial class RecipientPickerListGrid : UserControl, IRecipientPickerListGrid
    {
        /// <summary>
        /// Resolved through the helper from this control on every access, not cached.
        /// </summary>
        private IRecipientPickerDefinitionEditor Editor
        {
            get
            {
                return RecipientPickerDefinitionEditorHelper.GetEditorFromChildControl(this);
            }
        }

        /// <summary>
        /// Held in view state so it survives postbacks, and used to put the selection back when a
        /// change of selection fails validation.
        /// </summary>
        private int LastSelectedIndex
        {
            get { return this.ViewState.Get<int>("SelectedIndex"); }
            set { this.ViewState.Set("SelectedIndex", value); }
        }
        /// <summary>
        /// The index must be valid for Editor.RecipientPickerLists, or the indexer throws. Clearing
        /// first leaves exactly one selected row.
        /// </summary>
        public void SetSelectedIndex(int selectedIndex)
        {
            SelectedRecipientPickerListGrid.SelectedIndexes.Clear();
            SelectedRecipientPickerListGrid.SelectedIndexes.Add(selectedIndex);
            RecipientPickerListEditor.CurrentRecipientPickerList = Editor.RecipientPickerLists[selectedIndex];

            LastSelectedIndex = selectedIndex;
        }
        /// <summary>
        /// Hooked here and released in OnUnload, so the handler is attached only for the current
        /// request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RecipientPickerListEditor.RecipientPickerListChanged += OnRecipientPickerListEditorRecipientPickerListChanged;
        }

        protected override void OnUnload(EventArgs e)
        {
            RecipientPickerListEditor.RecipientPickerListChanged -= OnRecipientPickerListEditorRecipientPickerListChanged;
            base.OnUnload(e);
        }

        /// <summary>
        /// The move buttons start disabled and are enabled only where a move is possible. With
        /// three rows, row 0 selected enables only move down, row 2 enables only move up, and with
        /// a single row neither is enabled.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            MoveUpImageButton.Enabled = false;
            MoveDownImageButton.Enabled = false;
            if (SelectedRecipientPickerListGrid.SelectedIndexes.Count > 0)
            {
                int itemIndex = SelectedRecipientPickerListGrid.MasterTableView.GetSelectedItems()[0].ItemIndex;

                RecipientPickerListEditor.Enabled = true;
                DeleteImageButton.ImageUrl = "../../Resources/Images/Wizards/remove.gif";
                DeleteImageButton.Enabled = true;

                if (SelectedRecipientPickerListGrid.Items.Count > 1)
                {
                    if (itemIndex > 0)
                    {
                        MoveUpImageButton.ImageUrl = "../../Resources/Images/Wizards/moveUp.gif";
                        MoveUpImageButton.Enabled = true;
                    }

                    if (itemIndex < SelectedRecipientPickerListGrid.Items.Count - 1)
                    {
                        MoveDownImageButton.ImageUrl = "../../Resources/Images/Wizards/moveDown.gif";
                        MoveDownImageButton.Enabled = true;
                    }
                }
            }
            else
            {
                RecipientPickerListEditor.Enabled = false;
            }
        }

        /// <summary>
        /// The index is read before the reorder. After the rebind the same list sits one row
        /// higher, so the selection follows it to itemIndex - 1. Failing validation blocks the
        /// move.
        /// </summary>
        protected void OnMoveUpImageButtonClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Page.Validate();
            if (Page.IsValid)
            {
                var itemIndex = SelectedRecipientPickerListGrid.MasterTableView.GetSelectedItems()[0].ItemIndex;

                Editor.ReorderList(this, -1);
                SelectedRecipientPickerListGrid.Rebind();
                SetSelectedIndex(itemIndex - 1);
            }
        }

        /// <summary>
        /// Mirror of move up. The list moves one row lower, so the selection goes to itemIndex + 1.
        /// </summary>
        protected void OnMoveDownImageButtonClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Page.Validate();
            if (Page.IsValid)
            {
                var itemIndex = SelectedRecipientPickerListGrid.MasterTableView.GetSelectedItems()[0].ItemIndex;

                Editor.ReorderList(this, 1);
                SelectedRecipientPickerListGrid.Rebind();
                SetSelectedIndex(itemIndex + 1);
            }
        }



        /// <summary>
        /// Unlike the other actions, this handler does not validate the page and does not reselect
        /// a row after the rebind.
        /// </summary>
        protected void OnDeleteImageButtonClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Editor.DeleteList(this);
            SelectedRecipientPickerListGrid.Rebind();
        }

        /// <summary>
        /// The grid reads straight from the editor's collection, so every rebind shows the
        /// collection's current contents.
        /// </summary>
        protected void OnSelectedRecipientPickerListGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            SelectedRecipientPickerListGrid.DataSource = Editor.RecipientPickerLists;
        }

        protected void OnSelectedRecipientPickerListGridItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                // Each row shows the list's ToString value.
                e.Item.FindControl<global::SelleZo.Sequence.Forms.Web.UI.Controls.Label>("ValueLabel").Text = e.Item.DataItem.ToString();
            }
        }

        /// <summary>
        /// If validation fails, the previous row is selected again so the user stays on the list
        /// that has errors. SelectedIndexChanged is raised only for a valid change.
        /// </summary>
        protected void OnSelectedRecipientPickerListGridSelectedIndexChanged(object sender, System.EventArgs e)
        {
            Page.Validate();
            if (Page.IsValid)
            {
                var itemIndex = SelectedRecipientPickerListGrid.MasterTableView.GetSelectedItems()[0].ItemIndex;
                SetSelectedIndex(itemIndex);
                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, EventArgs.Empty);
                }
            }
            else
            {
                SelectedRecipientPickerListGrid.SelectedIndexes.Clear();
                SelectedRecipientPickerListGrid.SelectedIndexes.Add(LastSelectedIndex);
            }
        }

        /// <summary>
        /// Adds an all-users list with a generated name and selects the last row.
        /// </summary>
        protected void OnAddListButtonClick(object sender, EventArgs e)
        {
            Page.Validate();
            if (Page.IsValid)
            {
                Editor.AddList(this, new AllUsersRecipientPickerList { Name = GenerateListName() });

                SelectedRecipientPickerListGrid.Rebind();

                SetSelectedIndex(Editor.RecipientPickerLists.Count - 1);
                LastSelectedIndex = Editor.RecipientPickerLists.Count - 1;
            }
        }

        #region Private Methods
        /// <summary>
        /// Swaps the list at the selected position for the list editor's current list. Removing it
        /// and then inserting at the same index keeps every other list where it was.
        /// </summary>
        private void OnRecipientPickerListEditorRecipientPickerListChanged(object sender, EventArgs e)
        {
            var index = SelectedIndex;
            var editor = (RecipientPickerListEditor)sender;
            var originalList = Editor.RecipientPickerLists[index];

            Editor.RecipientPickerLists.Remove(originalList);
            Editor.RecipientPickerLists.Insert(index, editor.CurrentRecipientPickerList);

            SelectedRecipientPickerListGrid.Rebind();
            SetSelectedIndex(index);
        }

        /// <summary>
        /// The "category" prefix is matched without regard to case, and the text after it is parsed
        /// as a number, or counted as 0 if it does not parse. For example, Category1, category3 and
        /// CategoryX give 1, 3 and 0, so the max is 3 and the result is "Category4". With no lists,
        /// or no matching names, the result is "Category1".
        /// </summary>
        private string GenerateListName()
        {
            var max = 0;
            if (Editor.RecipientPickerLists.Count > 0)
            {
                var listWithCategoryName = Editor.RecipientPickerLists.Where(l => l.Name.ToLower().StartsWith("category"));
                if (listWithCategoryName.Any())
                {
                    max = listWithCategoryName.Select(l =>
                    {
                        int i;
                        if (!int.TryParse(l.Name.ToLower().Substring("category".Length), out i))
                        {
                            i = 0;
                        }
                        return i;
                    }).Max();
                }
            }

            return string.Format("Category{0}", ++max);
        }
        #endregion

        #region IRecipientPickerListGrid Members
        public int SelectedIndex
        {
            get
            {
                // Assumes a row is selected. With none, indexing [0] fails.
                return SelectedRecipientPickerListGrid.MasterTableView.GetSelectedItems()[0].ItemIndex;
            }
        }

        /// <summary>
        /// Raised only from the grid's selection handler, after validation succeeds.
        /// </summary>
        public event EventHandler<EventArgs> SelectedIndexChanged;
        #endregion
    }
}
