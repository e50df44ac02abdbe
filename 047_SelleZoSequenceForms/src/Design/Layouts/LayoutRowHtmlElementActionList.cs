/*
 * Supplies the smart-panel actions for a row inside a layout: moving it among its sibling rows and
 * inserting a section or placeholder next to it. GetSortedActionItems and the move methods each
 * rebuild a LayoutHtmlElementNode over the parent layout through GetHtmlElementNode, so they see
 * the current row order. The row type from the owning extension decides which items are offered.
 * Moves are passed to the root designer by element id, and insertions go to
 * FormDocumentDesignerHelper with the component element.
 */
using SelleZo.Sequence.Forms.Design.Html;
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace SelleZo.Sequence.Forms.Design.Layouts
{
    /// <summary>
    /// Provides Layout specific smart data entries in the Smart panel (panel that displays available actions).
    /// </summary>
    internal sealed class LayoutRowHtmlElementActionList : DesignerActionList
    {
        /// <summary>
        /// The owning extension: its RowType picks the items offered, and its Designer supplies the
        /// element and the root designer.
        /// </summary>
        private readonly LayoutRowHtmlElementDesignerExtensionBase extension;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutRowHtmlElementActionList" /> class with the associated <see cref="T:SelleZo.Sequence.Forms.Design.Html.HtmlElement" /> and <see cref="LayoutRowHtmlElementDesignerExtensionBase" />
        /// </summary>
        /// <param name="htmlElement">The associated <see cref="T:SelleZo.Sequence.Forms.Design.Html.HtmlElement" />.</param>
        /// <param name="extension">The associated <see cref="LayoutRowHtmlElementDesignerExtensionBase" />.</param>
        public LayoutRowHtmlElementActionList(HtmlElement htmlElement, LayoutRowHtmlElementDesignerExtensionBase extension)
            : base(htmlElement)
        {
            this.extension = extension;
        }

        /// <summary>
        /// Gets the collection of <see cref="T:System.ComponentModel.Design.DesignerActionItem" /> objects contained in the list.
        /// </summary>
        /// <returns>A <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection" /> of <see cref="T:System.ComponentModel.Design.DesignerActionItem" /> objects contained in the list.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            const string Category = "Layout Row Editing";
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

            // Header and footer rows get no move items, so they keep their places at the ends.
            if (this.extension.RowType != LayoutRowHtmlElementType.Header && this.extension.RowType != LayoutRowHtmlElementType.Footer)
            {
                LayoutRowHtmlElementNode htmlElementNode = this.GetHtmlElementNode();

                if (htmlElementNode != null)
                {
                    DesignerActionMethodItem moveRowUpActionItem = new DesignerActionMethodItem(this,
                        "MoveRowUp", "Move Up", Category, "MoveUp", false);
                    DesignerActionMethodItem moveRowDownActionItem = new DesignerActionMethodItem(this,
                        "MoveRowDown", "Move Down", Category, "MoveDown", false);

                    actionItems.Add(moveRowUpActionItem);
                    actionItems.Add(moveRowDownActionItem);

                    // Example with rows Header, A, B, Footer: for A the previous row is Header, so
                    // Move Up is disabled; for B the next row is Footer, so Move Down is disabled.
                    // The casts of Previous and Next assume that every sibling node is a layout
                    // row node.
                    if (htmlElementNode.Previous == null || ((LayoutRowHtmlElementNode)htmlElementNode.Previous).NodeType == LayoutRowHtmlElementType.Header)
                    {
                        moveRowUpActionItem.Properties["Disabled"] = true;
                    }

                    if (htmlElementNode.Next == null || ((LayoutRowHtmlElementNode)htmlElementNode.Next).NodeType == LayoutRowHtmlElementType.Footer)
                    {
                        moveRowDownActionItem.Properties["Disabled"] = true;
                    }
                }
            }

            // A header offers only the Below inserts and a footer only the Above inserts, so
            // nothing is placed above the header or below the footer. Every other row gets all
            // four inserts.
            if (this.extension.RowType != LayoutRowHtmlElementType.Header)
            {
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddSectionAbove", "Add Section Above", Category, "Add Section Above", false));
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddPlaceHolderAbove", "Add PlaceHolder Above", Category, "Add PlaceHolder Above", false));
            }

            if (this.extension.RowType != LayoutRowHtmlElementType.Footer)
            {
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddSectionBelow", "Add Section Below", Category, "Add Section Below", false));
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddPlaceHolderBelow", "Add PlaceHolder Below", Category, "Add PlaceHolder Below", false));
            }

            // Each item is marked with the wrapper's safe key. Properties.Add throws on a
            // duplicate key, but every item here is newly created.
            foreach (DesignerActionItem actionItem in actionItems)
            {
                actionItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }

            return actionItems;
        }

        /// <summary>
        /// Moves the layout row before the previous row.
        /// </summary>
        public void MoveRowUp()
        {
            // Relies on a node and a previous row existing, which is true whenever the item was
            // offered enabled.
            LayoutRowHtmlElementNode htmlElementNode = this.GetHtmlElementNode();
            // The element is identified by its designer id and placed before the previous row's
            // element, which swaps the two rows.
            this.extension.Designer.RootDesigner.MoveElement(
                htmlElementNode.HtmlElement.Designer.Id,
                String.Empty,
                0,
                htmlElementNode.Previous.HtmlElement.Designer.Id,
                FormElementLocation.Before);
        }

        /// <summary>
        /// Moves the layout row after the next row.
        /// </summary>
        public void MoveRowDown()
        {
            LayoutRowHtmlElementNode htmlElementNode = this.GetHtmlElementNode();
            // Mirror of MoveRowUp: the row is placed after the next row's element.
            this.extension.Designer.RootDesigner.MoveElement(
                htmlElementNode.HtmlElement.Designer.Id,
                String.Empty,
                0,
                htmlElementNode.Next.HtmlElement.Designer.Id,
                FormElementLocation.After);
        }

        /// <summary>
        /// Adds a one column section above the layout row.
        /// </summary>
        public void AddSectionAbove()
        {
            // Component is the element given to the constructor, so the cast recovers it.
            FormDocumentDesignerHelper.AddOneColumnSectionAbove(this.Component as HtmlElement);
        }

        /// <summary>
        /// Adds a placeholder above the layout row.
        /// </summary>
        public void AddPlaceHolderAbove()
        {
            FormDocumentDesignerHelper.AddPlaceHolderAbove(this.Component as HtmlElement);
        }

        /// <summary>
        /// Adds a one column section below the layout row.
        /// </summary>
        public void AddSectionBelow()
        {
            FormDocumentDesignerHelper.AddOneColumnSectionBelow(this.Component as HtmlElement);
        }

        /// <summary>
        /// Adds a placeholder below the layout row.
        /// </summary>
        public void AddPlaceHolderBelow()
        {
            FormDocumentDesignerHelper.AddPlaceHolderBelow(this.Component as HtmlElement);
        }

        private LayoutRowHtmlElementNode GetHtmlElementNode()
        {
            // The checks below return null when any step fails: no designer, no parent element, or
            // a parent that does not carry the layout extension.
            HtmlElementDesigner designer = this.extension.Designer;

            if (designer != null)
            {
                IFormElement parent = designer.FormElement.Parent;

                if (parent != null)
                {
                    HtmlElementDesigner htmlElementDesigner = parent.Designer
                        as HtmlElementDesigner;

                    // The layout extension test ensures that the new node reads the parent's
                    // children as layout rows.
                    if (htmlElementDesigner.HasExtensions &&
                        htmlElementDesigner.Extensions.Contains<LayoutHtmlElementDesignerExtension>())
                    {
                        LayoutHtmlElementNode layoutHtmlElementNode =
                            new LayoutHtmlElementNode(htmlElementDesigner.HtmlElement);

                        // Find locates this row among the parent's children; the as-cast yields
                        // null if the node found is not a layout row node.
                        return layoutHtmlElementNode.ChildNodes.Find(
                            designer.HtmlElement) as LayoutRowHtmlElementNode;
                    }
                }
            }

            return null;
        }
    }
}
