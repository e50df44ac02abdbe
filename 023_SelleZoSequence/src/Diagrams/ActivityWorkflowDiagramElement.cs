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
