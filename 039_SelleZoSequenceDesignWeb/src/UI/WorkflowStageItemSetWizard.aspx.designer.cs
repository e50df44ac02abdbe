namespace SelleZo.Sequence.Design.Web.UI {
    
    
    /// <summary>
    /// WorkflowStageItemSetWizard class.
    /// </summary>
    /// <remarks>
    /// Auto-generated partial class. Do not modify.
    /// </remarks>
    public partial class WorkflowStageItemSetWizard {
        
        /// <summary>
        /// PageValidationSummary control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;
        
        /// <summary>
        /// WizardForm control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        
        /// <summary>
        /// WorkflowStagesPage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WorkflowStagesPage;
    }
}
