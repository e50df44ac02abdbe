/*
 * Code-behind for a wizard panel that edits the column list of a grid. A list box mirrors the
 * page's working Grid.Columns, with one item per column in the same order, and image buttons add,
 * delete and reorder columns in both at once. The hosting page supplies the Grid through
 * IGridWizardPage. The selected position is kept in view state as SelectedColumnIndex, which the
 * property grid reads to show the chosen column's properties. Each handler updates the list, the
 * column collection, the button states and the property grid together so positions stay aligned,
 * and Save finally copies the edited columns onto the designer's grid component.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.v8
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Rad.Web.UI;
    using System.Design;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Sequence.Forms.Design.Web;
    using SelleZo.Sequence.Forms.Design;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using System.Web.UI.Design;
    using SelleZo.Sequence.Forms.Web.UI.Design.Controls;
    using Rad.Web.UI.Clientside;
    using SelleZo.Sequence.Design.Web.UI;
    using System.Web.UI.WebControls.WebParts;
    using ListBox = System.Web.UI.WebControls.ListBox;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public partial class GridColumnsEditor : UserControl
    {
        /// <summary>
        /// Cached on the first read of GridWizardPage. It stays null when the page does not
        /// implement IGridWizardPage, and in that case the cast is repeated on every read.
        /// </summary>
        private IGridWizardPage gridWizardPage;

        protected ListBox lstAvailableColumns;
        protected ImageButton ibtnAdd;
        protected ListBox lstSelectedColumns;
        protected System.Web.UI.WebControls.Button btnSelectedColumnChanged;
        protected ImageButton ibtnMoveUp;
        protected ImageButton ibtnMoveDown;
        protected ImageButton ibtnDelete;
        protected PropertyGrid propertyGrid;
        protected System.Web.UI.WebControls.Button btnConvertToTemplate;

        private IGridWizardPage GridWizardPage
        {
            get
            {
                if (gridWizardPage == null)
                {
                    gridWizardPage = this.Page as IGridWizardPage;
                }

                return gridWizardPage;
            }
        }

        /// <summary>
        /// Id of the designer element being edited, taken from the elementId query string value, or
        /// null when the query string lacks it. GetComponent uses it to find the element's
        /// designer.
        /// </summary>
        protected string ElementId
        {
            get
            {
                return Request.QueryString["elementId"];
            }
        }

        /// <summary>
        /// Position of the column shown in the property grid, persisted in view state across
        /// postbacks. It is -1 until some handler stores a value; handlers set it after changing
        /// the list selection, and propertyGrid_RetrieveSelectedObject reads it.
        /// </summary>
        protected int SelectedColumnIndex
        {
            get
            {
                int selectedColumnIndex = -1;
                if (this.ViewState["SelectedColumnIndex"] != null)
                {
                    selectedColumnIndex = (int)this.ViewState["SelectedColumnIndex"];
                }
                return selectedColumnIndex;
            }
            set
            {
                this.ViewState["SelectedColumnIndex"] = value;
            }
        }

        /// <summary>
        /// The working grid held by the hosting page, or null if the page is not an
        /// IGridWizardPage. Every edit in this control goes to this grid rather than to the
        /// designer component until Save runs.
        /// </summary>
        protected Grid Grid
        {
            get
            {
                if (GridWizardPage != null)
                {
                    return GridWizardPage.Grid;
                }

                return null;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wires the property grid events and the script manager's error event. The page must
        /// contain a ScriptManager, because the subscription on sm needs a manager instance.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            ScriptManager sm = ScriptManager.GetCurrent(Page);

            this.propertyGrid.RetrieveSelectedObject += propertyGrid_RetrieveSelectedObject;
            this.propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;

            sm.AsyncPostBackError += GridColumnsEditor_AsyncPostBackError;
        }

        /// <summary>
        /// Sends the exception text of a failed asynchronous postback to the browser as the
        /// postback's error message.
        /// </summary>
        protected void GridColumnsEditor_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            ScriptManager.GetCurrent(Page).AsyncPostBackErrorMessage = e.Exception.Message;
        }

        /// <summary>
        /// Supplies the object the property grid displays. It is a plain object with nothing to
        /// edit when there is no grid, no columns or no stored selection, and otherwise the column
        /// at SelectedColumnIndex. For example, after the third list item is chosen the index is 2
        /// and Grid.Columns[2] is shown.
        /// </summary>
        protected void propertyGrid_RetrieveSelectedObject(object sender, EventArgs e)
        {
            if (Grid == null || Grid.Columns.Count == 0 || this.SelectedColumnIndex == -1)
            {
                this.propertyGrid.SelectedObject = new object();
            }
            else
            {
                this.propertyGrid.SelectedObject = Grid.Columns[this.SelectedColumnIndex];
            }
        }
        
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The list is filled from the grid only on the first request; on postbacks the
            // handlers below keep it in step with the grid.
            if (GridWizardPage != null && !IsPostBack)
            {
                FillSelectedColumnsList(Grid);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var scriptManager = ScriptManager.GetCurrent(Page);

            // Registers the list boxes and buttons with the script manager so client-side code can
            // work with them.
            scriptManager.RegisterControlOnClient(lstAvailableColumns);
            scriptManager.RegisterControlOnClient(lstSelectedColumns);
            scriptManager.RegisterControlOnClient(ibtnAdd);
            scriptManager.RegisterControlOnClient(ibtnMoveUp);
            scriptManager.RegisterControlOnClient(ibtnMoveDown);
            scriptManager.RegisterControlOnClient(ibtnDelete);
            scriptManager.RegisterControlOnClient(btnConvertToTemplate);
            scriptManager.RegisterControlOnClient(btnSelectedColumnChanged);

            // Tags each list item with isConvertableToTemplate set to "true" or "false" for client
            // script, matching item i to Grid.Columns[i]. This relies on the list and the column
            // collection having the same length and order.
            for (int i = 0; i < Grid.Columns.Count; i++)
            {
                bool isConvertableToTemplate = GetColumnConverter(Grid.Columns[i]) != null;
                this.lstSelectedColumns.Items[i].Attributes["isConvertableToTemplate"] = isConvertableToTemplate.ToString().ToLower();
            }
        }

        /// <summary>
        /// Rebuilds the list from the grid, one item per column, with "UniqueName (type)" as text
        /// and UniqueName as value. When columns exist, the first one is selected and stored as
        /// SelectedColumnIndex. Delete is then enabled, move-down is enabled only with two or more
        /// columns, and move-up is left as it was.
        /// </summary>
        private void FillSelectedColumnsList(Grid grid)
        {
            this.lstSelectedColumns.Items.Clear();
            if (grid != null)
            {
                foreach (GridColumn column in grid.Columns)
                {
                    ListItem listItem = new ListItem(String.Format("{0} ({1})", column.UniqueName, GetColumnType(column)), column.UniqueName);
                    this.lstSelectedColumns.Items.Add(listItem);
                }
                if (this.lstSelectedColumns.Items.Count > 0)
                {
                    this.lstSelectedColumns.SelectedIndex = 0;
                    this.SelectedColumnIndex = 0;
                    EnableDisableDeleteButton(true);
                    EnableDisableMoveDownButton(this.lstSelectedColumns.Items.Count > 1);
                    EnableDisableConvertToTemplateButton();
                }
            }
        }

        /// <summary>
        /// Shortens a column type name for display by removing a leading "sq:", then a leading
        /// "Grid", then a trailing "Column", all case-insensitive. For example,
        /// "sq:GridBoundColumn" becomes "GridBoundColumn", then "BoundColumn", then "Bound". Each
        /// length check keeps intact a name that is only the prefix or suffix, so "Column" stays
        /// "Column".
        /// </summary>
        private string GetColumnType(GridColumn column)
        {
            string columnType = column.ColumnType;
            if (columnType.StartsWith("sq:", StringComparison.OrdinalIgnoreCase) && columnType.Length > 3)
            {
                columnType = columnType.Substring(3);
            }
            if (columnType.StartsWith("Grid", StringComparison.OrdinalIgnoreCase) && columnType.Length > 4)
            {
                columnType = columnType.Substring(4);
            }   
            if (columnType.EndsWith("Column", StringComparison.OrdinalIgnoreCase) && columnType.Length > 6)
            {
                columnType = columnType.Substring(0, columnType.Length - 6);
            }

            return columnType;
        }

        private ISite GetSite(FormDesignSession session)
        {
            return GetComponent(session).Site;
        }

        /// <summary>
        /// Finds the control being edited in the design session. It gets the designer host, takes
        /// the designer of the root component as a FormDocumentDesigner, and asks that designer for
        /// the element designer with ElementId. Returns null when the host, the root component or
        /// the ControlDesignerAdapter is missing.
        /// </summary>
        private IComponent GetComponent(FormDesignSession session)
        {
            IDesignerHost designerHost = (IDesignerHost)session.GetService(typeof(IDesignerHost));
            if (designerHost == null)
            {
                return null;
            }
            if (designerHost.RootComponent == null)
            {
                return null;
            }
            ControlDesignerAdapter controlDesignerAdapter = ((FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent)).GetElementDesigner(ElementId) as ControlDesignerAdapter;
            if (controlDesignerAdapter == null)
            {
                return null;
            }
            return controlDesignerAdapter.Control;
        }

        /// <summary>
        /// Posted when the list selection changes. It stores the new index, clears and invalidates
        /// the property grid, updates the convert button and returns focus to the list.
        /// RetrieveSelectedObject reads the new SelectedColumnIndex when the grid next asks for its
        /// object.
        /// </summary>
        protected void btnSelectedColumnChanged_Click(object sender, EventArgs e)
        {
            if (this.GridWizardPage != null)
            {
                this.SelectedColumnIndex = this.lstSelectedColumns.SelectedIndex;

                this.propertyGrid.SelectedObject = null;
                this.propertyGrid.Invalidate();

                EnableDisableConvertToTemplateButton();
                ScriptManager.GetCurrent(Page).SetFocus(lstSelectedColumns);
            }
        }

        /// <summary>
        /// Adds a column of the type named by the selected available-column value. That value must
        /// be a type name that Type.GetType can resolve, naming a GridColumn with a public
        /// parameterless constructor. Nothing happens when no available column is selected.
        /// </summary>
        protected void ibtnAdd_Click(object sender, ImageClickEventArgs e)
        {
            if (String.IsNullOrEmpty(this.lstAvailableColumns.SelectedValue))
            {
                return;
            }
            var gridColumn = (GridColumn)Activator.CreateInstance(Type.GetType(this.lstAvailableColumns.SelectedValue));

            if (Grid.Columns.Count == 0)
            {
                this.propertyGrid.Invalidate();
            }

            Grid.Columns.Add(gridColumn);

            // The header text starts out as the column's UniqueName.
            gridColumn.HeaderText = gridColumn.UniqueName;

            ListItem listItem = new ListItem(String.Format("{0} ({1})", gridColumn.UniqueName, GetColumnType(gridColumn)), gridColumn.UniqueName);
            this.lstSelectedColumns.Items.Add(listItem);

            // The new column is last in both the grid and the list, so it becomes the selection.
            // Move-up is enabled when an earlier column exists, and move-down is disabled.
            this.lstSelectedColumns.SelectedIndex = this.lstSelectedColumns.Items.Count - 1;

            EnableDisableDeleteButton(true);
            EnableDisableMoveUpButton(this.lstSelectedColumns.Items.Count > 1);
            EnableDisableMoveDownButton(false);

            EnableDisableConvertToTemplateButton();

            this.SelectedColumnIndex = this.lstSelectedColumns.SelectedIndex;
            this.propertyGrid.SelectedObject = null;
            this.propertyGrid.Invalidate();
        }

        /// <summary>
        /// Removes the selected column from the grid and its item from the list at the same
        /// position, then picks the next selection: the item that moved into the removed slot, or
        /// else the previous one. For example, deleting index 2 of 3 selects index 1. Deleting the
        /// only item leaves the list empty with SelectedIndex -1, and delete, both move buttons and
        /// convert become disabled.
        /// </summary>
        protected void ibtnDelete_Click(object sender, ImageClickEventArgs e)
        {
            ListItem selectedItem = this.lstSelectedColumns.SelectedItem;
            int index = this.lstSelectedColumns.SelectedIndex;
            int count = this.lstSelectedColumns.Items.Count;

            GridColumn columnToRemove = Grid.Columns[index];
            if (columnToRemove != null)
            {
                Grid.Columns.Remove(columnToRemove);
            }

            this.lstSelectedColumns.Items.Remove(selectedItem);
            if (index < count - 1)
            {
                this.lstSelectedColumns.SelectedIndex = index;
            }
            else if (count - 1 > 0)
            {
                this.lstSelectedColumns.SelectedIndex = index - 1;
            }

            // Read again after the removal so the button states and SelectedColumnIndex reflect
            // the new list.
            index = this.lstSelectedColumns.SelectedIndex;
            count = this.lstSelectedColumns.Items.Count;

            EnableDisableDeleteButton(index != -1);
            EnableDisableMoveUpButton(count > 1 && index > 0);
            EnableDisableMoveDownButton(count > 1 && index < count - 1);
            EnableDisableConvertToTemplateButton();

            this.SelectedColumnIndex = index;

            this.propertyGrid.SelectedObject = null;
            this.propertyGrid.Invalidate();

            ScriptManager.GetCurrent(Page).SetFocus(lstSelectedColumns);
        }

        /// <summary>
        /// Swaps the selected column with the one before it in both the grid and the list. For
        /// example, with 4 columns and index 2 the column is removed and reinserted at 1, which
        /// leaves move-up and move-down both enabled. At index 0 nothing moves and only the buttons
        /// are refreshed.
        /// </summary>
        protected void ibtnMoveUp_Click(object sender, ImageClickEventArgs e)
        {
            ListItem selectedItem = this.lstSelectedColumns.SelectedItem;
            int index = this.lstSelectedColumns.SelectedIndex;
            int count = this.lstSelectedColumns.Items.Count;

            GridColumn itemToMove = Grid.Columns[index];

            if (index > 0)
            {
                if (itemToMove != null)
                {
                    Grid.Columns.Remove(itemToMove);
                    Grid.Columns.AddAt(index - 1, itemToMove);
                }

                this.lstSelectedColumns.Items.Remove(selectedItem);
                this.lstSelectedColumns.Items.Insert(index - 1, selectedItem);
                this.lstSelectedColumns.SelectedIndex = index - 1;

                index = this.lstSelectedColumns.SelectedIndex;
            }
            EnableDisableMoveUpButton(count > 1 && index > 0);
            EnableDisableMoveDownButton(count > 1 && index < count - 1);
            EnableDisableConvertToTemplateButton();

            this.SelectedColumnIndex = index;
            this.propertyGrid.SelectedObject = null;
            this.propertyGrid.Invalidate();
        }

        /// <summary>
        /// Mirror of ibtnMoveUp_Click: moves the selected column one place later in the grid and
        /// the list unless it is already last. With 4 columns and index 3 nothing moves, and
        /// move-down is disabled.
        /// </summary>
        protected void ibtnMoveDown_Click(object sender, ImageClickEventArgs e)
        {
            ListItem selectedItem = this.lstSelectedColumns.SelectedItem;
            int index = this.lstSelectedColumns.SelectedIndex;
            int count = this.lstSelectedColumns.Items.Count;

            GridColumn itemToMove = Grid.Columns[index];

            if (index < this.lstSelectedColumns.Items.Count - 1)
            {
                if (itemToMove != null)
                {
                    Grid.Columns.Remove(itemToMove);
                    Grid.Columns.AddAt(index + 1, itemToMove);
                }

                this.lstSelectedColumns.Items.Remove(selectedItem);
                this.lstSelectedColumns.Items.Insert(index + 1, selectedItem);
                this.lstSelectedColumns.SelectedIndex = index + 1;

                index = this.lstSelectedColumns.SelectedIndex;
            }
            EnableDisableMoveUpButton(count > 1 && index > 0);
            EnableDisableMoveDownButton(count > 1 && index < count - 1);
            EnableDisableConvertToTemplateButton();

            this.SelectedColumnIndex = index;
            this.propertyGrid.SelectedObject = null;
            this.propertyGrid.Invalidate();
        }

        /// <summary>
        /// Each EnableDisable helper sets a button's Enabled flag and swaps its image between the
        /// normal picture and the Disabled picture, so the look matches the state.
        /// </summary>
        private void EnableDisableAddButton(bool enabled)
        {
            this.ibtnAdd.Enabled = enabled;
            if (enabled)
            {
                this.ibtnAdd.ImageUrl = "../../../../Resources/Images/Wizards/moveRight.gif";
            }
            else
            {
                this.ibtnAdd.ImageUrl = "../../../../Resources/Images/Wizards/moveRightDisabled.gif";
            }
        }

        private void EnableDisableDeleteButton(bool enabled)
        {
            this.ibtnDelete.Enabled = enabled;
            if (enabled)
            {
                this.ibtnDelete.ImageUrl = "../../../../Resources/Images/Wizards/remove.gif";
            }
            else
            {
                this.ibtnDelete.ImageUrl = "../../../../Resources/Images/Wizards/removeDisabled.gif";
            }
        }

        private void EnableDisableMoveUpButton(bool enabled)
        {
            this.ibtnMoveUp.Enabled = enabled;
            if (enabled)
            {
                this.ibtnMoveUp.ImageUrl = "../../../../Resources/Images/Wizards/moveUp.gif";
            }
            else
            {
                this.ibtnMoveUp.ImageUrl = "../../../../Resources/Images/Wizards/moveUpDisabled.gif";
            }
        }

        private void EnableDisableMoveDownButton(bool enabled)
        {
            this.ibtnMoveDown.Enabled = enabled;
            if (enabled)
            {
                this.ibtnMoveDown.ImageUrl = "../../../../Resources/Images/Wizards/moveDown.gif";
            }
            else
            {
                this.ibtnMoveDown.ImageUrl = "../../../../Resources/Images/Wizards/moveDownDisabled.gif";
            }
        }
        /// <summary>
        /// Enables conversion only when a column is selected and GetColumnConverter returns a
        /// converter for it. The list selection serves as the index into Grid.Columns.
        /// </summary>
        private void EnableDisableConvertToTemplateButton()
        {
            int index = this.lstSelectedColumns.SelectedIndex;
            if (index != -1)
            {
                GridColumn column = Grid.Columns[index];
                this.btnConvertToTemplate.Enabled = GetColumnConverter(column) != null;
            }
            else
            {
                this.btnConvertToTemplate.Enabled = false;
            }
        }

        /// <summary>
        /// Only a change of UniqueName affects the list. The selected item's text and value are
        /// rebuilt from the column at the same position, so the list keeps showing the current
        /// name.
        /// </summary>
        protected void propertyGrid_PropertyValueChanged(object sender, SelleZo.Sequence.Design.Web.UI.WebControls.PropertyValueChangedEventArgs e)
        {
            if (e.Property.Name == "UniqueName")
            {
                var index = this.lstSelectedColumns.SelectedIndex;
                var listItem = this.lstSelectedColumns.SelectedItem;
                if (index != -1)
                {
                    GridColumn column = Grid.Columns[index];
                    listItem.Text = String.Format("{0} ({1})", column.UniqueName, GetColumnType(column));
                    listItem.Value = column.UniqueName;
                }
            }
        }

        /// <summary>
        /// Replaces the selected column with the template column its converter produces, at the
        /// same position in the grid, and relabels the list item in place. Nothing changes when
        /// nothing is selected, when the column has no converter, or when the converter returns
        /// null.
        /// </summary>
        protected void btnConvertToTemplate_Click(object sender, EventArgs e)
        {
            var index = this.lstSelectedColumns.SelectedIndex;
            if (index != -1)
            {
                var column = Grid.Columns[index];
                var converter = GetColumnConverter(column);
                if (converter != null)
                {
                    var templateColumn = converter.GetTemplateColumn();
                    if (templateColumn != null)
                    {
                        Grid.Columns.Remove(column);
                        Grid.Columns.AddAt(index, templateColumn);

                        var selectedItem = this.lstSelectedColumns.SelectedItem;
                        selectedItem.Text = string.Format("{0} ({1})", templateColumn.UniqueName, GetColumnType(templateColumn));
                        selectedItem.Value = templateColumn.UniqueName;

                        this.SelectedColumnIndex = index;
                        this.propertyGrid.SelectedObject = null;
                        this.propertyGrid.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the designer grid component's column list with the working grid's columns, in
        /// the same order. Returns without changes when there is no wizard page, no component or no
        /// working grid, or when the component exposes no Columns property.
        /// </summary>
        internal void Save(FormDesignSession session, Grid gridComponent)
        {
            if (GridWizardPage == null || gridComponent == null || Grid == null || TypeDescriptor.GetProperties(gridComponent)["Columns"] == null)
            {
                return;
            }

            gridComponent.Columns.Clear();
            foreach (GridColumn column in Grid.Columns)
            {
                gridComponent.Columns.Add(column);
            }
        }
    }
}
