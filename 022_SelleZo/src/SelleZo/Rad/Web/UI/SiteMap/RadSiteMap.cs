using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A site map: nested lists of the nodes of its data source or markup.</summary>
    [EmbeddedSkin("SiteMap")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadSiteMap : RadWebControl
    {
        private readonly SiteMapLevelSetting defaultLevelSettings = new SiteMapLevelSetting();

        /// <summary>The settings of the levels that have none of their own, with the node template.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public SiteMapLevelSetting DefaultLevelSettings
        {
            get { return defaultLevelSettings; }
        }
    }

    /// <summary>How a level of a site map shows its nodes.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SiteMapLevelSetting
    {
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadSiteMapNode))]
        public ITemplate NodeTemplate { get; set; }
    }
}
