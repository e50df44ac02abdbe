namespace SelleZo.Sequence.AppStudio.Diagrams {
    
    
    public partial class LinkPropertiesWizard {
        
        /// <summary>
        /// wizardForm control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm wizardForm;
        
        /// <summary>
        /// LinkPropertiesPage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage LinkPropertiesPage;
    }
}
