namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>A visualizer found for a type, with the description its menu item shows.</summary>
    public sealed class WebDebuggerVisualizerInfo
    {
        public WebDebuggerVisualizerInfo(IWebDebuggerVisualizer visualizer, string description)
        {
            Visualizer = visualizer;
            Description = description;
        }

        public IWebDebuggerVisualizer Visualizer { get; private set; }

        public string Description { get; private set; }
    }
}
