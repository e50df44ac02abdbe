/*
 * Adapts the generic hierarchical item container designer to RadSiteMap. It gives the base class
 * the item property names, titles and template location, and it supplies the action list and
 * binding editor. Node templates are edited on the site map's DefaultLevelSettings and not on the
 * control itself. Each access to ActionList or BindingCollectionEditor creates a new instance.
 */
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadSiteMapDesigner : HierarchicalControlItemContainerDesigner<RadSiteMapNode>
    {
        protected override ControlItemContainerActionList ActionList
        {
            get { return new RadSiteMapDesignerActionList(this); }
        }

        internal override string ItemPropertyName
        {
            get { return "Node"; }
        }

        protected override string ItemTemplatePropertyName
        {
            get { return "NodeTemplate"; }
        }

        protected override object ItemTemplateContainer
        {
            get { return ((RadSiteMap)Component).DefaultLevelSettings; }
        }

        protected override NavigationItemBindingCollectionEditor BindingCollectionEditor
        {
            // The editor edits RadSiteMapNodeBinding entries within the current designer view.
            get { return new NavigationItemBindingCollectionEditor(DesignerView, typeof(RadSiteMapNodeBinding)); }
        }

        internal override string ControlItemContainerTitle
        {
            get { return "RadSiteMap"; }
        }

        internal override string ControlItemTitle
        {
            get { return "RadSiteMapNode"; }
        }

        internal override string ShortControlItemContainerName
        {
            get { return "SiteMap"; }
        }
    }
}
