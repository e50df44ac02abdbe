namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System.ComponentModel.Design;

    using SelleZo.Sequence.Forms.Design.Html;

    /// <summary>
    /// A list of action items, used by a designer, which enables the configuration of a layout container.
    /// </summary>
    internal sealed class ContainerHtmlElementActionList : DesignerActionList
    {
        /// <summary>
        /// The element associated with the design actions.
        /// </summary>
        private HtmlElement htmlElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerHtmlElementActionList"/> class.
        /// </summary>
        /// <param name="htmlElement">An HTML element in a design.</param>
        internal ContainerHtmlElementActionList(HtmlElement htmlElement)
            : base(htmlElement)
        {
            this.htmlElement = htmlElement;
        }

        /// <summary>
        /// Returns the collection of <see cref='DesignerActionItem'/> objects contained in the list.
        /// </summary>
        /// <returns>A <see cref='DesignerActionItem'/> array that contains the items in this list.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // Only one action is offered; the list is rebuilt every time the designer asks.
            var category = "Container Editing";
            var items = new DesignerActionItemCollection();

            items.Add(new DesignerActionMethodItem(this, "AddRow", "Add Row", category, "Add Row", false));

            foreach (DesignerActionItem actionItem in items)
            {
                // Every item is flagged with the wrapper's safe-item key; new items must be added
                // before this loop to get the flag.
                actionItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }

            return items;
        }

        /// <summary>
        /// Adds a new row.
        /// </summary>
        public void AddRow()
        {
            // Uses the Component passed to the base constructor, which is the same element held in
            // the field.
            FormDocumentDesignerHelper.AddRowByContainer((HtmlElement)this.Component);
        }
    }
}
