/*
 * Supplies smart-panel actions for a row in a container: moving it among sibling rows, adding rows
 * above or below, and adding a first column to an empty row. The row's position is found by
 * building a ContainerHtmlElementNode over the parent element each time, so the items and moves
 * reflect the current order. Moves go to the root designer by element id, and insertions go to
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
    internal sealed class RowHtmlElementActionList : DesignerActionList
    {
        /// <summary>
        /// The same element as Component, kept typed for node lookups and for its designer.
        /// </summary>
        private HtmlElement htmlElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="RowHtmlElementActionList" /> class with the associated <see cref="T:SelleZo.Sequence.Forms.Design.Html.HtmlElement" />
        /// </summary>
        /// <param name="htmlElement">The associated <see cref="T:SelleZo.Sequence.Forms.Design.Html.HtmlElement" />.</param>
        internal RowHtmlElementActionList(HtmlElement htmlElement)
            : base(htmlElement)
        {
            this.htmlElement = htmlElement;
        }

        /// <summary>
        /// Gets the collection of <see cref="T:System.ComponentModel.Design.DesignerActionItem" /> objects contained in the list.
        /// </summary>
        /// <returns>A <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection" /> of <see cref="T:System.ComponentModel.Design.DesignerActionItem" /> objects contained in the list.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            const string Category = "Row Editing";
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
            // The node is null when the element has no parent, the parent has no
            // HtmlElementDesigner, or the container node does not list the element as a row. In
            // that case no move items are shown.
            RowHtmlElementNode htmlElementNode = GetRowHtmlElementNode(this.htmlElement);
            if (htmlElementNode != null)
            {
                DesignerActionMethodItem moveRowUpActionItem = new DesignerActionMethodItem(this,
                    "MoveRowUp", "Move Up", Category, "MoveUp", false);
                DesignerActionMethodItem moveRowDownActionItem = new DesignerActionMethodItem(this,
                    "MoveRowDown", "Move Down", Category, "MoveDown", false);

                actionItems.Add(moveRowUpActionItem);
                actionItems.Add(moveRowDownActionItem);

                // Example with rows A, B, C: A has Move Up disabled, C has Move Down disabled and
                // B has both enabled. A single row has both disabled.
                if (htmlElementNode.Previous == null)
                {
                    moveRowUpActionItem.Properties["Disabled"] = true;
                }

                if (htmlElementNode.Next == null)
                {
                    moveRowDownActionItem.Properties["Disabled"] = true;
                }
            }

            // The row inserts are offered even when the node lookup failed.
            actionItems.Add(new DesignerActionMethodItem(this,
                "AddRowAbove", "Add Row Above", Category, "Add Row Above", false));
            actionItems.Add(new DesignerActionMethodItem(this,
                "AddRowBelow", "Add Row Below", Category, "Add Row Below", false));
            
            // A row node's children are only column elements, so a Count of 0 means the row has no
            // columns yet. A row with two columns gets no Add Column item.
            if (htmlElementNode != null && htmlElementNode.ChildNodes.Count == 0)
            {
                actionItems.Add(new DesignerActionMethodItem(this,
                    "AddColumn", "Add Column", Category, "Add Column", false));
            }

            // Each item is marked with the wrapper's safe key. All items here are new, so
            // Properties.Add never meets a duplicate key.
            foreach (DesignerActionItem actionItem in actionItems)
            {
                actionItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }

            return actionItems;
        }

        /// <summary>
        /// Moves the row before the previous row.
        /// </summary>
        public void MoveRowUp()
        {
            RowHtmlElementNode htmlElementNode = GetRowHtmlElementNode(this.htmlElement);
            // The lookup is repeated and checked, so invoking the action on a first row, or on a
            // row no longer in a container, does nothing.
            if (htmlElementNode != null && htmlElementNode.Previous != null)
            {
                // Places the row before its previous sibling, which swaps their order.
                this.htmlElement.Designer.RootDesigner.MoveElement(
                    htmlElementNode.HtmlElement.Designer.Id,
                    String.Empty,
                    0,
                    htmlElementNode.Previous.HtmlElement.Designer.Id,
                    FormElementLocation.Before);
            }
        }

        /// <summary>
        /// Moves the row after the next row.
        /// </summary>
        public void MoveRowDown()
        {
            RowHtmlElementNode htmlElementNode = GetRowHtmlElementNode(this.htmlElement);
            // Mirror of MoveRowUp: nothing happens on the last row; otherwise the row is placed
            // after the next sibling.
            if (htmlElementNode != null && htmlElementNode.Next != null)
            {
                this.htmlElement.Designer.RootDesigner.MoveElement(
                    htmlElementNode.HtmlElement.Designer.Id,
                    String.Empty,
                    0,
                    htmlElementNode.Next.HtmlElement.Designer.Id,
                    FormElementLocation.After);
            }
        }

        /// <summary>
        /// Adds a row above the row.
        /// </summary>
        public void AddRowAbove()
        {
            FormDocumentDesignerHelper.AddRowAbove(this.Component as HtmlElement);
        }

        /// <summary>
        /// Adds a row below the row.
        /// </summary>
        public void AddRowBelow()
        {
            FormDocumentDesignerHelper.AddRowBelow(this.Component as HtmlElement);
        }

        /// <summary>
        /// Adds a column to the row.
        /// </summary>
        public void AddColumn()
        {
            FormDocumentDesignerHelper.AddColumn(this.Component as HtmlElement);
        }

        private static RowHtmlElementNode GetRowHtmlElementNode(HtmlElement htmlElement)
        {
            // The lookup goes through the parent because the sibling order is held by the
            // container node built over it.
            IFormElement parent = htmlElement.FormElement.Parent;

            if (parent != null)
            {
                Html.HtmlElementDesigner htmlElementDesigner = parent.Designer
                    as Html.HtmlElementDesigner;

                if (htmlElementDesigner != null)
                {
                    ContainerHtmlElementNode containerHtmlElementNode =
                            new ContainerHtmlElementNode(htmlElementDesigner.HtmlElement);

                    // The as-cast yields null when the element's node in the container is not a
                    // row node.
                    return containerHtmlElementNode.ChildNodes.Find(htmlElement) as RowHtmlElementNode;
                }
            }

            return null;
        }
    }
}
