namespace SelleZo.Sequence.Studio.Modules.WFDebug {
    
    
    public partial class SubForm {
        
        /// <summary>
        /// DocumentTypeLiteral control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Literal DocumentTypeLiteral;
        
        /// <summary>
        /// IECompatModeLiteral control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Literal IECompatModeLiteral;
    }
}
