using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Utility;
using System;
using SelleZo.Sequence.Diagrams.Serialization;
using SelleZo.Sequence.Serialization;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// Is used to return multiples activities and links to the client.
    /// </summary>
    public class MultipleWorkflowDiagramElementsProxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleWorkflowDiagramElementsProxy" /> class.
        /// </summary>
        /// <param name="activities">The activities.</param>
        /// <param name="links">The links.</param>
        /// <param name="diagramId">The diagram identifier.</param>
        internal MultipleWorkflowDiagramElementsProxy(IEnumerable<WorkflowDiagramElementProxy> activities, IEnumerable<LinkWorkflowDiagramElementProxy> links, Guid diagramId)
        {
            // Null sequences are rejected; empty ones are allowed and give empty arrays.
            Guard.ArgumentNotNull("activities", activities);
            Guard.ArgumentNotNull("links", links);

            this.DiagramId = diagramId;
            // The sequences are copied into arrays, so later changes to the caller's collections
            // are not seen, and a lazy query runs only once, here.
            this.Activities = activities.ToArray();
            this.Links = links.ToArray();
        }

        /// <summary>
        /// Gets or sets the diagram identifier.
        /// </summary>
        /// <value>
        /// The diagram identifier.
        /// </value>
        public Guid DiagramId { get; set; }

        /// <summary>
        /// The activities.
        /// </summary>
        /// <value>
        /// The activities.
        /// </value>
        public WorkflowDiagramElementProxy[] Activities { get; private set; }

        /// <summary>
        /// The links.
        /// </summary>
        /// <value>
        /// The links.
        /// </value>
        public LinkWorkflowDiagramElementProxy[] Links { get; private set; }
    }
}
