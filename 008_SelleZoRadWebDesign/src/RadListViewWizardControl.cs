/*
 * Base class for the RadListView wizard pages. Initialize seeds page state from the component
 * through InitializeSettingsFromComponent, then subscribes to the parent wizard form's
 * SelectedTabChanged, and each tab change calls RefreshWizardFormSettings. Pages read shared
 * choices through WizardFormSettings, which is null when the page is not inside a
 * RadListViewWizardForm.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadListViewWizardControl : WizardPage, IWizardPage
    {
        public RadListViewWizardControl()
        {
        }

        protected RadListView RadListViewComponent
        {
            // The cast throws if the edited component is not a RadListView.
            get { return (RadListView)this.Component; }
        }

        public virtual void Save()
        {
        }

        protected virtual void InitializeSettingsFromComponent()
        {
        }

        public virtual void Initialize()
        {
            InitializeSettingsFromComponent();
            // ParentForm must already be set when Initialize runs; otherwise no tab-change
            // subscription is made.
            RadListViewWizardForm wizardForm = (ParentForm as RadListViewWizardForm);
            if (wizardForm != null)
            {
                wizardForm.SelectedTabChanged += WizardFormSelectedTabChanged;
            }
        }

        protected virtual void WizardFormSelectedTabChanged(object sender, System.EventArgs e)
        {
            RefreshWizardFormSettings();
        }

        protected virtual void RefreshWizardFormSettings()
        {
        }

        internal RadListViewWizardFormSettings WizardFormSettings
        {
            get
            {
                var p = ParentForm as RadListViewWizardForm;
                if (p == null) return null;
                return p.WizardSettings;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadListViewWizardControl";
            this.Size = new System.Drawing.Size(608, 378);
            this.ResumeLayout(false);
        }
    }


}
