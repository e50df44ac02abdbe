/*
 * A modal dialog that edits a RadContextMenu's Targets collection in place. Four add buttons each
 * append a new target of one kind, and the remove button deletes the selected target. The list on
 * the left mirrors the collection, and the property grid on the right shows the selected target.
 * After every change RadContextMenuDesigner calls RefreshAvailableTargets, which rebuilds the list
 * and reselects a given target. OK and Cancel only set DialogResult and close, so any rollback of
 * a cancelled edit is left to the designer transaction around ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Editor for the context menu targets.
    /// </summary>
    public partial class ContextMenuTargetEditorForm
        : Form
    {
        /// <summary>
        /// The menu whose live Targets collection every handler reads and changes. It is set once,
        /// in the constructor.
        /// </summary>
        private RadContextMenu _contextMenu;
  
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuTargetEditorForm"/> class.
        /// </summary>
        /// <param name="contextMenu">Context menu.</param>
        public ContextMenuTargetEditorForm(RadContextMenu contextMenu)
        {
            _contextMenu = contextMenu;
            InitializeComponent();
            // The header logo is the menu type's toolbox bitmap, read from its
            // ToolboxBitmapAttribute.
            ToolboxBitmapAttribute tAttr = DesignTimeHelper.GetAttribute<ToolboxBitmapAttribute>(contextMenu);
            productLogoPictureBox.Image = tAttr.GetImage(contextMenu, false);
        }

        #region Events

        /// <summary>
        /// The list is filled with nothing selected, so the property grid starts empty.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            RefreshAvailableTargets(null);
        }

        private void listTargets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, for example after the list is rebuilt without a match, the grid
            // is cleared.
            if (listTargets.SelectedItem != null)
            {
                // Grid edits change the target object itself, because TargetInfo only wraps it.
                gridTargetProperties.SelectedObject = ((TargetInfo)listTargets.SelectedItem).Target;
            }
            else
            {
                gridTargetProperties.SelectedObject = null;
            }
        }

        /// <summary>
        /// This applies the same neighbour-selection and removal steps as removeButton_Click.
        /// </summary>
        private void btnRemoveTarget_Click(object sender, EventArgs e)
        {
            ContextMenuTarget selection = null;
            if (listTargets.SelectedItem != null)
            {
                if (listTargets.Items.Count > 1)
                {
                    selection = (listTargets.Items[(listTargets.SelectedIndex == 0) ? (listTargets.SelectedIndex + 1) : (listTargets.SelectedIndex - 1)] as TargetInfo).Target;
                }

                _contextMenu.Targets.Remove(((TargetInfo)listTargets.SelectedItem).Target);
            }

            RefreshAvailableTargets(selection);
        }

        /// <summary>
        /// Rebuilds the list from the collection in its current order. A target is selected only if
        /// it is the same reference as selectedTarget, so passing null, or a target no longer in
        /// the collection, leaves nothing selected.
        /// </summary>
        private void RefreshAvailableTargets(ContextMenuTarget selectedTarget)
        {
            listTargets.Items.Clear();
            foreach (ContextMenuTarget target in _contextMenu.Targets)
            {
                TargetInfo targetInfo = new TargetInfo(target);
                listTargets.Items.Add(targetInfo);
                if (target == selectedTarget)
                {
                    listTargets.SelectedItem = targetInfo;
                }
            }
        }

        private ToolStripItem GetItem(string text, Type tag)
        {
            return new ToolStripButton()
            {
                Text = text,
                Tag = tag
            };
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Paints a 50-pixel dark band across the top, behind the logo and product name, which use
        /// the same colour.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Brush b = new SolidBrush(Color.FromArgb(45, 45, 48)))
            {
                e.Graphics.FillRectangle(b, 0, 0, Width, 50);
            }
        }

        private void addControlTargetButton_Click(object sender, EventArgs e)
        {
            // Each add handler appends a default-constructed target and then refreshes with it, so
            // the new target is selected and shown in the grid straight away.
            ContextMenuControlTarget target = new ContextMenuControlTarget();
            _contextMenu.Targets.Add(target);
            RefreshAvailableTargets(target);
        }

        private void addElementTargetButton_Click(object sender, EventArgs e)
        {
            ContextMenuElementTarget target = new ContextMenuElementTarget();
            _contextMenu.Targets.Add(target);
            RefreshAvailableTargets(target);
        }

        private void addTagNameTargetButton_Click(object sender, EventArgs e)
        {
            ContextMenuTagNameTarget target = new ContextMenuTagNameTarget();
            _contextMenu.Targets.Add(target);
            RefreshAvailableTargets(target);
        }

        private void addDocumentTargetButton_Click(object sender, EventArgs e)
        {
            ContextMenuDocumentTarget target = new ContextMenuDocumentTarget();
            _contextMenu.Targets.Add(target);
            RefreshAvailableTargets(target);
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            ContextMenuTarget selection = null;
            if (listTargets.SelectedItem != null)
            {
                if (listTargets.Items.Count > 1)
                {
                    // The neighbour to select after removal is the previous item, or the next one
                    // when the first item is selected. With three items and index 0 selected,
                    // index 1 is chosen. With index 2 selected, index 1 is chosen. With only one
                    // item, selection stays null.
                    selection = (listTargets.Items[(listTargets.SelectedIndex == 0) ? (listTargets.SelectedIndex + 1) : (listTargets.SelectedIndex - 1)] as TargetInfo).Target;
                }

                // Removal is by reference on the live collection and happens before the list is
                // rebuilt.
                _contextMenu.Targets.Remove(((TargetInfo)listTargets.SelectedItem).Target);
            }

            RefreshAvailableTargets(selection);
        }

        #endregion

        /// <summary>
        /// Wraps a target for the list box, which displays ToString: the target's runtime type
        /// name, such as ContextMenuControlTarget.
        /// </summary>
        private class TargetInfo
        {
            private ContextMenuTarget _target;

            public ContextMenuTarget Target
            {
                get { return _target; }
            }

            public TargetInfo(ContextMenuTarget target)
            {
                _target = target;
            }

            public override string ToString()
            {
                return _target.GetType().Name;
            }
        }
    }
}
