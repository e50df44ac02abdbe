namespace SelleZo.Sequence.Diagrams
{
    using System.ComponentModel;

    /// <summary>
    /// Represents the lines that connect elements in a workflow.
    /// </summary>
    [System.Serializable]
    public sealed class LinkWorkflowDiagramElement : WorkflowDiagramElement
    {
        /// <summary>
        /// Gets the type of workflow diagram element.
        /// </summary>
        /// <value>
        /// The type of workflow diagram element.
        /// </value>
        public override WorkflowDiagramElementType Type
        {
            get
            {
                return WorkflowDiagramElementType.Link;
            }
        }

        /// <summary>
        /// Gets a reference to a link.
        /// </summary>
        [Browsable(false)]
        public LinkReference LinkRef
        {
            get
            {
                // The "Link" key is shared storage, so the reference is created on first read and
                // the same instance is returned on every later read.
                return this.GetOrCreate<LinkReference>("Link");
            }
        }

        /// <summary>
        /// Gets or sets the exit x-coordinate of the drag.
        /// When present, this value must be a number between -1 and 1,The percentage of the shape's width between its left (0) and right (1) where the drag ends.
        /// ex. If the value is 0.5, then the drag would exit from the middle of the shape.
        /// </summary>
        [Browsable(false)]
        public double? ExitX
        {
            // Null means no exit point was set. The setter does not check the -1 to 1 range, so
            // callers must keep it.
            get { return this.Get<double?>("ExitX"); }
            set { this.Set<double?>("ExitX", value); }
        }

        /// <summary>
        /// Gets or sets the exit y-coordinate of the drag.
        /// When present, this value must be a number between -1 and 1, The percentage of the shape's height between its top (0) and bottom (1) where the drag ends.
        /// </summary>
        [Browsable(false)]
        public double? ExitY
        {
            get { return this.Get<double?>("ExitY"); }
            set { this.Set<double?>("ExitY", value); }
        }

        /// <summary>
        /// Gets or sets the entry x-coordinate of the drag.
        /// When present, this value must be a number between -1 and 1, The percentage of the shape's width between its left (0) and right (1) where the drag begins.
        /// </summary>
        [Browsable(false)]
        public double? EntryX
        {
            // Entry values use the same convention as exit values: 0.5, 0.5 is the centre of the
            // shape. The range is likewise not checked here.
            get { return this.Get<double?>("EntryX"); }
            set { this.Set<double?>("EntryX", value); }
        }

        /// <summary>
        /// Gets or sets the entry y-coordinate of the drag.
        /// When present, this value must be a number between -1 and 1, The percentage of the shape's height between its top (0) and bottom (1) where the drag begins.
        /// </summary>
        [Browsable(false)]
        public double? EntryY
        {
            get { return this.Get<double?>("EntryY"); }
            set { this.Set<double?>("EntryY", value); }
        }

        ///<inheritdoc />
        protected override void OnSetParent()
        {
            // The base runs first so that Diagram reflects the new parent before the link
            // registers with it. With no diagram the registration is skipped.
            base.OnSetParent();

            // register element in diagram
            this.Diagram?.RegisterLink(this);
        }

        ///<inheritdoc />
        protected override void OnDetaching()
        {
            // The link unregisters after the base detach logic has run. With no diagram there is
            // nothing to unregister from.
            base.OnDetaching();

            // unregister element from diagram
            this.Diagram?.UnregisterLink(this);
        }
    }
}
