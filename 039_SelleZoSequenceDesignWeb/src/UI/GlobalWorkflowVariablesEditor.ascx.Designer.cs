#pragma warning disable 1591

namespace SelleZo.Sequence.Design.Web.UI {
    
    
    /// <summary>
    /// GlobalWorkflowVariablesEditor class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class GlobalWorkflowVariablesEditor {
        
        /// <summary>
        /// dmDataManager control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Web.UI.DataManagerControl dmDataManager;
        
        /// <summary>
        /// grdWorkflowVariables control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.GridView grdWorkflowVariables;
        
        /// <summary>
        /// lblAddNewVariable control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblAddNewVariable;
        
        /// <summary>
        /// lnkAddNewVariable control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton lnkAddNewVariable;
    }
}
#pragma warning restore 1591
