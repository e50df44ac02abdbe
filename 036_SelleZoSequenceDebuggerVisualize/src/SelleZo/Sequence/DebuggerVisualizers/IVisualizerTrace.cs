using System;

namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// Receives what happens while a debuggee expression is evaluated and its members are read:
    /// messages and the errors met. The quick watch's message control implements it.
    /// </summary>
    public interface IVisualizerTrace
    {
        void TraceMessage(string message);

        void TraceError(Exception exception);
    }
}
