namespace SelleZo.Sequence.Diagrams
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The shape of a container on a diagram; the container's own flow is drawn on the diagram
    /// it refers to.
    /// </summary>
    [Serializable]
    [SelleZo.Sequence.ComponentModel.DebuggingTypeDescriptionProvider(SelleZo.Sequence.ComponentModel.Cm.ContainerWorkflowDiagramElementDebuggingTypeDescriptionProvider)]
    public sealed class ContainerWorkflowDiagramElement : WorkflowDiagramElement
    {
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Container; }
        }

        [Browsable(false)]
        public WorkflowDiagramReference DiagramRef
        {
            get { return this.GetOrCreate<WorkflowDiagramReference>("Diagram"); }
            // The designer points a new or copied container at its diagram.
            set { this.Set("Diagram", value); }
        }

        public string Name
        {
            get { return this.Get<string>("Name"); }
            set { this.Set("Name", value); }
        }

        public string Alias
        {
            get { return this.Get<string>("Alias"); }
            set { this.Set("Alias", value); }
        }

        public string Description
        {
            get { return this.Get<string>("Description"); }
            set { this.Set("Description", value); }
        }

        /// <summary>
        /// Whether the diagram shows the description on the shape.
        /// </summary>
        public bool DisplayDescription
        {
            get { return this.Get<bool>("DisplayDescription"); }
            set { this.Set("DisplayDescription", value); }
        }

        protected override void OnSetParent()
        {
            base.OnSetParent();
            this.Diagram?.RegisterContainer(this);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.Diagram?.UnregisterContainer(this);
        }
    }
}
