namespace SelleZo.Sequence.Studio.Modules.WFDebug {
    
    
    public partial class WFDiagramDebug {
        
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
        
        /// <summary>
        /// hdDisplayMode control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdDisplayMode;
    }
}
