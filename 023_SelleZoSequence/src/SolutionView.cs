using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Base of the ways a solution is presented to users; the kinds add their own settings.
    /// </summary>
    [Serializable]
    public abstract class SolutionView : WorkflowElement
    {
    }
}
