namespace SelleZo.Sequence.AppStudio.Diagrams {
    
    
    public partial class WorkflowDiagramWrapper {
		
		/// <summary>
		/// form1 control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		
		/// <summary>
		/// PageScriptManager control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.ScriptManager PageScriptManager;
		
		/// <summary>
		/// WorkflowDiagram control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::SelleZo.Sequence.Diagrams.Web.UI.WorkflowDiagramControl WorkflowDiagram;
	}
}
