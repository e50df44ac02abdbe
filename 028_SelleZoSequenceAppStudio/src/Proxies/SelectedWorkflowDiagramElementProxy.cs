using System;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    ///     Represents a selected diagram element in the workflow designer.
    /// </summary>
    [Serializable]
    public class SelectedWorkflowDiagramElementProxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedWorkflowDiagramElementProxy"/> class.
        /// </summary>
        public SelectedWorkflowDiagramElementProxy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedWorkflowDiagramElementProxy"/> class.
        /// </summary>
        /// <param name="id">The Identifier of the selected object.</param>
        /// <param name="type">The object type.</param>
        public SelectedWorkflowDiagramElementProxy(Guid id, WorkflowDiagramElementType type)
        {
            // This overload always marks the selection as not a link; use the three-argument
            // overload for links.
            this.Id = id;
            this.Type = type;
            this.IsLink = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedWorkflowDiagramElementProxy"/> class.
        /// </summary>
        /// <param name="id">The Identifier of the selected object.</param>
        /// <param name="type">The object type.</param>
        /// <param name="isLink">This boolean indicates if the object is a link.</param>
        public SelectedWorkflowDiagramElementProxy(Guid id, WorkflowDiagramElementType type, Boolean isLink)
        {
            // The type is stored alongside the link flag, so a link selection still carries a
            // WorkflowDiagramElementType value.
            this.Id = id;
            this.Type = type;
            this.IsLink = isLink;
        }

        /// <summary>
        /// Gets or sets the object Identifier.
        /// </summary>
        /// <value>
        /// The Identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>
        /// The object type.
        /// </value>
        public WorkflowDiagramElementType Type { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SelectedWorkflowDiagramElementProxy"/> is a link.
        /// </summary>
        /// <value>
        /// True if a link; Otherwise, false.
        /// </value>
        public Boolean IsLink { get; set; }
    }
}
