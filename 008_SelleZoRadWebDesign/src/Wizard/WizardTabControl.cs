/*
 * Hosts a tabbed dialog for editing a designed component; pages implementing IWizardPage may sit
 * at any depth inside the tabs and are found by a recursive walk. On load, the caption and title
 * take Title, the tab whose text or name matches the requested page is selected, and every page is
 * initialized before Load is raised. OK and Apply run ApplyChanges. ApplyChanges asks
 * ShouldAcceptChanges, brackets the pages' Save calls with component-change notifications when the
 * component is sited, and redraws a ControlDesigner's design-time HTML. OK then closes with
 * AcceptResult, while Cancel closes without saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Web.UI.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Dialog of the control wizards: a title strip, a <see cref="RadTabControl"/> whose tabs hold
    /// the wizard's pages (<see cref="IWizardPage"/>), and OK, Cancel and Apply. The tab named by
    /// the selected page opens first; every page is initialized when the dialog opens; OK and Apply
    /// save every page into the designed control once <see cref="ShouldAcceptChanges"/> agrees, and
    /// tell the designer the control changed.
    /// </summary>
    public class WizardTabControl : Form
    {
        /// <summary>
        /// Tab text or name to open first; null or empty keeps the default selection.
        /// </summary>
        private readonly string selectedPage;
        /// <summary>
        /// May be null; Component is then null, and ApplyChanges skips both the notifications and
        /// the HTML refresh.
        /// </summary>
        private readonly IDesigner designer;

        /// <summary>
        /// These controls are built in InitializeComponent and are protected, so derived dialogs
        /// can hide or reuse them.
        /// </summary>
        protected RadTabControl tabControl;
        protected PictureBox pictureBox1;
        protected Label titleLabel;
        protected Button okButton;
        protected Button cancelFormButton;
        protected Button applyButton;

        /// <summary>
        /// Builds the controls only; selectedPage and designer stay null.
        /// </summary>
        protected WizardTabControl()
        {
            InitializeComponent();
        }

        public WizardTabControl(string selectedPage, IDesigner designer)
            : this()
        {
            this.selectedPage = selectedPage;
            this.designer = designer;
        }

        /// <summary>The designer of the control the wizard edits.</summary>
        public IDesigner Designer
        {
            get { return designer; }
        }

        /// <summary>The control the wizard edits.</summary>
        public IComponent Component
        {
            get { return designer != null ? designer.Component : null; }
        }

        /// <summary>
        /// Empty by default; OnLoad copies it to both the window caption and the title label.
        /// </summary>
        public virtual string Title
        {
            get { return string.Empty; }
        }

        /// <summary>The dialog result OK gives (OK; a wizard whose caller asks for Yes gives Yes).</summary>
        protected virtual DialogResult AcceptResult
        {
            get { return DialogResult.OK; }
        }

        /// <summary>Asked before the pages are saved; false keeps the control as it is.</summary>
        protected virtual bool ShouldAcceptChanges()
        {
            return true;
        }

        /// <summary>The wizard pages on the tabs, in tab order.</summary>
        protected IList<IWizardPage> Pages
        {
            get
            {
                // Built anew on every read, so the list follows the current tabs; the order is tab
                // order, then depth-first control order within each tab.
                List<IWizardPage> pages = new List<IWizardPage>();
                foreach (TabPage tab in ((TabControl)tabControl).TabPages)
                {
                    CollectPages(tab, pages);
                }
                return pages;
            }
        }

        private static void CollectPages(Control parent, List<IWizardPage> pages)
        {
            // A control that is itself a page is taken without looking inside it, so pages nested
            // in pages are not collected; any other control is searched recursively.
            foreach (Control child in parent.Controls)
            {
                IWizardPage page = child as IWizardPage;
                if (page != null)
                {
                    pages.Add(page);
                }
                else
                {
                    CollectPages(child, pages);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            Text = Title;
            titleLabel.Text = Title;
            foreach (TabPage tab in ((TabControl)tabControl).TabPages)
            {
                // No break, so when several tabs match, the last one wins; the == comparison is
                // case-sensitive.
                if (!string.IsNullOrEmpty(selectedPage) && (tab.Text == selectedPage || tab.Name == selectedPage))
                {
                    ((TabControl)tabControl).SelectedTab = tab;
                }
            }
            // Pages initialize before base.OnLoad raises Load, so Load handlers see initialized
            // pages.
            foreach (IWizardPage page in Pages)
            {
                page.Initialize();
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Saves every page into the control and tells the designer; false when
        /// <see cref="ShouldAcceptChanges"/> refused.
        /// </summary>
        protected virtual bool ApplyChanges()
        {
            if (!ShouldAcceptChanges())
            {
                return false;
            }
            // Only a sited component can supply the change service; without one, the pages are
            // still saved but the host is not notified.
            IComponentChangeService changes = Component != null && Component.Site != null
                ? (IComponentChangeService)Component.Site.GetService(typeof(IComponentChangeService))
                : null;
            if (changes != null)
            {
                // Changing before the first Save and Changed after the last bracket all edits as
                // one change; the null member marks the whole component.
                changes.OnComponentChanging(Component, null);
            }
            foreach (IWizardPage page in Pages)
            {
                // If a Save throws, the Changed notification and the HTML refresh are skipped, and
                // OK does not close.
                page.Save();
            }
            if (changes != null)
            {
                changes.OnComponentChanged(Component, null, null, null);
            }
            ControlDesigner controlDesigner = designer as ControlDesigner;
            if (controlDesigner != null)
            {
                // Only a ControlDesigner has design-time HTML to redraw; other designers get the
                // change notification alone.
                controlDesigner.UpdateDesignTimeHtml();
            }
            return true;
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            if (ApplyChanges())
            {
                DialogResult = AcceptResult;
                Close();
            }
        }

        private void ApplyButtonClick(object sender, EventArgs e)
        {
            // The result is ignored, and the dialog stays open either way.
            ApplyChanges();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Does not undo what an earlier Apply already saved.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Layout in client pixels: a 14-point bold title at the top left, a 32×32 picture at the
        /// top right, and the tab control with left-side tabs spanning y 58 to 388. The button row
        /// is at y 394, with OK, Cancel and Apply at 480, 561 and 642, ending at 717. Enter and
        /// Escape map to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl = new RadTabControl();
            pictureBox1 = new PictureBox();
            titleLabel = new Label();
            okButton = new Button();
            cancelFormButton = new Button();
            applyButton = new Button();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            titleLabel.Location = new Point(12, 14);
            titleLabel.Size = new Size(400, 30);
            titleLabel.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            pictureBox1.Location = new Point(660, 14);
            pictureBox1.Size = new Size(32, 32);
            tabControl.Location = new Point(6, 58);
            tabControl.Size = new Size(710, 330);
            tabControl.Alignment = TabAlignment.Left;
            okButton.Text = "OK";
            okButton.Location = new Point(480, 394);
            okButton.Size = new Size(75, 23);
            okButton.Click += OkButtonClick;
            cancelFormButton.Text = "Cancel";
            cancelFormButton.Location = new Point(561, 394);
            cancelFormButton.Size = new Size(75, 23);
            cancelFormButton.Click += CancelButtonClick;
            applyButton.Text = "Apply";
            applyButton.Location = new Point(642, 394);
            applyButton.Size = new Size(75, 23);
            applyButton.Click += ApplyButtonClick;
            Controls.Add(titleLabel);
            Controls.Add(pictureBox1);
            Controls.Add(tabControl);
            Controls.Add(okButton);
            Controls.Add(cancelFormButton);
            Controls.Add(applyButton);
            AcceptButton = okButton;
            CancelButton = cancelFormButton;
            ClientSize = new Size(734, 426);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }
    }
}
