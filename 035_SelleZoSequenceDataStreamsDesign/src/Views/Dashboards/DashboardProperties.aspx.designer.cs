namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    
    
    /// <summary>
    /// DashboardProperties class.
    /// </summary>
    /// <remarks>
    /// Auto-generated partial class.
    /// </remarks>
    public partial class DashboardProperties
    {
        
        /// <summary>
        /// WizardContent control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.PlaceHolder WizardContent;
        
        /// <summary>
        /// WizardForm control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        
        /// <summary>
        /// DashboardPropertiesEditorPage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage DashboardPropertiesEditorPage;
    }
}
