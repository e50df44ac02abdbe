/*
 * Hosts the grid's property pages in a modal dialog and serves as their context. EditComponent
 * binds each page to this form and loads it from the grid, then shows the dialog. Only on OK does
 * it have every page save and tell it the changes were applied. It returns the dirty flag, which
 * only SetDirty sets. Pages reach the grid, its designer, the master table view and an edit object
 * through this form, and bracket their own updates with the loading-mode calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The grid's property builder: a dialog whose pages (the columns page) edit the grid through
    /// this form (<see cref="IGridEditorForm"/>). <see cref="EditComponent"/> loads the pages from
    /// the grid, shows the dialog, and on OK has the pages save into the grid; it returns whether
    /// the grid was changed.
    /// </summary>
    internal class GridEditorForm : Form, IGridEditorForm
    {
        private readonly IGridPropertyPageControl[] pages;
        private readonly TabControl tabControl;
        private RadGrid grid;
        private RadGridDesigner designer;
        /// <summary>
        /// A nesting count, not a flag: each EnterLoadingMode needs a matching ExitLoadingMode, and
        /// IsLoading stays true until the count is back at zero. Example: enter, enter, exit leaves
        /// 1, still loading.
        /// </summary>
        private int loading;
        private bool dirty;

        public GridEditorForm()
        {
            // The only page is the columns page, whose control fills the single tab.
            pages = new IGridPropertyPageControl[] { new GridColumnsPageControl() };
            tabControl = new TabControl();
            Button okButton = new Button();
            Button cancelButton = new Button();
            SuspendLayout();
            tabControl.Location = new Point(8, 8);
            tabControl.Size = new Size(620, 420);
            TabPage columnsTab = new TabPage("Columns");
            UserControl columnsPage = pages[0].GetControl();
            columnsPage.Dock = DockStyle.Fill;
            columnsTab.Controls.Add(columnsPage);
            tabControl.TabPages.Add(columnsTab);
            okButton.Text = "OK";
            // A button's DialogResult closes the modal dialog and becomes ShowDialog's result.
            // AcceptButton and CancelButton bind Enter and Esc to these buttons.
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(472, 436);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(553, 436);
            Controls.Add(tabControl);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(636, 468);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "RadGrid Properties";
            ResumeLayout(false);
        }

        public RadGrid ComponentToEdit
        {
            get { return grid; }
        }

        public RadGridDesigner RadGridDesignerInstance
        {
            get { return designer; }
        }

        public GridTableView CurrTableView
        {
            // Always the master table view. EditComponent must have set the grid first, or this
            // throws NullReferenceException.
            get { return grid.MasterTableView; }
        }

        public EditObject CurrEditObject
        {
            // Returns a new wrapper over the whole grid on each read.
            get { return new EditObjectFromRadGrid(grid); }
        }

        public void EnterLoadingMode()
        {
            loading++;
        }

        public void ExitLoadingMode()
        {
            loading--;
        }

        public bool IsLoading()
        {
            return loading > 0;
        }

        public void SetDirty()
        {
            dirty = true;
        }

        /// <summary>Edits the grid in the dialog; true when OK saved changes into it.</summary>
        public bool EditComponent(RadGrid gridToEdit, RadGridDesigner gridDesigner)
        {
            grid = gridToEdit;
            designer = gridDesigner;
            // Reset on every call, so a form reused for another edit does not report the last
            // edit's changes.
            dirty = false;
            foreach (IGridPropertyPageControl page in pages)
            {
                // Each page gets the form before it loads, since loading may read the grid through
                // the form.
                page.SetGridEditor(this);
                page.LoadComponent();
            }
            // Cancel, Esc or closing the dialog returns false without saving any page.
            if (ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            foreach (IGridPropertyPageControl page in pages)
            {
                page.SaveComponent();
                page.ChangesApplied();
            }
            // OK alone does not mean changed: the result is true only if a page called SetDirty
            // during this edit.
            return dirty;
        }
    }
}
