namespace SelleZo.Sequence.Design.Web.UI.Security {
    
    
    /// <summary>
    /// TablePermissions class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class TablePermissions {
        
        /// <summary>
        /// WizardForm control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        
        /// <summary>
        /// PermissionsGridPage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage PermissionsGridPage;
    }
}
