/*
 * Defines a list box tree node fixed to the Template kind. Each constructor forwards its arguments
 * to the base with ListBoxTreeNodeType.Template. The double-click client script becomes an empty
 * string, and the node text is written out in a __ds__templateName attribute.
 */
using System.Web.UI;

namespace SelleZo.Sequence.UXStudio.DataModel
{
    public class TemplateTypeListBoxTreeNode : ListBoxTreeNode
    {
        public TemplateTypeListBoxTreeNode(string text, bool enabled)
            : base(text, ListBoxTreeNodeType.Template, enabled)
        { }

        public TemplateTypeListBoxTreeNode(string text, string value, bool enabled)
            : base(text, value, ListBoxTreeNodeType.Template, enabled)
        { }

        public TemplateTypeListBoxTreeNode(string text, string value, string imageUrl, bool enabled)
            : base(text, value, imageUrl, ListBoxTreeNodeType.Template, enabled)
        { }

        public TemplateTypeListBoxTreeNode(string text, string value, string imageUrl, string navigateUrl, string target, bool enabled)
            : base(text, value, imageUrl, navigateUrl, target, ListBoxTreeNodeType.Template, enabled)
        { }

        /// <summary>
        /// Replaces the base double-click client script with an empty string for template nodes.
        /// </summary>
        public override string OnDblClientClick
        {
            get
            {
                return string.Empty;
            }
        }

        protected override void RenderPreText(HtmlTextWriter writer)
        {
            base.RenderPreText(writer);

            // AddAttribute only queues the attribute for the next RenderBeginTag call on this
            // writer, so it attaches to whichever tag is opened after this step.
            writer.AddAttribute("__ds__templateName", Text);
        }
    }
}
