/*
 * Base for RadDataForm wizard pages, exposing the edited component as a RadDataForm. Initialize
 * reads settings from the component and then subscribes to the parent wizard form's tab change
 * event, while Save, InitializeSettingsFromComponent and RefreshWizardFormSettings are empty hooks
 * for subclasses.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadDataFormWizardControl : WizardPage, IWizardPage
    {
        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException when Component isn't a
        /// RadDataForm.
        /// </summary>
        protected RadDataForm RadDataFormComponent { get { return (RadDataForm)Component; } }

        #region Public almost abstract methods

        public virtual void Save()
        {

        }

        protected virtual void InitializeSettingsFromComponent()
        {

        }

        public virtual void Initialize()
        {
            this.InitializeSettingsFromComponent();

            RadDataFormWizardForm form = this.ParentForm as RadDataFormWizardForm;
            if (form != null)
            {
                form.SelectedTabChanged += this.WizardFormSelectedTabChanged;
            }
        }

        #endregion

        protected virtual void WizardFormSelectedTabChanged(object sender, EventArgs e)
        {
            this.RefreshWizardFormSettings();
        }

        protected virtual void RefreshWizardFormSettings()
        {
        }

        /// <summary>
        /// Returns null unless ParentForm is a RadDataFormWizardForm, so callers must check for
        /// null before reading options.
        /// </summary>
        internal RadDataFormWizardFormSettings WizardFormSettings
        {
            get
            {
                RadDataFormWizardForm form = this.ParentForm as RadDataFormWizardForm;
                if (form == null)
                    return null;

                return form.WizardSettings;
            }
        }
    }
}
