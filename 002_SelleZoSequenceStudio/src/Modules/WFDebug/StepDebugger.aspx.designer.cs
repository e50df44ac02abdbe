namespace SelleZo.Sequence.Studio.Modules.WFDebug {
    
    
    public partial class StepDebugger {
        
        /// <summary>
        /// WizardForm control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        
        /// <summary>
        /// ProcessLabPage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ProcessLabPage;
    }
}
