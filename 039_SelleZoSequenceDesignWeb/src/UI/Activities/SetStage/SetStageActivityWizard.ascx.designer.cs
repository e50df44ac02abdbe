namespace SelleZo.Sequence.Design.Web.UI.Activities.SetStage {
    public partial class SetStageActivityWizard {
        
        /// <summary>
        /// WizardForm control.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        
        /// <summary>
        /// ActivityDetailsPage control.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ActivityDetailsPage;
        
        /// <summary>
        /// StageSettingsPage control.
        /// </summary>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage StageSettingsPage;
    }
}
