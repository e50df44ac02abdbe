namespace SelleZo.Sequence.Diagrams
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The shape of an activity on a diagram.
    /// </summary>
    [Serializable]
    public sealed class ActivityWorkflowDiagramElement : WorkflowDiagramElement
    {
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Activity; }
        }

        [Browsable(false)]
        public ActivityReference ActivityRef
        {
            get { return this.GetOrCreate<ActivityReference>("Activity"); }
        }

        /// <summary>
        /// Whether the diagram shows the activity's description on the shape.
        /// </summary>
        public bool DisplayDescription
        {
            get { return this.Get<bool>("DisplayDescription"); }
            set { this.Set("DisplayDescription", value); }
        }

        protected override void OnSetParent()
        {
            base.OnSetParent();
            this.Diagram?.RegisterActivity(this);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.Diagram?.UnregisterActivity(this);
        }
    }
}
