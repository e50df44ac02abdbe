using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// A connector is an activity that also carries its own outgoing or incoming links.
    /// </summary>
    public class ConnectorWorkflowDiagramElementProxy : ActivityWorkflowDiagramElementProxy
    {
        public ConnectorWorkflowDiagramElementProxy() 
        {
            // The parameterless constructor starts with an empty list, so Links is never null on
            // this path.
            this.Links = new List<LinkWorkflowDiagramElementProxy>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="diagramElement">The diagram element.</param>
        /// <param name="activityType">Type of the activity.</param>
        /// <param name="imagePath">The image path.</param>
        /// <param name="links">The links.</param>
        public ConnectorWorkflowDiagramElementProxy(global::SelleZo.Sequence.Diagrams.ActivityWorkflowDiagramElement diagramElement, Type activityType, string imagePath, List<LinkWorkflowDiagramElementProxy> links)
            : base(diagramElement, activityType, imagePath)
        {
            // The caller's list is stored as given; a null argument leaves Links null.
            this.Links = links;
        }

        /// <summary>
        /// The links
        /// </summary>
        public List<LinkWorkflowDiagramElementProxy> Links { get; private set; }
    }
}
