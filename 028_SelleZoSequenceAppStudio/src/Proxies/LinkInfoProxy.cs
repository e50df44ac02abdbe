/*
 * Holds a link between two elements as string ids plus a link type, built from raw strings or from
 * a Link whose numeric-or-other ids are turned into text.
 */
namespace SelleZo.Sequence.AppStudio.Proxies
{
    public class LinkInfoProxy
    {
        internal LinkInfoProxy(string sourceElementId, string targetElementId, string id, LinkType linkType)
        {
            Id = id;
            SourceElementId = sourceElementId;
            TargetElementId = targetElementId;
            this.LinkType = linkType;
        }

        /// <summary>
        /// Uses LinkType.Normal as the type when none is given.
        /// </summary>
        public LinkInfoProxy(Link link) : this(link, LinkType.Normal) { }

        public LinkInfoProxy(Link link, LinkType type)
        {
            Id = link.Id.ToString();
            SourceElementId = link.SourceActivityId.ToString();
            TargetElementId = link.TargetActivityId.ToString();
            this.LinkType = type;

        }

        public string Id { get; set; }
        public string SourceElementId { get; set; }
        public string TargetElementId { get; set; }
        /// <summary>
        /// This attribute only informs serializers and designers; the actual value is set by the
        /// constructors.
        /// </summary>
        [System.ComponentModel.DefaultValue(LinkType.Normal)]
        public LinkType LinkType { get; set; }
    }

   
}
