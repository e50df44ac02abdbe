namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>A web visualizer: the dialog that shows a debuggee object of the types it serves.</summary>
    public interface IWebDebuggerVisualizer
    {
        /// <summary>The dialog to open for the object; null when the visualizer can't show it.</summary>
        WebDebuggerVisualizerDialogOptions GetModalDialogOptions(object debuggeeObject);
    }
}
