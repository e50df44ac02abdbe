namespace SelleZo.Sequence.Design.Web.UI.Activities.Data {
    public partial class DataUpdateActivityWizard {
        
        /// <summary>
        /// UpdateActivityWizardForm control.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm UpdateActivityWizardForm;
        
        /// <summary>
        /// ActivityDetailsPage control.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ActivityDetailsPage;
        
        /// <summary>
        /// UpdateActivityPage control.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage UpdateActivityPage;
        
        /// <summary>
        /// AdvancedOptionsPage control.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage AdvancedOptionsPage;
    }
}
