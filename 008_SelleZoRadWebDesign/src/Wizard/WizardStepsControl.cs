/*
 * Turns the tabbed wizard dialog into a step-by-step one: the base OK, Apply and Cancel buttons
 * are hidden and replaced by Previous, Next, Finish and Cancel, which move the tab selection or
 * close the dialog. Every selection change, whether from a button or from clicking a tab, passes
 * through TabSelected. TabSelected remembers the last tab and calls OnStepChanged only when both
 * the old and the new tab hold a WizardStep as their first control; otherwise it just refreshes
 * the buttons. Button state is recomputed from the selected index and the open step's flags, first
 * at load and then after every move.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A wizard whose tabs are steps taken in order: Previous and Next move between the tabs, Finish
    /// saves the pages as OK does, and each step's flags (<see cref="WizardStep"/>) enable the
    /// buttons. Moving from one step to another calls <see cref="OnStepChanged"/>.
    /// </summary>
    public class WizardStepsControl : WizardTabControl
    {
        /// <summary>
        /// Created and placed in InitializeSteps; protected, so derived wizards can reach them.
        /// </summary>
        protected Button btnPrevious;
        protected Button btnNext;
        protected Button btnFinish;
        protected Button btnCancel;
        /// <summary>
        /// Tab selected before the latest change, which lets TabSelected tell which step was left;
        /// null until the first selection or OnLoad.
        /// </summary>
        private TabPage previousTab;

        /// <summary>
        /// Both constructors end in InitializeSteps, which relies on the base constructor having
        /// already built the tab control and base buttons.
        /// </summary>
        protected WizardStepsControl()
        {
            InitializeSteps();
        }

        public WizardStepsControl(string selectedTab, IDesigner designer)
            : base(selectedTab, designer)
        {
            InitializeSteps();
        }

        /// <summary>The tab of the open step.</summary>
        public TabPage CurrentStep
        {
            get { return ((TabControl)tabControl).SelectedTab; }
        }

        /// <summary>
        /// Looks only at the tab's first child control; a null tab, an empty tab, or a first
        /// control that is not a WizardStep gives null, which callers treat as a step with no
        /// limits.
        /// </summary>
        private static WizardStep StepOf(TabPage tab)
        {
            return tab != null && tab.Controls.Count > 0 ? tab.Controls[0] as WizardStep : null;
        }

        /// <summary>Enables Previous, Next and Finish as the open step allows.</summary>
        public void UpdateButtonsVisiblity()
        {
            TabControl tabs = tabControl;
            WizardStep step = StepOf(CurrentStep);
            // Example with three tabs: at index 0 Previous is off; at index 2 Next is off whatever
            // the step allows.
            int index = tabs.SelectedIndex;
            btnPrevious.Enabled = index > 0;
            // Next needs both a later tab and a step that allows going forward.
            btnNext.Enabled = index < tabs.TabCount - 1 && (step == null || step.ForwardsEnabled);
            // Finish depends only on the step, not on the position, so it can be enabled on a
            // middle tab.
            btnFinish.Enabled = step == null || step.FinishEnabled;
        }

        /// <summary>
        /// Reached only when both the left and the entered tab hold a step; an override that skips
        /// the base call leaves the buttons as they were.
        /// </summary>
        protected virtual void OnStepChanged(WizardStep previous, WizardStep next)
        {
            UpdateButtonsVisiblity();
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad may select the requested tab, which runs TabSelected while previousTab
            // is still null, so no step change fires during load.
            base.OnLoad(e);
            previousTab = CurrentStep;
            UpdateButtonsVisiblity();
        }

        private void TabSelected(object sender, EventArgs e)
        {
            TabPage current = CurrentStep;
            // The first selection and a reselection of the same tab fall through to a plain button
            // refresh.
            if (previousTab != null && previousTab != current)
            {
                WizardStep previous = StepOf(previousTab);
                WizardStep next = StepOf(current);
                // Updated before OnStepChanged runs, so a selection change made inside an override
                // is compared against the tab just entered.
                previousTab = current;
                if (previous != null && next != null)
                {
                    OnStepChanged(previous, next);
                    return;
                }
            }
            previousTab = current;
            UpdateButtonsVisiblity();
        }

        private void PreviousClick(object sender, EventArgs e)
        {
            TabControl tabs = tabControl;
            // Bound check keeps the index within 0..TabCount-1; the change raises
            // SelectedIndexChanged and so runs TabSelected.
            if (tabs.SelectedIndex > 0)
            {
                tabs.SelectedIndex--;
            }
        }

        private void NextClick(object sender, EventArgs e)
        {
            TabControl tabs = tabControl;
            if (tabs.SelectedIndex < tabs.TabCount - 1)
            {
                tabs.SelectedIndex++;
            }
        }

        private void FinishClick(object sender, EventArgs e)
        {
            // Nothing closes when ApplyChanges returns false, for instance when
            // ShouldAcceptChanges refuses.
            if (ApplyChanges())
            {
                DialogResult = AcceptResult;
                Close();
            }
        }

        private void CancelClick(object sender, EventArgs e)
        {
            // Closes without calling ApplyChanges, so the pages are not saved.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeSteps()
        {
            btnPrevious = new Button();
            btnNext = new Button();
            btnFinish = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // The base buttons stay on the form but hidden; the step buttons take their row.
            okButton.Visible = false;
            applyButton.Visible = false;
            cancelFormButton.Visible = false;
            btnPrevious.Text = "< Previous";
            btnPrevious.Size = new Size(75, 23);
            // Buttons are 75 wide with 6-pixel gaps: 355, 436, 517 and 598, so the row ends at 673
            // inside the 734-wide client area.
            btnPrevious.Location = new Point(355, 394);
            btnPrevious.Click += PreviousClick;
            btnNext.Text = "Next >";
            btnNext.Size = new Size(75, 23);
            btnNext.Location = new Point(436, 394);
            btnNext.Click += NextClick;
            btnFinish.Text = "Finish";
            btnFinish.Size = new Size(75, 23);
            btnFinish.Location = new Point(517, 394);
            btnFinish.Click += FinishClick;
            btnCancel.Text = "Cancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.Location = new Point(598, 394);
            btnCancel.Click += CancelClick;
            Controls.Add(btnPrevious);
            Controls.Add(btnNext);
            Controls.Add(btnFinish);
            Controls.Add(btnCancel);
            // Escape now goes to the visible Cancel instead of the hidden base one.
            CancelButton = btnCancel;
            // Hooked after the base constructor built the tab control, so every later selection
            // change passes through TabSelected.
            tabControl.SelectedIndexChanged += TabSelected;
            ResumeLayout(false);
        }
    }
}
