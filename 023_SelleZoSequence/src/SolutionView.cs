using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Base of the ways a solution is presented to users; the kinds add their own settings.
    /// </summary>
    [Serializable]
    public abstract class SolutionView : WorkflowElement
    {
        /// <summary>
        /// The view's name, unique among the solution's views.
        /// </summary>
        public String Name
        {
            get { return this.Get<String>("Name"); }
            set { this.Set<String>("Name", value); }
        }
    }
}
