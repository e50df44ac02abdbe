using SelleZo.Sequence.Forms.Design.Html;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace SelleZo.Sequence.Forms.Design.Layouts
{
    /// <summary>
    /// Provides Layout specific smart data entries in the Smart panel (panel that displays available actions).
    /// </summary>
    internal sealed class SectionHtmlElementActionList : DesignerActionList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SectionHtmlElementActionList" /> class with the associated <see cref="T:SelleZo.Sequence.Forms.Design.Html.HtmlElement" />
        /// </summary>
        /// <param name="htmlElement">The associated <see cref="T:SelleZo.Sequence.Forms.Design.Html.HtmlElement" />.</param>
        public SectionHtmlElementActionList(HtmlElement htmlElement)
            : base(htmlElement)
        {
        }

        /// <summary>
        /// Gets the collection of <see cref="T:System.ComponentModel.Design.DesignerActionItem" /> objects contained in the list.
        /// </summary>
        /// <returns>A <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection" /> of <see cref="T:System.ComponentModel.Design.DesignerActionItem" /> objects contained in the list.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // The node is rebuilt on each call, so the actions reflect the section's current
            // header and body.
            const string Category = "Section Editing";
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
            SectionHtmlElementNode node = new SectionHtmlElementNode(
                this.Component as HtmlElement);

            // Each kind is offered only while it is missing, which keeps a section to at most one
            // added header and one added body.
            if (!node.HasHeader)
            {
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddHeader", "Add Header", Category, "Add Header", false));
            }

            if (!node.HasBody)
            {
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddBody", "Add Body", Category, "Add Body", false));
            }

            foreach (DesignerActionItem actionItem in actionItems)
            {
                actionItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }

            return actionItems;
        }

        /// <summary>
        /// Adds a header to the section.
        /// </summary>
        public void AddHeader()
        {
            FormDocumentDesignerHelper.AddSectionHeader(this.Component as HtmlElement);
        }

        /// <summary>
        /// Adds a body to the section.
        /// </summary>
        public void AddBody()
        {
            FormDocumentDesignerHelper.AddSectionBody(this.Component as HtmlElement);
        }
    }
}
