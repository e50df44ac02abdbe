namespace SelleZo.Sequence.AppStudio.Diagrams {
    
    
    public partial class WorkflowDiagrams {
    }
}
