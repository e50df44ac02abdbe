namespace SelleZo.Sequence.Design.Web.UI.Messaging {
    
    
    public partial class SqlFunctionDefinitionWizard {
        /// <summary>
        /// wizardForm control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm wizardForm;
        
        /// <summary>
        /// sqlFunctionDefinitionWizard control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage sqlFunctionDefinitionWizard;
    }
}
