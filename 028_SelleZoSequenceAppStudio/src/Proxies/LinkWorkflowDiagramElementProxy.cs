using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Definitions.UnitTesting;
using SelleZo.Sequence.Dto;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    ///     Represents a link that goes from one activity to other.
    /// </summary>
    public class LinkWorkflowDiagramElementProxy
    {
        /// <summary>
        ///     Gets the style of the link, which defines orthogonality and fixed points.
        /// </summary>
        /// <value>
        ///     The style.
        /// </value>
        public string Style { get; private set; } = "edge";

        /// <summary>
        ///     Initializes a new instance of the <see cref="LinkWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="sourceElementId">The source element identifier.</param>
        /// <param name="targetElementId">The target element identifier.</param>
        /// <param name="id">The id of the link.</param>
        /// <param name="linkType">Type of the link.</param>
        internal LinkWorkflowDiagramElementProxy(string sourceElementId, string targetElementId, string id, LinkType linkType)
        {
            // Only the four identifiers are set here; Style stays "edge" and SourceChanged stays
            // false unless the longer constructor overrides them.
            this.Id = id;
            this.SourceElementId = sourceElementId;
            this.TargetElementId = targetElementId;
            this.LinkType = linkType;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LinkWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="sourceElementId">The source element identifier.</param>
        /// <param name="targetElementId">The target element identifier.</param>
        /// <param name="id">The id of the link.</param>
        /// <param name="linkType">Type of the link.</param>
        /// <param name="diagramElement">The diagram element.</param>
        /// <param name="sourceChanged">if set to <c>true</c> the source of the link has been changed.</param>
        internal LinkWorkflowDiagramElementProxy(string sourceElementId, string targetElementId, string id, LinkType linkType, global::SelleZo.Sequence.Diagrams.LinkWorkflowDiagramElement diagramElement, bool sourceChanged = false)
            : this(sourceElementId, targetElementId, id, linkType)
        {
            // With no diagram element the link keeps the default "edge" style.
            if (diagramElement != null)
            {
                // Exit and entry points are used only in complete X/Y pairs; a lone X or Y without
                // its partner is dropped. With ExitX=1, ExitY=0.5, EntryX=0 and EntryY=0.5 the
                // style becomes "exitX=1;exitY=0.5;entryX=0;entryY=0.5".
                if (diagramElement.ExitX.HasValue && diagramElement.ExitY.HasValue && diagramElement.EntryX.HasValue && diagramElement.EntryY.HasValue)
                {
                    // string.Format uses the invariant culture, so fractional values are always
                    // written as "0.5" whatever the current culture is.
                    this.Style = string.Format(CultureInfo.InvariantCulture, "exitX={0};exitY={1};entryX={2};entryY={3}", diagramElement.ExitX, diagramElement.ExitY, diagramElement.EntryX, diagramElement.EntryY);
                }
                else if (diagramElement.ExitX.HasValue && diagramElement.ExitY.HasValue)
                {
                    this.Style = string.Format(CultureInfo.InvariantCulture, "exitX={0};exitY={1}", diagramElement.ExitX, diagramElement.ExitY);
                }
                else if (diagramElement.EntryX.HasValue && diagramElement.EntryY.HasValue)
                {
                    this.Style = string.Format(CultureInfo.InvariantCulture, "entryX={0};entryY={1}", diagramElement.EntryX, diagramElement.EntryY);
                }
            }

            // This is set after the style step, so it applies even when diagramElement is null.
            this.SourceChanged = sourceChanged;
        }

        public LinkWorkflowDiagramElementProxy(Link link)
            : this(link, LinkType.Normal) { }

        /// <summary>
        /// The style is left as "edge" and SourceChanged as false, because a Link carries no
        /// routing points; ids are written in the default Guid format.
        /// </summary>
        public LinkWorkflowDiagramElementProxy(Link link, LinkType type)
        {
            this.Id = link.Id.ToString();
            this.SourceElementId = link.SourceActivityId.ToString();
            this.TargetElementId = link.TargetActivityId.ToString();
            this.LinkType = type;
        }

        /// <summary>
        ///     Gets the id.
        /// </summary>
        /// <value>
        ///     The id.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        ///     Gets the source element id.
        /// </summary>
        /// <value>
        ///     The source element id.
        /// </value>
        public string SourceElementId { get; set; }

        /// <summary>
        ///     Gets the target element id.
        /// </summary>
        /// <value>
        ///     The target element id.
        /// </value>
        public string TargetElementId { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="LinkWorkflowDiagramElementProxy" /> is reconnected to another
        /// source.
        /// </summary>
        /// <value><c>true</c> if source changed; otherwise, <c>false</c>.</value>
        public bool SourceChanged { get; private set; }

        /// <summary>
        /// The type of the link.
        /// </summary>
        /// <value>
        /// The type of the link.
        /// </value>
        [DefaultValue(LinkType.Normal)]
        public LinkType LinkType { get; set; }
    }
}
